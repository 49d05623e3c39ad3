/*
 * Checks the ATL, COM and CString helpers against hand-laid native structures. It covers digit
 * parsing, HRESULT conversion and checked arithmetic, critical section and module setup, the heap,
 * handle, registry key and nil string wrappers, simple arrays, time, string manager sharing and
 * equality, BSTR and VARIANT copies, and turning HRESULTs into exceptions. Memory comes from a
 * Native scope or stackalloc, and strings built with MakeCString are released before each test
 * ends.
 */
using System;
using System.Runtime.InteropServices;
using ATL;
using Xunit;
using static Atl;
using static Module1;

public unsafe class AtlComTests
{
	/// <summary>
	/// HRESULTs the helpers return. Ints copies raw ints out so whole layouts can be compared at
	/// once.
	/// </summary>
	const int InvalidArg = unchecked((int)0x80070057), Overflow = unchecked((int)0x80070216), BadVarType = unchecked((int)0x80020008);

	static int[] Ints(void* p, int count)
	{
		var a = new int[count];
		Marshal.Copy((IntPtr)p, a, 0, count);
		return a;
	}

	[Fact]
	public void GetIntReadsDigitsFromIndex()
	{
		using var n = new Native();
		var s = (CStringT*)n.Zeroed(12);
		MakeCString(s, "ab12x");
		MakeCString(s + 1, "000");
		MakeCString(s + 2, "7");
		// GetInt reads the digit run starting at the index. "ab12x" from index 2 gives 12,
		// stopping at 'x'. A letter at the index, the string "000", or an index past the end all
		// give -1.
		Assert.Equal(12, GetInt(s, 2));
		Assert.Equal(-1, GetInt(s, 0));
		Assert.Equal(-1, GetInt(s + 1, 0));
		Assert.Equal(7, GetInt(s + 2, 0));
		Assert.Equal(-1, GetInt(s + 2, 1));
		for (int i = 0; i < 3; i++)
			ReleaseCString(s + i);
	}

	[Fact]
	public void AtlArithmeticAndHresults()
	{
		// 5 is wrapped as 0x80070005, 0 stays 0, and a value that is already an HRESULT passes
		// through unchanged.
		Assert.Equal(unchecked((int)0x80070005), HRESULT_FROM_WIN32(5));
		Assert.Equal(0, HRESULT_FROM_WIN32(0));
		Assert.Equal(InvalidArg, HRESULT_FROM_WIN32(0x80070057));
		uint u = 7;
		int i = 7;
		Assert.Equal(0, AtlMultiplyUInt(&u, 3, 4));
		Assert.Equal(12u, u);
		// 65536 * 65536 is 2^32, one more than uint holds. Every overflowing call returns Overflow
		// and leaves u at 12, as the next assertions check.
		Assert.Equal(Overflow, AtlMultiplyUInt(&u, 65536, 65536));
		Assert.Equal(Overflow, AtlMultiplyULong(&u, 65536, 65536));
		Assert.Equal(Overflow, AtlAddUInt(&u, uint.MaxValue, 1));
		Assert.Equal(Overflow, AtlAddULong(&u, 1, uint.MaxValue));
		Assert.Equal(12u, u);
		Assert.Equal(0, AtlAddULong(&u, 1, 2));
		Assert.Equal(3u, u);
		Assert.Equal(Overflow, AtlAddInt(&i, int.MaxValue, 1));
		Assert.Equal(7, i);
		Assert.Equal(0, AtlAddInt(&i, 3, 2));
		Assert.Equal(5, i);
		// AlignUp rounds 13 up to the next multiple of 8, 16, and leaves 16 as it is.
		Assert.Equal(16, AtlAlignUp(13, 8));
		Assert.Equal(16, AtlAlignUp(16, 8));
	}

	[Fact]
	public void CriticalSectionsAndModuleInit()
	{
		using var n = new Native();
		var m = (_ATL_WIN_MODULE70*)n.Zeroed(44);
		// The critical section sits 4 bytes into the module block, right after its size field.
		var cs = (CComCriticalSection*)((byte*)m + 4);
		Assert.Equal(InvalidArg, AtlWinModuleInit(null));
		*(int*)m = 40;
		((int*)m)[7] = 9;
		// A size field of 40 instead of 44 is refused, and int 7 keeps its 9. After the successful
		// init it reads 0.
		Assert.Equal(InvalidArg, AtlWinModuleInit(m));
		Assert.Equal(9, ((int*)m)[7]);
		*(int*)m = 44;
		CComCriticalSection_Construct(cs);
		// A live section cannot be set up twice; the last error comes back as an HRESULT.
		int first = AtlWinModuleInit(m), again = CComCriticalSection_Init(cs);
		// After Term, Init succeeds again, so the section can be set up anew once it has been torn
		// down.
		int term = CComCriticalSection_Term(cs), afterTerm = CComCriticalSection_Init(cs);
		CComCriticalSection_Term(cs);
		// LastError is shared, so it is cleared to keep the failed Init from leaking into other
		// tests.
		Handles.LastError = 0;
		Assert.Equal(0, first);
		Assert.Equal(0, ((int*)m)[7]);
		Assert.Equal(unchecked((int)0x800704DF), again);
		Assert.Equal(0, term);
		Assert.Equal(0, afterTerm);
	}

	[Fact]
	public void HeapHandleRegKeyAndNilString()
	{
		using var n = new Native();
		var heap = (CWin32Heap*)n.Zeroed(8);
		void* p = CWin32Heap_Allocate(heap, 13);
		Assert.Equal(13u, CWin32Heap_GetSize(heap, p));
		CWin32Heap_Free(heap, p);
		// Freeing null is accepted without error.
		CWin32Heap_Free(heap, null);
		var nil = (CNilStringData*)n.Zeroed(20);
		*(int*)nil = 5;
		CNilStringData_Construct(nil);
		// Construct overwrites the 5 in the first int and leaves the layout 0, 0, 0, 2, 0.
		Assert.Equal(new[] { 0, 0, 0, 2, 0 }, Ints(nil, 5));
		CNilStringData_SetManager(nil, (IAtlStringMgr*)heap);
		Assert.Equal((int)heap, *(int*)nil);
		var h = (CHandle*)n.Zeroed(8);
		CHandle_Attach(h, (void*)5);
		CHandle_Assign(h + 1, h);
		// Assign moves the handle: the source is zeroed and the target holds 5. Detach then
		// returns it and zeroes the target.
		Assert.Equal(new[] { 0, 5 }, Ints(h, 2));
		Assert.True(CHandle_Detach(h + 1) == (void*)5);
		Assert.Equal(new[] { 0, 0 }, Ints(h, 2));
		var k = (CRegKey*)n.Zeroed(24);
		((int*)k)[1] = 4;
		CRegKey_Attach(k, (HKEY__*)3);
		// Attach sets the key and clears the two ints after it, dropping the 4 written before.
		Assert.Equal(new[] { 3, 0, 0 }, Ints(k, 3));
		((int*)k)[1] = 4;
		((int*)k)[2] = 8;
		CRegKey_Assign(k + 1, k);
		// Assign moves all three ints of the key and zeroes the source. Detach zeroes the target
		// as well.
		Assert.Equal(new[] { 0, 0, 0, 3, 4, 8 }, Ints(k, 6));
		Assert.True(CRegKey_Detach(k + 1) == (HKEY__*)3);
		Assert.Equal(new int[6], Ints(k, 6));
	}

	[Fact]
	public void SimpleArrayBoundsAndRemoveAll()
	{
		using var n = new Native();
		var a = SimpleArray_Construct((CSimpleArray*)n.Zeroed(12));
		var data = (ushort*)Marshal.AllocHGlobal(6);
		data[2] = 42;
		*(ushort**)a = data;
		((int*)a)[1] = ((int*)a)[2] = 3;
		Assert.Equal(3, SimpleArray_GetSize(a));
		Assert.Equal(42, *SimpleArray_ElementAt(a, 2));
		// Index 3, equal to the size, and index -1 both throw COMException. The first is checked
		// for its error code.
		Assert.Equal(unchecked((int)0x8000000B), Assert.Throws<COMException>(() => { SimpleArray_ElementAt(a, 3); }).ErrorCode);
		Assert.Throws<COMException>(() => { SimpleArray_ElementAt(a, -1); });
		SimpleArray_RemoveAll(a);
		// RemoveAll zeroes the data pointer, the size and the third int.
		Assert.Equal(new int[3], Ints(a, 3));
		SimpleArray_Destruct(a);
	}

	[Fact]
	public void TimeIsNow()
	{
		using var n = new Native();
		var t = (CTime*)n.Zeroed(8);
		*(long*)t = 5;
		CTime_Construct(t);
		Assert.Equal(0, *(long*)t);
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), filled;
		CTime_GetCurrentTime(t);
		// The range 0 to 2 lets the clock tick between sampling now and the call.
		Assert.InRange(*(long*)t - now, 0, 2);
		Assert.Equal(Time64(&filled), filled);
		Assert.InRange(GetTime64(null) - now, 0, 2);
	}

	[Fact]
	public void StringManagerEqualsAndAssign()
	{
		using var n = new Native();
		var s = (CStringT*)n.Zeroed(20);
		InitializeStringMgr();
		char* nil = CSimpleStringT_GetString((CSimpleStringT*)MakeCString(s, ""));
		CAtlStringMgrStaticInitializer_Construct((ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer*)n.Zeroed(4));
		// The set-up happens once: empty strings share its nil string.
		Assert.True(CSimpleStringT_GetString((CSimpleStringT*)MakeCString(s + 1, "")) == nil);
		// The int just before the shared nil string's characters reads 2.
		Assert.Equal(2, ((int*)nil)[-1]);
		Assert.True(StringEquals(s, s + 1));
		MakeCString(s + 2, "abc");
		MakeCString(s + 3, "ab");
		MakeCString(s + 4, "abc");
		Assert.True(StringEquals(s + 2, s + 4));
		// A prefix is not equal in either order, so the comparison covers length as well as
		// characters.
		Assert.False(StringEquals(s + 2, s + 3));
		Assert.False(StringEquals(s + 3, s + 2));
		Assert.False(StringEquals(s, s + 2));
		var dlg = (CFolderDlg*)n.Zeroed(16);
		SetTitle(dlg, s + 2);
		SetTitle(dlg, s + 3);
		var title = (CStringT*)((byte*)dlg + 12);
		ReleaseCString(s + 3);
		// SetTitle keeps its own copy in the CString at byte 12. Releasing s + 3 afterwards leaves
		// "ab", and the second call replaced "abc".
		Assert.Equal("ab", new string(CSimpleStringT_GetString((CSimpleStringT*)title)));
		Assert.Equal(2, CSimpleStringT_GetLength((CSimpleStringT*)title));
		for (int i = 2; i < 5; i++)
			if (i != 3)
				ReleaseCString(s + i);
		ReleaseCString(title);
	}

	[Fact]
	public void BstrCopyKeepsByteLength()
	{
		byte[] bytes = { 65, 0, 0, 0, 66 };
		char* src, copy = null, none = null;
		fixed (byte* b = bytes)
			src = SysAllocStringByteLen((uint)b, 5);
		ComBstrCopy((CComBSTR*)&copy, (CComBSTR*)&src);
		Assert.True(copy != src);
		Assert.False(ComBstrIsEmpty((CComBSTR*)&copy));
		Assert.Equal(5u, SysStringByteLen((uint)copy));
		var got = new byte[7];
		Marshal.Copy((IntPtr)copy, got, 0, 7);
		// The copy holds the 5 bytes and then two zero bytes.
		Assert.Equal(new byte[] { 65, 0, 0, 0, 66, 0, 0 }, got);
		SysFreeString(copy);
		SysFreeString(src);
		// Copying a null BSTR leaves the destination empty.
		ComBstrCopy((CComBSTR*)&copy, (CComBSTR*)&none);
		Assert.True(ComBstrIsEmpty((CComBSTR*)&copy));
	}

	[Fact]
	public void VariantCopiesNumbersAndBstrs()
	{
		using var n = new Native();
		var num = (tagVARIANT*)n.Zeroed(64);
		tagVARIANT* str = num + 1, d = num + 2;
		*(ushort*)num = 3;
		((int*)num)[2] = 77;
		*(ushort*)str = 8;
		((int*)str)[2] = (int)SysAllocStringByteLen((uint)n.Str("hi"), 4);
		ComVariantCopy((CComVariant*)d, (CComVariant*)num);
		Assert.Equal(new[] { 3, 0, 77, 0 }, Ints(d, 4));
		Assert.Equal(0, ComVariantInternalCopy((CComVariant*)d, str));
		ComVariantCopyChecked((CComVariant*)d, str);
		Variant_Copy((_variant_t*)(num + 3), (_variant_t*)d);
		for (int i = 1; i < 4; i++)
		{
			Assert.Equal(8, *(ushort*)(num + i));
			Assert.Equal("hi", new string(((char**)(num + i))[2]));
			// Each BSTR copy is a new allocation, distinct from the variant it was copied from.
			Assert.True(i == 1 || ((int*)(num + i))[2] != ((int*)(num + i - 1))[2]);
		}
		for (int i = 1; i < 4; i++)
			SysFreeString(((char**)(num + i))[2]);
	}

	[Fact]
	public void FailedVariantCopyLeavesErrorAndThrows()
	{
		long* v = stackalloc long[6];
		var src = (tagVARIANT*)v;
		var d = (CComVariant*)(v + 2);
		*(ushort*)src = 9;
		// A variant of type 9 fails to copy. The destination is left as type 10 with BadVarType in
		// its value slot, and the exception carries the same code.
		Assert.Equal(BadVarType, Assert.Throws<COMException>(() => { ComVariantCopy(d, (CComVariant*)src); }).ErrorCode);
		Assert.Equal(new[] { 10, 0, BadVarType, 0 }, Ints(d, 4));
		*(long*)d = 0;
		Assert.Equal(BadVarType, ComVariantInternalCopy(d, src));
		Assert.Throws<COMException>(() => ComVariantCopyChecked(d, src));
		Assert.Equal(new[] { 10, 0, BadVarType, 0 }, Ints(d, 4));
		Assert.Equal(BadVarType, Assert.Throws<COMException>(() => { Variant_Copy((_variant_t*)(v + 4), (_variant_t*)src); }).ErrorCode);
	}

	[Fact]
	public void ComErrorsCarryTheHresult()
	{
		// That HRESULT becomes OutOfMemoryException, other failures become COMException with the
		// code, and ComCheckError throws only for negative values.
		Assert.Throws<OutOfMemoryException>(() => ThrowComError(unchecked((int)0x8007000E)));
		Assert.Equal(InvalidArg, Assert.Throws<COMException>(() => ThrowComError(InvalidArg)).ErrorCode);
		ComCheckError(0);
		ComCheckError(1);
		Assert.Equal(-1, Assert.Throws<COMException>(() => ComCheckError(-1)).ErrorCode);
	}
}
