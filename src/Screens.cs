using System;

// The program's own screen state and the steps that join its handlers.
internal unsafe partial class Module1
{
	internal static CMainDlgUI* g_pMainDlgUI;
	internal static CDialog* g_CpTextEditTempDlg;
	internal static CEditTempImgDlg* g_CpImgEditTempDlg;
	internal static int g_nImageLocationVal;
	internal static int g_nImageTransparencyVal;
	internal static bool g_bNT;
	internal static ulong bay;
	internal static int bdd;

	internal static AFX_MSGMAP* gjc() => throw new NotImplementedException();
	internal static AFX_MSGMAP* gjo() => throw new NotImplementedException();
	internal static AFX_MSGMAP* glf() => throw new NotImplementedException();
	internal static AFX_MSGMAP* glu() => throw new NotImplementedException();
	internal static AFX_MSGMAP* gna() => throw new NotImplementedException();
	internal static void efz(CEditTemplateUI* self) => throw new NotImplementedException();
	internal static void gkj(CEditTempImgDlg* self) => throw new NotImplementedException();
	internal static void gll(CEditTemplateDlg* self) => throw new NotImplementedException();
	internal static void glm(CEditTemplateDlg* self) => throw new NotImplementedException();
	internal static void gtj(CDialog* textPage, int selection) => throw new NotImplementedException();
	internal static void enx(CMainDlgUI* self) => throw new NotImplementedException();
	internal static void end(CMainDlgUI* self) => throw new NotImplementedException();
	internal static void enq(CMainDlgUI* self, int result) => throw new NotImplementedException();
	internal static void gnv(CStarPdfWatermarkDlg* self) => throw new NotImplementedException();
}
