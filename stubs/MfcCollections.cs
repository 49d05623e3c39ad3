// Stand-in for MFC's collections, archives and runtime-class checks: CStringArray, CByteArray and
// CDWordArray storage, a CArchive over a memory buffer, CRuntimeClass::IsDerivedFrom, and the
// archive and argument exceptions.
global using static MfcCollections;
using System;
using System.Runtime.InteropServices;

internal static unsafe class MfcCollections
{
	// The archive exception's cause: 2 readOnly, 3 endOfFile, 4 writeOnly, 6 badClass.
	internal sealed class ArchiveException : Exception
	{
		internal readonly int Cause;
		internal ArchiveException(int cause, string name) : base("archive " + name + ": cause " + cause) => Cause = cause;
	}

	// Arrays: data +4, size +8, max +12, grow-by +16 (0: grow by size / 8, within 4..1024).
	private static void SetSize(void* array, int newSize, int growBy, int elementSize, bool strings)
	{
		int* f = (int*)array;
		if (newSize < 0)
			AfxThrowInvalidArgException();
		if (growBy >= 0)
			f[4] = growBy;
		byte* data = (byte*)f[1];
		for (int i = newSize; strings && i < f[2]; i++)
			Atl.Release(((char**)data)[i]);
		if (newSize == 0)
		{
			Marshal.FreeHGlobal((IntPtr)data);
			f[1] = f[2] = f[3] = 0;
			return;
		}
		if (newSize > f[3])
		{
			int max = Math.Max(newSize, f[3] + (f[4] != 0 ? f[4] : Math.Min(1024, Math.Max(4, f[2] / 8))));
			byte* block = (byte*)Marshal.AllocHGlobal(max * elementSize);
			Buffer.MemoryCopy(data, block, max * elementSize, f[2] * elementSize);
			Marshal.FreeHGlobal((IntPtr)data);
			f[1] = (int)(data = block);
			f[3] = max;
		}
		for (int i = f[2] * elementSize; i < newSize * elementSize; i += strings ? 4 : 1)
			if (strings)
				*(char**)(data + i) = Atl.NewData(null, 0);
			else
				data[i] = 0;
		f[2] = newSize;
	}

	internal static void CStringArray_SetAtGrow(CStringArray* array, int index, char* text)
	{
		if (index < 0)
			AfxThrowInvalidArgException();
		if (index >= ((int*)array)[2])
			SetSize(array, index + 1, -1, 4, true);
		char** slot = (char**)((int*)array)[1] + index;
		Atl.Release(*slot);
		*slot = Atl.NewData(text, new string(text).Length);
	}

	internal static void CStringArray_SetSize(CStringArray* array, int newSize, int growBy) => SetSize(array, newSize, growBy, 4, true);
	internal static void CByteArray_SetSize(CByteArray* array, int newSize, int growBy) => SetSize(array, newSize, growBy, 1, false);
	internal static void CDWordArray_SetSize(CDWordArray* array, int newSize, int growBy) => SetSize(array, newSize, growBy, 4, false);

	// The archive's 40 bytes: buffer +0, capacity +4, read position +8, length written +12, mode +24
	// (bit 0 = loading). A storing archive appends; a loading one reads from its position to the length.
	// OpenArchive() opens a storing archive; OpenArchive(stored) a loading one over a copy of its bytes.
	internal static CArchive* OpenArchive(CArchive* stored = null)
	{
		int* f = (int*)Marshal.AllocHGlobal(40);
		for (int i = 0; i < 10; i++)
			f[i] = 0;
		if (stored != null)
		{
			CArchive_Write((CArchive*)f, (void*)((int*)stored)[0], (uint)((int*)stored)[3]);
			f[6] = 1;
		}
		return (CArchive*)f;
	}

	internal static void CloseArchive(CArchive* ar)
	{
		Marshal.FreeHGlobal((IntPtr)((int*)ar)[0]);
		Marshal.FreeHGlobal((IntPtr)ar);
	}

	internal static uint CArchive_Read(CArchive* ar, void* buffer, uint count)
	{
		int* f = (int*)ar;
		if ((f[6] & 1) == 0)
			AfxThrowArchiveException(4, null);
		int n = Math.Min((int)count, f[3] - f[2]);
		Buffer.MemoryCopy((byte*)f[0] + f[2], buffer, n, n);
		f[2] += n;
		return (uint)n;
	}

	internal static void CArchive_Write(CArchive* ar, void* buffer, uint count)
	{
		int* f = (int*)ar;
		int length = f[3] + (int)count;
		if ((f[6] & 1) != 0)
			AfxThrowArchiveException(2, null);
		if (length > f[1])
		{
			int capacity = Math.Max(length, f[1] * 2);
			byte* block = (byte*)Marshal.AllocHGlobal(capacity);
			Buffer.MemoryCopy((byte*)f[0], block, capacity, f[3]);
			Marshal.FreeHGlobal((IntPtr)f[0]);
			f[0] = (int)block;
			f[1] = capacity;
		}
		Buffer.MemoryCopy(buffer, (byte*)f[0] + f[3], count, count);
		f[3] = length;
	}

	internal static CArchive* CArchive_ReadInt(CArchive* ar, int* value)
	{
		if (CArchive_Read(ar, value, 4) != 4)
			AfxThrowArchiveException(3, null);
		return ar;
	}

	internal static CArchive* CArchive_WriteInt(CArchive* ar, int value)
	{
		CArchive_Write(ar, &value, 4);
		return ar;
	}

	// Objects: the first word (MFC's vtable pointer) holds the object's CRuntimeClass*; the archive
	// keeps that pointer (0 for no object). CObject::Serialize writes nothing, so no data follows.
	internal static CObject* CArchive_ReadObject(CArchive* ar, CRuntimeClass* requested)
	{
		CRuntimeClass* type;
		CArchive_ReadInt(ar, (int*)&type);
		if (type == null)
			return null;
		if (requested != null && CRuntimeClass_IsDerivedFrom(type, requested) == 0)
			AfxThrowArchiveException(6, null);
		CObject* obj = ((delegate*<CObject*>)type->m_pfnCreateObject)();
		*(CRuntimeClass**)obj = type;
		return obj;
	}

	internal static void CArchive_WriteObject(CArchive* ar, CObject* obj) => CArchive_WriteInt(ar, obj == null ? 0 : *(int*)obj);

	internal static void AfxThrowArchiveException(int cause, char* archiveName) => throw new ArchiveException(cause, new string(archiveName));
	internal static void AfxThrowInvalidArgException() => throw new ArgumentException("invalid argument");

	internal static int CRuntimeClass_IsDerivedFrom(CRuntimeClass* self, CRuntimeClass* baseClass)
	{
		for (CRuntimeClass* c = self; c != null; c = c->m_pBaseClass)
			if (c == baseClass)
				return 1;
		return 0;
	}
}
