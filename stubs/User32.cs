// Stand-in for user32, gdi32 and GDI+: windows with real per-window state (parent, id, class,
// text, rects, enabled, visible, iconic, font, icons, invalidations, timers, control contents,
// tooltip tools and a log of the messages they do not handle), GDI objects that keep what they
// were made with, and menus that keep their items. Drawing is a renderer: the calls check their
// handles and answer, drawing nothing. No .rc resources exist: bitmaps are blank placeholders.
// Posted messages also wait in one queue, in the order they were posted, for GetMessageW. No mouse
// or keyboard exists here: the user's actions come from standard input, one line "message wParam
// lParam" (decimal) each, posted to the active window; the end of the input is the user closing
// that window (WM_CLOSE posted).
global using static User32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

internal static unsafe class User32
{
	internal sealed class Window
	{
		public int Parent, Id, Font, BigIcon, SmallIcon, Invalidations, LastErase, Selection = -1;
		public int Position, RangeMin, RangeMax = 100, TicFrequency = 1, SpinLower, SpinUpper, Relayed;
		public string ClassName, Text;
		public tagRECT WindowRect, EditRect;
		public bool Enabled = true, Visible, Iconic, ToolTipsEnabled, Active;
		public int SystemMenu;
		public IntPtr Object, Wrapper;
		public readonly Dictionary<uint, uint> Timers = new Dictionary<uint, uint>();
		public readonly List<string> Items = new List<string>();
		public readonly List<(int Window, uint Id)> Tools = new List<(int, uint)>();
		public readonly List<(uint Message, uint WParam, int LParam, bool Posted)> Messages = new List<(uint, uint, int, bool)>();
	}

	internal sealed class GdiObject
	{
		public int Kind;
		public byte[] Data;
	}

	internal sealed class DeviceContext
	{
		public int Window;
		public readonly Dictionary<int, int> Selected = new Dictionary<int, int>();
	}

	internal sealed class Menu
	{
		public readonly List<(uint Id, string Text, uint Flags, int SubMenu)> Items = new List<(uint, string, uint, int)>();
	}

	internal const int BitmapObject = 7, FontObject = 6, PenObject = 1, BrushObject = 2;
	private static readonly List<int> windows = new List<int>();
	private static readonly Dictionary<int, int> loadedIcons = new Dictionary<int, int>();
	private static int capture, cursor, active;
	private static readonly Queue<tagMSG> posted = new Queue<tagMSG>();
	private static TextReader input;
	internal static uint LastBeep;

	private static Window Find(int hWnd)
	{
		Window window = Handles.Get<Window>(hWnd);
		if (window == null)
			Handles.LastError = 1400;
		return window;
	}

	// Creation call for the host: makes a window; a child's position is relative to its parent.
	internal static int CreateWindowExW(uint exStyle, string className, string text, uint style, int x, int y, int width, int height, int parent, int id)
	{
		// Nothing here checks that the class is registered, and no creation messages are sent; in
		// user32 an unregistered class name makes the call fail, and the new window receives
		// WM_NCCREATE and WM_CREATE.
		Window owner = parent == 0 ? null : Find(parent);
		if (parent != 0 && owner == null)
			return 0;
		int left = x + (owner?.WindowRect.left ?? 0), top = y + (owner?.WindowRect.top ?? 0);
		var window = new Window
		{
			Parent = parent, Id = id, ClassName = className, Text = text ?? "",
			Visible = (style & 0x10000000u) != 0, Enabled = (style & 0x08000000u) == 0,
			WindowRect = new tagRECT { left = left, top = top, right = left + width, bottom = top + height },
		};
		int handle = Handles.Add(window);
		lock (windows)
			windows.Add(handle);
		return handle;
	}

	// The dialog's child with that control id.
	internal static HWND__* GetDlgItem(HWND__* dialog, int id)
	{
		lock (windows)
			foreach (int handle in windows)
			{
				Window window = Handles.Get<Window>(handle);
				if (window != null && window.Parent == (int)dialog && window.Id == id)
					return (HWND__*)handle;
			}
		return null;
	}

	/// <summary>
	/// Only the messages in the switch below take effect, and this stub handles them itself; any
	/// other is logged as unposted and answers 0, where user32 would run the window's procedure and
	/// return its result.
	/// </summary>
	internal static int SendMessageW(int hWnd, uint msg, uint wParam, int lParam)
	{
		Window window = Find(hWnd);
		if (window == null)
			return 0;
		switch (msg)
		{
			case 48: window.Font = (int)wParam; if (lParam != 0) window.Invalidations++; return 0;
			case 49: return window.Font;
			case 128:
				int old = wParam != 0 ? window.BigIcon : window.SmallIcon;
				if (wParam != 0) window.BigIcon = lParam; else window.SmallIcon = lParam;
				return old;
			case 179: window.EditRect = *(tagRECT*)lParam; return 0;
			case 323: window.Items.Add(new string((char*)lParam)); return window.Items.Count - 1;
			case 324:
				if (wParam >= (uint)window.Items.Count) return -1;
				window.Items.RemoveAt((int)wParam);
				return window.Items.Count;
			case 326: return window.Items.Count;
			case 327: case 4875: return window.Selection;
			case 331: window.Items.Clear(); window.Selection = -1; return 0;
			case 334: case 4876:
				int previous = window.Selection;
				window.Selection = wParam < (uint)window.Items.Count ? (int)wParam : -1;
				return msg == 334 ? window.Selection : previous;
			case 1024: return window.Position;
			case 1029: window.Position = Math.Max(window.RangeMin, Math.Min(window.RangeMax, lParam)); if (wParam != 0) window.Invalidations++; return 0;
			case 1044: window.TicFrequency = (int)wParam; return 0;
			case 1135: window.SpinLower = (int)wParam; window.SpinUpper = lParam; return 0;
			case 4926:
				// TCM_INSERTITEMW: a TCITEMW, its text at +12.
				int index = Math.Min((int)wParam, window.Items.Count);
				window.Items.Insert(index, new string(*(char**)(lParam + 12)));
				if (window.Selection < 0) window.Selection = 0;
				else if (index <= window.Selection) window.Selection++;
				return index;
			case 1025: window.Active = wParam != 0; return 0;
			case 1031: window.Relayed++; return 0;
			case 1037: return window.Tools.Count;
			case 1074: case 1075:
				// TTM_ADDTOOLW / TTM_DELTOOLW: a TOOLINFOW, its window at +8 and id at +12.
				var tool = (*(int*)(lParam + 8), *(uint*)(lParam + 12));
				if (msg == 1074) window.Tools.Add(tool); else window.Tools.Remove(tool);
				return 1;
		}
		window.Messages.Add((msg, wParam, lParam, false));
		return 0;
	}

	internal static int SendMessageW(int hWnd, uint msg, uint wParam, tagMSG* lParam) => SendMessageW(hWnd, msg, wParam, (int)lParam);
	internal static int SendMessageW(HWND__* hWnd, uint msg, uint wParam, int lParam) => SendMessageW((int)hWnd, msg, wParam, lParam);
	internal static int SendMessageW(HWND__* hWnd, uint msg, uint wParam, char* lParam) => SendMessageW((int)hWnd, msg, wParam, (int)lParam);
	internal static HICON__* SendMessageW(HWND__* hWnd, uint msg, uint wParam, HICON__* lParam) => (HICON__*)SendMessageW((int)hWnd, msg, wParam, (int)lParam);

	internal static int PostMessageW(HWND__* hWnd, uint msg, uint wParam, int lParam)
	{
		Window window = Find((int)hWnd);
		if (window == null)
			return 0;
		lock (window.Messages)
			window.Messages.Add((msg, wParam, lParam, true));
		lock (posted)
		{
			posted.Enqueue(new tagMSG { hwnd = (int)hWnd, message = msg, wParam = wParam, lParam = lParam });
			Monitor.PulseAll(posted);
		}
		return 1;
	}

	// Waits for the next posted message (of any window: no filter is kept). The first call on a new
	// standard input starts taking the user's actions from it.
	internal static int GetMessageW(tagMSG* msg, HWND__* hWnd, uint filterMin, uint filterMax)
	{
		lock (posted)
		{
			if (input != Console.In)
			{
				TextReader actions = input = Console.In;
				new Thread(() => ReadUserInput(actions)) { IsBackground = true }.Start();
			}
			while (posted.Count == 0)
				Monitor.Wait(posted);
			*msg = posted.Dequeue();
		}
		// Every message answers 1, WM_QUIT (18) included, whereas user32's GetMessageW answers 0
		// for WM_QUIT, so a loop that runs while the result is nonzero does not end on it here.
		return 1;
	}

	// A line that is not three numbers is no action.
	private static void ReadUserInput(TextReader actions)
	{
		for (string line; (line = actions.ReadLine()) != null;)
		{
			string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 3 && uint.TryParse(parts[0], out uint msg) && uint.TryParse(parts[1], out uint wParam) && int.TryParse(parts[2], out int lParam))
				PostMessageW((HWND__*)active, msg, wParam, lParam);
		}
		PostMessageW((HWND__*)active, 16u, 0u, 0);
	}

	/// <summary>
	/// Any handle becomes active, even one that is no window, and nothing is sent; user32 fails for
	/// a handle that is not a window and sends WM_ACTIVATE.
	/// </summary>
	internal static HWND__* SetActiveWindow(HWND__* hWnd)
	{
		int previous = active;
		active = (int)hWnd;
		return (HWND__*)previous;
	}

	// The place (relative to the parent, as at creation) and size; SWP_NOMOVE (2) keeps the place.
	// There is no z-order here.
	internal static int SetWindowPos(HWND__* hWnd, HWND__* insertAfter, int x, int y, int width, int height, uint flags)
	{
		Window window = Find((int)hWnd);
		if (window == null)
			return 0;
		Window owner = Handles.Get<Window>(window.Parent);
		int left = (flags & 2u) != 0 ? window.WindowRect.left : x + (owner?.WindowRect.left ?? 0);
		int top = (flags & 2u) != 0 ? window.WindowRect.top : y + (owner?.WindowRect.top ?? 0);
		// SWP_NOSIZE (1) is ignored: width and height always replace the size, which user32 would
		// keep under that flag.
		window.WindowRect = new tagRECT { left = left, top = top, right = left + width, bottom = top + height };
		return 1;
	}

	internal static int InvalidateRect(int hWnd, int rect, int erase) => InvalidateRect((HWND__*)hWnd, (tagRECT*)rect, erase);

	internal static int InvalidateRect(HWND__* hWnd, tagRECT* rect, int erase)
	{
		Window window = Find((int)hWnd);
		if (window == null)
			return 0;
		window.Invalidations++;
		window.LastErase = erase;
		return 1;
	}

	internal static uint SetTimer(int hWnd, uint id, uint elapse, void* timerProc)
	{
		Window window = Find(hWnd);
		if (window == null)
			return 0;
		// Only the interval is recorded; this call posts nothing and never calls timerProc,
		// whereas user32 then delivers WM_TIMER each time the interval elapses.
		window.Timers[id] = elapse;
		return id;
	}

	internal static uint SetTimer(HWND__* hWnd, uint id, uint elapse, void* timerProc) => SetTimer((int)hWnd, id, elapse, timerProc);
	internal static uint SetTimer(HWND__* hWnd, uint id, uint elapse, int timerProc) => SetTimer((int)hWnd, id, elapse, (void*)timerProc);

	internal static int KillTimer(HWND__* hWnd, uint id)
	{
		Window window = Find((int)hWnd);
		return window != null && window.Timers.Remove(id) ? 1 : 0;
	}

	internal static int EnableWindow(int hWnd, int enable)
	{
		Window window = Find(hWnd);
		if (window == null)
			return 0;
		bool wasDisabled = !window.Enabled;
		window.Enabled = enable != 0;
		return wasDisabled ? 1 : 0;
	}

	internal static int IsWindow(HWND__* hWnd) => Handles.Get<Window>((int)hWnd) != null ? 1 : 0;
	internal static int IsIconic(HWND__* hWnd) => Handles.Get<Window>((int)hWnd)?.Iconic == true ? 1 : 0;

	internal static int GetClientRect(int hWnd, tagRECT* rect)
	{
		// The client rect is taken as the full window size from (0, 0); user32 first takes off the
		// frame, caption, menu and borders.
		Window window = Find(hWnd);
		if (window == null)
			return 0;
		*rect = new tagRECT { right = window.WindowRect.right - window.WindowRect.left, bottom = window.WindowRect.bottom - window.WindowRect.top };
		return 1;
	}

	internal static int GetWindowRect(HWND__* hWnd, tagRECT* rect)
	{
		Window window = Find((int)hWnd);
		if (window == null)
			return 0;
		*rect = window.WindowRect;
		return 1;
	}

	internal static int ScreenToClient(HWND__* hWnd, tagPOINT* point)
	{
		Window window = Find((int)hWnd);
		if (window == null)
			return 0;
		point->x -= window.WindowRect.left;
		point->y -= window.WindowRect.top;
		return 1;
	}

	internal static HWND__* GetParent(HWND__* hWnd) => (HWND__*)(Find((int)hWnd)?.Parent ?? 0);

	internal static HWND__* SetCapture(HWND__* hWnd)
	{
		int previous = capture;
		capture = (int)hWnd;
		return (HWND__*)previous;
	}

	internal static HICON__* SetCursor(HICON__* newCursor)
	{
		int previous = cursor;
		cursor = (int)newCursor;
		return (HICON__*)previous;
	}

	// The system colours of a default desktop, as COLORREFs (0x00BBGGRR), by COLOR_* index.
	private static readonly uint[] systemColors =
	{
		0xC8C8C8, 0x000000, 0xD1B499, 0xDBCDBF, 0xF0F0F0, 0xFFFFFF, 0x646464, 0x000000, 0x000000, 0x000000,
		0xB4B4B4, 0xFCF7F4, 0xABABAB, 0xD77800, 0xFFFFFF, 0xF0F0F0, 0xA0A0A0, 0x6D6D6D, 0x000000, 0x000000,
		0xFFFFFF, 0x696969, 0xE3E3E3, 0x000000, 0xE1FFFF, 0x000000, 0xCC6600, 0xEAD1B9, 0xF2E4D7, 0xD77800, 0xF0F0F0,
	};

	internal static uint GetSysColor(int index) => index >= 0 && index < systemColors.Length ? systemColors[index] : 0u;

	internal static int MessageBeep(uint type)
	{
		LastBeep = type;
		return 1;
	}

	internal static int PtInRect(tagRECT* rect, tagPOINT point) =>
		point.x >= rect->left && point.x < rect->right && point.y >= rect->top && point.y < rect->bottom ? 1 : 0;

	internal static int CopyRect(tagRECT* dest, tagRECT* src)
	{
		if (dest == null || src == null)
			return 0;
		*dest = *src;
		return 1;
	}

	internal static int SetRect(tagRECT* rect, int left, int top, int right, int bottom)
	{
		*rect = new tagRECT { left = left, top = top, right = right, bottom = bottom };
		return 1;
	}

	internal static int EqualRect(tagRECT* a, tagRECT* b) =>
		a->left == b->left && a->top == b->top && a->right == b->right && a->bottom == b->bottom ? 1 : 0;

	internal static int InflateRect(tagRECT* rect, int dx, int dy)
	{
		rect->left -= dx;
		rect->top -= dy;
		rect->right += dx;
		rect->bottom += dy;
		return 1;
	}

	private static int AddObject(int kind, void* data, int size)
	{
		var bytes = new byte[size];
		Marshal.Copy((IntPtr)data, bytes, 0, size);
		return Handles.Add(new GdiObject { Kind = kind, Data = bytes });
	}

	internal static int GetObjectW(void* handle, int size, void* buffer)
	{
		GdiObject gdiObject = Handles.Get<GdiObject>((int)handle);
		if (gdiObject == null)
			return 0;
		if (buffer == null)
			return gdiObject.Data.Length;
		int count = Math.Min(size, gdiObject.Data.Length);
		Marshal.Copy(gdiObject.Data, 0, (IntPtr)buffer, count);
		return count;
	}

	internal static int GetObjectW(int handle, int size, void* buffer) => GetObjectW((void*)handle, size, buffer);

	internal static HFONT__* CreateFontW(int height, int width, int escapement, int orientation, int weight, byte italic, byte underline, byte strikeOut, byte charSet, byte outPrecision, byte clipPrecision, byte quality, byte pitchAndFamily, char* faceName)
	{
		var font = new tagLOGFONTW
		{
			lfHeight = height, lfWidth = width, lfEscapement = escapement, lfOrientation = orientation, lfWeight = weight,
			lfItalic = italic, lfUnderline = underline, lfStrikeOut = strikeOut, lfCharSet = charSet, lfOutPrecision = outPrecision,
			lfClipPrecision = clipPrecision, lfQuality = quality, lfPitchAndFamily = pitchAndFamily,
		};
		for (int i = 0; faceName != null && i < 31 && faceName[i] != '\0'; i++)
			font.lfFaceName[i] = faceName[i];
		return CreateFontIndirectW(&font);
	}

	internal static HFONT__* CreateFontIndirectW(tagLOGFONTW* logFont) => logFont == null ? null : (HFONT__*)AddObject(FontObject, logFont, sizeof(tagLOGFONTW));

	internal static void* CreatePen(int style, int width, uint color)
	{
		// LOGPEN: style, width as a POINT, colour.
		int* pen = stackalloc int[] { style, width, 0, (int)color };
		return (void*)AddObject(PenObject, pen, 16);
	}

	internal static HDC__* CreateCompatibleDC(HDC__* hdc) =>
		hdc == null || Handles.Get<DeviceContext>((int)hdc) != null ? (HDC__*)Handles.Add(new DeviceContext()) : null;

	internal static HDC__* GetDC(HWND__* hWnd) =>
		hWnd == null || Find((int)hWnd) != null ? (HDC__*)Handles.Add(new DeviceContext { Window = (int)hWnd }) : null;

	internal static int ReleaseDC(HWND__* hWnd, HDC__* hdc)
	{
		DeviceContext dc = Handles.Get<DeviceContext>((int)hdc);
		return dc != null && dc.Window == (int)hWnd && Handles.Remove((int)hdc) ? 1 : 0;
	}

	// Selects a GDI object into a DC and answers the handle of the one of its kind it replaces.
	internal static int SelectObject(int hdc, int handle)
	{
		// A new DC starts with nothing selected, so the first object of each kind answers 0; a
		// real DC starts with default stock objects and answers the one replaced.
		DeviceContext dc = Handles.Get<DeviceContext>(hdc);
		GdiObject gdiObject = Handles.Get<GdiObject>(handle);
		if (dc == null || gdiObject == null)
			return 0;
		dc.Selected.TryGetValue(gdiObject.Kind, out int previous);
		dc.Selected[gdiObject.Kind] = handle;
		return previous;
	}

	private static bool IsDC(HDC__* hdc) => Handles.Get<DeviceContext>((int)hdc) != null;

	internal static int BitBlt(int hdc, int x, int y, int width, int height, HDC__* src, int xSrc, int ySrc, uint rop) =>
		IsDC((HDC__*)hdc) && (src == null || IsDC(src)) ? 1 : 0;

	internal static int StretchBlt(HDC__* hdc, int x, int y, int width, int height, HDC__* src, int xSrc, int ySrc, int srcWidth, int srcHeight, uint rop) =>
		IsDC(hdc) && (src == null || IsDC(src)) ? 1 : 0;

	internal static int DrawIcon(HDC__* hdc, int x, int y, HICON__* icon) => IsDC(hdc) && loadedIcons.ContainsValue((int)icon) ? 1 : 0;

	internal static int GetTextMetricsW(HDC__* hdc, tagTEXTMETRICW* metrics)
	{
		DeviceContext dc = Handles.Get<DeviceContext>((int)hdc);
		if (dc == null)
			return 0;
		tagLOGFONTW font = default;
		if (dc.Selected.TryGetValue(FontObject, out int handle))
			GetObjectW(handle, sizeof(tagLOGFONTW), &font);
		// Metrics are made up, not measured: lfHeight -12 with the other fields 0 gives height 12,
		// ascent 9 (12 * 4 / 5), descent 3, widths 6 and 12, and weight 400.
		int height = font.lfHeight == 0 ? 16 : Math.Abs(font.lfHeight);
		int width = font.lfWidth != 0 ? font.lfWidth : height / 2;
		*metrics = new tagTEXTMETRICW
		{
			tmHeight = height, tmAscent = height * 4 / 5, tmDescent = height - height * 4 / 5,
			tmAveCharWidth = width, tmMaxCharWidth = width * 2, tmWeight = font.lfWeight == 0 ? 400 : font.lfWeight,
		};
		return 1;
	}

	internal static void* LoadBitmapW(HINSTANCE__* instance, char* name)
	{
		if (name == null)
			return null;
		var bitmap = new tagBITMAP { bmWidth = 16, bmHeight = 16, bmWidthBytes = 64, bmPlanes = 1, bmBitsPixel = 32 };
		return (void*)AddObject(BitmapObject, &bitmap, sizeof(tagBITMAP));
	}

	private static HICON__* LoadShared(int id)
	{
		lock (loadedIcons)
		{
			if (!loadedIcons.TryGetValue(id, out int handle))
				loadedIcons[id] = handle = Handles.Add(new object());
			return (HICON__*)handle;
		}
	}

	/// <summary>
	/// The instance is ignored: one handle is shared per id, so a program icon and a system icon
	/// with the same number get the same handle.
	/// </summary>
	internal static HICON__* LoadIconW(HINSTANCE__* instance, ushort id) => id == 0 ? null : LoadShared(id);
	internal static HICON__* LoadCursorW(HINSTANCE__* instance, char* name) => name == null ? null : LoadShared(0x10000 | (ushort)name);
	/// <summary>
	/// Each call gives a new, empty menu, where user32 fills it from the menu resource.
	/// </summary>
	internal static HMENU__* LoadMenuW(HINSTANCE__* instance, ushort id) => id == 0 ? null : (HMENU__*)Handles.Add(new Menu());

	// Finds an item by command id (searching submenus) or, with MF_BYPOSITION (0x400), by position.
	private static (Menu Menu, int Index) FindItem(HMENU__* handle, uint item, uint flags)
	{
		Menu menu = Handles.Get<Menu>((int)handle);
		if (menu == null)
			return (null, -1);
		if ((flags & 0x400u) != 0)
			return item < (uint)menu.Items.Count ? (menu, (int)item) : (null, -1);
		for (int i = 0; i < menu.Items.Count; i++)
		{
			if (menu.Items[i].SubMenu == 0 && menu.Items[i].Id == item)
				return (menu, i);
			if (menu.Items[i].SubMenu != 0)
			{
				var found = FindItem((HMENU__*)menu.Items[i].SubMenu, item, flags);
				if (found.Menu != null)
					return found;
			}
		}
		return (null, -1);
	}

	internal static uint CheckMenuItem(HMENU__* menu, uint id, uint check)
	{
		var (owner, index) = FindItem(menu, id, check);
		if (owner == null)
			return uint.MaxValue;
		var entry = owner.Items[index];
		owner.Items[index] = (entry.Id, entry.Text, (entry.Flags & ~8u) | (check & 8u), entry.SubMenu);
		return entry.Flags & 8u;
	}

	internal static int GetMenuItemCount(HMENU__* menu) => Handles.Get<Menu>((int)menu)?.Items.Count ?? -1;

	internal static uint GetMenuItemID(HMENU__* menu, int pos)
	{
		Menu owner = Handles.Get<Menu>((int)menu);
		if (owner == null || pos < 0 || pos >= owner.Items.Count || owner.Items[pos].SubMenu != 0)
			return uint.MaxValue;
		return owner.Items[pos].Id;
	}

	internal static uint GetMenuState(HMENU__* menu, uint id, uint flags)
	{
		var (owner, index) = FindItem(menu, id, flags);
		if (owner == null)
			return uint.MaxValue;
		var entry = owner.Items[index];
		// A submenu answers its item count in the high byte of the low word.
		return entry.SubMenu == 0 ? entry.Flags : (uint)GetMenuItemCount((HMENU__*)entry.SubMenu) << 8 | entry.Flags;
	}

	internal static HMENU__* GetSubMenu(HMENU__* menu, int pos)
	{
		Menu owner = Handles.Get<Menu>((int)menu);
		return owner == null || pos < 0 || pos >= owner.Items.Count ? null : (HMENU__*)owner.Items[pos].SubMenu;
	}

	internal static HMENU__* GetSystemMenu(HWND__* hWnd, int revert)
	{
		Window window = Find((int)hWnd);
		if (window == null)
			return null;
		if (revert != 0 || window.SystemMenu == 0)
		{
			var menu = new Menu();
			foreach (var (id, text) in new[] { (0xF120u, "&Restore"), (0xF010u, "&Move"), (0xF000u, "&Size"), (0xF020u, "Mi&nimize"), (0xF030u, "Ma&ximize"), (0u, null), (0xF060u, "&Close") })
				menu.Items.Add((id, text, text == null ? 0x800u : 0u, 0));
			Handles.Remove(window.SystemMenu);
			window.SystemMenu = Handles.Add(menu);
		}
		return revert != 0 ? null : (HMENU__*)window.SystemMenu;
	}

	private static (uint, string, uint, int) MenuItem(uint flags, uint newId, char* newItem)
	{
		bool popup = (flags & 0x10u) != 0, separator = (flags & 0x800u) != 0;
		// Any item that is not a separator and has a non-null newItem is read as text, MF_BITMAP
		// (4) and MF_OWNERDRAW (0x100) items too, whose newItem user32 takes as a bitmap handle or
		// application data.
		return (popup ? 0u : newId, separator || newItem == null ? null : new string(newItem), flags & ~0x400u, popup ? (int)newId : 0);
	}

	internal static int ModifyMenuW(HMENU__* menu, uint position, uint flags, uint newId, char* newItem)
	{
		var (owner, index) = FindItem(menu, position, flags);
		if (owner == null)
			return 0;
		owner.Items[index] = MenuItem(flags, newId, newItem);
		return 1;
	}

	internal static int AppendMenuW(HMENU__* menu, uint flags, uint newId, char* newItem)
	{
		Menu owner = Handles.Get<Menu>((int)menu);
		if (owner == null)
			return 0;
		owner.Items.Add(MenuItem(flags, newId, newItem));
		return 1;
	}

	internal static void* GdipAlloc(uint size) => (void*)Marshal.AllocHGlobal((int)size);

	internal static void GdipFree(void* p) => Marshal.FreeHGlobal((IntPtr)p);

	// Creation call for the host: a string format is a native block of its flags and language.
	internal static Gdiplus.Status GdipCreateStringFormat(int flags, ushort language, Gdiplus.GpStringFormat** format)
	{
		int* block = (int*)GdipAlloc(8);
		block[0] = flags;
		block[1] = language;
		*format = (Gdiplus.GpStringFormat*)block;
		return Gdiplus.Status.Ok;
	}

	internal static Gdiplus.Status GdipCloneStringFormat(Gdiplus.GpStringFormat* format, Gdiplus.GpStringFormat** clone)
	{
		if (format == null || clone == null)
			return Gdiplus.Status.InvalidParameter;
		return GdipCreateStringFormat(((int*)format)[0], (ushort)((int*)format)[1], clone);
	}
}
