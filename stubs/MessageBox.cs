// Stand-in for MFC's AfxMessageBox: no box is shown; the text is recorded and IDOK (1) answered.
global using static MessageBoxHost;

internal static unsafe class MessageBoxHost
{
	internal static string LastText;

	internal static int AfxMessageBox(char* text, uint type, uint helpId)
	{
		LastText = new string(text);
		return 1;
	}
}
