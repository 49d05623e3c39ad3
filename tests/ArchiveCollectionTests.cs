/*
 * Checks the archive and MFC collection helpers over raw native memory. Values written to a
 * storing archive must read back in the same order from a loading archive opened on it. Reads past
 * the end, or reads and writes against the archive's mode, throw ArchiveException with a cause
 * code. The array and list helpers read and clear fields at fixed int offsets. Objects live in a
 * Native scope, and archives are closed in finally blocks.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;
using static Module1;
using static MfcCollections;

public unsafe class ArchiveCollectionTests
{
	/// <summary>
	/// Placed in the fake runtime class as its create function. Its 4 bytes come from AllocHGlobal,
	/// so the object built while reading is freed with FreeHGlobal.
	/// </summary>
	static CObject* Create() => (CObject*)Marshal.AllocHGlobal(4);

	static int Cause(Action a) => Assert.Throws<ArchiveException>(a).Cause;

	[Fact]
	public void WhatIsWrittenReadsBack()
	{
		using var n = new Native();
		var type = (CRuntimeClass*)n.Zeroed(20);
		((int*)type)[3] = (int)(delegate*<CObject*>)&Create;
		var obj = n.New<CObject>();
		*(CRuntimeClass**)obj = type;
		var rect = new tagRECT { left = 1, top = 2, right = 3, bottom = 4 };
		CArchive* store = OpenArchive(), load = null;
		try
		{
			Assert.Equal(1, IsStoring(store));
			Assert.Equal(0, IsLoading(store));
			// Each write returns the archive, so the chain writes rect, -7, obj and a null object
			// in that order, and the read chain must mirror it.
			WriteObject(WriteObject(WriteInt32(WriteRect(store, &rect), -7), obj), null);
			load = OpenArchive(store);
			Assert.Equal(1, IsLoading(load));
			Assert.Equal(0, IsStoring(load));
			tagRECT back;
			int i;
			CObject* got, none;
			ReadObject(ReadObject(ReadInt32(ReadRect(load, &back), &i), &got), &none);
			Assert.Equal(rect, back);
			Assert.Equal(-7, i);
			// A null object written to the archive reads back as null, not as a new object.
			Assert.True(got != obj && *(CRuntimeClass**)got == type && none == null);
			Marshal.FreeHGlobal((IntPtr)got);
		}
		finally
		{
			CloseArchive(store);
			if (load != null)
				CloseArchive(load);
		}
	}

	[Fact]
	public void ReadsPastTheEndAndAgainstTheModeThrow()
	{
		using var n = new Native();
		byte* buf = n.Zeroed(16);
		CArchive* store = OpenArchive(), load = null;
		try
		{
			WriteInt32(store, 5);
			Assert.Equal(4, Cause(() => ReadExact(store, buf, 1)));
			load = OpenArchive(store);
			Assert.Equal(2, Cause(() => WriteInt32(load, 1)));
			// A rectangle needs more than the 4 bytes left. Those 4 bytes are still copied into
			// buf before cause 3 is thrown, as the next assertion shows.
			Assert.Equal(3, Cause(() => ReadRect(load, (tagRECT*)buf)));
			Assert.Equal(5, *(int*)buf);
			Assert.Equal(3, Cause(() => ReadExact(load, buf, 1)));
			Assert.Equal(3, Cause(() => ReadInt32(load, (int*)buf)));
		}
		finally
		{
			CloseArchive(store);
			if (load != null)
				CloseArchive(load);
		}
	}

	[Fact]
	public void StringArrayKeepsCopiesUntilRemoveAll()
	{
		using var n = new Native();
		var a = n.New<CStringArray>();
		int* f = (int*)a;
		char* text = n.Str("alpha");
		Assert.Equal(0, AddString(a, text));
		// Changing the caller's buffer after AddString leaves the stored "alpha" alone, so the
		// array keeps its own copy.
		text[0] = 'A';
		Assert.Equal(1, AddString(a, n.Str("be")));
		char** data = (char**)f[1];
		Assert.Equal("alpha", new string(data[0]));
		// Three ints before the second copy's characters hold its length 2, f[2] holds the count
		// 2, and the int just before the characters holds 1.
		Assert.Equal(new[] { 2, 2, 1 }, new[] { ((int*)data[1])[-3], f[2], ((int*)data[1])[-1] });
		RemoveAllStrings(a);
		Assert.Equal(new[] { 0, 0, 0 }, new[] { f[1], f[2], f[3] });
	}

	[Fact]
	public void RemoveAllEmptiesByteAndDWordArrays()
	{
		using var n = new Native();
		int* b = (int*)n.New<CByteArray>(), d = (int*)n.New<CDWordArray>();
		foreach (int* f in new[] { b, d })
		{
			f[1] = (int)Marshal.AllocHGlobal(8);
			f[2] = 2;
			f[3] = 2;
			// f[4] is set to 5 so the check below shows RemoveAll clears only the data pointer and
			// the next two ints.
			f[4] = 5;
		}
		RemoveAllBytes((CByteArray*)b);
		RemoveAllDWords((CDWordArray*)d);
		foreach (int* f in new[] { b, d })
			Assert.Equal(new[] { 0, 0, 0, 5 }, new[] { f[1], f[2], f[3], f[4] });
	}

	[Fact]
	public void WordArrayReachesOnlyItsElementsAndListTellsEmpty()
	{
		using var n = new Native();
		var a = n.New<CWordArray>();
		ushort* data = (ushort*)n.Zeroed(6);
		((int*)a)[1] = (int)data;
		((int*)a)[2] = 3;
		Assert.Equal(3, GetWordCount(a));
		Assert.True(WordElementAt(a, 0) == data && WordAt(a, 2) == data + 2);
		Assert.Throws<ArgumentException>(() => WordAt(a, 3));
		Assert.Throws<ArgumentException>(() => WordElementAt(a, -1));
		var list = n.New<CObList>();
		// IsListEmpty looks only at int index 3 of the list: 0 gives 1, 2 gives 0.
		Assert.Equal(1, IsListEmpty(list));
		((int*)list)[3] = 2;
		Assert.Equal(0, IsListEmpty(list));
	}
}
