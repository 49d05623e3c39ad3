// Stand-in for the markup (XML) class the program keeps its settings in: a list of elements with
// their data and the current position at +12.
global using static MarkupHost;
using System;

internal static unsafe class MarkupHost
{
	internal static bool fck(CXMarkup* self, int position, int value) => throw new NotImplementedException();
}
