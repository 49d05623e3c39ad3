// Stand-in for the markup (XML) class the program keeps its settings in: each markup object's
// elements (their data, by position from 1) are kept here by the object's address; the current
// position is at +12 of the object, 0 when no element is current.
global using static MarkupHost;
using System;
using System.Collections.Generic;
using System.Globalization;

internal static unsafe class MarkupHost
{
	private static readonly Dictionary<IntPtr, List<string>> documents = new Dictionary<IntPtr, List<string>>();

	// Sets the data of the element at that position to the number's text.
	internal static bool CXMarkup_SetData(CXMarkup* self, int position, int value)
	{
		lock (documents)
		{
			if (position <= 0 || !documents.TryGetValue((IntPtr)self, out List<string> elements) || position > elements.Count)
				return false;
			elements[position - 1] = value.ToString(CultureInfo.InvariantCulture);
			return true;
		}
	}

	// Host helpers: add an element holding data, making it current; read an element's data.
	internal static void AddElem(CXMarkup* self, string data)
	{
		lock (documents)
		{
			if (!documents.TryGetValue((IntPtr)self, out List<string> elements))
				documents[(IntPtr)self] = elements = new List<string>();
			elements.Add(data);
			*(int*)((byte*)self + 12) = elements.Count;
		}
	}

	internal static string GetData(CXMarkup* self, int position)
	{
		lock (documents)
			return documents.TryGetValue((IntPtr)self, out List<string> elements) && position > 0 && position <= elements.Count ? elements[position - 1] : null;
	}
}
