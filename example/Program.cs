// Plays the host's part for the template editor's image page: makes the page and binds its
// controls, fills the location combo, selects the location and moves the transparency slider
// given on the command line, then calls the handlers as Windows would on those notifications.
// Usage: Example <location index> <transparency>
using System;
using System.Runtime.InteropServices;

internal static unsafe class Example
{
	// There are no dialog templates: the ids only name the windows the dialog stand-in makes.
	private const uint ImagePageTemplate = 1, TextPageTemplate = 2;

	private static byte* Zeroed(int size)
	{
		byte* block = (byte*)Marshal.AllocHGlobal(size);
		for (int i = 0; i < size; i++)
			block[i] = 0;
		return block;
	}

	private static int Main(string[] args)
	{
		if (args.Length != 2 || !int.TryParse(args[0], out int location) || !int.TryParse(args[1], out int transparency))
		{
			Console.Error.WriteLine("usage: Example <location index> <transparency>");
			return 2;
		}
		var page = (CEditTempImgDlg*)Zeroed(sizeof(CEditTempImgDlg));
		var text = (CDialog*)Zeroed(sizeof(CDialog));
		var exchange = (CDataExchange*)Zeroed(sizeof(CDataExchange));
		Module1.CreateDialogFromTemplateId((CDialog*)page, ImagePageTemplate, null);
		Module1.CreateDialogFromTemplateId(text, TextPageTemplate, null);
		*(CEditTempImgDlg**)((byte*)exchange + 4) = page;
		Module1.EditTempImgDlg_DoDataExchange(page, exchange);
		Module1.g_CpTextEditTempDlg = text;

		// The location combo is the control at +1136, the transparency slider the one at +424.
		var combo = (CComboBox*)((byte*)page + 1136);
		foreach (string name in new[] { "Top left", "Top right", "Centre", "Bottom left", "Bottom right" })
			fixed (char* item = name)
				Module1.ComboBox_AddString(combo, item);
		Module1.ComboBox_SetCurSel(combo, location);
		Module1.SliderCtrl_SetPos((CSliderCtrl*)((byte*)page + 424), transparency);

		int result;
		Module1.EditTempImgDlg_OnImageLocationSelChange(page);
		Module1.EditTempImgDlg_OnTransparencyChanged(page, null, &result);
		Module1.EditTempImgDlg_ForwardCommand1(page);

		var received = Handles.Get<User32.Window>(*(int*)((byte*)text + 32)).Messages.Find(m => m.Message == 273);
		Console.WriteLine($"g_nImageLocationVal = {Module1.g_nImageLocationVal}");
		Console.WriteLine($"g_nImageTransparencyVal = {Module1.g_nImageTransparencyVal}");
		Console.WriteLine($"text page received: WM_COMMAND {received.WParam}");
		return 0;
	}
}
