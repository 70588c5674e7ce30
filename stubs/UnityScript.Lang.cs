// Stand-in for the UnityScript runtime (UnityScript.Lang): only the members that the converted
// scripts call, written from those callers.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityScript.Lang
{
	// A list built from its items: new Array(0) holds the one item 0.
	public class Array : IEnumerable
	{
		private readonly List<object> items;

		public Array(params object[] items)
		{
			this.items = new List<object>(items);
		}

		public int length
		{
			get { return items.Count; }
		}

		public object this[int index]
		{
			get { return items[index]; }
		}

		public void Push(object value)
		{
			items.Add(value);
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}

	public static class UnityBuiltins
	{
		public static int parseInt(string value)
		{
			return int.Parse(value, CultureInfo.InvariantCulture);
		}

		// The whole part of a number, so 59.9 gives 59.
		public static int parseInt(float value)
		{
			return (int)value;
		}

		public static float parseFloat(string value)
		{
			return float.Parse(value, CultureInfo.InvariantCulture);
		}
	}
}
