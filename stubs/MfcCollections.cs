// Stand-in for MFC's collections, archives and runtime-class checks: CStringArray, CByteArray and
// CDWordArray storage, a CArchive over a memory buffer, and the archive and argument exceptions.
global using static MfcCollections;
using System;
using System.Runtime.InteropServices;

internal static unsafe class MfcCollections
{
	internal static void hew(CStringArray* array, int index, char* text) => throw new NotImplementedException();
	internal static void hfa(CStringArray* array, int newSize, int growBy) => throw new NotImplementedException();
	internal static void hfd(CByteArray* array, int newSize, int growBy) => throw new NotImplementedException();
	internal static void hfi(CDWordArray* array, int newSize, int growBy) => throw new NotImplementedException();
	internal static uint hez(CArchive* ar, void* buffer, uint count) => throw new NotImplementedException();
	internal static void hfl(CArchive* ar, void* buffer, uint count) => throw new NotImplementedException();
	internal static CArchive* ftm(CArchive* ar, int* value) => throw new NotImplementedException();
	internal static CArchive* ftu(CArchive* ar, int value) => throw new NotImplementedException();
	internal static CObject* hex(CArchive* ar, CRuntimeClass* requested) => throw new NotImplementedException();
	internal static void hfm(CArchive* ar, CObject* obj) => throw new NotImplementedException();
	internal static void AfxThrowArchiveException(int cause, char* archiveName) => throw new NotImplementedException();
	internal static void AfxThrowInvalidArgException() => throw new NotImplementedException();
	internal static int hev(CRuntimeClass* self, CRuntimeClass* baseClass) => throw new NotImplementedException();
}
