// Stand-in for MFC's window plumbing: the module state, handle maps (FromHandle), Attach and
// DeleteObject, default message processing, dialog creation and DDX, and the few CWnd, CDialog,
// CTabCtrl, CToolTipCtrl and CFileDialog members the program calls. Windows, GDI objects and
// menus are the user32 stand-in's.
global using static Mfc;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal static unsafe class Mfc
{
	private static byte* moduleState;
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

	internal static int hcn(CWnd* self) => 0;
	internal static int hcu(CWnd* self, tagMSG* msg) => 0;
	internal static int hhm(CDialog* self, tagMSG* msg) => 0;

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

	internal static CWnd* hdx(HWND__* hWnd)
	{
		User32.Window window = Handles.Get<User32.Window>((int)hWnd);
		return window == null ? null : window.Object != IntPtr.Zero ? (CWnd*)window.Object : (CWnd*)Wrapper((int)hWnd, 128, 32);
	}

	internal static CDC* hcj(HDC__* hdc)
	{
		CDC* dc = (CDC*)Wrapper((int)hdc, 16, 4);
		if (dc != null)
			*(int*)((byte*)dc + 8) = (int)hdc;
		return dc;
	}

	internal static CGdiObject* heo(void* handle) => (CGdiObject*)Wrapper((int)handle, 8, 4);
	internal static CMenu* hgf(HMENU__* menu) => (CMenu*)Wrapper((int)menu, 8, 4);

	internal static int hce(CGdiObject* self, void* handle)
	{
		if (handle == null)
			return 0;
		*(int*)((byte*)self + 4) = (int)handle;
		Attach((int)handle, self);
		return 1;
	}

	internal static int hch(CDC* self, HDC__* hdc)
	{
		if (hdc == null)
			return 0;
		*(int*)((byte*)self + 4) = (int)hdc;
		*(int*)((byte*)self + 8) = (int)hdc;
		Attach((int)hdc, self);
		return 1;
	}

	internal static int hhl(CMenu* self, HMENU__* menu)
	{
		if (menu == null)
			return 0;
		*(int*)((byte*)self + 4) = (int)menu;
		Attach((int)menu, self);
		return 1;
	}

	internal static int hcv(CGdiObject* self)
	{
		int handle = *(int*)((byte*)self + 4);
		if (handle == 0)
			return 0;
		*(int*)((byte*)self + 4) = 0;
		lock (wrappers)
			wrappers.Remove(handle);
		return Handles.Get<User32.GdiObject>(handle) != null && Handles.Remove(handle) ? 1 : 0;
	}

	internal static CGdiObject* hcg(int hdc, void* handle) => heo((void*)User32.SelectObject(hdc, (int)handle));

	internal static int heg(CWnd* self) => WindowOf(self)?.Text.Length ?? 0;
	internal static int hcc(CWnd* self) => WindowOf(self)?.Enabled == true ? 1 : 0;

	internal static void hcb(CWnd* self, int enable)
	{
		User32.Window window = WindowOf(self);
		if (window != null)
			window.ToolTipsEnabled = enable != 0;
	}

	internal static int het(CWnd* self) => hcn(self);
	internal static void hhd(CWnd* self) => hcn(self);

	internal static void hes(CWnd* self)
	{
		User32.Window window = WindowOf(self);
		if (window != null && window.Object == (IntPtr)self)
			window.Object = IntPtr.Zero;
		*(int*)((byte*)self + 32) = 0;
	}

	// The default brush for a control colour: the window colour (5) for edits and list boxes,
	// the dialog face (15) for the rest.
	internal static HBRUSH__* hhf(CWnd* self, CDC* dc, CWnd* control, uint ctlColor)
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

	internal static int hhe(CWnd* self) => WindowOf(self)?.Id ?? 0;

	internal static int hhr(CWnd* self, int show)
	{
		User32.Window window = WindowOf(self);
		if (window == null)
			return 0;
		bool wasVisible = window.Visible;
		window.Visible = show != 0;
		return wasVisible ? 1 : 0;
	}

	internal static void hhw(CWinApp* self)
	{
		byte* state = (byte*)AfxGetModuleState();
		if (*(CWinApp**)(state + 4) == self)
			*(CWinApp**)(state + 4) = null;
	}

	internal static int glo(CTabCtrl* self, uint mask, int item, char* text, int image, int param)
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
	internal static int ejj(CDialog* self, ushort templateId, CWnd* parent) =>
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
	internal static void* hde(CFileDialog* self) => (byte*)self + 168;

	// CToolTipCtrl::Create: the tooltip's window, owned by the parent.
	internal static int ToolTipCtrl_Create(CToolTipCtrl* self, CWnd* parent, uint style) =>
		Bind(self, User32.CreateWindowExW(0, "tooltips_class32", "", style, 0, 0, 0, 0, *(int*)((byte*)parent + 32), 0));

	internal static int hfu(CToolTipCtrl* self, CWnd* window, uint toolId)
	{
		// TOOLINFOW: size, flags, window, id, rect, instance, text, lParam.
		int* toolInfo = stackalloc int[12];
		toolInfo[0] = 48;
		toolInfo[2] = *(int*)((byte*)window + 32);
		toolInfo[3] = (int)toolId;
		return SendMessageW(*(int*)((byte*)self + 32), 1075u, 0u, (int)toolInfo);
	}
}
