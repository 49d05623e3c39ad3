// Stand-in for MFC's window plumbing: the module state, handle maps (FromHandle), Attach and
// DeleteObject, message maps (the base classes' root map and the lookup), the dialog's modal loop
// with default message processing, dialog creation and DDX, and the few CWnd, CDialog, CTabCtrl,
// CToolTipCtrl and CFileDialog members the program calls. Windows, GDI objects and menus are the
// user32 stand-in's.
global using static Mfc;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal static unsafe class Mfc
{
	private static byte* moduleState;
	private static AFX_MSGMAP* baseMap;
	private static int modalWindow;
	[ThreadStatic]
	private static tagMSG current;
	private static readonly Dictionary<int, IntPtr> wrappers = new Dictionary<int, IntPtr>();
	private static readonly Dictionary<int, int> brushes = new Dictionary<int, int>();

	private static byte* Allocate(int size)
	{
		byte* block = (byte*)Marshal.AllocHGlobal(size);
		for (int i = 0; i < size; i++)
			block[i] = 0;
		return block;
	}

	private static User32.Window WindowOf(void* wnd) => wnd == null ? null : Handles.Get<User32.Window>(*(int*)((byte*)wnd + 32));

	// The module state: the CWinApp* at +4, the instance handle at +8.
	internal static void* AfxGetModuleState()
	{
		if (moduleState == null)
		{
			moduleState = Allocate(16);
			*(int*)(moduleState + 8) = Handles.Add(new object());
		}
		return moduleState;
	}

	// The exception link's current exception is a managed one, released by the runtime.
	internal static void AfxTryCleanup()
	{
	}

	internal static HINSTANCE__* AfxFindResourceHandle(char* name, char* type) => *(HINSTANCE__**)((byte*)AfxGetModuleState() + 8);
	internal static HINSTANCE__* AfxFindResourceHandle(ushort name, uint type) => *(HINSTANCE__**)((byte*)AfxGetModuleState() + 8);

	// CWnd::Default: the default processing of the message being handled (there is none outside
	// the modal loop): SC_CLOSE posts WM_CLOSE, and WM_CLOSE ends the modal dialog.
	internal static int CWnd_Default(CWnd* self)
	{
		if (current.message == 0x112u && (current.wParam & 0xFFF0u) == 0xF060u)
			PostMessageW((HWND__*)current.hwnd, 0x10u, 0u, 0);
		else if (current.message == 0x10u && current.hwnd == modalWindow)
			modalWindow = 0;
		return 0;
	}

	internal static int CWnd_PreTranslateMessage(CWnd* self, tagMSG* msg) => 0;
	internal static int CDialog_PreTranslateMessage(CDialog* self, tagMSG* msg) => 0;

	// The map of the MFC classes the program's classes derive from (CWnd, CDialog, CWinApp): their
	// own handlers are outside, so it is empty, and it is the root (no base map).
	internal static AFX_MSGMAP* GetBaseMessageMap()
	{
		if (baseMap == null)
		{
			baseMap = (AFX_MSGMAP*)Allocate(sizeof(AFX_MSGMAP) + sizeof(AFX_MSGMAP_ENTRY));
			baseMap->lpEntries = (AFX_MSGMAP_ENTRY*)(baseMap + 1);
		}
		return baseMap;
	}

	// The entry for a message, searched as MFC searches: each map's entries up to the end entry,
	// along the base-map chain; a map without a base map is the root, which is not searched.
	internal static AFX_MSGMAP_ENTRY* FindMessageEntry(AFX_MSGMAP* map, uint message, uint code, uint id)
	{
		for (; map->pfnGetBaseMap != null; map = ((delegate*<AFX_MSGMAP*>)map->pfnGetBaseMap)())
			for (AFX_MSGMAP_ENTRY* entry = map->lpEntries; entry->nSig != 0; entry++)
				if (entry->nMessage == message && entry->nCode == code && id >= entry->nID && id <= entry->nLastID)
					return entry;
		return null;
	}

	// The dialog's modal loop: it takes the messages posted to the program's windows in the order they
	// were posted, writes each to standard output as "hwnd message wParam lParam" (the only trace of
	// what a screen would show) and hands the dialog's own to its window procedure. WM_CLOSE's default
	// processing ends it, with IDCANCEL.
	internal static int RunModalLoop(CWnd* dialog, AFX_MSGMAP* map)
	{
		int hWnd = *(int*)((byte*)dialog + 32);
		CWnd_ShowWindow(dialog, 5);
		SetActiveWindow((HWND__*)hWnd);
		tagMSG msg;
		for (modalWindow = hWnd; modalWindow == hWnd && GetMessageW(&msg, null, 0u, 0u) != 0;)
		{
			Console.WriteLine($"{msg.hwnd} {msg.message} {msg.wParam} {msg.lParam}");
			if (msg.hwnd == hWnd)
				WindowProc(dialog, map, msg);
		}
		return 2;
	}

	// WM_COMMAND goes to the entry of its notification code and control id, WM_NOTIFY to that of its
	// header's, both codes in 16 bits; a message with no entry gets the default processing.
	private static void WindowProc(CWnd* self, AFX_MSGMAP* map, tagMSG msg)
	{
		uint code = 0, id = 0;
		if (msg.message == 0x111u)
			(code, id) = (msg.wParam >> 16, msg.wParam & 0xFFFFu);
		else if (msg.message == 0x4Eu)
			(code, id) = (((tagNMHDR*)msg.lParam)->code & 0xFFFFu, ((tagNMHDR*)msg.lParam)->idFrom);
		tagMSG previous = current;
		current = msg;
		AFX_MSGMAP_ENTRY* entry = FindMessageEntry(map, msg.message, code, id);
		if (entry == null)
			CWnd_Default(self);
		else
			Call(self, (AfxSig)entry->nSig, entry->pfn, msg.wParam, msg.lParam);
		current = previous;
	}

	// The handler called in its form, with the message's parameters taken apart as Windows packs them
	// (WM_CTLCOLOR as the 16-bit message: the control's HWND in the low word, its kind in the high).
	private static void Call(CWnd* self, AfxSig form, void* pfn, uint wParam, int lParam)
	{
		uint low = (uint)lParam & 0xFFFFu, high = (uint)lParam >> 16;
		int result = 0;
		switch (form)
		{
			case AfxSig.Void: ((delegate*<CWnd*, void>)pfn)(self); break;
			case AfxSig.Int: ((delegate*<CWnd*, int>)pfn)(self); break;
			case AfxSig.Icon: ((delegate*<CWnd*, HICON__*>)pfn)(self); break;
			case AfxSig.WParamLParam: ((delegate*<CWnd*, uint, int, int>)pfn)(self, wParam, lParam); break;
			case AfxSig.Dc: ((delegate*<CWnd*, CDC*, int>)pfn)(self, CDC_FromHandle((HDC__*)wParam)); break;
			case AfxSig.SysCommand: ((delegate*<CWnd*, uint, int, void>)pfn)(self, wParam, lParam); break;
			case AfxSig.MinMaxInfo: ((delegate*<CWnd*, tagMINMAXINFO*, void>)pfn)(self, (tagMINMAXINFO*)lParam); break;
			case AfxSig.Notify: ((delegate*<CWnd*, tagNMHDR*, int*, void>)pfn)(self, (tagNMHDR*)lParam, &result); break;
			case AfxSig.CtlColor: ((delegate*<CWnd*, CDC*, CWnd*, uint, HBRUSH__*>)pfn)(self, CDC_FromHandle((HDC__*)wParam), CWnd_FromHandle((HWND__*)low), high); break;
			case AfxSig.DrawItem: ((delegate*<CWnd*, int, tagDRAWITEMSTRUCT*, void>)pfn)(self, (int)wParam, (tagDRAWITEMSTRUCT*)lParam); break;
			case AfxSig.FlagsPoint: ((delegate*<CWnd*, uint, CPoint, void>)pfn)(self, wParam, new CPoint { x = (short)low, y = (short)high }); break;
			case AfxSig.Size: ((delegate*<CWnd*, uint, int, int, void>)pfn)(self, wParam, (int)low, (int)high); break;
			case AfxSig.Char: ((delegate*<CWnd*, uint, uint, uint, void>)pfn)(self, wParam, low, high); break;
			case AfxSig.Create: ((delegate*<CWnd*, tagCREATESTRUCTW*, int>)pfn)(self, (tagCREATESTRUCTW*)lParam); break;
			case AfxSig.SetCursor: ((delegate*<CWnd*, CWnd*, uint, uint, int>)pfn)(self, CWnd_FromHandle((HWND__*)wParam), low, high); break;
		}
	}

	// One wrapper object per handle: the object attached to it, else a wrapper of that size made once.
	private static void* Wrapper(int handle, int size, int offset)
	{
		if (handle == 0)
			return null;
		lock (wrappers)
		{
			if (!wrappers.TryGetValue(handle, out IntPtr wrapper))
			{
				wrapper = (IntPtr)Allocate(size);
				*(int*)((byte*)wrapper + offset) = handle;
				wrappers[handle] = wrapper;
			}
			return (void*)wrapper;
		}
	}

	private static void Attach(int handle, void* wrapper)
	{
		lock (wrappers)
			wrappers[handle] = (IntPtr)wrapper;
	}

	internal static CWnd* CWnd_FromHandle(HWND__* hWnd)
	{
		User32.Window window = Handles.Get<User32.Window>((int)hWnd);
		return window == null ? null : window.Object != IntPtr.Zero ? (CWnd*)window.Object : (CWnd*)Wrapper((int)hWnd, 128, 32);
	}

	internal static CDC* CDC_FromHandle(HDC__* hdc)
	{
		CDC* dc = (CDC*)Wrapper((int)hdc, 16, 4);
		if (dc != null)
			*(int*)((byte*)dc + 8) = (int)hdc;
		return dc;
	}

	internal static CGdiObject* CGdiObject_FromHandle(void* handle) => (CGdiObject*)Wrapper((int)handle, 8, 4);
	internal static CMenu* CMenu_FromHandle(HMENU__* menu) => (CMenu*)Wrapper((int)menu, 8, 4);

	internal static int CGdiObject_Attach(CGdiObject* self, void* handle)
	{
		if (handle == null)
			return 0;
		*(int*)((byte*)self + 4) = (int)handle;
		Attach((int)handle, self);
		return 1;
	}

	internal static int CDC_Attach(CDC* self, HDC__* hdc)
	{
		if (hdc == null)
			return 0;
		*(int*)((byte*)self + 4) = (int)hdc;
		*(int*)((byte*)self + 8) = (int)hdc;
		Attach((int)hdc, self);
		return 1;
	}

	internal static int CMenu_Attach(CMenu* self, HMENU__* menu)
	{
		if (menu == null)
			return 0;
		*(int*)((byte*)self + 4) = (int)menu;
		Attach((int)menu, self);
		return 1;
	}

	internal static int CGdiObject_DeleteObject(CGdiObject* self)
	{
		int handle = *(int*)((byte*)self + 4);
		if (handle == 0)
			return 0;
		*(int*)((byte*)self + 4) = 0;
		lock (wrappers)
			wrappers.Remove(handle);
		return Handles.Get<User32.GdiObject>(handle) != null && Handles.Remove(handle) ? 1 : 0;
	}

	internal static CGdiObject* CDC_SelectGdiObject(int hdc, void* handle) => CGdiObject_FromHandle((void*)User32.SelectObject(hdc, (int)handle));

	internal static int CWnd_GetWindowTextLength(CWnd* self) => WindowOf(self)?.Text.Length ?? 0;
	internal static int CWnd_IsWindowEnabled(CWnd* self) => WindowOf(self)?.Enabled == true ? 1 : 0;

	internal static void CWnd_EnableToolTips(CWnd* self, int enable)
	{
		User32.Window window = WindowOf(self);
		if (window != null)
			window.ToolTipsEnabled = enable != 0;
	}

	internal static int CWnd_OnDestroy(CWnd* self) => CWnd_Default(self);
	internal static void CDialog_OnDestroy(CWnd* self) => CWnd_Default(self);

	internal static void CWnd_PostNcDestroy(CWnd* self)
	{
		User32.Window window = WindowOf(self);
		if (window != null && window.Object == (IntPtr)self)
			window.Object = IntPtr.Zero;
		*(int*)((byte*)self + 32) = 0;
	}

	// The default brush for a control colour: the window colour (5) for edits and list boxes,
	// the dialog face (15) for the rest.
	internal static HBRUSH__* CWnd_OnCtlColor(CWnd* self, CDC* dc, CWnd* control, uint ctlColor)
	{
		int color = ctlColor == 1 || ctlColor == 2 ? 5 : 15;
		lock (brushes)
		{
			if (!brushes.TryGetValue(color, out int brush))
			{
				uint colorref = GetSysColor(color);
				brushes[color] = brush = Handles.Add(new User32.GdiObject { Kind = User32.BrushObject, Data = BitConverter.GetBytes(colorref) });
			}
			return (HBRUSH__*)brush;
		}
	}

	internal static int CWnd_GetDlgCtrlID(CWnd* self) => WindowOf(self)?.Id ?? 0;

	internal static int CWnd_ShowWindow(CWnd* self, int show)
	{
		User32.Window window = WindowOf(self);
		if (window == null)
			return 0;
		bool wasVisible = window.Visible;
		window.Visible = show != 0;
		return wasVisible ? 1 : 0;
	}

	internal static void CWinApp_Destruct(CWinApp* self)
	{
		byte* state = (byte*)AfxGetModuleState();
		if (*(CWinApp**)(state + 4) == self)
			*(CWinApp**)(state + 4) = null;
	}

	internal static int CTabCtrl_InsertItem(CTabCtrl* self, uint mask, int item, char* text, int image, int param)
	{
		// TCITEMW: mask, state, state mask, text, text size, image, lParam.
		int* tcItem = stackalloc int[] { (int)mask, 0, 0, (int)text, 0, image, param };
		return SendMessageW(*(int*)((byte*)self + 32), 4926u, (uint)item, (int)tcItem);
	}

	// The window object's HWND (+32) and the window's object; non-zero when there is a window.
	private static int Bind(void* wnd, int hWnd)
	{
		if (hWnd == 0)
			return 0;
		*(int*)((byte*)wnd + 32) = hWnd;
		Handles.Get<User32.Window>(hWnd).Object = (IntPtr)wnd;
		return 1;
	}

	// There are no dialog templates: the dialog's window is made here, with the template id as its id.
	internal static int CDialog_Create(CDialog* self, ushort templateId, CWnd* parent) =>
		Bind(self, User32.CreateWindowExW(0, "#32770", "", 0, 0, 0, 400, 300, parent == null ? 0 : *(int*)((byte*)parent + 32), templateId));

	// Binds the dialog's child with that id to the control object, making the child if there is none.
	internal static void DDX_Control(CDataExchange* dx, int id, CWnd* control)
	{
		if (*(int*)((byte*)control + 32) != 0)
			return;
		int dialog = *(int*)(*(byte**)((byte*)dx + 4) + 32);
		int child = (int)GetDlgItem((HWND__*)dialog, id);
		if (child == 0)
			child = User32.CreateWindowExW(0, "", "", 0x50000000u, 0, 0, 100, 20, dialog, id);
		Bind(control, child);
	}

	// The dialog's OPENFILENAMEW lies after the CDialog part, at +168.
	internal static void* CFileDialog_GetOFN(CFileDialog* self) => (byte*)self + 168;

	// CToolTipCtrl::Create: the tooltip's window, owned by the parent.
	internal static int ToolTipCtrl_Create(CToolTipCtrl* self, CWnd* parent, uint style) =>
		Bind(self, User32.CreateWindowExW(0, "tooltips_class32", "", style, 0, 0, 0, 0, *(int*)((byte*)parent + 32), 0));

	internal static int CToolTipCtrl_DelTool(CToolTipCtrl* self, CWnd* window, uint toolId)
	{
		// TOOLINFOW: size, flags, window, id, rect, instance, text, lParam.
		int* toolInfo = stackalloc int[12];
		toolInfo[0] = 48;
		toolInfo[2] = *(int*)((byte*)window + 32);
		toolInfo[3] = (int)toolId;
		return SendMessageW(*(int*)((byte*)self + 32), 1075u, 0u, (int)toolInfo);
	}
}
