// Stand-in for shell32's ShellExecuteW: nothing is launched. http, https and mailto URLs and
// existing files and folders are "opened" (the target is recorded); anything else is not found.
global using static Shell32;
using System.IO;
using System.Text.RegularExpressions;

internal static unsafe class Shell32
{
	internal static string LastOpened;

	// Answers 42 (above 32: opened) or SE_ERR_FNF (2).
	internal static HINSTANCE__* ShellExecuteW(HWND__* hwnd, char* operation, char* file, char* parameters, char* directory, int showCmd)
	{
		string target = file == null ? "" : new string(file);
		if (!Regex.IsMatch(target, "^(https?://|mailto:).", RegexOptions.IgnoreCase) && !File.Exists(target) && !Directory.Exists(target))
			return (HINSTANCE__*)2;
		LastOpened = target;
		return (HINSTANCE__*)42;
	}
}
