// Stand-in for MFC's window plumbing: the module state, handle maps (FromHandle), Attach and
// DeleteObject, default message processing, dialog creation and DDX, and the few CWnd, CDialog,
// CTabCtrl, CToolTipCtrl and CFileDialog members the program calls.
global using static Mfc;
using System;

internal static unsafe class Mfc
{
	internal static void* AfxGetModuleState() => throw new NotImplementedException();
	internal static void AfxTryCleanup() => throw new NotImplementedException();
	internal static HINSTANCE__* AfxFindResourceHandle(char* name, char* type) => throw new NotImplementedException();
	internal static HINSTANCE__* AfxFindResourceHandle(ushort name, uint type) => throw new NotImplementedException();
	internal static int hcn(CWnd* self) => throw new NotImplementedException();
	internal static int hcu(CWnd* self, tagMSG* msg) => throw new NotImplementedException();
	internal static int hhm(CDialog* self, tagMSG* msg) => throw new NotImplementedException();
	internal static CWnd* hdx(HWND__* hWnd) => throw new NotImplementedException();
	internal static CDC* hcj(HDC__* hdc) => throw new NotImplementedException();
	internal static CGdiObject* heo(void* handle) => throw new NotImplementedException();
	internal static CMenu* hgf(HMENU__* menu) => throw new NotImplementedException();
	internal static int hce(CGdiObject* self, void* handle) => throw new NotImplementedException();
	internal static int hch(CDC* self, HDC__* hdc) => throw new NotImplementedException();
	internal static int hhl(CMenu* self, HMENU__* menu) => throw new NotImplementedException();
	internal static int hcv(CGdiObject* self) => throw new NotImplementedException();
	internal static CGdiObject* hcg(int hdc, void* handle) => throw new NotImplementedException();
	internal static int heg(CWnd* self) => throw new NotImplementedException();
	internal static int hcc(CWnd* self) => throw new NotImplementedException();
	internal static void hcb(CWnd* self, int enable) => throw new NotImplementedException();
	internal static int het(CWnd* self) => throw new NotImplementedException();
	internal static void hhd(CWnd* self) => throw new NotImplementedException();
	internal static void hes(CWnd* self) => throw new NotImplementedException();
	internal static HBRUSH__* hhf(CWnd* self, CDC* dc, CWnd* control, uint ctlColor) => throw new NotImplementedException();
	internal static int hhe(CWnd* self) => throw new NotImplementedException();
	internal static int hhr(CWnd* self, int show) => throw new NotImplementedException();
	internal static void hhw(CWinApp* self) => throw new NotImplementedException();
	internal static int glo(CTabCtrl* self, uint mask, int item, char* text, int image, int param) => throw new NotImplementedException();
	internal static int ejj(CDialog* self, ushort templateId, CWnd* parent) => throw new NotImplementedException();
	internal static void DDX_Control(CDataExchange* dx, int id, CWnd* control) => throw new NotImplementedException();
	internal static void* hde(CFileDialog* self) => throw new NotImplementedException();
	internal static int hfu(CToolTipCtrl* self, CWnd* window, uint toolId) => throw new NotImplementedException();
}
