// Stand-in for the DuiLib UI library the program's screens are built on: a window's handle, the
// paint manager's DPI, centring and modal runs, the base create handling, control colours and
// delegates. Windows themselves come from the user32 stand-in.
global using static DuiLibHost;
using System;
using DuiLib;

internal static unsafe class DuiLibHost
{
	internal static HWND__* hag(CWindowWnd* self) => throw new NotImplementedException();
	internal static void haa(CPaintManagerUI* self, int dpi) => throw new NotImplementedException();
	internal static void haa(int paintManager, int dpi) => throw new NotImplementedException();
	internal static int gzz() => throw new NotImplementedException();
	internal static void gzy(CWindowWnd* self) => throw new NotImplementedException();
	internal static uint gzx(CWindowWnd* self) => throw new NotImplementedException();
	internal static int hbp(WindowImplBase* self, uint msg, uint wParam, int lParam, int* handled) => throw new NotImplementedException();
	internal static void haq(CControlUI* self, uint color) => throw new NotImplementedException();
	internal static void hap(CButtonUI* self, uint color) => throw new NotImplementedException();
	internal static void hao(CButtonUI* self, uint color) => throw new NotImplementedException();
	internal static void hgh(CDelegateBase* self) => throw new NotImplementedException();
}
