// Stand-in for ATL and COM: the CString calls, the string manager, critical sections, the Win32
// heap, VARIANT and BSTR handling and the COM/MFC error throws. Errors throw COMException with
// the HRESULT; the MFC memory exception is an OutOfMemoryException.
global using static Atl;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ATL;

internal static unsafe class Atl
{
	// The static string manager: the manager at +0 (8 bytes), its nil string data at +8.
	private static byte* manager;
	private static readonly Dictionary<int, object> sections = new Dictionary<int, object>();

	internal static char* CSimpleStringT_GetString(CSimpleStringT* self) => *(char**)self;

	internal static char CSimpleStringT_GetAt(CSimpleStringT* self, int index)
	{
		// As ATL's GetAt: the terminating NUL may be read, anything past it is refused.
		if ((uint)index > (uint)CSimpleStringT_GetLength(self))
			AtlThrow(unchecked((int)0x80070057));
		return CSimpleStringT_GetString(self)[index];
	}

	internal static int CSimpleStringT_GetLength(CSimpleStringT* self) => ((int*)CSimpleStringT_GetString(self))[-3];

	internal static int CStringT_Compare(CStringT* self, char* other)
	{
		for (char* s = CSimpleStringT_GetString((CSimpleStringT*)self); ; s++, other++)
			if (*s != *other || *s == 0)
				return *s - *other;
	}

	internal static CStringT* CStringT_Assign(CStringT* self, CStringT* source)
	{
		char* old = *(char**)self;
		*(char**)self = NewData(CSimpleStringT_GetString((CSimpleStringT*)source), CSimpleStringT_GetLength((CSimpleStringT*)source));
		if (old != null)
			Release(old);
		return self;
	}

	// Test helpers playing the host's part: make a CString holding text, and release it.
	internal static CStringT* MakeCString(CStringT* self, string text)
	{
		fixed (char* chars = text)
			*(char**)self = NewData(chars, text.Length);
		return self;
	}

	internal static void ReleaseCString(CStringT* self) => Release(*(char**)self);

	// A block from the string manager: header, then the characters; empty text is the nil string.
	internal static char* NewData(char* text, int length)
	{
		InitializeStaticStringMgr();
		if (length == 0)
			return (char*)(manager + 24);
		int* header = (int*)Marshal.AllocHGlobal(16 + 2 * length + 2);
		header[0] = (int)manager;
		header[1] = header[2] = length;
		header[3] = 1;
		char* chars = (char*)(header + 4);
		Buffer.MemoryCopy(text, chars, 2 * length, 2 * length);
		chars[length] = '\0';
		return chars;
	}

	internal static void Release(char* chars)
	{
		int* header = (int*)chars - 4;
		if ((byte*)header != manager + 8 && --header[3] <= 0)
			Marshal.FreeHGlobal((IntPtr)header);
	}

	internal static void InitializeStaticStringMgr()
	{
		lock (sections)
		{
			if (manager != null)
				return;
			byte* block = (byte*)Marshal.AllocHGlobal(28);
			*(long*)block = 0;
			Module1.CNilStringData_Construct((CNilStringData*)(block + 8));
			Module1.CNilStringData_SetManager((CNilStringData*)(block + 8), (IAtlStringMgr*)block);
			manager = block;
		}
	}

	// A second initialization of a live section fails with ERROR_ALREADY_INITIALIZED.
	internal static int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* section, uint spinCount, uint flags)
	{
		lock (sections)
		{
			if (sections.ContainsKey((int)section))
			{
				Handles.LastError = 1247;
				return 0;
			}
			sections[(int)section] = new object();
			return 1;
		}
	}

	internal static void DeleteCriticalSection(_RTL_CRITICAL_SECTION* section)
	{
		lock (sections)
			sections.Remove((int)section);
	}

	// Each block keeps the size asked for in 8 bytes before it.
	internal static void* HeapAlloc(void* heap, uint flags, uint bytes)
	{
		byte* block = (byte*)Marshal.AllocHGlobal((int)bytes + 8);
		*(uint*)block = bytes;
		return block + 8;
	}

	internal static int HeapFree(void* heap, uint flags, void* p)
	{
		Marshal.FreeHGlobal((IntPtr)((byte*)p - 8));
		return 1;
	}

	internal static uint HeapSize(void* heap, uint flags, void* p) => *(uint*)((byte*)p - 8);

	internal static void AtlThrow(int hr) => throw new COMException("AtlThrow", hr);

	internal static void VariantInit(tagVARIANT* variant) => *(ushort*)variant = 0;

	// Copies the value types (EMPTY..DATE, ERROR, BOOL, DECIMAL, I1..UINT) whole and BSTRs as new
	// copies; any other type is refused before the destination is touched.
	internal static int VariantCopy(tagVARIANT* dest, tagVARIANT* src)
	{
		ushort vt = *(ushort*)src;
		if (vt >= 24 || (0xFF4DFF >> vt & 1) == 0)
			return unchecked((int)0x80020008);
		if (dest == src)
			return 0;
		if (*(ushort*)dest == 8)
			SysFreeString(*(char**)((byte*)dest + 8));
		Buffer.MemoryCopy(src, dest, 16, 16);
		uint bstr = *(uint*)((byte*)src + 8);
		if (vt == 8 && bstr != 0)
			*(char**)((byte*)dest + 8) = SysAllocStringByteLen(bstr, SysStringByteLen(bstr));
		return 0;
	}

	internal static char* SysAllocStringByteLen(uint source, uint length)
	{
		byte* block = (byte*)Marshal.AllocHGlobal((int)length + 6);
		*(uint*)block = length;
		if (source != 0)
			Buffer.MemoryCopy((void*)source, block + 4, length, length);
		block[length + 4] = block[length + 5] = 0;
		return (char*)(block + 4);
	}

	internal static uint SysStringByteLen(uint bstr) => bstr == 0 ? 0 : ((uint*)bstr)[-1];

	// The clearing step of VariantCopy; a null BSTR is allowed.
	internal static void SysFreeString(char* bstr)
	{
		if (bstr != null)
			Marshal.FreeHGlobal((IntPtr)((byte*)bstr - 4));
	}

	internal static void _com_issue_error(int hr) => throw new COMException("_com_error", hr);

	internal static void AfxThrowMemoryException() => throw new OutOfMemoryException();

	internal static void AfxThrowOleException(int hr) => throw new COMException("COleException", hr);
}
