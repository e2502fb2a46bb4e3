/*
 * Keeps objects in a growing list in the order they were added. ElementAt throws when the index is
 * out of range.
 */
using System;
using System.Collections.Generic;

namespace bririlin.unity.util
{
	public class FastVector
	{
		private List<object> elements_ = new List<object>();
		
		public void AddElement(object obj)
		{
			elements_.Add(obj);
		}
		
		public int Size()
		{
			return elements_.Count;
		}
		
		public object ElementAt(int index)
		{
			return elements_[index];
		}
	}
}
