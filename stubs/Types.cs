// Stand-in for the outside types the program names: the Windows SDK's structs and handles, MFC,
// ATL, the C++ library, DuiLib and GDI+. Each is an unmanaged struct of its 32-bit size; the
// program reads them at fixed offsets, so only the size (and a few named fields) matter here.
using System.Runtime.InteropServices;

/// <summary>
/// These handle structs are empty here, with size 1, whereas the Windows SDK's DECLARE_HANDLE gives
/// each one int member; User32 uses pointers to them as int handle numbers.
/// </summary>
internal struct HWND__ { }
internal struct HDC__ { }
internal struct HICON__ { }
internal struct HMENU__ { }
internal struct HKEY__ { }
internal struct HFONT__ { }
internal struct HBRUSH__ { }
internal struct HDROP__ { }
internal struct HINSTANCE__ { }
internal struct GpImage { }
internal struct __POSITION { }

[StructLayout(LayoutKind.Sequential)] internal struct tagPOINT { public int x, y; }
[StructLayout(LayoutKind.Sequential)] internal struct tagRECT { public int left, top, right, bottom; }
[StructLayout(LayoutKind.Sequential)] internal struct tagMSG { public int hwnd; public uint message; public uint wParam; public int lParam; public uint time; public tagPOINT pt; }
[StructLayout(LayoutKind.Sequential)] internal struct tagNMHDR { public int hwndFrom; public uint idFrom; public uint code; }
[StructLayout(LayoutKind.Sequential)] internal struct tagBITMAP { public int bmType, bmWidth, bmHeight, bmWidthBytes; public ushort bmPlanes, bmBitsPixel; public int bmBits; }
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal unsafe struct tagLOGFONTW
{
	public int lfHeight, lfWidth, lfEscapement, lfOrientation, lfWeight;
	public byte lfItalic, lfUnderline, lfStrikeOut, lfCharSet, lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
	public fixed char lfFaceName[32];
}
/// <summary>
/// Only the first eight LONG fields are named; the rest of TEXTMETRICW, from tmOverhang through
/// tmCharSet, lies unnamed within the 60 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 60)] internal struct tagTEXTMETRICW { public int tmHeight, tmAscent, tmDescent, tmInternalLeading, tmExternalLeading, tmAveCharWidth, tmMaxCharWidth, tmWeight; }
[StructLayout(LayoutKind.Sequential, Size = 48)] internal struct tagCREATESTRUCTW { }
[StructLayout(LayoutKind.Sequential, Size = 48)] internal struct tagDRAWITEMSTRUCT { }
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct tagMINMAXINFO { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct tagVARIANT { }
[StructLayout(LayoutKind.Sequential)] internal struct tm { public int tm_sec, tm_min, tm_hour, tm_mday, tm_mon, tm_year, tm_wday, tm_yday, tm_isdst; }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct _SECURITY_ATTRIBUTES { }
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct _RTL_CRITICAL_SECTION { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _variant_t { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CComBSTR { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CComVariant { }

// MFC
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CObject { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CException { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CDumpContext { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct AFX_EXCEPTION_LINK { }
[StructLayout(LayoutKind.Sequential, Size = 128)] internal struct CWnd { }
[StructLayout(LayoutKind.Sequential, Size = 168)] internal struct CDialog { }
[StructLayout(LayoutKind.Sequential, Size = 128)] internal struct CEdit { }
[StructLayout(LayoutKind.Sequential, Size = 128)] internal struct CComboBox { }
[StructLayout(LayoutKind.Sequential, Size = 128)] internal struct CSliderCtrl { }
[StructLayout(LayoutKind.Sequential, Size = 128)] internal struct CSpinButtonCtrl { }
[StructLayout(LayoutKind.Sequential, Size = 128)] internal struct CTabCtrl { }
[StructLayout(LayoutKind.Sequential, Size = 128)] internal struct CToolTipCtrl { }
[StructLayout(LayoutKind.Sequential, Size = 200)] internal struct CWinApp { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CGdiObject { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CBitmap { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CFont { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CPen { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CDC { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CMenu { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CDataExchange { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CFileTimeSpan { }
[StructLayout(LayoutKind.Sequential, Size = 304)] internal struct CFileStatus { }
[StructLayout(LayoutKind.Sequential, Size = 256)] internal struct CFileDialog { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct CStringArray { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct CWordArray { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct CByteArray { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct CDWordArray { }
[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct CObList { }
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct CArchive { }
[StructLayout(LayoutKind.Sequential)] internal struct CRect { public int left, top, right, bottom; }
[StructLayout(LayoutKind.Sequential)] internal struct CSize { public int cx, cy; }
[StructLayout(LayoutKind.Sequential)]
internal struct CPoint
{
	public int x, y;
	/// <summary>
	/// CPoint is a separate struct that becomes a tagPOINT by copying x and y; in MFC, CPoint
	/// derives from tagPOINT, so a CPoint* is also a POINT*.
	/// </summary>
	public static implicit operator tagPOINT(CPoint point) => new tagPOINT { x = point.x, y = point.y };
}
// Function-pointer fields are void*: the 32-bit Mono crashes on structs with delegate* fields.
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct CRuntimeClass
{
	/// <summary>
	/// Only these five members are declared; MFC's CRuntimeClass goes on with m_pNextClass and
	/// m_pClassInit, so it is larger than this struct.
	/// </summary>
	public sbyte* m_lpszClassName;
	public int m_nObjectSize;
	public uint m_wSchema;
	public void* m_pfnCreateObject;
	public CRuntimeClass* m_pBaseClass;
}
// The form a message-map entry's handler takes after self (its nSig); End (0) ends a map.
// Void, Int, Icon: () returning nothing, an int, an HICON; WParamLParam: (wParam, lParam) -> LRESULT;
// Dc: (CDC*) -> BOOL; SysCommand: (nID, lParam); MinMaxInfo: (MINMAXINFO*); Notify: (NMHDR*, LRESULT*);
// CtlColor: (CDC*, CWnd*, nCtlColor) -> HBRUSH; DrawItem: (nIDCtl, DRAWITEMSTRUCT*); FlagsPoint:
// (nFlags, CPoint); Size: (nType, cx, cy); Char: (nChar, nRepCnt, nFlags); Create: (CREATESTRUCT*) -> int;
// SetCursor: (CWnd*, nHitTest, message) -> BOOL.
internal enum AfxSig
{
	/// <summary>
	/// End, as 0, lines up with MFC's AfxSig_end, but MFC's enum has many more members under other
	/// names.
	/// </summary>
	End, Void, Int, Icon, WParamLParam, Dc, SysCommand, MinMaxInfo, Notify, CtlColor, DrawItem,
	FlagsPoint, Size, Char, Create, SetCursor,
}
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct AFX_MSGMAP_ENTRY { public uint nMessage, nCode, nID, nLastID; public int nSig; public void* pfn; }
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct AFX_MSGMAP { public void* pfnGetBaseMap; public AFX_MSGMAP_ENTRY* lpEntries; }

// Markup (CMarkup): the current position at +12.
[StructLayout(LayoutKind.Sequential, Size = 32)] internal struct CXMarkup { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct MCD_CSTR { }

// Tags of the eight placement-new overloads.
namespace System.Runtime.CompilerServices { internal struct __clr_placement_new_t { } }
internal static class bo { internal struct __clr_placement_new_t { } }
internal static class ah { internal struct __clr_placement_new_t { } }
internal static class z { internal struct __clr_placement_new_t { } }
internal static class bh { internal struct __clr_placement_new_t { } }
internal static class aq { internal struct __clr_placement_new_t { } }
internal static class j { internal struct __clr_placement_new_t { } }
internal static class ad { internal struct __clr_placement_new_t { } }

namespace ATL
{
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CSimpleStringT { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CStringT { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CSimpleArray { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CAtlBaseModule { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CAtlReleaseManagedClassFactories { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CAtlStringMgr { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CAtlTransactionManager { }
	[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct CComCriticalSection { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CHandle { }
	[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct CNilStringData { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CRegKey { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CTime { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CWin32Heap { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct IAtlStringMgr { }
	[StructLayout(LayoutKind.Sequential, Size = 44)] internal struct _ATL_WIN_MODULE70 { }
	namespace ATLImplementationDetails { [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct CAtlStringMgrStaticInitializer { } }
}

namespace DuiLib
{
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CWindowWnd { }
	[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct WindowImplBase { }
	[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CPaintManagerUI { }
	[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CControlUI { }
	[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CButtonUI { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CDelegateBase { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CDelegateStatic { }
	internal static class MenuObserverImpl { [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct Iterator { } }
}

namespace Gdiplus
{
	/// <summary>
	/// Only the first four GDI+ Status codes are declared; the real enum goes on from ObjectBusy
	/// (4), so a larger code cast to it gives an unnamed value here.
	/// </summary>
	internal enum Status { Ok = 0, GenericError = 1, InvalidParameter = 2, OutOfMemory = 3 }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct Color { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct Point { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct PointF { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct Size { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct SizeF { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct StringFormat { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct Image { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct GraphicsPath { }
	internal struct GpStringFormat { }
	internal struct GpPath { }
}

namespace std
{
	// Wide and narrow strings (24 bytes), their iterators, allocators and guards.
	[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct wstring { }
	[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct char_string { }
	[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct char_string_val { }
	[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct string_val { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct wstring_iterator { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct wstring_const_iterator { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct wchar_allocator { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct char_allocator { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct char_vector { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct wchar_vector { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct wchar_values { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct char_values { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct char_backout { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct wchar_backout { }
	// Vector of wide strings, its iterators, allocator, pair and guard.
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct wstring_vector { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct wstring_vector_const_iterator { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct wstring_vector_iterator { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct wstring_allocator { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct wstring_vector_pair { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct wstring_vector_values { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct wstring_backout { }
	// Vectors of TemplateInfo* and SrcFileInfo* with their iterators, allocators and guards.
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct src_file_iterator { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct template_iterator { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct template_list { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct src_file_list { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct template_allocator { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct src_file_allocator { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct template_list_pair { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct src_file_list_pair { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct template_list_values { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct src_file_list_values { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct template_guard { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct src_file_guard { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct src_file_const_iterator { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct template_const_iterator { }
	// Wide string buffer (state flags at +60) and the string stream holding it at +4.
	[StructLayout(LayoutKind.Sequential, Size = 64)] internal struct wstringbuf { }
	[StructLayout(LayoutKind.Sequential, Size = 72)] internal struct wstringstream { }
	// Trees: head pointer +0 and size +4; a node is 64 bytes.
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct tree { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct global_tree { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct tree_val { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct tree_allocator_pair { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct tree_compare_pair { }
	[StructLayout(LayoutKind.Sequential, Size = 64)] internal struct tree_node { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct tree_node_allocator { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct key_compare { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct adv { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct aan { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct aad { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct afp { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct _Container_base0 { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _Container_proxy { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct _Iterator_base0 { }
	[StructLayout(LayoutKind.Sequential)] internal unsafe struct _Iterator_base12 { public _Container_proxy* _Myproxy; public _Iterator_base12* _Mynextiter; }
	internal struct _One_then_variadic_args_t { }
	internal struct _Zero_then_variadic_args_t { }
	internal struct _Value_init_tag { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct exception_ptr { }
}
