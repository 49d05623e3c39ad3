// Stand-in for the C and C++ runtime the program links: operator new/delete, the std::wstring,
// std::vector and std::_Tree internals its routines call, the string-stream buffer, exit-time
// registration and a few C library functions. They work on the 32-bit layouts the program reads,
// in native memory, and grow storage by the program's own growth and allocation functions.
global using static CppRuntime;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using std;

internal static unsafe class CppRuntime
{
	private static char* wcstokNext;
	private static global_tree* tree;
	private static List<IntPtr> atExit;

	// wstring assign(ptr, count). Past the capacity it takes a new buffer by the library's string
	// rule: the count with its low 3 bits set, or half again the old capacity if that is larger.
	internal static wstring* WString_Assign(wstring* self, char* ptr, uint count)
	{
		uint capacity = *(uint*)((byte*)self + 20);
		if (count > capacity)
		{
			uint grown = Math.Max(count | 7, capacity > 2147483646 - capacity / 2 ? 2147483646 : capacity + capacity / 2);
			char* buffer = (char*)Allocate((grown + 1) * 2);
			memmove(buffer, ptr, count * 2);
			WString_Tidy(self);
			*(char**)self = buffer;
			*(uint*)((byte*)self + 20) = grown;
		}
		else
			memmove(Module1.WStringCStr(self), ptr, count * 2);
		Module1.WStringSetEnd(self, count);
		return self;
	}

	internal static void WString_Tidy(wstring* self)
	{
		uint capacity = *(uint*)((byte*)self + 20);
		if (capacity >= 8)
			Deallocate(*(char**)self, (capacity + 1) * 2);
		*(uint*)((byte*)self + 20) = 7;
		Module1.WStringSetEnd(self, 0);
	}

	internal static void WString_TakeContents(wstring* self, wstring* right)
	{
		memmove(self, right, 24);
		*(uint*)((byte*)right + 20) = 7;
		Module1.WStringSetEnd(right, 0);
	}

	internal static wstring* WString_CopyConstruct(wstring* self, wstring* right)
	{
		*(uint*)((byte*)self + 20) = 7;
		return WString_Assign(self, Module1.WStringCStr(right), Module1.WStringSize(right));
	}

	internal static void ZeroRange(char* first, char* last) => Zero(first, last);
	internal static void ZeroRange(sbyte* first, sbyte* last) => Zero(first, last);
	internal static void ZeroRange(TemplateInfo** first, TemplateInfo** last) => Zero(first, last);
	internal static void ThrowInvalidStringPosition() => throw new ArgumentOutOfRangeException(null, "invalid string position");
	internal static void ThrowInvalidVectorSubscript() => throw new ArgumentOutOfRangeException(null, "invalid vector subscript");
	internal static void ThrowBadArrayNewLength() => throw new OutOfMemoryException("bad_array_new_length");

	// Big blocks are aligned to 32 bytes, the block's own address kept just before them.
	internal static void* AllocateAligned(uint bytes)
	{
		if (bytes > uint.MaxValue - 35)
			ThrowBadArrayNewLength();
		byte* block = (byte*)Module1.@new(bytes + 35);
		void** aligned = (void**)((nint)(block + 35) & ~(nint)31);
		aligned[-1] = block;
		return aligned;
	}

	internal static void WStringVector_Tidy(wstring_vector* self)
	{
		for (wstring* s = *(wstring**)self; s < *(wstring**)((byte*)self + 4); s++)
			WString_Tidy(s);
		FreeStorage(self);
	}

	internal static void WStringVector_Assign(wstring_vector* self, wstring* first, uint count)
	{
		if (count > Module1.WStringVectorCapacity(self))
		{
			uint capacity = Module1.CalculateWStringVectorGrowth(self, count);
			WStringVector_Tidy(self);
			Module1.BuyWStringVector(self, capacity);
			*(wstring**)((byte*)self + 4) = Module1.UninitializedCopyWStrings(first, count, *(wstring**)self);
			return;
		}
		wstring* mine = *(wstring**)self;
		uint size = Module1.WStringVectorSize(self), kept = Math.Min(count, size);
		for (uint i = 0; i < kept; i++)
			Module1.AssignWString(mine + i, first + i);
		for (uint i = count; i < size; i++)
			WString_Tidy(mine + i);
		*(wstring**)((byte*)self + 4) = Module1.UninitializedCopyWStrings(first + kept, count - kept, mine + kept);
	}

	internal static wstring* WStringVector_EmplaceReallocate(wstring_vector* self, wstring* where, wstring* value)
	{
		uint capacity = Module1.CalculateWStringVectorGrowth(self, Module1.WStringVectorSize(self) + 1);
		byte* storage = (byte*)Module1.AllocateWStrings((wstring_allocator*)self, capacity);
		uint at = (uint)((byte*)where - *(byte**)self);
		WString_CopyConstruct((wstring*)(storage + at), value);
		return (wstring*)Rebuy(self, storage, capacity * 24, at, 24);
	}

	internal static void TemplateList_EmplaceBack(template_list* self, TemplateInfo** value)
	{
		uint capacity = Count(self) < Count(self, 8) ? 0 : Module1.TemplateListCalculateGrowth(self, Count(self) + 1);
		Push(self, *value, capacity, capacity == 0 ? null : Module1.TemplateAllocate((template_allocator*)self, capacity));
	}

	internal static void SrcFileList_EmplaceBack(src_file_list* self, SrcFileInfo** value)
	{
		uint capacity = Count(self) < Count(self, 8) ? 0 : Module1.SrcFileListCalculateGrowth(self, Count(self) + 1);
		Push(self, *value, capacity, capacity == 0 ? null : Module1.SrcFileAllocate((src_file_allocator*)self, capacity));
	}

	internal static void TemplateList_Tidy(template_list* self) => FreeStorage(self);
	internal static void SrcFileList_Tidy(src_file_list* self) => FreeStorage(self);

	internal static void TemplateList_Resize(template_list* self, uint newSize, _Value_init_tag* tag)
	{
		uint size = Count(self), capacity = Module1.TemplateListCalculateGrowth(self, newSize);
		TemplateInfo** storage = Module1.TemplateAllocate((template_allocator*)self, capacity);
		Module1.TemplateValueConstruct(storage + size, newSize - size, (template_allocator*)self);
		Rebuy(self, (byte*)storage, capacity * 4, size * 4, (newSize - size) * 4);
	}

	// Frees every node and the head; the tree is left with no head and size 0.
	internal static void TreeVal_EraseHead(tree_val* self, tree_node_allocator* allocator)
	{
		tree_node* head = *(tree_node**)self;
		if (head == null)
			return;
		Module1.Tree_EraseSubtree(self, allocator, *(tree_node**)((byte*)head + 4));
		Module1.FreeNode(allocator, head);
		*(tree_node**)self = null;
		*(int*)((byte*)self + 4) = 0;
	}

	// The module's global tree: its 8 bytes live as long as the process; constructed on first need,
	// destroyed by DestroyGlobalTree at exit.
	internal static global_tree* GlobalTree
	{
		get
		{
			if (tree == null)
				*(long*)(tree = (global_tree*)Module1.@new(8)) = 0;
			return *(int*)tree != 0 ? tree : Module1.ConstructTree(tree);
		}
	}

	internal static void DestroyGlobalTree()
	{
		if (tree != null)
			Module1.DestroyTree(tree);
	}

	// ATL's class factories: this program registers none, so there is nothing to release.
	internal static void ReleaseClassFactories()
	{
	}

	// std.wstringbuf, the wide string buffer: +4 start of the text, +8 next to read, +12 end of the get
	// area, +16 start of the put area, +20 next to write, +24 end of the put area, +56 end of the
	// text, +60 state flags: 1 text allocated, 2 constant (no put area), 4 no get area, 8 append
	// and 16 at end (writing starts at the end of the text). The text starts at the get area's
	// start, or at the put area's where there is no get area.
	internal static void WStringBuf_Tidy(wstringbuf* self)
	{
		char** p = (char**)self;
		char* start = p[1] != null ? p[1] : p[4];
		if ((*(int*)((byte*)self + 60) & 1) != 0)
			Deallocate(start, (uint)((byte*)p[14] - (byte*)start));
		Zero(p + 1, p + 7);
		p[14] = null;
		*(int*)((byte*)self + 60) &= ~1;
	}

	internal static void WStringBuf_Init(wstringbuf* self, char* text, uint count, int state)
	{
		char** p = (char**)self;
		*(int*)((byte*)self + 60) = state;
		if (count == 0 || (state & 6) == 6)
			return;
		char* buffer = (char*)Allocate(count * 2);
		memmove(buffer, text, count * 2);
		p[14] = buffer + count;
		if ((state & 4) == 0)
		{
			p[1] = p[2] = buffer;
			p[3] = p[14];
		}
		if ((state & 2) == 0)
		{
			p[4] = buffer;
			p[5] = (state & 24) != 0 ? p[14] : buffer;
			p[6] = p[14];
		}
		*(int*)((byte*)self + 60) = state | 1;
	}

	internal static void* memmove(void* dest, void* src, uint count)
	{
		byte* d = (byte*)dest, s = (byte*)src;
		if (d < s)
			for (uint i = 0; i < count; i++)
				d[i] = s[i];
		else
			for (uint i = count; i > 0; i--)
				d[i - 1] = s[i - 1];
		return dest;
	}

	internal static void free(void* p) => Marshal.FreeHGlobal((IntPtr)p);
	internal static int isdigit(int c) => c >= '0' && c <= '9' ? 1 : 0;
	internal static int isspace(int c) => c == ' ' || (c >= 9 && c <= 13) ? 1 : 0;

	// With no context, the next call's start is kept here, as the old C library does.
	internal static char* wcstok(char* text, char* delimiters, char** context)
	{
		char* s = text != null ? text : context != null ? *context : wcstokNext;
		if (s == null)
			return null;
		while (*s != 0 && IsIn(*s, delimiters))
			s++;
		char* token = *s != 0 ? s : null;
		while (*s != 0 && !IsIn(*s, delimiters))
			s++;
		if (*s != 0)
			*s++ = '\0';
		if (context != null)
			*context = s;
		else
			wcstokNext = s;
		return token;
	}

	internal static char* wcsstr(char* text, char* sub)
	{
		for (; ; text++)
		{
			int i = 0;
			while (sub[i] != 0 && text[i] == sub[i])
				i++;
			if (sub[i] == 0)
				return text;
			if (*text == 0)
				return null;
		}
	}

	internal static void _atexit_m(delegate*<void> function)
	{
		if (atExit == null)
		{
			atExit = new List<IntPtr>();
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => RunAtExit();
		}
		atExit.Add((IntPtr)(void*)function);
	}

	// What the process does at exit: runs the registered functions, the last registered first.
	internal static void RunAtExit()
	{
		while (atExit != null && atExit.Count > 0)
		{
			IntPtr function = atExit[atExit.Count - 1];
			atExit.RemoveAt(atExit.Count - 1);
			((delegate*<void>)(void*)function)();
		}
	}

	internal static void ___CxxCallUnwindDelDtor(delegate*<void*, void> destructor, void* instance) => destructor(instance);

	// exception_ptr: +0 a GCHandle of the exception, +4 its native reference count; 0 and 0 when empty.
	internal static void __ExceptionPtrCopy(exception_ptr* dest, exception_ptr* src)
	{
		*(long*)dest = *(long*)src;
		int* count = ((int**)src)[1];
		if (count != null)
			Interlocked.Increment(ref *count);
	}

	internal static void __ExceptionPtrDestroy(exception_ptr* self)
	{
		int* count = ((int**)self)[1];
		if (count != null && Interlocked.Decrement(ref *count) == 0)
		{
			GCHandle.FromIntPtr(*(IntPtr*)self).Free();
			Module1.delete(count);
		}
		*(long*)self = 0;
	}

	// The library's allocation rule: blocks of 4096 bytes and up go through AllocateAligned.
	private static void* Allocate(uint bytes) => bytes >= 4096 ? AllocateAligned(bytes) : Module1.@new(bytes);
	private static void Deallocate(void* p, uint bytes) => Module1.delete(bytes >= 4096 ? ((void**)p)[-1] : p, bytes);

	private static void Zero(void* first, void* last)
	{
		for (byte* p = (byte*)first; p < last; p++)
			*p = 0;
	}

	private static bool IsIn(char c, char* set)
	{
		for (; *set != 0; set++)
			if (*set == c)
				return true;
		return false;
	}

	// Vectors of pointers: the element count up to last (+4) or, with at 8, up to the end of capacity.
	private static uint Count(void* self, int at = 4) => (uint)(*(byte**)((byte*)self + at) - *(byte**)self) / 4;

	private static void FreeStorage(void* self)
	{
		byte** v = (byte**)self;
		if (v[0] != null)
			Deallocate(v[0], (uint)(v[2] - v[0]));
		v[0] = v[1] = v[2] = null;
	}

	// Moves a vector's elements into new storage, leaving gap bytes at byte offset at, frees the
	// old block and sets first, last and end; returns the gap.
	private static byte* Rebuy(void* self, byte* storage, uint capacityBytes, uint at, uint gap)
	{
		byte** v = (byte**)self;
		uint used = (uint)(v[1] - v[0]);
		memmove(storage, v[0], at);
		memmove(storage + at + gap, v[0] + at, used - at);
		FreeStorage(self);
		v[0] = storage;
		v[1] = storage + used + gap;
		v[2] = storage + capacityBytes;
		return storage + at;
	}

	// push_back of a pointer; storage, when given, is the grown block of that capacity.
	private static void Push(void* self, void* item, uint capacity, void* storage)
	{
		byte** v = (byte**)self;
		if (storage != null)
			Rebuy(self, (byte*)storage, capacity * 4, (uint)(v[1] - v[0]), 0);
		*(void**)v[1] = item;
		v[1] += 4;
	}
}

// operator new and delete: members of Module1, beside its placement forms, so that its calls resolve.
internal unsafe partial class Module1
{
	internal static void* @new(uint size) => (void*)Marshal.AllocHGlobal((IntPtr)(int)Math.Max(size, 1u));
	internal static void delete(void* p) => Marshal.FreeHGlobal((IntPtr)p);
	internal static void delete(void* p, uint size) => delete(p);
}
