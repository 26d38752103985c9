using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// HUD Text with a font and an animation per entry (damage numbers): each added text stays for its
/// animation's time, counted in HUD time (TimeScale, stopped while Pause).
/// </summary>
public class HUDTextEx : MonoBehaviour
{
	public static float TimeScale = 1f;
	public static bool Pause = false;

	[Serializable]
	public class EntryFontConfig
	{
		public UIFont font;
		public Color color = Color.white;
	}

	[Serializable]
	public class EntryAnimationConfig
	{
		public float stay = 1f;
	}

	class Entry
	{
		public object text;
		public EntryFontConfig font;
		public EntryAnimationConfig anim;
		public float age;
	}

	private readonly List<Entry> _entries = new List<Entry>();
	private Transform _cachedTransform;

	public Transform CachedTransform
	{
		get
		{
			if (_cachedTransform == null)
				_cachedTransform = transform;
			return _cachedTransform;
		}
	}

	/// <summary>
	/// True while an entry is still shown.
	/// </summary>
	public bool IsVisible
	{
		get { return _entries.Count > 0; }
	}

	public void Add(object text, EntryFontConfig font, EntryAnimationConfig anim)
	{
		_entries.Add(new Entry { text = text, font = font, anim = anim });
	}

	public void Clear()
	{
		_entries.Clear();
	}

	void Update()
	{
		if (Pause)
			return;

		float delta = Time.deltaTime * TimeScale;
		for (int i = _entries.Count - 1; i >= 0; --i)
		{
			Entry e = _entries[i];
			e.age += delta;
			float stay = e.anim != null ? e.anim.stay : 1f;
			if (e.age >= stay)
				_entries.RemoveAt(i);
		}
	}
}
