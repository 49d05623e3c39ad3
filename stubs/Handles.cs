// Part of the Windows stand-in: the one table that hands out handles (small positive ints) to
// windows, GDI objects, menus, kernel objects and registry keys, and the thread's last error.
using System.Collections.Generic;

internal static class Handles
{
	private static readonly Dictionary<int, object> table = new Dictionary<int, object>();
	private static int next;

	[System.ThreadStatic]
	internal static uint LastError;

	internal static int Add(object value)
	{
		lock (table)
		{
			table[++next] = value;
			return next;
		}
	}

	internal static T Get<T>(int handle) where T : class
	{
		lock (table)
			return table.TryGetValue(handle, out object value) ? value as T : null;
	}

	internal static bool Remove(int handle)
	{
		lock (table)
			return table.Remove(handle);
	}
}
