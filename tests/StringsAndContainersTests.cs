/*
 * Checks the program's string, vector, list and tree helpers and its C runtime helpers by building
 * their memory layouts by hand and reading them back. A wide string keeps up to 7 characters
 * inline in its first 16 bytes, with the size at +16 and the capacity at +20, and moves to the
 * heap at 8 or more. Vectors keep three pointers, first, last and end of storage, from which the
 * growth tests derive capacity. Several tests trace the exact sequence of capacities that growth
 * produces, and others check the exception messages for bad positions and subscripts.
 */
using System;
using std;
using Xunit;
using M = Module1;

public unsafe class StringsAndContainersTests
{
	// A wstring laid out as the program keeps one: inline up to 7 characters, else on the heap.
	static wstring* W(Native n, string text)
	{
		wstring* s = n.New<wstring>();
		// Short text is written inline into the string; longer text goes to a native copy whose
		// pointer fills the first 4 bytes.
		char* data = text.Length < 8 ? (char*)s : *(char**)s = n.Str(text);
		for (int i = 0; i < text.Length; i++)
			data[i] = text[i];
		*(int*)((byte*)s + 16) = text.Length;
		*(int*)((byte*)s + 20) = Math.Max(text.Length, 7);
		return s;
	}

	static string S(wstring* s) => new string(M.WStringCStr(s), 0, (int)M.WStringSize(s));
	static bool Inline(wstring* s) => M.WStringCStr(s) == (char*)s;

	[Fact]
	public void WideStringsInlineAndOnTheHeap()
	{
		using var n = new Native();
		wstring* s = M.AssignWString(W(n, ""), W(n, "hello world"));
		Assert.False(Inline(s));
		Assert.True(M.WStringEqualsCStr(s, n.Str("hello world")));
		Assert.False(M.WStringEqualsCStr(s, n.Str("hello")));
		char* d = M.WStringCStr(s);
		wstring_iterator it;
		Assert.True(*(char**)M.WStringBegin(s, &it) == d && *(char**)M.WStringEnd(s, &it) == d + 11);
		char w = 'w';
		Assert.True(M.WCharFind(d, 11, &w) == d + 6);
		Assert.True(M.WCharFind(d, 6, &w) == null);
		// In hello world the first character not in leh is o, at index 4.
		Assert.Equal(4u, M.WCharFindFirstNotOf(d, 11, 0, n.Str("leh"), 3));
		// hello sorts before hellp because o is below p at the fifth character.
		Assert.Equal(-1, M.WCharCompare(d, n.Str("hellp"), 5));
		Assert.True(M.WCharTraitsEqual(d, 5, n.Str("hello"), 5));
		Assert.False(M.WCharTraitsEqual(d, 5, n.Str("hello"), 4));
		Assert.Equal("hello", S(M.WStringErase(s, 5)));
		M.WStringSetEnd(s, 4);
		Assert.True(M.WStringEqualsCStr(s, n.Str("hell")));
		wstring* copy = M.CopyAssignWString(W(n, "xy"), s);
		Assert.True(Inline(copy) && S(copy) == "hell");
		// The move takes s's heap buffer, so moved points at d and s is left empty and inline; a
		// self-move changes nothing.
		wstring* moved = M.MoveAssignWString(M.AssignWString(W(n, ""), W(n, "old text!")), s);
		Assert.True(S(moved) == "hell" && M.WStringCStr(moved) == d);
		Assert.True(M.WStringEmpty(s) && Inline(s));
		Assert.True(M.MoveAssignWString(moved, moved) == moved && S(moved) == "hell");
	}

	[Fact]
	public void NarrowStrings()
	{
		using var n = new Native();
		char_string_val* s = n.New<char_string_val>();
		M.InitEmptyCharString(s);
		Assert.True(M.CharStringPtr(s) == (sbyte*)s && M.CharStringValPtr((char_string*)s) == (sbyte*)s);
		sbyte* text = (sbyte*)n.Zeroed(8);
		// 0x7F and -128 differ in sign, so a -1 from comparing them shows bytes are compared as
		// unsigned, 0x7F below 0x80.
		text[0] = 0x7F; text[1] = 5; text[2] = -128;
		Assert.Equal(3u, M.CharLength(text));
		Assert.True(M.CharFind(text, 3, text + 2) == text + 2);
		Assert.True(M.CharFind(text, 2, text + 2) == null);
		Assert.Equal(-1, M.CharCompare(text, text + 2, 1));
		Assert.Equal(0, M.CharCompare(text, text, 3));
		M.CheckCharStringOffset((char_string*)s, 0);
	}

	[Fact]
	public void WideStringVectors()
	{
		using var n = new Native();
		wstring_vector* v = M.InitWStringVector(n.New<wstring_vector>());
		for (int i = 0; i < 10; i++)
			M.PushBackWString(v, W(n, i % 2 == 0 ? "s" + i : "a longer string " + i));
		// Growth adds half the capacity, or what is needed if more: 1, 2, 3, 4, 6, 9, 13 after ten
		// pushes.
		Assert.Equal(13u, M.WStringVectorCapacity(v));
		wstring* last = M.EmplaceBackWString(v, W(n, "last"));
		Assert.True(S(last) == "last" && M.WStringVectorSize(v) == 11);
		string all = "";
		wstring_vector_const_iterator it, end;
		for (M.WStringVectorBegin(v, &it), M.WStringVectorEnd(v, &end); M.WStringVectorIteratorNotEqual((wstring_vector_iterator*)&it, (wstring_vector_iterator*)&end); M.AdvanceWStringVectorIterator((wstring_vector_iterator*)&it))
			all += S(M.DerefWStringVectorIterator((wstring_vector_iterator*)&it)) + ",";
		Assert.StartsWith("s0,a longer string 1,s2,", all);
		wstring_vector* w = M.InitWStringVector(n.New<wstring_vector>());
		M.AssignWStringVector(w, v);
		wstring* first = *(wstring**)w;
		Assert.True(M.WStringVectorSize(w) == 11 && S(first + 1) == "a longer string 1");
		// Assigning the vector copies every string into its own buffer rather than sharing v's.
		Assert.True(M.WStringCStr(first + 1) != M.WStringCStr(*(wstring**)v + 1));
		M.TidyWStringVector(v);
		Assert.True(*(wstring**)v == null && M.WStringVectorSize(v) == 0 && M.WStringVectorCapacity(v) == 0);
		M.BuyWStringVector(v, 4);
		Assert.True(M.WStringVectorSize(v) == 0 && M.WStringVectorCapacity(v) == 4);
		// Copying into raw storage returns the end of the copied range.
		Assert.True(M.UninitializedCopyWStrings(first, 3, *(wstring**)v) == *(wstring**)v + 3);
		Assert.Equal("s2", S(*(wstring**)v + 2));
		M.AssignWStringVector(w, M.InitWStringVector(n.New<wstring_vector>()));
		Assert.Equal(0u, M.WStringVectorSize(w));
		M.TidyWStringVector(w);
	}

	[Fact]
	public void TemplateAndSourceFileLists()
	{
		using var n = new Native();
		template_list* t = M.TemplateListInit(n.New<template_list>());
		src_file_list* f = M.SrcFileListInit(n.New<src_file_list>());
		for (int i = 1; i <= 5; i++)
		{
			// Fake pointers 16, 32, 48, 64 and 80 sum to 240; five of them span 20 bytes, and five
			// pushes give capacity 6 by growth 1, 2, 3, 4, 6.
			TemplateInfo* ti = (TemplateInfo*)(i * 16);
			SrcFileInfo* si = (SrcFileInfo*)(i * 16);
			M.TemplateListPushBack(t, &ti);
			M.SrcFileListPushBack(f, &si);
		}
		Assert.True(M.TemplateListCapacity(t) == 6 && M.SrcFileListSize(f) == 5);
		Assert.True(*M.TemplateListAt(t, 3) == (TemplateInfo*)64 && *M.SrcFileListAt(f, 4) == (SrcFileInfo*)80);
		template_iterator b, e;
		int sum = 0;
		for (M.TemplateListBegin(t, &b), M.TemplateListEnd(t, &e); M.TemplateConstIteratorNotEqual((template_const_iterator*)&b, (template_const_iterator*)&e); M.TemplateConstIteratorIncrement((template_const_iterator*)&b))
			sum += (int)*M.TemplateConstIteratorGet((template_const_iterator*)&b);
		src_file_iterator fb, fe;
		M.SrcFileListBegin(f, &fb);
		M.SrcFileListEnd(f, &fe);
		Assert.True(sum == 240 && *M.SrcFileIteratorGet(&fb) == (SrcFileInfo*)16 && *(int*)&fe - *(int*)&fb == 20);
		_Value_init_tag tag;
		M.TemplateListResize(t, 2, &tag);
		// Shrinking to 2 and growing to 4 value-initialises the new slots to null.
		M.TemplateListResize(t, 4, &tag);
		Assert.True(*M.TemplateListAt(t, 1) == (TemplateInfo*)32 && *M.TemplateListAt(t, 3) == null);
		// Freed memory filled with -1 could be reused by the next resize, so the null at index 9
		// shows new slots are zeroed rather than left as found.
		int* junk = (int*)M.@new(40);
		for (int i = 0; i < 10; i++)
			junk[i] = -1;
		M.delete(junk);
		// Capacity 6 grows to 9 by half, which is too small for 10, so it becomes exactly 10.
		M.TemplateListResize(t, 10, &tag);
		Assert.True(M.TemplateListCapacity(t) == 10 && *M.TemplateListAt(t, 9) == null && *M.TemplateListAt(t, 1) == (TemplateInfo*)32);
		M.TemplateListClear(t);
		M.SrcFileListClear(f);
		Assert.True(M.TemplateListCapacity(t) == 10 && M.SrcFileListSize(f) == 0);
		M.TemplateListDestroy(t);
		M.SrcFileListDestroy(f);
		Assert.True(*(int*)t == 0 && M.TemplateListCapacity(t) == 0 && *(int*)f == 0 && M.SrcFileListCapacity(f) == 0);
	}

	[Fact]
	public void Trees()
	{
		using var n = new Native();
		global_tree* t = M.ConstructTree(n.New<global_tree>());
		byte* head = *(byte**)t;
		Assert.True(*(byte**)head == head && *(byte**)(head + 4) == head && head[13] == 1);
		// Builds a two-node tree by hand under the self-linked head, marking byte 13 as 0 on both
		// nodes and setting the size at +4 to 2, so DestroyTree has real nodes to free.
		byte* root = (byte*)M.AllocateNodes((tree_node_allocator*)t, 1), left = (byte*)M.AllocateNodes((tree_node_allocator*)t, 1);
		*(byte**)(head + 4) = root;
		*(byte**)root = left;
		*(byte**)(root + 8) = *(byte**)left = *(byte**)(left + 8) = head;
		root[13] = left[13] = 0;
		*(int*)((byte*)t + 4) = 2;
		M.DestroyTree(t);
		Assert.True(*(int*)t == 0 && *(int*)((byte*)t + 4) == 0);
		tree* r = (tree*)t;
		M.Tree_ResetHead(r);
		head = *(byte**)r;
		Assert.True(*(byte**)(head + 8) == head && head[12] == 1);
		M.DestroyTree(r);
	}

	[Fact]
	public void StringAssignReplacesTheStreamText()
	{
		using var n = new Native();
		wstring* text = W(n, "second text");
		// State 0 reads and writes; state 4 (a write-only stream) has no get area.
		foreach (int state in new[] { 4, 0 })
		{
			// The stream's state sits at +64, and its buffer pointers start at +4.
			wstringstream* stream = (wstringstream*)n.Zeroed(72);
			*(int*)((byte*)stream + 64) = state;
			M.StringAssign(stream, W(n, "first"));
			M.StringAssign(stream, text);
			char** buf = (char**)((byte*)stream + 4);
			// The second assign replaces the first text rather than adding to it, and copies it
			// instead of sharing the source's buffer.
			Assert.Equal("second text", new string(buf[4], 0, (int)(buf[14] - buf[4])));
			Assert.True(buf[4] != M.WStringCStr(text) && buf[2] == buf[1] && buf[5] == buf[4] && (buf[1] == buf[4]) == (state == 0));
		}
	}

	[Fact]
	public void CRuntimeHelpers()
	{
		using var n = new Native();
		char* delimiters = n.Str(",; ");
		string tokens = "";
		// Consecutive delimiters are skipped and a null first argument continues the previous
		// text: a, bc, d.
		for (char* p = M.TokenizeWString(n.Str(" a,bc;;d "), delimiters); p != null; p = M.TokenizeWString(null, delimiters))
			tokens += new string(p) + ".";
		Assert.Equal("a.bc.d.", tokens);
		char* hay = n.Str("hello");
		// An empty needle matches at the start of the haystack.
		Assert.True(M.wcsstr(hay, n.Str("ll")) == hay + 2 && M.wcsstr(hay, n.Str("lo!")) == null && M.wcsstr(hay, n.Str("")) == hay);
		Assert.True(M.Str_IsSpace((sbyte)' ') && M.Str_IsSpace((sbyte)'\t') && !M.Str_IsSpace((sbyte)'a'));
		char* s = n.Str("abcdef");
		// Copies [s, s+3) to s+1, overlapping: abcdef becomes aabcef. Then the bytes of characters
		// 2 to 5 move to the start, giving bcefef.
		M.WCharCopyMemmove(s, s + 3, s + 1);
		M.CharCopyMemmove((sbyte*)(s + 2), (sbyte*)(s + 6), (sbyte*)s);
		Assert.Equal("bcefef", new string(s));
		// Value-construction zeroes n elements and returns the end: two wide characters at s+1,
		// and one byte at s+4 that clears only the low byte.
		Assert.True(M.WCharValueConstructN(s + 1, 2, null) == s + 3 && M.CharValueConstructN((sbyte*)(s + 4), 1, null) == (sbyte*)(s + 4) + 1);
		Assert.True(s[0] == 'b' && s[1] == 0 && s[2] == 0 && s[3] == 'f' && *(byte*)(s + 4) == 0 && s[5] == 'f');
		global_tree* tree = CppRuntime.GlobalTree;
		M.RegisterAtExitCleanup();
		// Registering the cleanups gives the global tree a head; running the at-exit list clears
		// it.
		M.RegisterClassFactoriesCleanup();
		Assert.True(*(int*)tree != 0);
		CppRuntime.RunAtExit();
		Assert.Equal(0, *(int*)tree);
	}

	[Fact]
	public void GrowthRuleCapsAndAllocators()
	{
		using var n = new Native();
		int*[] v = { null, null, (int*)40 };
		fixed (int** p = v)
		{
			// The vector's third pointer is its end of storage, so 40 bytes hold 10 pointers and
			// 240 bytes hold 10 wide strings of 24 bytes. Growth is 10 + 5 = 15, or the request
			// when that is larger, as with 20.
			Assert.True(M.TemplateListCalculateGrowth((template_list*)p, 12) == 15 && M.TemplateListCalculateGrowth((template_list*)p, 20) == 20);
			p[2] = (int*)240;
			Assert.True(M.CalculateWStringVectorGrowth((wstring_vector*)p, 12) == 15 && M.CalculateWStringVectorGrowth((wstring_vector*)p, 20) == 20);
			// Adding half of 178956900 would pass the 24-byte element limit of 178956970, so
			// growth stops at that limit.
			p[2] = (int*)(24u * 178956900);
			Assert.Equal(178956970u, M.CalculateWStringVectorGrowth((wstring_vector*)p, 1));
			// -8 reads as 0xFFFFFFF8 bytes, so adding half would overflow; growth caps at
			// 1073741823 for pointers and 2147483647 for wide characters.
			p[2] = (int*)(-8);
			Assert.True(M.TemplateListCalculateGrowth((template_list*)p, 1) == 1073741823 && M.CalculateWCharVectorGrowth((wchar_vector*)p, 1) == 2147483647);
		}
		// A count above each type's limit throws; a count of zero returns null.
		Assert.Throws<OutOfMemoryException>(() => M.AllocateWStrings(null, 178956971));
		Assert.Throws<OutOfMemoryException>(() => M.TemplateAllocate(null, 1073741824));
		Assert.Throws<OutOfMemoryException>(() => M.SrcFileAllocate(null, 1073741824));
		Assert.Throws<OutOfMemoryException>(() => M.AllocateNodes(null, 67108864));
		Assert.True(M.AllocateWStrings(null, 0) == null && M.TemplateAllocate(null, 0) == null && M.AllocateNodes(null, 0) == null);
		wstring_vector* big = n.New<wstring_vector>();
		M.BuyWStringVector(big, 200);
		// A buffer for 200 strings (4800 bytes) starts on a 32-byte boundary.
		Assert.Equal(0, *(int*)big % 32);
		M.TidyWStringVector(big);
	}

	[Fact]
	public void InlineHeapSwitchAndPositionChecks()
	{
		using var n = new Native();
		wstring* s = M.AssignWString(W(n, ""), W(n, "1234567"));
		// Seven characters still fit inline, keeping capacity 7; eight move to the heap with
		// capacity 15.
		Assert.True(Inline(s) && *(int*)((byte*)s + 20) == 7);
		M.AssignWString(s, W(n, "12345678"));
		Assert.True(!Inline(s) && *(int*)((byte*)s + 20) == 15 && S(s) == "12345678");
		// A narrow string is inline while its capacity at +20 is below 16, and on the heap once it
		// reaches 16.
		char_string* c = n.New<char_string>();
		*(sbyte**)c = (sbyte*)n.Zeroed(16);
		*(int*)((byte*)c + 20) = 15;
		Assert.True(M.CharStringValPtr(c) == (sbyte*)c);
		*(int*)((byte*)c + 20) = 16;
		Assert.True(M.CharStringValPtr(c) == *(sbyte**)c);
		M.WStringErase(s, 8);
		M.CheckCharStringOffset(c, 0);
		M.CheckStringValOffset((string_val*)s, 8);
		// A position equal to the size is allowed; one past it throws invalid string position.
		Assert.Equal("invalid string position", Assert.Throws<ArgumentOutOfRangeException>(() => M.WStringErase(s, 9)).Message);
		Assert.Throws<ArgumentOutOfRangeException>(() => M.CheckCharStringOffset(c, 1));
		Assert.Throws<ArgumentOutOfRangeException>(() => M.CheckStringValOffset((string_val*)s, 9));
		template_list* t = M.TemplateListInit(n.New<template_list>());
		TemplateInfo* x = null;
		M.TemplateListPushBack(t, &x);
		M.TemplateListAt(t, 0);
		// At a size of 1, index 1 throws invalid vector subscript, and an empty list rejects index
		// 0.
		Assert.Equal("invalid vector subscript", Assert.Throws<ArgumentOutOfRangeException>(() => M.TemplateListAt(t, 1)).Message);
		Assert.Throws<ArgumentOutOfRangeException>(() => M.SrcFileListAt(M.SrcFileListInit(n.New<src_file_list>()), 0));
		M.TemplateListDestroy(t);
	}
}
