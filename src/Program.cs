// The program's start: the app, the main dialog and the main UI, then the dialog's modal loop.
internal unsafe partial class Module1
{
	// No .rc resources exist, so the dialog's template id only names its window.
	private const uint MainDlgTemplateId = 102;
	private const int MainDlgIconOffset = 6264;

	// A block as the constructors leave the parts this program reads: zero.
	private static byte* NewObject(int size)
	{
		var block = (byte*)@new((uint)size);
		for (int i = 0; i < size; i++)
			block[i] = 0;
		return block;
	}

	internal static int Main()
	{
		var app = (CStarPDFWatermarkApp*)NewObject(sizeof(CStarPDFWatermarkApp));
		SetField(AfxGetModuleState(), ModuleStateAppOffset, (int)app);
		InitIsNT();

		var dialog = (CStarPdfWatermarkDlg*)NewObject(sizeof(CStarPdfWatermarkDlg));
		CreateDialogFromTemplateId((CDialog*)dialog, MainDlgTemplateId, null);
		int* exchange = stackalloc int[] { 0, (int)dialog };
		MainDlg_DoDataExchange(dialog, (CDataExchange*)exchange);
		var icon = WinApp_LoadIcon((CWinApp*)app, 128u);
		SetField(dialog, MainDlgIconOffset, (int)icon);
		Wnd_SetIcon((CWnd*)dialog, icon, 1);
		Wnd_SetIcon((CWnd*)dialog, icon, 0);

		var ui = (CMainDlgUI*)NewObject(sizeof(CMainDlgUI));
		tagRECT client;
		GetClientRect(GetField(dialog, WindowHandleOffset), &client);
		WindowWnd_Create((DuiLib.CWindowWnd*)ui, WindowHandle(dialog), 0x50000000u, client);
		g_pMainDlgUI = ui;
		MainDlgSetDpi(ui, CPaintManagerUI_GetDPI());
		MainDlgClose(ui);

		RunModalLoop((CWnd*)dialog, MainDlg_GetMessageMap(dialog));
		App_Destruct(app);
		return 0;
	}
}
