using System;

// The program's own controls: runtime classes, message maps and the steps their handlers call.
internal unsafe partial class Module1
{
	internal static CRuntimeClass* cpk;

	internal static CRuntimeClass* hco() => throw new NotImplementedException();
	internal static CRuntimeClass* hei() => throw new NotImplementedException();
	internal static CRuntimeClass* hft() => throw new NotImplementedException();
	internal static CRuntimeClass* fso() => throw new NotImplementedException();
	internal static AFX_MSGMAP* ekr() => throw new NotImplementedException();
	internal static AFX_MSGMAP* fnj() => throw new NotImplementedException();
	internal static AFX_MSGMAP* fop() => throw new NotImplementedException();
	internal static AFX_MSGMAP* frb() => throw new NotImplementedException();
	internal static AFX_MSGMAP* fub() => throw new NotImplementedException();
	internal static void ekv(CHoverButton* self) => throw new NotImplementedException();
	internal static void fov(CEditWithButton* self) => throw new NotImplementedException();
	internal static int fsa(CHyperLink* self, char* url, int showCmd) => throw new NotImplementedException();
	internal static void frz(CHyperLink* self, int error) => throw new NotImplementedException();
	internal static void frx(CHyperLink* self) => throw new NotImplementedException();
	internal static void frw(CHyperLink* self) => throw new NotImplementedException();
	internal static CARRegistry* fsq(CARRegistry* self) => throw new NotImplementedException();
	internal static void ejb(void* self) => throw new NotImplementedException();
	internal static void fud(CCoolButtonBar* self, _COOLBUTTONBAR_DATA* data) => throw new NotImplementedException();
	internal static void fuu(CCoolButtonBar* self) => throw new NotImplementedException();
}
