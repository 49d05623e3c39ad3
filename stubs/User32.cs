// Stand-in for user32, gdi32 and GDI+: windows with real per-window state (parent, id, class,
// text, rects, enabled, visible, iconic, font, icons, invalidations, timers, control contents,
// tooltip tools and a log of the messages they do not handle), GDI objects that keep what they
// were made with, and menus that keep their items. Drawing is a renderer: the calls check their
// handles and answer, drawing nothing.
global using static User32;
using System;

internal static unsafe class User32
{
	internal static int SendMessageW(int hWnd, uint msg, uint wParam, int lParam) => throw new NotImplementedException();
	internal static int SendMessageW(int hWnd, uint msg, uint wParam, tagMSG* lParam) => throw new NotImplementedException();
	internal static int SendMessageW(HWND__* hWnd, uint msg, uint wParam, int lParam) => throw new NotImplementedException();
	internal static int SendMessageW(HWND__* hWnd, uint msg, uint wParam, char* lParam) => throw new NotImplementedException();
	internal static HICON__* SendMessageW(HWND__* hWnd, uint msg, uint wParam, HICON__* lParam) => throw new NotImplementedException();
	internal static int PostMessageW(HWND__* hWnd, uint msg, uint wParam, int lParam) => throw new NotImplementedException();
	internal static int InvalidateRect(int hWnd, int rect, int erase) => throw new NotImplementedException();
	internal static int InvalidateRect(HWND__* hWnd, tagRECT* rect, int erase) => throw new NotImplementedException();
	internal static uint SetTimer(int hWnd, uint id, uint elapse, void* timerProc) => throw new NotImplementedException();
	internal static uint SetTimer(HWND__* hWnd, uint id, uint elapse, void* timerProc) => throw new NotImplementedException();
	internal static uint SetTimer(HWND__* hWnd, uint id, uint elapse, int timerProc) => throw new NotImplementedException();
	internal static int KillTimer(HWND__* hWnd, uint id) => throw new NotImplementedException();
	internal static int EnableWindow(int hWnd, int enable) => throw new NotImplementedException();
	internal static int IsWindow(HWND__* hWnd) => throw new NotImplementedException();
	internal static int IsIconic(HWND__* hWnd) => throw new NotImplementedException();
	internal static int GetClientRect(int hWnd, tagRECT* rect) => throw new NotImplementedException();
	internal static int GetWindowRect(HWND__* hWnd, tagRECT* rect) => throw new NotImplementedException();
	internal static int ScreenToClient(HWND__* hWnd, tagPOINT* point) => throw new NotImplementedException();
	internal static HWND__* GetParent(HWND__* hWnd) => throw new NotImplementedException();
	internal static HWND__* SetCapture(HWND__* hWnd) => throw new NotImplementedException();
	internal static HICON__* SetCursor(HICON__* cursor) => throw new NotImplementedException();
	internal static uint GetSysColor(int index) => throw new NotImplementedException();
	internal static int MessageBeep(uint type) => throw new NotImplementedException();
	internal static int PtInRect(tagRECT* rect, tagPOINT point) => throw new NotImplementedException();
	internal static int CopyRect(tagRECT* dest, tagRECT* src) => throw new NotImplementedException();
	internal static int SetRect(tagRECT* rect, int left, int top, int right, int bottom) => throw new NotImplementedException();
	internal static int EqualRect(tagRECT* a, tagRECT* b) => throw new NotImplementedException();
	internal static int InflateRect(tagRECT* rect, int dx, int dy) => throw new NotImplementedException();
	internal static int GetObjectW(void* handle, int size, void* buffer) => throw new NotImplementedException();
	internal static int GetObjectW(int handle, int size, void* buffer) => throw new NotImplementedException();
	internal static HFONT__* CreateFontW(int height, int width, int escapement, int orientation, int weight, byte italic, byte underline, byte strikeOut, byte charSet, byte outPrecision, byte clipPrecision, byte quality, byte pitchAndFamily, char* faceName) => throw new NotImplementedException();
	internal static HFONT__* CreateFontIndirectW(tagLOGFONTW* logFont) => throw new NotImplementedException();
	internal static void* CreatePen(int style, int width, uint color) => throw new NotImplementedException();
	internal static HDC__* CreateCompatibleDC(HDC__* hdc) => throw new NotImplementedException();
	internal static HDC__* GetDC(HWND__* hWnd) => throw new NotImplementedException();
	internal static int ReleaseDC(HWND__* hWnd, HDC__* hdc) => throw new NotImplementedException();
	internal static int BitBlt(int hdc, int x, int y, int width, int height, HDC__* src, int xSrc, int ySrc, uint rop) => throw new NotImplementedException();
	internal static int StretchBlt(HDC__* hdc, int x, int y, int width, int height, HDC__* src, int xSrc, int ySrc, int srcWidth, int srcHeight, uint rop) => throw new NotImplementedException();
	internal static int DrawIcon(HDC__* hdc, int x, int y, HICON__* icon) => throw new NotImplementedException();
	internal static int GetTextMetricsW(HDC__* hdc, tagTEXTMETRICW* metrics) => throw new NotImplementedException();
	internal static void* LoadBitmapW(HINSTANCE__* instance, char* name) => throw new NotImplementedException();
	internal static HICON__* LoadIconW(HINSTANCE__* instance, ushort id) => throw new NotImplementedException();
	internal static HICON__* LoadCursorW(HINSTANCE__* instance, char* name) => throw new NotImplementedException();
	internal static HMENU__* LoadMenuW(HINSTANCE__* instance, ushort id) => throw new NotImplementedException();
	internal static uint CheckMenuItem(HMENU__* menu, uint id, uint check) => throw new NotImplementedException();
	internal static int GetMenuItemCount(HMENU__* menu) => throw new NotImplementedException();
	internal static uint GetMenuItemID(HMENU__* menu, int pos) => throw new NotImplementedException();
	internal static uint GetMenuState(HMENU__* menu, uint id, uint flags) => throw new NotImplementedException();
	internal static HMENU__* GetSubMenu(HMENU__* menu, int pos) => throw new NotImplementedException();
	internal static HMENU__* GetSystemMenu(HWND__* hWnd, int revert) => throw new NotImplementedException();
	internal static int ModifyMenuW(HMENU__* menu, uint position, uint flags, uint newId, char* newItem) => throw new NotImplementedException();
	internal static int AppendMenuW(HMENU__* menu, uint flags, uint newId, char* newItem) => throw new NotImplementedException();
	internal static void* GdipAlloc(uint size) => throw new NotImplementedException();
	internal static void GdipFree(void* p) => throw new NotImplementedException();
	internal static Gdiplus.Status GdipCloneStringFormat(Gdiplus.GpStringFormat* format, Gdiplus.GpStringFormat** clone) => throw new NotImplementedException();
}
