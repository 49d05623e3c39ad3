// Stand-in for ATL and COM: the CString calls, the string manager, critical sections, the Win32
// heap, VARIANT and BSTR handling and the COM/MFC error throws.
global using static Atl;
using System;
using System.Runtime.InteropServices;
using ATL;

internal static unsafe class Atl
{
	internal static char* hbs(la* self) => throw new NotImplementedException();
	internal static char hby(la* self, int index) => throw new NotImplementedException();
	internal static int hbz(la* self) => throw new NotImplementedException();
	internal static int hdb(kz* self, char* other) => throw new NotImplementedException();
	internal static kz* hba(kz* self, kz* source) => throw new NotImplementedException();
	internal static int hfw(_RTL_CRITICAL_SECTION* section, uint spinCount, uint flags) => throw new NotImplementedException();
	internal static void DeleteCriticalSection(_RTL_CRITICAL_SECTION* section) => throw new NotImplementedException();
	internal static void* HeapAlloc(void* heap, uint flags, uint bytes) => throw new NotImplementedException();
	internal static int HeapFree(void* heap, uint flags, void* p) => throw new NotImplementedException();
	internal static uint HeapSize(void* heap, uint flags, void* p) => throw new NotImplementedException();
	internal static void fxs() => throw new NotImplementedException();
	internal static void euj(int hr) => throw new NotImplementedException();
	internal static void VariantInit(tagVARIANT* variant) => throw new NotImplementedException();
	internal static int VariantCopy(tagVARIANT* dest, tagVARIANT* src) => throw new NotImplementedException();
	internal static char* SysAllocStringByteLen(uint source, uint length) => throw new NotImplementedException();
	internal static uint SysStringByteLen(uint bstr) => throw new NotImplementedException();
	internal static void _com_issue_error(int hr) => throw new NotImplementedException();
	internal static void AfxThrowMemoryException() => throw new NotImplementedException();
	internal static void AfxThrowOleException(int hr) => throw new NotImplementedException();
}
