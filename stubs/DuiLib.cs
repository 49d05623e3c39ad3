// Stand-in for the DuiLib UI library the program's screens are built on: a window's creation and
// handle, the paint manager's DPI, centring and modal runs, the base create handling, control
// colours and delegates. Windows themselves are the user32 stand-in's; the blocks it keeps state in are:
// CWindowWnd: HWND at +4. CPaintManagerUI: its DPI at +0. CControlUI / CButtonUI: background
// colour at +4, hot colour at +8, pushed colour at +12. CDelegateBase: 8 bytes, cleared by its destructor.
global using static DuiLibHost;
using DuiLib;

internal static unsafe class DuiLibHost
{
	// The DPI in use (the host may set another) and the result a modal window is closed with: with
	// no user, the user closing it (IDCANCEL); only a test sets another answer.
	internal static int Dpi = 96;
	internal static uint ModalResult = 2;

	private static User32.Window WindowOf(CWindowWnd* self) => Handles.Get<User32.Window>((int)CWindowWnd_GetHWND(self));

	internal static HWND__* CWindowWnd_GetHWND(CWindowWnd* self) => *(HWND__**)((byte*)self + 4);
	internal static void CPaintManagerUI_SetDPI(CPaintManagerUI* self, int dpi) => *(int*)self = dpi;
	internal static void CPaintManagerUI_SetDPI(int paintManager, int dpi) => CPaintManagerUI_SetDPI((CPaintManagerUI*)paintManager, dpi);
	internal static int CPaintManagerUI_GetDPI() => Dpi;

	// CenterWindow: on the parent's rect, or on a 1920x1080 screen without a parent.
	internal static void CWindowWnd_CenterWindow(CWindowWnd* self)
	{
		User32.Window window = WindowOf(self);
		if (window == null)
			return;
		tagRECT r = window.WindowRect, area = Handles.Get<User32.Window>(window.Parent)?.WindowRect ?? new tagRECT { right = 1920, bottom = 1080 };
		int width = r.right - r.left, height = r.bottom - r.top;
		int x = (area.left + area.right - width) / 2, y = (area.top + area.bottom - height) / 2;
		window.WindowRect = new tagRECT { left = x, top = y, right = x + width, bottom = y + height };
	}

	// ShowModal: shows the window and answers the result it was closed with (-1 for no window).
	internal static uint CWindowWnd_ShowModal(CWindowWnd* self)
	{
		User32.Window window = WindowOf(self);
		if (window == null)
			return uint.MaxValue;
		window.Visible = true;
		return ModalResult;
	}

	// CWindowWnd::Create: the window, its HWND kept at +4.
	internal static HWND__* WindowWnd_Create(CWindowWnd* self, HWND__* parent, uint style, tagRECT rect)
	{
		int hWnd = User32.CreateWindowExW(0, "", "", style, rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top, (int)parent, 0);
		*(int*)((byte*)self + 4) = hWnd;
		return (HWND__*)hWnd;
	}

	internal static int WindowImplBase_OnCreate(WindowImplBase* self, uint msg, uint wParam, int lParam, int* handled)
	{
		*handled = 1;
		return 0;
	}

	internal static void CControlUI_SetBkColor(CControlUI* self, uint color) => *(uint*)((byte*)self + 4) = color;
	internal static void CButtonUI_SetHotBkColor(CButtonUI* self, uint color) => *(uint*)((byte*)self + 8) = color;
	internal static void CButtonUI_SetPushedBkColor(CButtonUI* self, uint color) => *(uint*)((byte*)self + 12) = color;
	internal static void CDelegateBase_Destruct(CDelegateBase* self) => *(long*)self = 0;
}
