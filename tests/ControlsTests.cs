/*
 * Drives the custom MFC controls and the CWnd, GDI, menu and dialog-control wrappers against
 * simulated User32 windows. Each control is a zeroed block whose window handle sits at byte 32,
 * and private fields are read and written by byte offset through F and S. Results are checked on
 * the simulated window's invalidation count, timers, messages, tooltips, fonts and rectangles. The
 * registry object, runtime class checks and message map lookups are covered too. Shared static
 * state a test changes, such as the last beep, message box text, opened link, registry class or
 * capture, is reset before it ends.
 */
using System;
using System.Linq;
using ATL;
using Xunit;
using static Atl;
using static Module1;
using static User32;

public unsafe class ControlsTests
{
	/// <summary>
	/// Win creates a simulated window at the origin with the given parent, text and size, and
	/// returns its handle. W looks up that window's recorded state.
	/// </summary>
	static int Win(int parent = 0, string text = "", int w = 100, int h = 20) => CreateWindowExW(0, "", text, 0x10000000, 0, 0, w, h, parent, 0);
	static Window W(int h) => Handles.Get<Window>(h);
	static int F(void* p, int o) => *(int*)((byte*)p + o);
	static void S(void* p, int o, int v) => *(int*)((byte*)p + o) = v;
	static (int, int, int, int) R(tagRECT r) => (r.left, r.top, r.right, r.bottom);
	/// <summary>
	/// Ctl allocates a zeroed control of the given size and stores the window handle at byte 32,
	/// where the wrappers read it.
	/// </summary>
	static byte* Ctl(Native n, int size, int h) { byte* p = n.Zeroed(size); S(p, 32, h); return p; }

	[Fact]
	public void HoverButtonFlagsTooltipAndRelay()
	{
		using var n = new Native();
		int h = Win();
		var b = (CHoverButton*)Ctl(n, 320, h);
		HoverButtonOnMouseHover(b, 0, 0);
		// Hover sets the flag at 160 and redraws once. Left button down then clears 160, sets 184
		// and turns tooltips off.
		Assert.Equal((1, 0, 1), (F(b, 160), F(b, 184), W(h).Invalidations));
		HoverButtonOnLButtonDown(b);
		Assert.Equal((0, 1, false), (F(b, 160), F(b, 184), W(h).ToolTipsEnabled));
		S(b, 180, 1);
		EnableWindow(h, 0);
		HoverButtonOnMouseLeave(b, 0, 0);
		// Leaving while the window is disabled still redraws but keeps both flags. Once it is
		// enabled, leaving clears 180 and 184.
		Assert.Equal((1, 1, 2), (F(b, 180), F(b, 184), W(h).Invalidations));
		EnableWindow(h, 1);
		HoverButtonOnMouseLeave(b, 0, 0);
		Assert.Equal((0, 0, 3), (F(b, 180), F(b, 184), W(h).Invalidations));
		S(b, 180, 1);
		HoverButtonOnLButtonUp(b);
		// Button up clears all three flags, turns tooltips back on and redraws.
		Assert.Equal((0, 0, 0, true, 4), (F(b, 160), F(b, 180), F(b, 184), W(h).ToolTipsEnabled, W(h).Invalidations));
		var msg = n.New<tagMSG>();
		HoverButtonPreTranslateMessage(b, msg);
		HoverButtonPreTranslateMessage(b, msg);
		Window tip = W(F(b, 224));
		// The first PreTranslateMessage creates the tooltip window, parented to the button, with
		// its handle at 224 and the object at byte 192. Every call relays the message, so two
		// calls give 2. The tooltip starts inactive.
		Assert.Equal(("tooltips_class32", h, 2, false, (IntPtr)((byte*)b + 192)), (tip.ClassName, tip.Parent, tip.Relayed, tip.Active, tip.Object));
		HoverButtonActivateTooltip(b, 1);
		// Activating does nothing while the tooltip has no tools. Once a tool exists, the same
		// call turns it on.
		Assert.False(tip.Active);
		tip.Tools.Add((h, 1));
		HoverButtonActivateTooltip(b, 1);
		Assert.True(tip.Active);
	}

	[Fact]
	public void BmpButtonBitmapsBordersAndStates()
	{
		using var n = new Native();
		int h = Win();
		var b = (CBmpButton*)Ctl(n, 196, h);
		LoadBitmaps(b, 1, 2, 3, 4);
		int first = F(b, 132);
		LoadBitmaps(b, 5, 6, 7, 0);
		// A zero fourth id makes LoadBitmaps leave the earlier set in place. A full set replaces
		// all four handles and deletes the old ones.
		Assert.Equal(first, F(b, 132));
		LoadBitmaps(b, 5, 6, 7, 8);
		Assert.Null(Handles.Get<GdiObject>(first));
		Assert.All(new[] { 132, 140, 148, 156 }, o => Assert.NotNull(Handles.Get<GdiObject>(F(b, o))));
		SetBorderWidths(b, 1, 2, 3, 4);
		Assert.Equal((1, 2, 3, 4), (F(b, 180), F(b, 184), F(b, 188), F(b, 192)));
		OnBmpButtonMouseMove(b, 0, default);
		OnBmpButtonMouseMove(b, 0, default);
		// Mouse move sets state 2 at 160 but redraws only when the state changes, so two moves
		// give one invalidation.
		Assert.Equal((2, 1), (F(b, 160), W(h).Invalidations));
		OnBmpButtonLButtonDown(b, 0, default);
		Assert.Equal((1, 2), (F(b, 160), W(h).Invalidations));
		OnBmpButtonMouseLeave(b, 0, 0);
		// Button down sets state 1 and leave sets 0, each redrawing. EraseBkgnd returns 1.
		Assert.Equal((0, 3, 1), (F(b, 160), W(h).Invalidations, OnBmpButtonEraseBkgnd(b, null)));
	}

	[Fact]
	public void EditWithButtonPlacesButtonAndNotifies()
	{
		using var n = new Native();
		int parent = Win(0, "", 400, 300), owner = Win(), h = Win(parent);
		var e = (CEditWithButton*)Ctl(n, 200, h);
		EditWithButtonPreSubclassWindow(e);
		// For a 100 x 20 window the button is a square as wide as the height: the button rect at
		// 176 is 80..100 and the edit rect is 0..80.
		Assert.Equal(((80, 0, 100, 20), (0, 0, 80, 20)), (R(*(tagRECT*)((byte*)e + 176)), R(W(h).EditRect)));
		SetButtonClickedMessageId(e, 0x8001);
		var inside = new CPoint { x = 85, y = 5 };
		EditWithButtonOnLButtonUp(e, 0, inside);
		// With empty text and ExistsAlways off there is no button, so a click at x = 85 posts
		// nothing.
		Assert.Empty(W(parent).Messages);
		SetButtonExistsAlways(e, 1);
		EditWithButtonOnLButtonUp(e, 0, inside);
		Assert.Equal(0x8001u, W(parent).Messages.Single().Message);
		SetButtonExistsAlways(e, 0);
		W(h).Text = "x";
		S(e, 92, owner);
		EditWithButtonOnLButtonUp(e, 0, inside);
		EditWithButtonOnLButtonUp(e, 0, new CPoint { x = 5, y = 5 });
		// With text present, the click goes to the owner stored at 92 instead of the parent. A
		// click at x = 5, outside the button, sends nothing.
		Assert.Equal((1, 0x8001u), (W(parent).Messages.Count, W(owner).Messages.Single().Message));
		W(h).WindowRect.right = 60;
		EditWithButtonOnSize(e, 0, 60, 20);
		// Resizing to width 60 moves the 20-wide button to 40..60.
		Assert.Equal((40, 0, 60, 20), R(*(tagRECT*)((byte*)e + 176)));
		W(h).WindowRect.bottom = 30;
		Assert.Equal(0, EditWithButtonOnCreate(e, null));
		// With height 30 the button becomes 30 wide, leaving the edit rect 0..30.
		Assert.Equal((0, 0, 30, 30), R(W(h).EditRect));
		EditWithButtonOnChar(e, 'a', 1, 0);
		// Typing a character redraws with erase.
		Assert.Equal((1, 1), (W(h).Invalidations, W(h).LastErase));
	}

	[Fact]
	public void HyperLinkColoursFontsCursorAndClick()
	{
		using var n = new Native();
		int h = Win(0, "Click here"), tip = Win();
		var l = (CHyperLink*)Ctl(n, 348, h);
		SetColours(l, 0xFF, 0xFF00, 0xFFFFFFFF);
		// An all-ones hover colour is replaced by a fixed default. The link and visited colours
		// are kept as given.
		Assert.Equal((0xFFu, 0xFF00u, 0xD77800u), (GetLinkColour(l), GetVisitedColour(l), GetHoverColour(l)));
		CreateFont((CFont*)((byte*)l + 160), -20, 0, 0, 0, 400, 0, 1, 0, 0, 0, 0, 0, 0, null);
		CreateFont((CFont*)((byte*)l + 168), -20, 0, 0, 0, 400, 0, 0, 0, 0, 0, 0, 0, 0, null);
		SetUnderline(l, 1);
		// The font at 160, whose handle is at 164, is the underlined one. SetUnderline(1) puts
		// that handle on the window.
		Assert.Equal(F(l, 164), W(h).Font);
		SetAutoSize(l, 1);
		Assert.Equal((0, 0, 100, 20), R(W(h).WindowRect));
		SetLinkCursor(l, null);
		Assert.Equal((IntPtr)LoadCursorW(null, (char*)32649), (IntPtr)GetLinkCursor(l));
		var cursor = SetCursor(null);
		Assert.Equal(1, HyperLinkOnSetCursor(l, null, 0, 0));
		// A null cursor makes SetLinkCursor load system cursor 32649. OnSetCursor makes it current
		// and returns 1.
		Assert.True(SetCursor(cursor) == GetLinkCursor(l));
		S(l, 148, -1);
		S(l, 344, 7);
		SetWindowFont((CWnd*)l, (CFont*)((byte*)l + 168), 0);
		HyperLinkOnMouseMove(l, 0, default);
		// With 344 as the timer id, a mouse move while not hovering sets 140, switches to the
		// underlined font and starts timer 7 at 100 ms.
		Assert.Equal((1, F(l, 164), 100u), (F(l, 140), W(h).Font, W(h).Timers[7]));
		HyperLinkOnDestroy(l);
		Assert.Empty(W(h).Timers);
		MakeCString((CStringT*)((byte*)l + 156), "https://host.test/");
		HyperLinkOnClicked(l);
		// Clicking opens the link through the shell, marks it visited and clears the hover flag.
		Assert.Equal(("https://host.test/", 1, 0), (Shell32.LastOpened, GetVisited(l), F(l, 140)));
		S(l, 216, tip);
		HyperLinkPreTranslateMessage(l, n.New<tagMSG>());
		// PreTranslateMessage relays to the tooltip whose handle is at 216.
		Assert.Equal(1, W(tip).Relayed);
		SetVisited(l, 0);
		Assert.Equal(0, GetVisited(l));
		ReleaseCString((CStringT*)((byte*)l + 156));
		Shell32.LastOpened = null;
	}

	[Fact]
	public void HyperLinkKeepsStateWhereNothingChangesAndReportsFailedOpen()
	{
		using var n = new Native();
		int h = Win(0, "abc");
		var l = (CHyperLink*)Ctl(n, 348, h);
		SetAutoSize(l, 0);
		SetUnderline(l, 0);
		SetLinkCursor(l, (HICON__*)5);
		// Turning autosize and underline off leaves the window unchanged. The given cursor is
		// stored at 176.
		Assert.Equal(((0, 0, 100, 20), 0, 0, 5), (R(W(h).WindowRect), W(h).Font, W(h).Invalidations, F(l, 176)));
		S(l, 140, 1);
		HyperLinkOnMouseMove(l, 0, default);
		// When already hovering, a mouse move neither redraws nor starts a timer.
		Assert.Equal((0, 0), (W(h).Invalidations, W(h).Timers.Count));
		S(l, 176, 0);
		// With no cursor at 176, OnSetCursor returns 0.
		Assert.Equal(0, HyperLinkOnSetCursor(l, null, 0, 0));
		S(l, 144, 1);
		MakeCString((CStringT*)((byte*)l + 156), "nowhere:x");
		HyperLinkOnClicked(l);
		// A failed open beeps with 48, keeps visited at 0 and shows a message naming the link and
		// saying it was not found.
		Assert.Equal((48u, 0, 0), (LastBeep, GetVisited(l), F(l, 140)));
		Assert.Contains("nowhere:x", MessageBoxHost.LastText);
		Assert.Contains("not found", MessageBoxHost.LastText);
		ReleaseCString((CStringT*)((byte*)l + 156));
		(LastBeep, MessageBoxHost.LastText) = (0, null);
	}

	[Fact]
	public void RegistryWritesQueriesAndDeletes()
	{
		using var n = new Native();
		var r = (CARRegistry*)CreateRegistryObject();
		char* name = n.Str("h5.value");
		byte* data = n.Zeroed(5);
		// A new registry object has 0 at 28 and a nonzero field at 16.
		Assert.Equal((0, true), (F(r, 28), F(r, 16) != 0));
		Assert.Equal(1, WriteValue(r, name, n.Str("abc")));
		// A string write records 0 at 4, type 1 at 8 and size 4 at 12. ValueExists then resets 8
		// and 12 to 0.
		Assert.Equal((0, 1, 4), (F(r, 4), F(r, 8), F(r, 12)));
		Assert.Equal((1, 0, 0), (ValueExists(r, name), F(r, 8), F(r, 12)));
		Assert.Equal(1, WriteValue(r, name, data, 5));
		Assert.Equal((3, 5), (F(r, 8), F(r, 12)));
		S(r, 28, 1);
		// With 28 set, both writes return 0 and leave the recorded type and size of the last
		// write.
		Assert.Equal((0, 0), (WriteValue(r, name, n.Str("x")), WriteValue(r, name, data, 1)));
		Assert.Equal((3, 5), (F(r, 8), F(r, 12)));
		Assert.Equal(1, DeleteValue(r, name));
		Assert.Equal((0, 2), (ValueExists(r, name), F(r, 4)));
		// Deleting a missing value returns 0 and leaves the 2 that the first lookup after deletion
		// stored at 4.
		Assert.Equal((0, 2), (DeleteValue(r, name), F(r, 4)));
		delete(r);
	}

	[Fact]
	public void RegistryClassCreatesAndRefusesUnrelatedClasses()
	{
		CRuntimeClass* c = GetRegistryClass(), saved = RegistryClassInUse;
		// The class creates objects 40 bytes in size, and a created object has field 16 set just
		// as a new registry object does.
		Assert.Equal(("CARRegistry", 40), (new string(c->m_lpszClassName), c->m_nObjectSize));
		var r = ((delegate*<CObject*>)c->m_pfnCreateObject)();
		Assert.NotEqual(0, F(r, 16));
		delete(r);
		var derived = new CRuntimeClass { m_pBaseClass = c };
		Assert.Equal(1, SetRuntimeClassIfDerived(&derived));
		Assert.True(RegistryClassInUse == &derived);
		Assert.Equal(0, SetRuntimeClassIfDerived(GetEditWithButtonClass()));
		Assert.True(RegistryClassInUse == &derived);
		Assert.Equal(1, SetRuntimeClassIfDerived(null));
		// A class whose base is the registry class is accepted, an unrelated class is refused with
		// the current class kept, and null is accepted and clears it.
		Assert.True(RegistryClassInUse == null);
		RegistryClassInUse = saved;
	}

	[Fact]
	public void CoolButtonBarButtonsBitmapsAndTools()
	{
		using var n = new Native();
		int h = Win(), tip = Win();
		byte* b = Ctl(n, 3048, h);
		var bar = (CCoolButtonBar*)b;
		var data = (_COOLBUTTONBAR_DATA*)n.Zeroed(3 * 28);
		int* ids = (int*)n.Zeroed(16);
		for (int i = 0; i < 4; i++)
			(ids[i], data[i % 3].nCommandID) = (i + 1, 10 + i % 3);
		InitializeButtons(bar, 3, data, ids, null);
		// After init, 132 reads 3, and 168 and 196 hold ids 11 and 12, 28 bytes apart like the
		// entries. 2992 and 2996 start at -1.
		Assert.Equal((3, 11, 12, -1, -1), (F(b, 132), F(b, 168), F(b, 196), F(b, 2992), F(b, 2996)));
		var size = n.New<CSize>();
		GetBitmapSize(bar, size);
		Assert.Equal((16, 16), (size->cx, size->cy));
		string Enabled() => $"{F(b, 136)}{F(b, 164)}{F(b, 192)}";
		EnableButton(bar, 11, 1);
		// Enabling id 11 sets only the middle flag of 136, 164 and 192, and the last argument 1
		// asks for a redraw.
		Assert.Equal(("010", 1), (Enabled(), W(h).Invalidations));
		DisableButton(bar, 11, 0);
		EnableAllButtons(bar, 0);
		Assert.Equal(("111", 1), (Enabled(), W(h).Invalidations));
		DisableAllButtons(bar, 1);
		// Calls with 0 as the last argument do not redraw. DisableAllButtons with 1 does.
		Assert.Equal(("000", 2), (Enabled(), W(h).Invalidations));
		SetNotifyWindow(bar, (HWND__*)h, 0x8002);
		Assert.Equal((h, 0x8002), (F(b, 3000), F(b, 3004)));
		ReloadBitmaps(bar, 0, 0);
		S(b, 3012, (int)Ctl(n, 128, tip));
		ReloadBitmaps(bar, 0, 0);
		ReloadBitmaps(bar, 0, 0);
		// Before a tooltip control is set at 3012, ReloadBitmaps adds no tools. Once it is set,
		// each button gets one tool with id 100 plus its command id, and a repeat call adds no
		// duplicates.
		Assert.Equal(new[] { (h, 110u), (h, 111u), (h, 112u) }, W(tip).Tools);
		Assert.Equal(1, CoolButtonBarOnEraseBkgnd(bar, null));
		CoolButtonBarPostNcDestroy(bar);
		// PostNcDestroy clears the window handle at 32.
		Assert.Equal(0, F(b, 32));
	}

	[Fact]
	public void MessageMapsRouteToTheHandlers()
	{
		using var n = new Native();
		int h = Win();
		byte* p = Ctl(n, 3048, h);
		// Looks up a message in a map and returns the handler stored in its entry.
		void* Pfn(AFX_MSGMAP* map, uint message) => Mfc.FindMessageEntry(map, message, 0, 0)->pfn;
		// One block serves every handler. 176 is set so the hyperlink finds a cursor and returns
		// 1. The edit's size handler runs later and overwrites 176 with its button's left edge.
		S(p, 176, 5);
		Assert.Equal(1, ((delegate*<CHyperLink*, CWnd*, uint, uint, int>)Pfn(GetHyperLinkMessageMap(null), 0x20))((CHyperLink*)p, null, 0, 0));
		((delegate*<CHoverButton*, int>)Pfn(HoverButtonGetMessageMap(null), 0x201))((CHoverButton*)p);
		Assert.Equal(1, F(p, 184));
		((delegate*<CBmpButton*, uint, CPoint, void>)Pfn(GetBmpButtonMessageMap(null), 0x200))((CBmpButton*)p, 0, default);
		((delegate*<CEditWithButton*, uint, int, int, void>)Pfn(GetEditWithButtonMessageMap(null), 5))((CEditWithButton*)p, 0, 0, 0);
		((delegate*<CCoolButtonBar*, uint, int, int>)Pfn(GetCoolButtonBarMessageMap(null), 0x15))((CCoolButtonBar*)p, 0, 0);
		// The bitmap handler set state 2, the edit handler put 80 at 176 for the 100 x 20 window,
		// and the bar's handler set 3044.
		Assert.Equal((2, 80, 1), (F(p, 160), F(p, 176), F(p, 3044)));
		Assert.Equal("CHoverButton", new string(GetRuntimeClassInfo()->m_lpszClassName));
	}

	[Fact]
	public void WindowGdiAndMenuWrappers()
	{
		using var n = new Native();
		int parent = Win(0, "", 400, 300), h = CreateWindowExW(0, "", "", 0, 10, 20, 100, 50, parent, 0), t = Win();
		var w = (CWnd*)Ctl(n, 128, h);
		var r = n.New<CRect>();
		var p = n.New<tagPOINT>();
		*p = new tagPOINT { x = 15, y = 25 };
		WindowScreenToClient(w, p);
		GetWindowRectangle(w, (tagRECT*)r);
		DeflateRect(r, 1, 2);
		// The child sits at (10, 20) in a parent at the origin, so point (15, 25) becomes (5, 5).
		// Its rect (10, 20, 110, 70) deflated by 1 and 2 is (11, 22, 109, 68), giving width 98 and
		// height 46.
		Assert.Equal((parent, 5, 5, 98, 46, 11, 22), (F(GetParentWindow(w), 32), p->x, p->y, RectWidth(r), RectHeight(r), r->left, r->top));
		WndGetClientRect(w, (tagRECT*)r);
		DisableControlWindow(w);
		Assert.Equal((100, 50, false), (r->right, r->bottom, W(h).Enabled));
		EnableControlWindow(w);
		SetTimer(h, 3, 50, null);
		// The first kill finds timer 3 and returns 1. The second returns 0.
		Assert.Equal((1, 0, true), (KillWindowTimer(w, 3), KillWindowTimer(w, 3), W(h).Enabled));
		var f = (CFont*)n.Zeroed(8);
		var lf = n.New<tagLOGFONTW>();
		CreateFont(f, -12, 0, 0, 0, 700, 0, 0, 0, 0, 0, 0, 0, 0, null);
		SetWindowFont(w, f, 0);
		GetLogFont(GetWindowFont(w), lf);
		Assert.Equal((-12, 700), (lf->lfHeight, lf->lfWeight));
		CDC* dc = GetWindowDeviceContext(w), mem = (CDC*)n.Zeroed(16);
		CBitmap* a = (CBitmap*)n.Zeroed(8), b = (CBitmap*)n.Zeroed(8);
		var bm = n.New<tagBITMAP>();
		// & evaluates all three calls and is 1 only if each returns 1.
		Assert.Equal(1, DCCreateCompatibleDC(mem, dc) & LoadBitmap(a, 9) & LoadBitmap(b, 10));
		DCSelectBitmap(mem, a);
		// Selecting b returns a, the bitmap it replaces.
		Assert.True(DCSelectBitmap(mem, b) == a);
		// BitmapGetBitmap returns 24 for bitmap 9 and fills in a width of 16.
		Assert.Equal((24, 16), (BitmapGetBitmap(a, bm), bm->bmWidth));
		var tm = n.New<tagTEXTMETRICW>();
		SelectObject(F(mem, 4), F(f, 4));
		S(mem, 8, F(dc, 4));
		DcGetOutputTextMetrics(mem, tm);
		int output = tm->tmHeight;
		DcGetTextMetrics(mem, tm);
		// The handle at 4 has the 12-high font selected, and output metrics report 12. Plain
		// metrics read the window DC put at 8 and report 16.
		Assert.Equal((12, 16), (output, tm->tmHeight));
		// The second release of the same DC returns 0.
		Assert.Equal((1, 1, 1, 0), (DCBitBlt(dc, 0, 0, 8, 8, mem, 0, 0, 0xCC0020), DcStretchBlt(dc, 0, 0, 8, 8, mem, 0, 0, 4, 4, 0xCC0020), ReleaseWindowDC(w, dc), ReleaseWindowDC(w, dc)));
		var icon = LoadIconW(null, 1);
		Wnd_SetIcon(w, icon, 1);
		// SetIcon returns the icon it replaces.
		Assert.True(Wnd_SetIcon(w, null, 1) == icon);
		var m = Wnd_GetSystemMenu(w, 0);
		CMenu_AppendMenu(m, 0, 100, n.Str("About"));
		CMenu_CheckMenuItem(m, 100, 8);
		// After the append the system menu holds 8 items, the new one at position 7, and the check
		// state reads back as 8.
		Assert.Equal((8, 100u, 8u), (CMenu_GetMenuItemCount(m), CMenu_GetMenuItemID(m, 7), GetMenuItemState(m, 100, 0)));
		var tip = (CToolTipCtrl*)Ctl(n, 128, t);
		ToolTipActivate(tip, 1);
		ToolTipRelayEvent(tip, null);
		Assert.Equal((0, true, 1), (ToolTipGetToolCount(tip), W(t).Active, W(t).Relayed));
		var c = (Gdiplus.Color*)n.Zeroed(4);
		ConstructColor(c, 1, 2, 3, 4);
		// The four bytes pack as alpha, red, green, blue from the high byte down, so GetA returns
		// 1.
		Assert.Equal((0x01020304, (byte)1), (F(c, 0), GetA(c)));
	}

	[Fact]
	public void MenusPensFontsCaptureAndIcons()
	{
		using var n = new Native();
		int h = Win(), other = Win();
		var w = (CWnd*)Ctl(n, 128, h);
		CMenu* menu = (CMenu*)n.Zeroed(8), sub = (CMenu*)n.Zeroed(8);
		Assert.Equal(1, CMenu_LoadMenu(menu, 7) & CMenu_LoadMenu(sub, 8));
		CMenu_AppendMenu(menu, 0x10, (uint)F(sub, 4), n.Str("File"));
		CMenu_AppendMenu(sub, 0, 200, n.Str("Open"));
		Assert.True(CMenu_GetSubMenu(menu, 0) == sub);
		Assert.Equal(1, CMenu_ModifyMenu(menu, 200, 0, 201, n.Str("Close")));
		// Flags 0x10 append the sub handle as a submenu. ModifyMenu by command 200 finds the item
		// inside it and renames it to 201, so a second try for 200 fails with 0.
		Assert.Equal((201u, 0x110u, 0), (CMenu_GetMenuItemID(sub, 0), GetMenuItemState(menu, 0, 0x400), CMenu_ModifyMenu(menu, 200, 0, 202, null)));
		var pen = (CPen*)n.Zeroed(8);
		int* logPen = (int*)n.Zeroed(16);
		CreatePenObject(pen, 2, 3, 0xFF);
		// GetGdiObject returns 16 and fills in the style, width and colour at ints 0, 1 and 3.
		Assert.Equal((16, 2, 3, 0xFF), (GetGdiObject((CGdiObject*)pen, 16, logPen), logPen[0], logPen[1], logPen[3]));
		var font = (CFont*)n.Zeroed(8);
		var lf = n.New<tagLOGFONTW>();
		lf->lfHeight = -20;
		Assert.Equal(1, CreateFontObjectIndirect(font, lf));
		// FontFromHandle returns the existing wrapper for the font's handle.
		Assert.True(FontFromHandle((HFONT__*)F(font, 4)) == font);
		SetWindowCapture((CWnd*)Ctl(n, 128, other));
		// SetWindowCapture returns a wrapper for the window that held capture before.
		Assert.Equal(other, F(SetWindowCapture(w), 32));
		SetCapture(null);
		CDC* dc = GetWindowDeviceContext(w);
		// DrawIcon succeeds for a loaded icon and returns 0 for a pen handle.
		Assert.Equal((1, 0), (DC_DrawIcon(dc, 0, 0, LoadIconW(null, 3)), DC_DrawIcon(dc, 0, 0, (HICON__*)F(pen, 4))));
		ReleaseWindowDC(w, dc);
	}

	[Fact]
	public void DialogControlWrappers()
	{
		using var n = new Native();
		int h = Win(), other = Win();
		byte* c = Ctl(n, 128, h);
		var cb = (CComboBox*)c;
		Assert.Equal((0, 1, 1), (ComboBox_AddString(cb, n.Str("a")), ComboBox_AddString(cb, n.Str("b")), ComboBox_SetCurSel(cb, 1)));
		// AddString returns the new index, and DeleteString returns how many items remain.
		Assert.Equal((1, 2, 1), (ComboBox_GetCurSel(cb), ComboBox_GetCount(cb), ComboBox_DeleteString(cb, 0)));
		ComboBox_ResetContent(cb);
		// ResetContent empties the list and clears the selection to -1.
		Assert.Equal((0, -1), (ComboBox_GetCount(cb), ComboBox_GetCurSel(cb)));
		SliderCtrl_SetPos((CSliderCtrl*)c, 40);
		SliderCtrl_SetTicFreq((CSliderCtrl*)c, 10);
		SpinButtonCtrl_SetRange32((CSpinButtonCtrl*)c, -5, 5);
		Assert.Equal((40, 10, -5, 5), (SliderCtrl_GetPos((CSliderCtrl*)c), W(h).TicFrequency, W(h).SpinLower, W(h).SpinUpper));
		Assert.Equal((0, 0), (TabCtrl_InsertItem((CTabCtrl*)c, 0, n.Str("One"), 0), TabCtrl_GetCurSel((CTabCtrl*)c)));
		CWnd_SetOwner((CWnd*)c, (CWnd*)Ctl(n, 128, other));
		Assert.Equal(other, F(c, 92));
		CWnd_SetOwner((CWnd*)c, null);
		WndSendMessage((CWnd*)c, 0x8003, 1, 2);
		// SetOwner writes the owner's handle at 92 and null clears it. SendMessage is recorded on
		// the window with its message and both parameters.
		Assert.Equal((0, "One", (0x8003u, 1u, 2, false)), (F(c, 92), W(h).Items.Single(), W(h).Messages.Single()));
	}

	[Fact]
	public void PointStatusAndFormatRules()
	{
		using var n = new Native();
		var p = n.New<CPoint>();
		// The low word 3 becomes x and the high word, read as signed, becomes y = -2.
		ConstructCPoint(p, unchecked((int)0xFFFE0003));
		var image = (Gdiplus.Image*)n.Zeroed(12);
		ImageSetStatus(image, Gdiplus.Status.GenericError);
		// After an error is stored, setting status 0 returns 0 but leaves the stored error 1 at
		// byte 8.
		Assert.Equal((3, -2, 0, 1), (p->x, p->y, (int)ImageSetStatus(image, 0), F(image, 8)));
		Gdiplus.GpStringFormat* native;
		GdipCreateStringFormat(4, 9, &native);
		var format = (Gdiplus.StringFormat*)n.Zeroed(16);
		*(int*)format = (int)native;
		StringFormat_Copy(format + 1, format);
		// The copy gets its own native format with the same first int 4, and its status at byte 12
		// is 0.
		Assert.Equal((4, 0), (**(int**)(format + 1), F(format, 12)));
		GdiplusDelete(native);
		// Each native format is deleted once, since the copy owns a separate one.
		GdiplusDelete(*(void**)(format + 1));
	}
}
