/*
 * Builds MFC runtime class records and message maps in native memory the first time they are asked
 * for, caches each pointer in a static field and returns that same pointer on later calls. Each
 * map pairs Windows messages with handlers defined elsewhere in Module1 and chains to a base map
 * through GetBaseMessageMap. The rest are helper steps those handlers and their classes call:
 * setting up hover button tooltips, placing the edit control's button, opening and sizing
 * hyperlinks, opening the registry root key, and filling the cool button bar's data and tooltips.
 */
using System;

// The program's own controls: runtime classes, message maps and the steps their handlers call.
internal unsafe partial class Module1
{
	internal static CRuntimeClass* RegistryClassInUse;
	/// <summary>
	/// Each pointer stays null until its accessor runs once.
	/// </summary>
	private static CRuntimeClass* hoverClass, editClass, registryClass;
	private static AFX_MSGMAP* hoverMap, bmpMap, editMap, linkMap, barMap;

	// A class made once in native memory; none has a base class here (CWnd and CObject are outside).
	private static CRuntimeClass* RuntimeClass(string name, int size, delegate*<CObject*> create)
	{
		var runtimeClass = (CRuntimeClass*)@new((uint)sizeof(CRuntimeClass));
		// The buffer holds name.Length + 1 bytes, so "CHoverButton" (12 characters) takes 13
		// bytes. Each UTF-16 character is narrowed to its low byte.
		var ansi = (sbyte*)@new((uint)name.Length + 1);
		// The loop runs one step past the name so that the last byte written is the terminating
		// zero.
		for (int i = 0; i <= name.Length; i++)
			ansi[i] = (sbyte)(i < name.Length ? name[i] : 0);
		*runtimeClass = new CRuntimeClass { m_lpszClassName = ansi, m_nObjectSize = size, m_wSchema = 0xFFFF, m_pfnCreateObject = create };
		return runtimeClass;
	}

	internal static CRuntimeClass* HoverButtonClass() => hoverClass != null ? hoverClass : hoverClass = RuntimeClass("CHoverButton", sizeof(CHoverButton), null);
	internal static CRuntimeClass* EditWithButtonClass() => editClass != null ? editClass : editClass = RuntimeClass("CEditWithButton", sizeof(CEditWithButton), null);
	/// <summary>
	/// Only the registry class gets a create function. The hover and edit classes pass null and so
	/// cannot be created through their runtime class.
	/// </summary>
	internal static CRuntimeClass* RegistryClass() => registryClass != null ? registryClass : registryClass = RuntimeClass("CARRegistry", sizeof(CARRegistry), &CreateRegistryObject);

	// A map of (message, handler's form, handler) entries ending with a zero entry, on the map of
	// the MFC base classes (CWnd, CDialog, CWinApp), which are outside.
	private static AFX_MSGMAP* MessageMap((uint Message, AfxSig Form)[] messages, params void*[] handlers)
	{
		// There is one more entry than messages, so four messages allocate five entries and the
		// fifth stays all zero as the terminator. Handlers are paired with messages by index, so
		// handlers needs at least as many items as messages.
		var entries = (AFX_MSGMAP_ENTRY*)@new((uint)(sizeof(AFX_MSGMAP_ENTRY) * (messages.Length + 1)));
		for (int i = 0; i <= messages.Length; i++)
			entries[i] = i < messages.Length ? new AFX_MSGMAP_ENTRY { nMessage = messages[i].Message, nSig = (int)messages[i].Form, pfn = handlers[i] } : default;
		var map = (AFX_MSGMAP*)@new((uint)sizeof(AFX_MSGMAP));
		*map = new AFX_MSGMAP { pfnGetBaseMap = (delegate*<AFX_MSGMAP*>)&GetBaseMessageMap, lpEntries = entries };
		return map;
	}

	// WM_MOUSEHOVER, WM_MOUSELEAVE, WM_LBUTTONDOWN, WM_LBUTTONUP.
	internal static AFX_MSGMAP* HoverButtonMessageMap() => hoverMap != null ? hoverMap : hoverMap = MessageMap(new[] { (0x2A1u, AfxSig.WParamLParam), (0x2A3u, AfxSig.WParamLParam), (0x201u, AfxSig.Int), (0x202u, AfxSig.Int) },
		(delegate*<CHoverButton*, uint, int, int>)&HoverButtonOnMouseHover, (delegate*<CHoverButton*, uint, int, int>)&HoverButtonOnMouseLeave,
		(delegate*<CHoverButton*, int>)&HoverButtonOnLButtonDown, (delegate*<CHoverButton*, int>)&HoverButtonOnLButtonUp);

	// WM_MOUSEMOVE, WM_LBUTTONDOWN, WM_MOUSELEAVE, WM_ERASEBKGND.
	internal static AFX_MSGMAP* BmpButtonMessageMap() => bmpMap != null ? bmpMap : bmpMap = MessageMap(new[] { (0x200u, AfxSig.FlagsPoint), (0x201u, AfxSig.FlagsPoint), (0x2A3u, AfxSig.WParamLParam), (0x14u, AfxSig.Dc) },
		(delegate*<CBmpButton*, uint, CPoint, void>)&OnBmpButtonMouseMove, (delegate*<CBmpButton*, uint, CPoint, void>)&OnBmpButtonLButtonDown,
		(delegate*<CBmpButton*, uint, int, int>)&OnBmpButtonMouseLeave, (delegate*<CBmpButton*, CDC*, int>)&OnBmpButtonEraseBkgnd);

	// WM_CHAR, WM_LBUTTONUP, WM_CREATE, WM_SIZE.
	internal static AFX_MSGMAP* EditWithButtonMessageMap() => editMap != null ? editMap : editMap = MessageMap(new[] { (0x102u, AfxSig.Char), (0x202u, AfxSig.FlagsPoint), (0x1u, AfxSig.Create), (0x5u, AfxSig.Size) },
		(delegate*<CEditWithButton*, uint, uint, uint, void>)&EditWithButtonOnChar, (delegate*<CEditWithButton*, uint, CPoint, void>)&EditWithButtonOnLButtonUp,
		(delegate*<CEditWithButton*, tagCREATESTRUCTW*, int>)&EditWithButtonOnCreate, (delegate*<CEditWithButton*, uint, int, int, void>)&EditWithButtonOnSize);

	// WM_MOUSEMOVE, WM_SETCURSOR, WM_DESTROY, and BN_CLICKED (code 0) reflected: WM_REFLECT_BASE + WM_COMMAND.
	internal static AFX_MSGMAP* HyperLinkMessageMap() => linkMap != null ? linkMap : linkMap = MessageMap(new[] { (0x200u, AfxSig.FlagsPoint), (0x20u, AfxSig.SetCursor), (0x2u, AfxSig.Int), (0xBC00u + 0x111u, AfxSig.Void) },
		(delegate*<CHyperLink*, uint, CPoint, void>)&HyperLinkOnMouseMove, (delegate*<CHyperLink*, CWnd*, uint, uint, int>)&HyperLinkOnSetCursor,
		(delegate*<CHyperLink*, int>)&HyperLinkOnDestroy, (delegate*<CHyperLink*, void>)&HyperLinkOnClicked);

	// WM_ERASEBKGND, and the reload on WM_SYSCOLORCHANGE.
	internal static AFX_MSGMAP* CoolButtonBarMessageMap() => barMap != null ? barMap : barMap = MessageMap(new[] { (0x14u, AfxSig.Dc), (0x15u, AfxSig.WParamLParam) },
		(delegate*<CCoolButtonBar*, CDC*, int>)&CoolButtonBarOnEraseBkgnd, (delegate*<CCoolButtonBar*, uint, int, int>)&ReloadBitmaps);

	// The tooltip (CToolTipCtrl at +192, its HWND at +224) is made inactive and without tools.
	internal static void HoverButtonInitToolTip(CHoverButton* self)
	{
		// HoverButtonPreTranslateMessage calls this on every message, so the tooltip is created
		// only while its HWND at +224 is still zero. The activate message (1025) is sent only if
		// Create succeeded.
		if (GetField(self, 224) == 0 && ToolTipCtrl_Create((CToolTipCtrl*)At(self, 192), (CWnd*)self, 0u) != 0)
			SendMessageW(GetField(self, 224), 1025u, 0u, 0);
	}

	internal static void EditWithButtonPlaceButton(CEditWithButton* self)
	{
		tagRECT client = default;
		GetClientRect(GetField(self, WindowHandleOffset), &client);
		var button = (tagRECT*)At(self, EditButtonRectOffset);
		*button = client;
		// The button takes a square strip at the right edge, as wide as the client height. A
		// client rect of 0,0,200,20 gives a button spanning 180 to 200 and an edit rect ending at
		// 180.
		button->left = client.right = client.right - (client.bottom - client.top);
		// Narrowing the edit rect keeps typed text from running under the button.
		SetEditRect((CEdit*)self, &client);
	}

	/// <summary>
	/// The ShellExecuteW result is returned as an int. A value of 32 or less means failure, and
	/// HyperLinkReportError turns those codes into text.
	/// </summary>
	internal static int HyperLinkGotoURL(CHyperLink* self, char* url, int showCmd) => (int)ShellExecuteW(null, null, url, null, null, showCmd);

	internal static void HyperLinkReportError(CHyperLink* self, int error)
	{
		string reason = error switch
		{
			0 => "The system is out of memory or resources.",
			2 => "The file was not found.",
			3 => "The path was not found.",
			5 => "Access was denied.",
			8 => "There was not enough memory.",
			11 => "The program file is invalid.",
			26 => "A sharing violation occurred.",
			27 => "The file association is incomplete.",
			28 or 29 or 30 => "The DDE transaction failed.",
			31 => "No program is associated with this file type.",
			32 => "A library was not found.",
			_ => "Unknown error " + error + ".",
		};
		// The text names the URL stored at HyperLinkUrlOffset. 0x30 shows the box with a warning
		// icon and a single OK button.
		fixed (char* text = "Unable to open hyperlink:\n\n" + new string(CSimpleStringT_GetString((ATL.CSimpleStringT*)At(self, HyperLinkUrlOffset))) + "\n\n" + reason)
			AfxMessageBox(text, 0x30u, 0u);
	}

	/// <summary>
	/// 32649 is the standard hand cursor. Passing a null instance loads the system cursor rather
	/// than one from a module.
	/// </summary>
	internal static void HyperLinkSetDefaultCursor(CHyperLink* self) => SetField(self, HyperLinkCursorOffset, (int)LoadCursorW(null, (char*)32649));

	// Only with auto-size set: width = characters * average width, height = the font's height;
	// the left and top stay.
	internal static void HyperLinkPositionWindow(CHyperLink* self)
	{
		if (GetField(self, HyperLinkAdjustToFitOffset) == 0)
			return;
		HDC__* dc = GetDC(WindowHandle(self));
		// The control's own font (WM_GETFONT) is selected first so that the metrics describe that
		// font and not the DC's default.
		User32.SelectObject((int)dc, SendMessageW(WindowHandle(self), WmGetFont, 0u, 0));
		tagTEXTMETRICW metrics;
		GetTextMetricsW(dc, &metrics);
		ReleaseDC(WindowHandle(self), dc);
		// Flags 6 are SWP_NOMOVE and SWP_NOZORDER, so the 0,0 position is ignored. Ten characters
		// at an average width of 7 give a 70-pixel-wide window.
		SetWindowPos(WindowHandle(self), null, 0, 0, CWnd_GetWindowTextLength((CWnd*)self) * metrics.tmAveCharWidth, metrics.tmHeight, 6u);
	}

	// The application's root key is HKEY_CURRENT_USER\Software.
	internal static CARRegistry* ConstructRegistryObject(CARRegistry* self)
	{
		// Every 4-byte field is zeroed first, so the handles start empty before the key is opened.
		for (int i = 0; i < sizeof(CARRegistry); i += 4)
			SetField(self, i, 0);
		fixed (char* software = "Software")
			RegCreateKeyExW((HKEY__*)0x80000001u, software, (HKEY__**)At(self, RegistryAppRootOffset));
		return self;
	}

	internal static void DeleteRegistryObject(void* self) => delete(self);

	internal static void CoolButtonBarCopyButtonData(CCoolButtonBar* self, _COOLBUTTONBAR_DATA* data)
	{
		// At most 100 entries are copied, so a stored maximum of 120 still copies 100. The data
		// array must hold at least that many entries.
		int count = Math.Min(GetField(self, CoolBarMaxButtonsOffset), 100);
		for (int i = 0; i < count; i++)
			((_COOLBUTTONBAR_DATA*)At(self, CoolBarFirstButtonEnabledOffset))[i] = data[i];
	}

	// One tool per button, id = command + 100, on the bar's window.
	internal static void CoolButtonBarAddToolTips(CCoolButtonBar* self)
	{
		var tip = (CToolTipCtrl*)GetField(self, CoolBarToolTipOffset);
		// A null tooltip pointer means none was created, and no tools are added.
		if (tip == null)
			return;
		// The 12 ints (48 bytes) form a TOOLINFOW as laid out in a 32-bit build. Index 2 is the
		// owner window and index 3 is the tool id.
		int* toolInfo = stackalloc int[12];
		toolInfo[0] = 48;
		toolInfo[2] = GetField(self, WindowHandleOffset);
		for (int i = 0; i < GetField(self, CoolBarMaxButtonsOffset); i++)
		{
			// Each button's command is read at its own entry offset, so a command of 32771
			// registers tool id 32871.
			toolInfo[3] = GetField(self, CoolBarFirstButtonCommandOffset + i * CoolBarButtonEntrySize) + 100;
			// 1074 is TTM_ADDTOOLW. The same buffer is reused for each button, and only the id
			// changes between calls.
			SendMessageW(GetField(tip, WindowHandleOffset), 1074u, 0u, (int)toolInfo);
		}
	}
}
