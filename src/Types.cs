/*
 * Declares the program's classes as opaque blocks whose only content is their size: code casts
 * pointers to them and reads fields at byte offsets, and sizeof of one sets how many bytes a new
 * object gets.
 */
using System.Runtime.InteropServices;

// The program's own classes, sized to cover the offsets its routines use.
internal struct TemplateInfo { }
/// <summary>
/// Fieldless, so it is only handled through pointers, such as the SrcFileInfo** items its list
/// holds.
/// </summary>
internal struct SrcFileInfo { }
/// <summary>
/// Seven ints in declaration order, 28 bytes under sequential layout.
/// </summary>
[StructLayout(LayoutKind.Sequential)] internal struct _COOLBUTTONBAR_DATA { public int bEnabled; public int nCommandID; public int nBitmapIndex; public int nToolTipID; public int nStyle, nReserved1, nReserved2; }

[StructLayout(LayoutKind.Sequential, Size = 320)] internal struct CHoverButton { }
[StructLayout(LayoutKind.Sequential, Size = 196)] internal struct CBmpButton { }
[StructLayout(LayoutKind.Sequential, Size = 200)] internal struct CEditWithButton { }
[StructLayout(LayoutKind.Sequential, Size = 348)] internal struct CHyperLink { }
[StructLayout(LayoutKind.Sequential, Size = 3048)] internal struct CCoolButtonBar { }
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct CARRegistry { }
[StructLayout(LayoutKind.Sequential, Size = 36)] internal struct CRedirector { }
[StructLayout(LayoutKind.Sequential, Size = 36)] internal struct CMyRedir { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CFolderDlg { }

/// <summary>
/// Holds the transparency slider at +424 and the location combo at +1136.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1520)] internal struct CEditTempImgDlg { }
/// <summary>
/// The tab control's HWND read at +328 lies inside these 424 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 424)] internal struct CEditTemplateDlg { }
[StructLayout(LayoutKind.Sequential, Size = 688)] internal struct CCustomMsgBoxDlg { }
/// <summary>
/// The icon sits at +6264 and the run's event in the last 4 bytes, at +6288.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 6292)] internal struct CStarPdfWatermarkDlg { }
[StructLayout(LayoutKind.Sequential, Size = 200)] internal struct CStarPDFWatermarkApp { }

/// <summary>
/// The window handle read at +4 fills its last 4 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CEditTemplateUI { }
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct CAboutDlgUI { }
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct CEvalutionDlgUI { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct CBaseDlgUI { }
[StructLayout(LayoutKind.Sequential, Size = 1916)] internal struct CMainDlgUI { }
