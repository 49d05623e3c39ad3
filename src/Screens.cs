// The program's own screen state, message maps and the steps that join its handlers.
internal unsafe partial class Module1
{
	internal static CMainDlgUI* g_pMainDlgUI;
	internal static CDialog* g_CpTextEditTempDlg;
	internal static CEditTempImgDlg* g_CpImgEditTempDlg;
	internal static int g_nImageLocationVal;
	internal static int g_nImageTransparencyVal;
	internal static bool g_bNT;
	internal static ulong g_nLastRefreshTime;
	internal static int bdd;
	private static AFX_MSGMAP* msgBoxMap, imagePageMap, templateMap, appMap, mainMap;

	// Messages the screens exchange: the main dialog's UI command, process and end messages (5037 is
	// what DelayedPostProc posts; the other two sit before it), and the text page's selection
	// message (WM_APP + 1, the selection in wParam).
	internal const uint UiCommandMessage = 5035, ProcessMessage = 5036, EndMessage = 5037, SelectionMessage = 0x8001;

	// MessageMap (Controls.cs) with the notification code (16 bits, as MFC compares it) and control
	// id of the first entries (WM_COMMAND and WM_NOTIFY ones).
	private static AFX_MSGMAP* MessageMap((uint, AfxSig)[] messages, (uint Code, uint Id)[] controls, params void*[] handlers)
	{
		AFX_MSGMAP* map = MessageMap(messages, handlers);
		for (int i = 0; i < controls.Length; i++)
		{
			AFX_MSGMAP_ENTRY* entry = map->lpEntries + i;
			entry->nCode = controls[i].Code;
			entry->nID = entry->nLastID = controls[i].Id;
		}
		return map;
	}

	// WM_CTLCOLOR, WM_DRAWITEM, WM_DESTROY.
	internal static AFX_MSGMAP* CustomMsgBoxDlgMessageMap() => msgBoxMap != null ? msgBoxMap : msgBoxMap = MessageMap(new[] { (0x19u, AfxSig.CtlColor), (0x2Bu, AfxSig.DrawItem), (0x2u, AfxSig.Void) },
		(delegate*<CCustomMsgBoxDlg*, CDC*, CWnd*, uint, HBRUSH__*>)&CustomMsgBoxDlg_OnCtlColor,
		(delegate*<CCustomMsgBoxDlg*, int, tagDRAWITEMSTRUCT*, void>)&CustomMsgBoxDlg_OnDrawItem, (delegate*<CCustomMsgBoxDlg*, void>)&CustomMsgBoxDlg_OnDestroy);

	// The commands 32774..32776 it forwards, CBN_SELCHANGE (1) of the combo 1086 and the location
	// combo 1088, and the slider 1094's NM_CUSTOMDRAW (0xFFF4), which it sends on each move.
	internal static AFX_MSGMAP* EditTempImgDlgMessageMap() => imagePageMap != null ? imagePageMap : imagePageMap = MessageMap(
		new[] { (0x111u, AfxSig.Void), (0x111u, AfxSig.Void), (0x111u, AfxSig.Void), (0x111u, AfxSig.Void), (0x111u, AfxSig.Void), (0x4Eu, AfxSig.Notify) },
		new[] { (0u, 32774u), (0u, 32775u), (0u, 32776u), (1u, 1086u), (1u, 1088u), (0xFFF4u, 1094u) },
		(delegate*<CEditTempImgDlg*, void>)&EditTempImgDlg_ForwardCommand1, (delegate*<CEditTempImgDlg*, void>)&EditTempImgDlg_ForwardCommand2,
		(delegate*<CEditTempImgDlg*, void>)&EditTempImgDlg_ForwardCommand3, (delegate*<CEditTempImgDlg*, void>)&EditTempImgDlg_OnComboSelChange,
		(delegate*<CEditTempImgDlg*, void>)&EditTempImgDlg_OnImageLocationSelChange, (delegate*<CEditTempImgDlg*, tagNMHDR*, int*, void>)&EditTempImgDlg_OnTransparencyChanged);

	// The tab 1027's TCN_SELCHANGE (0xFDD9), WM_CTLCOLOR.
	internal static AFX_MSGMAP* EditTemplateDlgMessageMap() => templateMap != null ? templateMap : templateMap = MessageMap(new[] { (0x4Eu, AfxSig.Notify), (0x19u, AfxSig.CtlColor) },
		new[] { (0xFDD9u, 1027u) },
		(delegate*<CEditTemplateDlg*, tagNMHDR*, int*, void>)&EditTemplateDlg_OnTabSelChange, (delegate*<CEditTemplateDlg*, CDC*, CWnd*, uint, HBRUSH__*>)&EditTemplateDlg_OnCtlColor);

	// The app has no handlers of its own.
	internal static AFX_MSGMAP* AppMessageMap() => appMap != null ? appMap : appMap = MessageMap(new (uint, AfxSig)[0]);

	// WM_SYSCOMMAND, WM_ERASEBKGND, WM_QUERYDRAGICON, WM_SIZE, WM_GETMINMAXINFO and its own messages.
	internal static AFX_MSGMAP* MainDlgMessageMap() => mainMap != null ? mainMap : mainMap = MessageMap(
		new[] { (0x112u, AfxSig.SysCommand), (0x14u, AfxSig.Dc), (0x37u, AfxSig.Icon), (0x5u, AfxSig.Size), (0x24u, AfxSig.MinMaxInfo),
			(UiCommandMessage, AfxSig.WParamLParam), (ProcessMessage, AfxSig.WParamLParam), (EndMessage, AfxSig.WParamLParam) },
		(delegate*<CStarPdfWatermarkDlg*, uint, int, void>)&MainDlg_OnSysCommand, (delegate*<CStarPdfWatermarkDlg*, CDC*, int>)&MainDlg_OnEraseBkgnd,
		(delegate*<CStarPdfWatermarkDlg*, HICON__*>)&MainDlg_OnQueryDragIcon, (delegate*<CStarPdfWatermarkDlg*, uint, int, int, void>)&MainDlg_OnSize,
		(delegate*<CStarPdfWatermarkDlg*, tagMINMAXINFO*, void>)&MainDlg_OnGetMinMaxInfo, (delegate*<CStarPdfWatermarkDlg*, uint, int, int>)&MainDlg_OnUiCommand,
		(delegate*<CStarPdfWatermarkDlg*, uint, int, int>)&MainDlg_OnProcessMessage, (delegate*<CStarPdfWatermarkDlg*, uint, int, int>)&MainDlg_OnUiEnd);

	internal static void EditTemplateUIInvalidate(CEditTemplateUI* self) => InvalidateRect(*(int*)((byte*)self + 4), 0, 0);

	internal static void EditTempImgDlgUpdatePreview(CEditTempImgDlg* self) => WndInvalidate((CWnd*)g_CpTextEditTempDlg, 1);

	internal static void EditTemplateDlgShowTextPage(CEditTemplateDlg* self) => PlacePage(self, (CWnd*)g_CpTextEditTempDlg);

	internal static void EditTemplateDlgShowImagePage(CEditTemplateDlg* self) => PlacePage(self, (CWnd*)g_CpImgEditTempDlg);

	// A page covers the tab control (+296, HWND at +328) below its 24-px row of items.
	private static void PlacePage(CEditTemplateDlg* self, CWnd* page)
	{
		tagRECT rect;
		HWND__* window = *(HWND__**)((byte*)page + WindowHandleOffset);
		if (GetWindowRect(*(HWND__**)((byte*)self + 328), &rect) != 0)
		{
			ScreenToClient(GetParent(window), (tagPOINT*)&rect);
			SetWindowPos(window, null, rect.left, rect.top + 24, rect.right - rect.left, rect.bottom - rect.top - 24, 4u);
		}
	}

	internal static void TextPageSetSelection(CDialog* textPage, int selection) => SendMessageW(*(int*)((byte*)textPage + WindowHandleOffset), SelectionMessage, (uint)selection, 0);

	// The end message carries no result: the run's end is result 0.
	internal static void MainDlgUIStopProgress(CMainDlgUI* self) => MainDlgStopTimer(self, 0);

	// The main UI's window gets the end message with the result in wParam.
	internal static void MainDlgUIPostResult(CMainDlgUI* self, int result) => PostMessageW(CWindowWnd_GetHWND((DuiLib.CWindowWnd*)self), EndMessage, (uint)result, 0);

	// The run's event is at +6288; the thread's handle is not kept.
	internal static void MainDlgStartWatermark(CStarPdfWatermarkDlg* self)
	{
		void** runEvent = (void**)((byte*)self + 6288);
		if (*runEvent == null)
			*runEvent = CreateEventW(null, 0, 0, null);
		CloseHandle((uint)CreateThread(null, 0, &ProcessWatermarkProc, self, 0, null));
	}
}
