// Stand-in for HUD Text's HUDText: floating text (damage numbers and the like) over a target. Each
// Add keeps an entry for its stay time, counted in HUD time: scaled by TimeScale and stopped while
// Pause is set, both shared by every HUDText. Drawing is inert.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
	public static float TimeScale = 1f;
	public static bool Pause = false;

	class Entry
	{
		public object text;
		public Color color;
		public float stay;
		public float age;
	}

	List<Entry> mEntries = new List<Entry>();

	// True while an entry is still shown.
	public bool isVisible
	{
		get { return mEntries.Count > 0; }
	}

	// Shows obj (its text) in the colour for stayDuration seconds of HUD time.
	public void Add(object obj, Color c, float stayDuration)
	{
		Entry entry = new Entry();
		entry.text = obj;
		entry.color = c;
		entry.stay = stayDuration;
		mEntries.Add(entry);
	}

	void Update()
	{
		if (Pause) return;

		float delta = Time.deltaTime * TimeScale;
		for (int i = mEntries.Count - 1; i >= 0; --i)
		{
			mEntries[i].age += delta;
			if (mEntries[i].age >= mEntries[i].stay) mEntries.RemoveAt(i);
		}
	}
}
