using System;
using System.Linq;
using System.Threading;
using Xunit;
using static Module1;

// The host makes the windows through the user32 stand-in and calls the handlers as Windows would.
public unsafe class ScreensTests : IDisposable
{
	readonly Native n = new Native();
	static User32.Window W(int h) => Handles.Get<User32.Window>(h);
	static int Win(int x, int y, int w, int h, int parent = 0) => User32.CreateWindowExW(0, "", "", 0, x, y, w, h, parent, 0);
	static int H(void* o, int at = 32) => *(int*)((byte*)o + at);

	// A dialog the host made, and the exchange that binds its controls.
	void* Dialog(int size)
	{
		byte* d = n.Zeroed(size);
		CreateDialogFromTemplateId((CDialog*)d, 100, null);
		return d;
	}

	CDataExchange* Dx(void* d)
	{
		// The exchange keeps the dialog it binds at +4.
		var dx = n.New<CDataExchange>();
		*(void**)((byte*)dx + 4) = d;
		return dx;
	}

	public void Dispose()
	{
		g_pMainDlgUI = null;
		g_CpTextEditTempDlg = null;
		g_CpImgEditTempDlg = null;
		g_nImageLocationVal = g_nImageTransparencyVal = bdd = 0;
		g_bNT = false;
		g_nLastRefreshTime = 0;
		DuiLibHost.Dpi = 96;
		n.Dispose();
	}

	[Fact]
	public void TemplateEditorWindowTimesRepaintsAndColours()
	{
		var ui = n.New<CEditTemplateUI>();
		int h = Win(0, 0, 10, 10), handled = 0;
		*(int*)((byte*)ui + 4) = h;
		// Create sets handled to 1, returns 0 and starts timer 1012 at 100 ms.
		Assert.Equal(0, OnEditTemplateCreate(ui, 1, 0, 0, &handled));
		Assert.Equal((1, 100u), (handled, W(h).Timers[1012]));
		ResetEditTemplateTick();
		// Right after the reset, a refresh is held back; after the last-refresh time is moved 501
		// ms into the past, the first call repaints and the second, now recent, does not, so there
		// is one invalidation.
		ThrottleEditTemplateRefresh(ui);
		Assert.Equal(0, W(h).Invalidations);
		g_nLastRefreshTime -= 501;
		ThrottleEditTemplateRefresh(ui);
		ThrottleEditTemplateRefresh(ui);
		Assert.Equal(1, W(h).Invalidations);
		var button = n.New<DuiLib.CButtonUI>();
		SetButtonColors(ui, button, 0x00112233);
		// The colour's bytes come back reversed with alpha 0xFF, 0x00112233 giving 0xFF332211, in
		// all three button colour slots.
		Assert.Equal(new[] { 0xFF332211u, 0xFF332211u, 0xFF332211u }, new[] { ((uint*)button)[1], ((uint*)button)[2], ((uint*)button)[3] });
		OnEditTemplateFinalMessage(ui, (HWND__*)h);
	}

	[Fact]
	public void TemplateDialogShowsThePageOfTheTab()
	{
		var dlg = (CEditTemplateDlg*)Dialog(sizeof(CEditTemplateDlg));
		EditTemplateDlg_DoDataExchange(dlg, Dx(dlg));
		var tab = (CTabCtrl*)((byte*)dlg + 296);
		// The exchange binds control 1125 at +200 and tab control 1027 at +296.
		Assert.Equal((1125, 1027), (W(H(dlg, 200)).Id, W(H(tab)).Id));
		TabCtrl_InsertItem(tab, 0, n.Str("Text"), 0);
		TabCtrl_InsertItem(tab, 1, n.Str("Image"), 0);
		W(H(tab)).WindowRect = new tagRECT { left = 10, top = 20, right = 310, bottom = 220 };
		var pages = new[] { W(H(g_CpTextEditTempDlg = (CDialog*)Dialog(sizeof(CDialog)))), W(H(g_CpImgEditTempDlg = (CEditTempImgDlg*)Dialog(sizeof(CEditTempImgDlg)))) };
		int result = 1;
		// 4876 is TCM_SETCURSEL: index 1 shows the image page, 0 the text page, and out-of-range 5
		// leaves no selection (-1), which also shows the text page. The shown page takes the tab's
		// rectangle with its top moved from 20 to 44.
		foreach (var (tabIndex, shown) in new[] { (1, 1), (0, 0), (5, 0) })
		{
			User32.SendMessageW(H(tab), 4876, (uint)tabIndex, 0);
			EditTemplateDlg_OnTabSelChange(dlg, null, &result);
			Assert.Equal(tabIndex < 2 ? tabIndex : -1, TabCtrl_GetCurSel(tab));
			Assert.True(pages[shown].Visible && !pages[1 - shown].Visible);
			Assert.Equal(new tagRECT { left = 10, top = 44, right = 310, bottom = 220 }, pages[shown].WindowRect);
			Assert.Equal(0, result);
			result = 1;
		}
		int runs = WatermarkEngine.Runs;
		// Painting with control type 6 returns a brush and runs the watermark engine once more.
		Assert.NotEqual(0, (int)EditTemplateDlg_OnCtlColor(dlg, null, null, 6));
		Assert.Equal(runs + 1, WatermarkEngine.Runs);
	}

	[Fact]
	public void ImagePageStoresSettingsAndTalksToTheTextPage()
	{
		var page = (CEditTempImgDlg*)Dialog(sizeof(CEditTempImgDlg));
		EditTempImgDlg_DoDataExchange(page, Dx(page));
		// Ten control ids paired with the byte offsets of their controls; each handle sits 32
		// bytes into its control.
		int[] ids = { 1125, 1157, 1094, 1055, 1090, 1089, 1084, 1088, 1086, 1111 }, at = { 168, 296, 424, 552, 680, 808, 936, 1136, 1264, 1392 };
		for (int i = 0; i < 10; i++)
			Assert.Equal(ids[i], W(H(page, at[i] + 32)).Id);
		var text = g_CpTextEditTempDlg = (CDialog*)Dialog(sizeof(CDialog));
		var location = (CComboBox*)((byte*)page + 1136);
		ComboBox_AddString(location, n.Str("Top"));
		ComboBox_AddString(location, n.Str("Bottom"));
		ComboBox_SetCurSel(location, 1);
		EditTempImgDlg_OnImageLocationSelChange(page);
		SliderCtrl_SetPos((CSliderCtrl*)((byte*)page + 424), 40);
		int result = 1;
		EditTempImgDlg_OnTransparencyChanged(page, null, &result);
		// Location index 1 and slider position 40 land in the globals, and each change repaints
		// the text page, giving two invalidations.
		Assert.Equal((1, 40, 0, 2), (g_nImageLocationVal, g_nImageTransparencyVal, result, W(H(text)).Invalidations));
		var combo = (CComboBox*)((byte*)page + 1264);
		ComboBox_AddString(combo, n.Str("A"));
		ComboBox_SetCurSel(combo, 0);
		EditTempImgDlg_OnComboSelChange(page);
		EditTempImgDlg_ForwardCommand1(page);
		EditTempImgDlg_ForwardCommand2(page);
		EditTempImgDlg_ForwardCommand3(page);
		// The text page receives 0x8001 with 0 from the combo change, then WM_COMMAND (273) with
		// 32774, 32775 and 32776 from the three forwarding calls.
		Assert.Equal(new[] { (0x8001u, 0u), (273u, 32774u), (273u, 32775u), (273u, 32776u) }, W(H(text)).Messages.Select(m => (m.Message, m.WParam)));
		var msg = n.New<tagMSG>();
		// Key-down (256) of Escape (27) or Enter (13) is swallowed; key-down of A (65) and key-up
		// (257) of Escape pass through.
		foreach (var (message, key, swallowed) in new[] { (256u, 27u, 1), (256u, 13u, 1), (256u, 65u, 0), (257u, 27u, 0) })
		{
			*msg = new tagMSG { message = message, wParam = key };
			Assert.Equal(swallowed, EditTempImgDlg_PreTranslateMessage(page, msg));
		}
	}

	[Fact]
	public void MainWindowRunsTheWatermarkAndItsProgress()
	{
		var ui = g_pMainDlgUI = n.New<CMainDlgUI>();
		// The UI's window handle is at +4 and a counter is preset to 7 at +1912, so the test can
		// see it reset.
		int h = Win(0, 0, 20, 10), runs = WatermarkEngine.Runs;
		*(int*)((byte*)ui + 4) = h;
		*(int*)((byte*)ui + 1912) = 7;
		var dlg = (CStarPdfWatermarkDlg*)Dialog(sizeof(CStarPdfWatermarkDlg));
		MainDlg_DoDataExchange(dlg, Dx(dlg));
		// The exchange binds 1159 at +200 and 1004 at +3248.
		Assert.Equal((1159, 1004), (W(H(dlg, 200)).Id, W(H(dlg, 3248)).Id));
		MainDlg_OnUiCommand(dlg, 20, 0);
		Assert.Empty(W(h).Timers);
		// Command 20 starts nothing; 21 starts timer 1002 at 600 ms and zeroes the counter.
		MainDlg_OnUiCommand(dlg, 21, 0);
		Assert.Equal((600u, 0), (W(h).Timers[1002], H(ui, 1912)));
		*(int*)((byte*)ui + 1912) = 7;
		// Ending kills every timer, zeroes the counter and sends one 5037 message.
		MainDlg_OnUiEnd(dlg, 0, 0);
		Assert.Equal((0, 0), (W(h).Timers.Count, H(ui, 1912)));
		Assert.Equal((5037u, 0u, 0, true), W(h).Messages.Single());
		MainDlgClose(ui);
		// The 20×10 window is moved so that its centre is (960, 540).
		Assert.Equal(new tagRECT { left = 950, top = 535, right = 970, bottom = 545 }, W(h).WindowRect);
		MainDlgSetDpi(ui, 144);
		Assert.Equal(144, H(ui, 48));

		// 13 starts a run (a second one keeps the event), 14 signals the event; each run ends with 5037.
		MainDlg_OnProcessMessage(dlg, 13, 0);
		int runEvent = H(dlg, 6288);
		MainDlg_OnProcessMessage(dlg, 13, 0);
		Assert.Equal(runEvent, H(dlg, 6288));
		MainDlg_OnProcessMessage(dlg, 14, 0);
		Assert.Equal(0u, Kernel.WaitForSingleObject(runEvent, 0));
		var messages = W(H(dlg)).Messages;
		// The run threads post their 5037 messages on their own, so the test polls up to five
		// seconds and locks the list while it reads it.
		for (int i = 0; i < 50 && messages.Count < 2; i++)
			Thread.Sleep(100);
		lock (messages)
			Assert.Equal(new[] { 5037u, 5037u }, messages.Select(m => m.Message));
		Assert.Equal(runs + 2, WatermarkEngine.Runs);
		Kernel.CloseHandle((uint)runEvent);

		Assert.Equal(1, MainDlg_OnEraseBkgnd(dlg, null));
		*(int*)((byte*)dlg + 6264) = 77;
		// The drag icon is whatever the dialog holds at +6264.
		Assert.Equal(77, (int)MainDlg_OnQueryDragIcon(dlg));
		Assert.Equal(0, Wnd_IsIconic((CWnd*)dlg));
		W(H(dlg)).Iconic = true;
		Assert.Equal(1, Wnd_IsIconic((CWnd*)dlg));
		Assert.Equal((int)User32.LoadIconW(null, 128), (int)WinApp_LoadIcon(null, 0x10080));
		// These handlers only need to run without throwing; nothing is checked.
		MainDlg_OnSysCommand(dlg, 0xF060, 0);
		MainDlg_OnSize(dlg, 0, 5, 5);
		MainDlg_OnGetMinMaxInfo(dlg, null);
		Wnd_OnDropFiles((CWnd*)dlg, null);
	}

	[Fact]
	public void OtherDialogsShowModallyAndCleanUp()
	{
		var about = n.New<CAboutDlgUI>();
		var eval = n.New<CEvalutionDlgUI>();
		// Both dialogs keep their paint manager 24 bytes in.
		Assert.True(GetAboutPaintManager(about) == (byte*)about + 24 && GetEvaluationPaintManager(eval) == (byte*)eval + 24);
		OnAboutDialogFinalMessage(about);
		OnEvaluationDialogFinalMessage(eval);
		var dlg = n.New<CBaseDlgUI>();
		var pm = n.New<DuiLib.CPaintManagerUI>();
		// A 40×20 child of a 200×100 parent placed at (100, 100).
		int h = Win(10, 10, 40, 20, Win(100, 100, 200, 100)), handled = 1;
		*(int*)((byte*)dlg + 4) = h;
		// Class style 8 is CS_DBLCLKS.
		Assert.Equal(8u, GetBaseDialogClassStyle(dlg));
		BaseDlgSetPaintManager(dlg, pm);
		DuiLibHost.Dpi = 120;
		// Showing passes the current DPI, 120, into the paint manager's first int and centres the
		// window on its parent: the parent's centre (200, 150) minus half of 40×20 gives 180, 140,
		// 220, 160.
		Assert.Equal(2u, ShowBaseDialogModal(dlg));
		Assert.Equal((120, true), (*(int*)pm, W(h).Visible));
		Assert.Equal(new tagRECT { left = 180, top = 140, right = 220, bottom = 160 }, W(h).WindowRect);
		// For WM_SIZE (5) the handler returns 1 and marks the message handled while not iconic,
		// and 0 with handled cleared once the window is iconic.
		Assert.Equal((1, 1), (HandleBaseDialogMessage(dlg, 5, 0, 0, &handled), handled));
		W(h).Iconic = true;
		Assert.Equal((0, 0), (HandleBaseDialogMessage(dlg, 5, 3, 0, &handled), handled));

		var box = (CCustomMsgBoxDlg*)Dialog(sizeof(CCustomMsgBoxDlg));
		CustomMsgBoxDlg_DoDataExchange(box, Dx(box));
		Assert.Equal((1152, 1151, 1, 1150), (W(H(box, 200)).Id, W(H(box, 328)).Id, W(H(box, 456)).Id, W(H(box, 584)).Id));
		Assert.NotEqual((int)CustomMsgBoxDlg_OnCtlColor(box, null, (CWnd*)box, 1), (int)CustomMsgBoxDlg_OnCtlColor(box, null, (CWnd*)box, 4));
		var font = (CGdiObject*)((byte*)box + 680);
		var lf = new tagLOGFONTW { lfHeight = 12 };
		Mfc.CGdiObject_Attach(font, User32.CreateFontIndirectW(&lf));
		int f = H(font, 4);
		// Destroy detaches the attached font, zeroing its handle, and deletes the GDI object, so
		// GetObjectW on it returns 0.
		CustomMsgBoxDlg_OnDestroy(box);
		Assert.Equal((0, 0), (H(font, 4), User32.GetObjectW(f, 0, null)));
	}

	[Fact]
	public void AppFlagsStateAndGlobals()
	{
		var app = n.New<CStarPDFWatermarkApp>();
		var w = (CWinApp*)app;
		Assert.Equal(0, App_GetMessageMap(app)->lpEntries->nSig);
		// Each of bits 0 to 5 at +172 switches on exactly one restart or recovery query, which
		// returns that bit's value; the other five return 0.
		for (int bit = 0; bit < 6; bit++)
		{
			*(int*)((byte*)app + 172) = 1 << bit;
			Assert.Equal(Enumerable.Range(0, 6).Select(i => i == bit ? 1 << i : 0), new[] { WinApp_SupportsRestartManager(w), WinApp_SupportsAutosaveAtRestart(w),
				WinApp_SupportsAutosaveAtInterval(w), WinApp_ReopenPreviousFilesAtRestart(w), WinApp_RestoreAutosavedFilesAtRestart(w), WinApp_SupportsApplicationRecovery(w) });
		}
		Assert.Equal((5000u, 0u, 1), (WinApp_GetApplicationRecoveryPingInterval(w), WinApp_GetApplicationRestartFlags(w), WinApp_AlwaysTrue(w)));
		Assert.True(WinApp_GetApplicationRecoveryParameter(w) == null);
		var state = (byte*)Mfc.AfxGetModuleState();
		// The module state holds the app pointer at +4 and the instance handle at +8; the old
		// pointer is put back because that state is shared.
		int saved = *(int*)(state + 4);
		*(CWinApp**)(state + 4) = w;
		Assert.True(AfxGetApp() == w);
		App_Destruct(app);
		Assert.True(AfxGetApp() == null);
		*(int*)(state + 4) = saved;
		Assert.Equal(*(int*)(state + 8), (int)AfxGetInstanceHandle());
		InitIsNT();
		bdd = 7;
		Assert.Equal((true, 7), (g_bNT, ReadGlobalValue()));
	}

	[Fact]
	public void MarkupSetsTheCurrentElement()
	{
		var doc = n.New<CXMarkup>();
		Assert.False(SetCurrentMarkupValue(doc, 5));
		MarkupHost.AddElem(doc, "old");
		MarkupHost.AddElem(doc, "x");
		// The value goes to the current element, the last added; the first keeps old.
		Assert.True(SetCurrentMarkupValue(doc, -42));
		Assert.Equal(("old", "-42"), (MarkupHost.GetData(doc, 1), MarkupHost.GetData(doc, 2)));
		var s = n.New<MCD_CSTR>();
		char* text = n.Str("a");
		// A wrapper built on a raw pointer hands back that same pointer; one built on a CString
		// gives access to its text.
		Assert.True(GetMarkupStringPointer(InitMarkupString(s, text)) == text);
		var cs = n.New<ATL.CStringT>();
		Atl.MakeCString(cs, "abc");
		Assert.Equal("abc", new string(GetMarkupStringPointer(InitMarkupString(s, cs))));
		Atl.ReleaseCString(cs);
		Assert.Equal(3u, GetDefaultMarkupMode());
	}

	static void* Find(AFX_MSGMAP* map, uint message, uint code, uint id) => Mfc.FindMessageEntry(map, message, code, id)->pfn;

	[Fact]
	public void MessageMapsRouteToTheHandlers()
	{
		var page = n.New<CEditTempImgDlg>();
		// Runs the image page's entry for WM_COMMAND 32775, which forwards the command to the text
		// page.
		var text = g_CpTextEditTempDlg = (CDialog*)Dialog(sizeof(CDialog));
		((delegate*<CEditTempImgDlg*, void>)Find(EditTempImgDlg_GetMessageMap(page), 273, 0, 32775))(page);
		Assert.Equal(32775u, W(H(text)).Messages.Single().WParam);
		var dlg = n.New<CStarPdfWatermarkDlg>();
		// The main dialog's WM_ERASEBKGND (20) entry returns 1.
		Assert.Equal(1, ((delegate*<CStarPdfWatermarkDlg*, CDC*, int>)Find(MainDlg_GetMessageMap(dlg), 20, 0, 0))(dlg, null));
		// WM_NOTIFY (78) with code 0xFDD9 from control 1027, and the message box's WM_DESTROY (2),
		// each have an entry.
		Assert.True(Find(EditTemplateDlg_GetMessageMap(null), 78, 0xFDD9, 1027) != null);
		Assert.True(Find(CustomMsgBoxDlg_GetMessageMap(null), 2, 0, 0) != null);
	}

	// The user gives the UI command, then, once the UI's timer runs, the run's end, then closes the window.
	sealed class UserInput : System.IO.TextReader
	{
		int line;
		static User32.Window Ui() => g_pMainDlgUI == null ? null : W(H(g_pMainDlgUI, 4));
		public override string ReadLine() => ++line == 1 ? "5035 21 0"
			: line == 2 && SpinWait.SpinUntil(() => Ui()?.Timers.Count > 0, 5000) && Ui().Timers.ContainsKey(1002) ? "5037 0 0" : null;
	}

	[Fact]
	public void MainRunsTheDialogUntilTheUserClosesIt()
	{
		var (stdin, stdout, output) = (Console.In, Console.Out, new System.IO.StringWriter());
		Console.SetIn(new UserInput());
		Console.SetOut(output);
		try
		{
			Assert.Equal(0, Main());
		}
		finally
		{
			Console.SetIn(stdin);
			Console.SetOut(stdout);
		}
		int ui = H(g_pMainDlgUI, 4);
		Assert.Empty(W(ui).Timers);
		Assert.Contains((5037u, 0u, 0, true), W(ui).Messages);
		// The last output line names the UI's parent window and message 16, WM_CLOSE.
		Assert.Equal($"{W(ui).Parent} 16 0 0", output.ToString().TrimEnd().Split('\n').Last());
	}
}
