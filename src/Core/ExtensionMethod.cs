/*
 * Extension helpers that read or write dictionaries and lists without missing-key or out-of-range
 * failures. Setters add the key or grow the collection first, and getters fall back to a default
 * value.
 */
using System;
using System.Collections.Generic;

namespace Core
{
    public static class ExtensionMethod
    {
        public static int ToInt(this string s) { return Convert.ToInt32(s); }
		/// <summary>
		/// An existing key is overwritten and a new key is added, so repeated calls with one key
		/// keep only the last value.
		/// </summary>
		public static void Set<K, V>(this Dictionary<K, V> dict, K key, V val) { if (dict.ContainsKey(key)) dict[key] = val; else dict.Add(key, val); }

		/// <summary>
		/// Unlike the generic Get, a missing key stores a new empty list under that key, so
		/// anything added to the returned list is visible in the dictionary.
		/// </summary>
		public static List<int> Get(this Dictionary<string, List<int>> dict, string key)
		{
			if (dict.ContainsKey(key))	{
				return dict[key];
			}
			else {
				List<int> ls = new List<int>();
				dict.Add(key, ls);
				return ls;
			}
		}

		public static V Get<K, V>(this Dictionary<K, V> dict, K key)
		{
			if (dict.ContainsKey(key))	{
				return dict[key];
			} else {
				// A missing key leaves the dictionary unchanged and yields default(V), which is
				// null for reference types.
				return default(V);
			}
		}

		public static void Set(this Dictionary<string, int[]> container, string key, int idx, int val)
		{
			if (!container.ContainsKey(key))
			{
				container.Add(key, new int[1]);
			}

			int[] array = container[key];
			if ( idx >= array.Length )
			{
				// Array.Resize allocates a new array, so it has to be stored back under the key.
				// For example, length 1 with idx 3 grows to length 4, and slots 1 to 3 start at
				// zero.
				Array.Resize(ref array, idx + 1);
				container[key] = array;
			}

			array = container[key];
			array.SetValue(val, idx);
		}

		public static void Set(this List<int> list, int idx, int val)
		{
			if (idx >= list.Count)
			{
				// Pads up to index idx. For example, Count 2 with idx 4 gives diff 3, so three
				// zeros are added and index 4 exists.
				int diff = idx - list.Count + 1;
				for (int i = 0; i < diff; ++i)
				{
					list.Add(0);
				}
			}
			list[idx] = val;
		}

		public static void Set(this List<Tuple2> list, int idx, Tuple2 val)
		{
			if (idx >= list.Count)
			{
				int diff = idx - list.Count + 1;
				for (int i = 0; i < diff; ++i)
				{
					list.Add(new Tuple2(0, 0));
				}
			}
			list[idx] = val;
		}

		public static void Set(this List<MonsterGradeInfo> list, int idx, MonsterGradeInfo val)
		{
			if (idx >= list.Count)
			{
				int diff = idx - list.Count + 1;
				for (int i = 0; i < diff; ++i)
				{
					list.Add(new MonsterGradeInfo());
				}
			}
			list[idx] = val;
		}

		public static void Set(this List<MonsterRemodelInfo> list, int idx, MonsterRemodelInfo val)
		{
			if (idx >= list.Count)
			{
				int diff = idx - list.Count + 1;
				for (int i = 0; i < diff; ++i)
				{
					list.Add(new MonsterRemodelInfo());
				}
			}
			list[idx] = val;
		}
    }
}
