/*
 * Raw-memory helpers for wide and narrow string objects, character buffers and vectors of 24-byte
 * wide-string records, plus a few dialog, markup and window callbacks. A string object keeps its
 * size at offset 16 and its capacity at offset 20. Offset 0 holds either the characters themselves
 * or a pointer to a separate block, and the capacity decides which. Vectors and backout records
 * keep pointers at offsets 0, 4 and 8, and the growth, allocation and append helpers keep those
 * pointers consistent with each other. The dialog and window helpers mostly forward to DuiLib,
 * MFC-style or Win32 calls using fields read at fixed offsets.
 */
using ClrServices = System.Runtime.CompilerServices;

internal unsafe partial class Module1
{
    /// <summary>
    /// Measures the zero-terminated _Ptr first and compares sizes before contents, so a length
    /// mismatch returns false without comparing any characters. Example: self holds "ab" with size
    /// 2 and _Ptr is "abc"; the measured length is 3, the size test fails and WCharCompare is never
    /// called.
    /// </summary>
    internal static bool WStringEqualsCStr(std.wstring* self, char* _Ptr)
    {
        char* end = _Ptr;
        // Testing before the loop gives an empty _Ptr a length of 0 without advancing end.
        if (*(short*)_Ptr != 0)
        {
            do
            {
                end++;
            }
            while (*(short*)end != 0);
        }
        int length = (int)(end - _Ptr);
        char* data = (char*)self;
        // When the capacity at offset 20 is 8 or more, the characters are in a separate block
        // whose address is stored at offset 0. Below 8, they sit inside the object starting at
        // offset 0. The other wide-string helpers here use the same test.
        bool isHeap = 8u <= *(uint*)((byte*)self + 20);
        if (isHeap)
        {
            data = *(char**)self;
        }
        uint size = *(uint*)((byte*)self + 16);
        // After the sizes match, WCharCompare checks exactly size characters, so neither zero
        // terminator is compared.
        return (int)size == length && WCharCompare(data, _Ptr, size) == 0;
    }

    /// <summary>
    /// Returns the first of the first _Count bytes that equals *_Ch, or null when _Count is 0 or no
    /// byte matches. The loop returns null at remaining == 1 only after that last byte has failed
    /// the test, so at most _Count bytes are read.
    /// </summary>
    internal static sbyte* CharFind(sbyte* _First, uint _Count, sbyte* _Ch)
    {
        sbyte* found = null;
        if (_Count != 0u)
        {
            sbyte wanted = *_Ch;
            sbyte* ptr = _First;
            uint remaining = _Count;
            while (*ptr != wanted)
            {
                if (remaining == 1u)
                {
                    return null;
                }
                remaining -= 1u;
                ptr++;
            }
            found = ptr;
        }
        return found;
    }

    /// <summary>
    /// Wide-character form of CharFind: it compares raw 16-bit units and returns the first match,
    /// or null when _Count is 0 or nothing matches.
    /// </summary>
    internal static char* WCharFind(char* _First, uint _Count, char* _Ch)
    {
        if (0u < _Count)
        {
            ushort wanted = *(ushort*)_Ch;
            char* ptr = _First;
            uint remaining = _Count;
            do
            {
                if (*(ushort*)ptr == wanted)
                {
                    return ptr;
                }
                ptr++;
                remaining -= 1u;
            }
            while (0u < remaining);
        }
        return null;
    }

    /// <summary>
    /// Returns -1, 0 or 1 from the first differing unit, compared as unsigned 16-bit values. A zero
    /// _Count returns 0. Example: "ab" against "ac" with a count of 2 matches 'a', then finds 'b'
    /// below 'c' and returns -1.
    /// </summary>
    internal static int WCharCompare(char* _First1, char* _First2, uint _Count)
    {
        char* left = _First1;
        char* right = _First2;
        uint remaining = _Count;
        while (0u < remaining)
        {
            if (*(ushort*)left != *(ushort*)right)
            {
                int order = -1;
                // The units are known to differ here, so >= means strictly greater, and the sign
                // flips to 1.
                if (*(ushort*)left >= *(ushort*)right)
                {
                    order = -order;
                }
                return order;
            }
            left++;
            right++;
            remaining -= 1u;
        }
        return 0;
    }

    internal static void VerifyWStringIteratorRange(std.wstring_iterator* _First, std.wstring_iterator* _Last)
    {
    }

    internal static void SeekWStringIterator(std.wstring_iterator* _It, char** _UIt)
    {
        *(char**)_It = *_UIt;
    }

    /// <summary>
    /// Zeroes _Count wide characters starting at _First and returns the position just past them.
    /// The allocator argument is not read. CharValueConstructN does the same for bytes.
    /// </summary>
    internal static char* WCharValueConstructN(char* _First, uint _Count, std.wchar_allocator* _Al)
    {
        char* last = _First + _Count;
        ZeroRange(_First, last);
        return last;
    }

    internal static sbyte* CharValueConstructN(sbyte* _First, uint _Count, std.char_allocator* _Al)
    {
        sbyte* last = _First + _Count;
        ZeroRange(_First, last);
        return last;
    }

    /// <summary>
    /// Returns the index of the first haystack character at or after _Start_at that does not appear
    /// among the _Needle_size needle characters. It returns uint.MaxValue when _Start_at is at or
    /// past the end, or when every remaining character is in the needle. Example: haystack "aab",
    /// start 0, needle "a" returns 2. With an empty needle, the first character qualifies, so the
    /// result is _Start_at.
    /// </summary>
    internal static uint WCharFindFirstNotOf(char* _Haystack, uint _Hay_size, uint _Start_at, char* _Needle, uint _Needle_size)
    {
        if (_Start_at < _Hay_size)
        {
            char* haystackEnd = _Haystack + _Hay_size;
            for (char* ptr = _Haystack + _Start_at; ptr < haystackEnd; ptr++)
            {
                uint remaining = _Needle_size;
                char* needle = _Needle;
                bool inNeedle = false;
                while (0u < remaining)
                {
                    if (*(ushort*)needle == *(ushort*)ptr)
                    {
                        inNeedle = true;
                        break;
                    }
                    needle++;
                    remaining -= 1u;
                }
                if (!inNeedle)
                {
                    // The index counts from _Haystack, not from _Start_at.
                    return (uint)(ptr - _Haystack);
                }
            }
        }
        return uint.MaxValue;
    }

    internal static char* UnfancyWChar(char* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Sizes are compared first, so WCharCompare only runs on ranges of equal length. Two empty
    /// ranges compare equal.
    /// </summary>
    internal static bool WCharTraitsEqual(char* _Left, uint _Left_size, char* _Right, uint _Right_size)
    {
        return _Left_size == _Right_size && WCharCompare(_Left, _Right, _Left_size) == 0;
    }

    /// <summary>
    /// In the backout record, offset 0 holds the start and offset 4 the end of the elements built
    /// so far (see InitCharBackout). Releasing moves the start up to the end, so the record's range
    /// becomes empty, and returns that end.
    /// </summary>
    internal static sbyte* ReleaseCharBackout(std.char_backout* self)
    {
        sbyte* last = *(sbyte**)((byte*)self + 4);
        *(sbyte**)self = last;
        return last;
    }

    internal static void DestroyCharBackout(std.char_backout* self)
    {
    }

    /// <summary>
    /// Both positions start at _Dest, so the record begins with an empty range. The allocator
    /// pointer is stored at offset 8.
    /// </summary>
    internal static std.char_backout* InitCharBackout(std.char_backout* self, sbyte* _Dest, std.char_allocator* _Al_)
    {
        *(sbyte**)self = _Dest;
        *(sbyte**)((byte*)self + 4) = _Dest;
        *(std.char_allocator**)((byte*)self + 8) = _Al_;
        return self;
    }

    internal static char* ReleaseWCharBackout(std.wchar_backout* self)
    {
        char* last = *(char**)((byte*)self + 4);
        *(char**)self = last;
        return last;
    }

    internal static void DestroyWCharBackout(std.wchar_backout* self)
    {
    }

    internal static std.wchar_backout* InitWCharBackout(std.wchar_backout* self, char* _Dest, std.wchar_allocator* _Al_)
    {
        *(char**)self = _Dest;
        *(char**)((byte*)self + 4) = _Dest;
        *(std.wchar_allocator**)((byte*)self + 8) = _Al_;
        return self;
    }

    /// <summary>
    /// Capacity is the distance in characters between the pointers at offsets 8 and 0. Growth adds
    /// half the current capacity, or uses _Newsize if that is larger, and is capped at 2147483647.
    /// Example: capacity 10 gives half 5 and a geometric size of 15. A request for 12 returns 15,
    /// and a request for 20 returns 20.
    /// </summary>
    internal static uint CalculateWCharVectorGrowth(std.wchar_vector* self, uint _Newsize)
    {
        uint capacity = (uint)(*(char**)((byte*)self + 8) - *(char**)self);
        uint half = capacity >> 1;
        // Writing the test as capacity > max - half avoids computing capacity + half when that sum
        // would pass the cap.
        if (capacity > 2147483647u - half)
        {
            return 2147483647u;
        }
        uint geometric = half + capacity;
        uint growth;
        if (geometric >= _Newsize)
            growth = geometric;
        else
            growth = _Newsize;
        return growth;
    }

    internal static uint WCharVectorMaxSize(std.wchar_vector* self)
    {
        return 2147483647u;
    }

    /// <summary>
    /// The same growth rule as CalculateWCharVectorGrowth, applied to the byte vector.
    /// </summary>
    internal static uint CalculateCharVectorGrowth(std.char_vector* self, uint _Newsize)
    {
        // For sbyte pointers, the difference counts bytes, which here is the same as elements.
        uint capacity = (uint)(*(sbyte**)((byte*)self + 8) - *(sbyte**)self);
        uint half = capacity >> 1;
        if (capacity > 2147483647u - half)
        {
            return 2147483647u;
        }
        uint geometric = half + capacity;
        uint growth;
        if (geometric >= _Newsize)
            growth = geometric;
        else
            growth = _Newsize;
        return growth;
    }

    internal static uint CharVectorMaxSize(std.char_vector* self)
    {
        return 2147483647u;
    }

    internal static void SeekWStringConstIterator(std.wstring_const_iterator* self, char* _It)
    {
        *(char**)self = _It;
    }

    internal static unsafe std.wchar_allocator* GetWCharVectorAllocator(std.wchar_vector* self)
    {
        return (std.wchar_allocator*)self;
    }

    internal static unsafe uint WCharVectorCapacity(std.wchar_vector* self)
    {
        return (uint)(*(char**)((byte*)self + 8) - *(char**)self);
    }

    internal static unsafe std.char_allocator* GetCharVectorAllocator(std.char_vector* self)
    {
        return (std.char_allocator*)self;
    }

    internal static unsafe uint CharVectorCapacity(std.char_vector* self)
    {
        return (uint)(*(sbyte**)((byte*)self + 8) - *(sbyte**)self);
    }

    internal static unsafe std.wchar_allocator* GetWCharValuesAllocator(std.wchar_values* self)
    {
        return (std.wchar_allocator*)self;
    }

    internal static unsafe std.char_allocator* GetCharValuesAllocator(std.char_values* self)
    {
        return (std.char_allocator*)self;
    }

    /// <summary>
    /// Characters need no per-element construction, so the move is a single memmove of the raw
    /// units. The result is _Dest plus the element count; moving 3 characters returns _Dest + 3.
    /// </summary>
    internal static unsafe char* WCharUninitializedMove(char* _First, char* _Last, char* _Dest, std.wchar_allocator* _Al)
    {
        WCharCopyMemmove(_First, _Last, _Dest);
        return _Dest + (_Last - _First);
    }

    internal static unsafe char* UnwrapWCharIterator(char** _It)
    {
        return *_It;
    }

    internal static unsafe char* MoveWCharPointer(char** _Val)
    {
        return *_Val;
    }

    internal static unsafe sbyte* CharUninitializedMove(sbyte* _First, sbyte* _Last, sbyte* _Dest, std.char_allocator* _Al)
    {
        CharCopyMemmove(_First, _Last, _Dest);
        return _Dest + (_Last - _First);
    }

    internal static unsafe sbyte* UnwrapCharIterator(sbyte** _It)
    {
        return *_It;
    }

    internal static unsafe sbyte* MoveCharPointer(sbyte** _Val)
    {
        return *_Val;
    }

    internal static unsafe char* UnwrapWCharPointer(char* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe char* AddressOfWChar(char* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// The difference is taken on byte pointers, so byteCount is twice the character count.
    /// Advancing _Dest by that many bytes lands just past the last copied character. Because this
    /// uses memmove, the ranges may overlap.
    /// </summary>
    internal static unsafe char* WCharCopyMemmove(char* _First, char* _Last, char* _Dest)
    {
        uint byteCount = (uint)((byte*)_Last - (byte*)_First);
        memmove(_Dest, _First, byteCount);
        return (char*)((byte*)_Dest + byteCount);
    }

    internal static unsafe sbyte* AddressOfChar(sbyte* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Byte version of WCharCopyMemmove. Here the element count and the byte count are the same
    /// number.
    /// </summary>
    internal static unsafe sbyte* CharCopyMemmove(sbyte* _First, sbyte* _Last, sbyte* _Dest)
    {
        uint byteCount = (uint)(_Last - _First);
        memmove(_Dest, _First, byteCount);
        return _Dest + byteCount;
    }

    internal static unsafe char* ForwardWChar(char* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void ConstructWChar(std.wchar_allocator* allocator, char* _Ptr, char* value)
    {
        *(ushort*)_Ptr = *(ushort*)value;
    }

    internal static unsafe void* VoidifyWChar(char* _It)
    {
        return _It;
    }

    internal static unsafe sbyte* ForwardChar(sbyte* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void ConstructChar(std.char_allocator* allocator, sbyte* _Ptr, sbyte* value)
    {
        *_Ptr = *value;
    }

    internal unsafe static void* VoidifyChar(sbyte* _It)
    {
        return _It;
    }

    /// <summary>
    /// Uses the same ordering as WCharCompare (-1, 0 or 1 on unsigned 16-bit units), but steps the
    /// parameters themselves.
    /// </summary>
    internal static int wmemcmp(char* _S1, char* _S2, uint _N)
    {
        while (0u < _N)
        {
            if (*(ushort*)_S1 != *(ushort*)_S2)
            {
                int order = -1;
                if (*(ushort*)_S1 >= *(ushort*)_S2)
                    order = -order;
                return order;
            }
            _S1++;
            _S2++;
            _N -= 1u;
        }
        return 0;
    }

    /// <summary>
    /// Returns the first of _N units equal to _C, or null when there is none. With _N of 0, it
    /// returns null without reading.
    /// </summary>
    internal static char* wmemchr(char* _S, char _C, uint _N)
    {
        while (0u < _N)
        {
            if (*(ushort*)_S == _C)
            {
                return _S;
            }
            _S++;
            _N -= 1u;
        }
        return null;
    }

    /// <summary>
    /// Compares bytes as unsigned, so 0x80 sorts after 0x7F even though the arguments are sbyte.
    /// Only ptr walks through the second range, and the first range is read at the fixed distance
    /// offset. Example: "ab" against "ac" with a count of 2 matches 'a', then 'b' &lt; 'c' leaves
    /// the loop and returns -1.
    /// </summary>
    internal static int CharCompare(sbyte* _First1, sbyte* _First2, uint _Count)
    {
        int result = 0;
        if (_Count != 0u)
        {
            uint remaining = _Count;
            sbyte* ptr = _First2;
            int offset = (int)(_First1 - _First2);
            byte left = *(byte*)_First1;
            byte right = *(byte*)_First2;
            // Setting -1 up front means that leaving the loop because left < right already carries
            // the right result.
            result = -1;
            while (left >= right)
            {
                if (left > right)
                {
                    result = 1;
                    break;
                }
                // Reaching the last position with every byte equal gives 0. A count of 0 skips the
                // block and also returns 0.
                if (remaining == 1u)
                {
                    result = 0;
                    break;
                }
                remaining -= 1u;
                ptr++;
                left = *(byte*)(ptr + offset);
                right = *(byte*)ptr;
            }
        }
        return result;
    }

    internal static std.wstring* ForwardWString(std.wstring* _Arg)
    {
        return _Arg;
    }

    internal static sbyte* CharStringValPtr(std.char_string* self)
    {
        sbyte* ptr = (sbyte*)self;
        // Narrow strings switch to a separate block at a capacity of 16, whereas wide strings
        // switch at 8.
        bool isHeap = 16u <= *(uint*)((byte*)self + 20);
        if (isHeap)
        {
            ptr = *(sbyte**)self;
        }
        return ptr;
    }

    internal static void CheckCharStringOffset(std.char_string* self, uint _Off)
    {
        // An offset equal to the size is accepted. Only offsets past the end reach ThrowInvalidStringPosition.
        if (*(uint*)((byte*)self + 16) < _Off)
        {
            ThrowInvalidStringPosition();
        }
    }

    internal static uint WStringSize(std.wstring* self)
    {
        return *(uint*)((byte*)self + 16);
    }

    internal unsafe static char WCharToCharType(ushort* _Meta)
    {
        return (char)(*_Meta);
    }

    internal static unsafe ushort WCharToIntType(char* _Ch)
    {
        return *(ushort*)_Ch;
    }

    internal unsafe static std.char_allocator* PassCharAllocator(std.char_allocator* self)
    {
        return self;
    }

    /// <summary>
    /// Counts the bytes before the first zero byte. An empty string returns 0; "abc" returns 3.
    /// </summary>
    internal unsafe static uint CharLength(sbyte* _First)
    {
        sbyte* ptr = _First;
        if (*_First != 0)
        {
            do
            {
                ptr++;
            }
            while (*(sbyte*)ptr != 0);
        }
        return (uint)((nint)ptr - (nint)_First);
    }

    internal static int DeleteFile(char* lpFileName)
    {
        return DeleteFileW(lpFileName);
    }

    internal static void CheckStringValOffset(std.string_val* self, uint _Off)
    {
        if (*(uint*)((byte*)self + 16) < _Off)
        {
            ThrowInvalidStringPosition();
        }
    }

    /// <summary>
    /// Stores the new size, then uses the capacity to find where the characters live and writes a
    /// zero unit right after the last kept character. _New_size must not exceed the capacity,
    /// because the zero goes at data + _New_size. Example: a new size of 3 writes the zero at
    /// data[3].
    /// </summary>
    internal static void WStringSetEnd(std.wstring* self, uint _New_size)
    {
        *(uint*)((byte*)self + 16) = _New_size;
        char* data = (char*)self;
        bool isHeap = 8u <= *(uint*)((byte*)self + 20);
        if (isHeap)
        {
            data = *(char**)self;
        }
        *(short*)(data + _New_size) = 0;
    }

    internal static std.wstring* WStringErase(std.wstring* self, uint _Off)
    {
        // _Off equal to the size is accepted and only rewrites the terminator. Larger offsets
        // reach ThrowInvalidStringPosition before anything is written.
        if (*(uint*)((byte*)self + 16) < _Off)
        {
            ThrowInvalidStringPosition();
        }
        *(uint*)((byte*)self + 16) = _Off;
        char* data = (char*)self;
        bool isHeap = 8u <= *(uint*)((byte*)self + 20);
        if (isHeap)
        {
            data = *(char**)self;
        }
        *(short*)(data + _Off) = 0;
        // Returns the same object, so calls can be chained.
        return self;
    }

    internal static tm* LocalTime64(long* _Time)
    {
        return _localtime64(_Time);
    }

    /// <summary>
    /// The end position is the data start plus the size at offset 16, which this method reads as an
    /// int.
    /// </summary>
    internal static std.wstring_iterator* WStringEnd(std.wstring* self, std.wstring_iterator* iterator)
    {
        char* data = (char*)self;
        bool isHeap = 8u <= *(uint*)((byte*)self + 20);
        if (isHeap)
        {
            data = *(char**)self;
        }
        *(char**)iterator = data + *(int*)((byte*)self + 16);
        return iterator;
    }

    internal static void AdoptIterator(std._Iterator_base0* self, void* container)
    {
    }

    internal static unsafe std.wstring_const_iterator* InitWStringConstIterator(std.wstring_const_iterator* self, char* _Parg, std._Container_base0* _Pstring)
    {
        *(char**)self = _Parg;
        return self;
    }

    internal static unsafe std.wstring_iterator* InitWStringIterator(std.wstring_iterator* self, char* position, std._Container_base0* container)
    {
        *(char**)self = position;
        return self;
    }

    internal static unsafe char* PassWCharPointer(char* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// The begin position is the data start itself. For an empty string, it equals the position
    /// WStringEnd produces.
    /// </summary>
    internal static unsafe std.wstring_iterator* WStringBegin(std.wstring* self, std.wstring_iterator* iterator)
    {
        char* data = (char*)self;
        bool isHeap = 8u <= *(uint*)((byte*)self + 20);
        if (isHeap)
        {
            data = *(char**)self;
        }
        *(char**)iterator = data;
        return iterator;
    }

    /// <summary>
    /// Resolves the source's data pointer and size, then hands both to WString_Assign.
    /// CopyAssignWString does the same steps.
    /// </summary>
    internal static unsafe std.wstring* AssignWString(std.wstring* self, std.wstring* _Right)
    {
        char* ptr = (char*)_Right;
        bool isHeap = 8u <= *(uint*)((byte*)_Right + 20);
        if (isHeap)
        {
            ptr = *(char**)_Right;
        }
        return WString_Assign(self, ptr, *(uint*)((byte*)_Right + 16));
    }

    internal static unsafe std.wstring* CopyAssignWString(std.wstring* self, std.wstring* _Right)
    {
        char* ptr = (char*)_Right;
        bool isHeap = 8u <= *(uint*)((byte*)_Right + 20);
        if (isHeap)
        {
            ptr = *(char**)_Right;
        }
        return WString_Assign(self, ptr, *(uint*)((byte*)_Right + 16));
    }

    internal static unsafe int CreateDirectory(char* lpPathName, _SECURITY_ATTRIBUTES* lpSecurityAttributes)
    {
        return CreateDirectoryW(lpPathName, lpSecurityAttributes);
    }

    /// <summary>
    /// Returns the inline buffer or the separate block, depending on the capacity at offset 20.
    /// </summary>
    internal static char* WStringCStr(std.wstring* self)
    {
        char* ptr = (char*)self;
        bool isHeap = 8u <= *(uint*)((byte*)self + 20);
        if (isHeap)
        {
            ptr = *(char**)self;
        }
        return ptr;
    }

    /// <summary>
    /// Looks only at the size field. It does not check the capacity or the first character.
    /// </summary>
    internal static bool WStringEmpty(std.wstring* self)
    {
        return *(uint*)((byte*)self + 16) == 0;
    }

    internal static std.wstring* MoveWString(std.wstring* _Val)
    {
        return _Val;
    }

    internal static void PropagateWCharAllocator(std.wchar_allocator* _Left, std.wchar_allocator* _Right)
    {
    }

    internal static unsafe std.wstring* MoveAssignWString(std.wstring* self, std.wstring* _Right)
    {
        // This check keeps WString_Tidy and WString_TakeContents from running on one object as both target and source.
        if (self == _Right)
            return self;
        WString_Tidy(self);
        WString_TakeContents(self, _Right);
        return self;
    }

    internal static unsafe std.char_allocator* ForwardCharAllocator(std.char_allocator* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.char_string* MoveCharString(std.char_string* _Val)
    {
        return _Val;
    }

    internal static unsafe std.char_string* ForwardCharString(std.char_string* _Val)
    {
        return _Val;
    }

    internal static unsafe sbyte** AddressOfCharPointer(sbyte** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void ConstructCharPointer(sbyte** _Obj, sbyte** value)
    {
        *_Obj = *value;
    }

    internal static unsafe void SwapCharStringProxy(std.char_string_val* self, std.char_string_val* _Right)
    {
    }

    /// <summary>
    /// A capacity of 15 stays below the threshold of 16, so CharStringPtr and CharStringValPtr both
    /// resolve to the object itself. The object's first byte, now zero, is the empty string's
    /// terminator.
    /// </summary>
    internal static unsafe void InitEmptyCharString(std.char_string_val* self)
    {
        *(uint*)((byte*)self + 16) = 0;
        *(uint*)((byte*)self + 20) = 15;
        *(sbyte*)self = 0;
    }

    internal static unsafe void DestroyCharPointer(sbyte** _Obj)
    {
    }

    internal static unsafe void OrphanCharStringIterators(std.char_string* self)
    {
    }

    internal static unsafe void AssignChar(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    /// <summary>
    /// The paint manager lies inside the dialog object at offset 24, so the result points into self
    /// rather than to a separate object. GetEvaluationPaintManager uses the same offset.
    /// </summary>
    internal static unsafe DuiLib.CPaintManagerUI* GetAboutPaintManager(CAboutDlgUI* self)
    {
        return (DuiLib.CPaintManagerUI*)((byte*)self + 24);
    }

    internal static unsafe void OnAboutDialogFinalMessage(CAboutDlgUI* self)
    {
    }

    internal static uint GetBaseDialogClassStyle(CBaseDlgUI* self)
    {
        return 8u;
    }

    /// <summary>
    /// While the window is minimized (IsIconic returns nonzero), *bHandled is cleared; otherwise it
    /// is left as it was. The return value depends only on wParam: 1 when wParam is 0, else 0.
    /// </summary>
    internal static unsafe int HandleBaseDialogMessage(CBaseDlgUI* self, uint uMsg, uint wParam, int lParam, int* bHandled)
    {
        if (IsIconic(CWindowWnd_GetHWND((DuiLib.CWindowWnd*)self)) != 0)
        {
            *bHandled = 0;
        }
        return (wParam == 0u) ? 1 : 0;
    }

    /// <summary>
    /// DPI is set on the value at offset 16 from the current global DPI, then the window is
    /// centered, and the result of ShowModal is returned.
    /// </summary>
    internal static unsafe uint ShowBaseDialogModal(CBaseDlgUI* self)
    {
        CPaintManagerUI_SetDPI(*(int*)((byte*)self + 16), CPaintManagerUI_GetDPI());
        CWindowWnd_CenterWindow((DuiLib.CWindowWnd*)self);
        return CWindowWnd_ShowModal((DuiLib.CWindowWnd*)self);
    }

    internal static CRect* CopyRectFrom(CRect* self, tagRECT* srcRect)
    {
        CopyRect((tagRECT*)self, srcRect);
        return self;
    }

    internal static unsafe void OnEditTemplateFinalMessage(CEditTemplateUI* self, HWND__* window)
    {
    }

    internal static unsafe int OnEditTemplateCreate(CEditTemplateUI* self, uint uMsg, uint wParam, int lParam, int* bHandled)
    {
        // Timer 1012 fires every 100 ms on the handle at offset 4. The message then goes on to
        // WindowImplBase_OnCreate, and its result is returned.
        SetTimer(*(int*)((byte*)self + 4), 1012u, 100u, null);
        return WindowImplBase_OnCreate((DuiLib.WindowImplBase*)self, uMsg, wParam, lParam, bHandled);
    }

    /// <summary>
    /// Only stores the current tick count in the shared g_nLastRefreshTime. It touches no window.
    /// </summary>
    internal unsafe static void ResetEditTemplateTick()
    {
        g_nLastRefreshTime = GetTickCount64();
    }

    internal static void ThrottleEditTemplateRefresh(CEditTemplateUI* self)
    {
        // The refresh runs at most once per 500 ms. g_nLastRefreshTime is static, so every edit-template window
        // shares one clock. ResetEditTemplateTick restarts the wait.
        if (GetTickCount64() - g_nLastRefreshTime > 500ul)
        {
            EditTemplateUIInvalidate(self);
            // The time is taken after EditTemplateUIInvalidate returns, so the next 500 ms wait
            // starts once the invalidation call has finished.
            g_nLastRefreshTime = GetTickCount64();
        }
    }

    /// <summary>
    /// Keeps the low three bytes of dwColor in reverse order and forces the top byte to 0xFF. The
    /// same value is used for the normal, hot and pushed backgrounds. Example: 0x00112233 becomes
    /// 0xFFFFFF33, then 0xFFFF3322, then 0xFF332211.
    /// </summary>
    internal static unsafe void SetButtonColors(CEditTemplateUI* self, DuiLib.CButtonUI* pCtrl, uint dwColor)
    {
        uint value = (((byte)dwColor | 4294967040u) << 8 | (byte)((ushort)dwColor >> 8)) << 8 | (byte)(dwColor >> 16);
        CControlUI_SetBkColor((DuiLib.CControlUI*)pCtrl, value);
        CButtonUI_SetHotBkColor(pCtrl, value);
        CButtonUI_SetPushedBkColor(pCtrl, value);
    }

    internal static unsafe std.wstring* DerefWStringVectorConstIterator(std.wstring_vector_const_iterator* self)
    {
        return *(std.wstring**)self;
    }

    internal static unsafe bool WStringVectorIteratorNotEqual(std.wstring_vector_iterator* self, std.wstring_vector_iterator* _Right)
    {
        return *(std.wstring**)self != *(std.wstring**)_Right;
    }

    /// <summary>
    /// Each element is 24 bytes, so the byte span between the last pointer (offset 4) and the first
    /// (offset 0) is divided by 24. A 72-byte span gives 3.
    /// </summary>
    internal unsafe static uint WStringVectorSize(std.wstring_vector* self)
    {
        long byteCount = *(byte**)((byte*)self + 4) - *(byte**)self;
        return (uint)(byteCount / 24);
    }

    internal unsafe static std.wstring_vector_const_iterator* WStringVectorEnd(std.wstring_vector* self, std.wstring_vector_const_iterator* iterator)
    {
        *(std.wstring**)iterator = *(std.wstring**)((byte*)self + 4);
        return iterator;
    }

    internal unsafe static std.wstring_vector_const_iterator* WStringVectorBegin(std.wstring_vector* self, std.wstring_vector_const_iterator* iterator)
    {
        *(std.wstring**)iterator = *(std.wstring**)self;
        return iterator;
    }

    internal unsafe static std.wstring_vector* AssignWStringVector(std.wstring_vector* self, std.wstring_vector* _Right)
    {
        // On self-assignment, WStringVector_Assign is never called with the object's own storage as the source.
        if (self == _Right)
            return self;
        std.wstring* first = *(std.wstring**)_Right;
        std.wstring* last = *(std.wstring**)((byte*)_Right + 4);
        // The element count passed on is the source's byte span divided by the 24-byte element
        // size.
        WStringVector_Assign(self, first, (uint)(((byte*)last - (byte*)first) / 24));
        return self;
    }

    internal unsafe static void PushBackWString(std.wstring_vector* self, std.wstring* _Val)
    {
        EmplaceBackWString(self, _Val);
    }

    internal static void TidyWStringVector(std.wstring_vector* self)
    {
        WStringVector_Tidy(self);
    }

    /// <summary>
    /// Zeroing all three pointers gives an empty vector with no storage, whose size and capacity
    /// both compute as 0.
    /// </summary>
    internal unsafe static std.wstring_vector* InitWStringVector(std.wstring_vector* self)
    {
        *(nint*)self = 0;
        *(nint*)((byte*)self + 4) = 0;
        *(nint*)((byte*)self + 8) = 0;
        return self;
    }

    internal static std.wstring_vector_const_iterator* InitWStringVectorConstIterator(std.wstring_vector_const_iterator* self, std.wstring* position, std._Container_base0* container)
    {
        *(std.wstring**)self = position;
        return self;
    }

    internal unsafe static bool WStringVectorIteratorEqual(std.wstring_vector_iterator* self, std.wstring_vector_iterator* _Right)
    {
        return *(std.wstring**)self == *(std.wstring**)_Right;
    }

    /// <summary>
    /// Advances the position by one 24-byte element.
    /// </summary>
    internal unsafe static std.wstring_vector_iterator* AdvanceWStringVectorIterator(std.wstring_vector_iterator* self)
    {
        *(nint*)self += 24;
        return self;
    }

    internal unsafe static std.wstring* DerefWStringVectorIterator(std.wstring_vector_iterator* self)
    {
        return *(std.wstring**)self;
    }

    internal unsafe static std.wstring_vector_iterator* InitWStringVectorIterator(std.wstring_vector_iterator* self, std.wstring* _Parg, std._Container_base0* _Pvector)
    {
        *(std.wstring**)self = _Parg;
        return self;
    }

    internal unsafe static std.wstring_allocator* GetWStringVectorAllocator(std.wstring_vector* self)
    {
        return (std.wstring_allocator*)self;
    }

    internal unsafe static std.wstring_allocator* GetWStringVectorAllocatorConst(std.wstring_vector* self)
    {
        return (std.wstring_allocator*)self;
    }

    internal unsafe static void VerifyWStringVectorIterators(std.wstring_vector_iterator* self, std.wstring_vector_iterator* _Right)
    {
    }

    internal static unsafe std.wstring_allocator* GetWStringVectorPairAllocator(std.wstring_vector_pair* self)
    {
        return (std.wstring_allocator*)self;
    }

    internal static unsafe std.wstring_allocator* GetWStringVectorPairAllocatorConst(std.wstring_vector_pair* self)
    {
        return (std.wstring_allocator*)self;
    }

    internal static unsafe std.wstring_vector_values* ForwardWStringVectorValues(std.wstring_vector_values* _Val)
    {
        return _Val;
    }

    internal static unsafe std.wstring_vector* ForwardWStringVector(std.wstring_vector* _Val)
    {
        return _Val;
    }

    internal static unsafe void PropagateWStringAllocator(std.wstring_allocator* _Left, std.wstring_allocator* _Right)
    {
    }

    internal unsafe static std.wstring* EmplaceBackWString(std.wstring_vector* vector, std.wstring* value)
    {
        std.wstring** lastSlot = (std.wstring**)((byte*)vector + 4);
        std.wstring* last = *lastSlot;
        // When spare capacity remains, the element is constructed in place. Otherwise, WStringVector_EmplaceReallocate handles
        // the full-storage case.
        if (last != *(std.wstring**)((byte*)vector + 8))
        {
            WString_CopyConstruct(last, value);
            // The result is the slot just constructed. The last pointer is then moved 24 bytes
            // past it, so the new element counts toward the size.
            std.wstring* result = *lastSlot;
            *lastSlot = (std.wstring*)((byte*)result + 24);
            return result;
        }
        // The current last position is passed as the place where the new element goes once the
        // storage has been replaced.
        return WStringVector_EmplaceReallocate(vector, last, value);
    }

    internal unsafe static std.wstring_vector_pair* InitWStringVectorPair(std.wstring_vector_pair* self, std._Zero_then_variadic_args_t tag)
    {
        *(nint*)self = 0;
        *(nint*)((byte*)self + 4) = 0;
        *(nint*)((byte*)self + 8) = 0;
        return self;
    }

    internal unsafe static std.wstring_vector_values* InitWStringVectorValues(std.wstring_vector_values* self)
    {
        *(nint*)self = 0;
        *(nint*)((byte*)self + 4) = 0;
        *(nint*)((byte*)self + 8) = 0;
        return self;
    }

    internal unsafe static std.wstring_allocator* PassWStringAllocator(std.wstring_allocator* self)
    {
        return self;
    }

    /// <summary>
    /// Sets first and last to the new buffer and end to the buffer plus _Newcapacity × 24 bytes,
    /// which leaves an empty vector with that capacity. The old pointers are overwritten without
    /// being freed, so the vector must hold no storage before this call.
    /// </summary>
    internal unsafe static void BuyWStringVector(std.wstring_vector* self, uint _Newcapacity)
    {
        std.wstring* buffer = AllocateWStrings((std.wstring_allocator*)self, _Newcapacity);
        *(std.wstring**)self = buffer;
        *(std.wstring**)((byte*)self + 4) = buffer;
        *(std.wstring**)((byte*)self + 8) = (std.wstring*)((byte*)buffer + _Newcapacity * 24u);
    }

    /// <summary>
    /// Uses the same half-again growth rule as the character vectors, with a cap of 178956970
    /// elements; 178956970 × 24 = 4294967280, which fits in 32 bits. Example: capacity 4 with a
    /// request of 5 returns 6.
    /// </summary>
    internal unsafe static uint CalculateWStringVectorGrowth(std.wstring_vector* self, uint _Newsize)
    {
        long byteCount = *(byte**)((byte*)self + 8) - *(byte**)self;
        uint capacity = (uint)(byteCount / 24);
        uint half = capacity >> 1;
        if (capacity > 178956970u - half)
        {
            return 178956970u;
        }
        uint geometric = half + capacity;
        uint growth;
        if (geometric >= _Newsize)
            growth = geometric;
        else
            growth = _Newsize;
        return growth;
    }

    internal unsafe static uint WStringVectorMaxSize(std.wstring_vector* self)
    {
        return 178956970u;
    }

    internal unsafe static uint WStringVectorCapacity(std.wstring_vector* self)
    {
        long byteCount = *(byte**)((byte*)self + 8) - *(byte**)self;
        return (uint)(byteCount / 24);
    }

    internal unsafe static uint WStringAllocatorMaxSize(std.wstring_allocator* allocator)
    {
        return 178956970u;
    }

    internal unsafe static std.wstring* AllocateWStrings(std.wstring_allocator* self, uint _Count)
    {
        // Counts above the maximum are handed to ThrowBadArrayNewLength before the byte size is computed.
        if (_Count > 178956970u)
        {
            ThrowBadArrayNewLength();
        }
        // For counts within the limit, the product stays below 2^32, since 178956970 × 24 =
        // 4294967280.
        uint byteCount = _Count * 24u;
        void* result;
        // Blocks of 4096 bytes or more go through AllocateAligned and smaller ones through @new. A zero count
        // allocates nothing and returns null.
        if (byteCount >= 4096u)
        {
            result = AllocateAligned(byteCount);
        }
        else if (byteCount != 0u)
        {
            result = @new(byteCount);
        }
        else
        {
            result = null;
        }
        return (std.wstring*)result;
    }

    internal static unsafe std.wstring** AddressOfWStringPointer(std.wstring** _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.wstring* UnwrapWStringIterator(std.wstring** _It)
    {
        return *_It;
    }

    /// <summary>
    /// Copy-constructs _Count records and returns the position just past the last one. A count of 0
    /// returns _Dest unchanged. The source always sits at the fixed distance offset from the
    /// destination. Example: with _First at 0x1000 and _Dest at 0x2000, the second copy writes at
    /// 0x2018 and reads from 0x1018.
    /// </summary>
    internal unsafe static std.wstring* UninitializedCopyWStrings(std.wstring* _First, uint _Count, std.wstring* _Dest)
    {
        if (_Count != 0u)
        {
            int offset = (int)((byte*)_First - (byte*)_Dest);
            do
            {
                WString_CopyConstruct(_Dest, (std.wstring*)((byte*)_Dest + offset));
                _Dest = (std.wstring*)((byte*)_Dest + 24);
                _Count -= 1u;
            }
            while (_Count != 0u);
        }
        return _Dest;
    }

    internal unsafe static std.wstring* ForwardWStringPointer(std.wstring* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Builds the copy at the last position without comparing it to the end pointer, so the caller
    /// must make sure spare capacity exists, as EmplaceBackWString does before its in-place branch.
    /// </summary>
    internal unsafe static std.wstring* EmplaceBackWStringWithCapacity(std.wstring_vector* vector, std.wstring* value)
    {
        WString_CopyConstruct(*(std.wstring**)((byte*)vector + 4), value);
        std.wstring* result = *(std.wstring**)((byte*)vector + 4);
        *(std.wstring**)((byte*)vector + 4) = (std.wstring*)((byte*)result + 24);
        return result;
    }

    internal unsafe static std.wstring* UnfancyWString(std.wstring* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Applies the same element limit as AllocateWStrings and returns the byte size of _Count
    /// records.
    /// </summary>
    internal unsafe static uint GetWStringBytes(uint _Count)
    {
        if (_Count > 178956970u)
        {
            ThrowBadArrayNewLength();
        }
        return _Count * 24u;
    }

    internal unsafe static std.wstring* ReleaseWStringBackout(std.wstring_backout* self)
    {
        std.wstring* last = *(std.wstring**)((byte*)self + 4);
        *(std.wstring**)self = last;
        return last;
    }

    internal unsafe static std.wstring_backout* InitWStringBackout(std.wstring_backout* self, std.wstring* _Dest, std.wstring_allocator* _Al_)
    {
        *(std.wstring**)self = _Dest;
        *(std.wstring**)((byte*)self + 4) = _Dest;
        *(std.wstring_allocator**)((byte*)self + 8) = _Al_;
        return self;
    }

    internal unsafe static void OrphanWStringRange(std.wstring_vector* self, std.wstring* first, std.wstring* last)
    {
    }

    /// <summary>
    /// Builds a copy at the record's current end and moves that end forward by 24 bytes. The range
    /// from offset 0 to offset 4 then covers every element built so far.
    /// </summary>
    internal unsafe static void EmplaceBackWStringBackout(std.wstring_backout* self, std.wstring* value)
    {
        WString_CopyConstruct(*(std.wstring**)((byte*)self + 4), value);
        *(nint*)((byte*)self + 4) += 24;
    }

    internal unsafe static void ConstructWString(std.wstring_allocator* allocator, std.wstring* _Ptr, std.wstring* value)
    {
        WString_CopyConstruct(_Ptr, value);
    }

    internal unsafe static std.wstring* UnwrapWStringPointer(std.wstring** _It)
    {
        return *_It;
    }

    internal unsafe static std.wstring* AddressOfWString(std.wstring* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void ConstructWStringCopy(std.wstring_allocator* allocator, std.wstring* _Ptr, std.wstring* value)
    {
        WString_CopyConstruct(_Ptr, value);
    }

    internal unsafe static void* VoidifyWString(std.wstring* _It)
    {
        return _It;
    }

    internal unsafe static std.wstring* PassWString(std.wstring* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// The int at offset 12 of the markup object is passed to CXMarkup_SetData together with
    /// nValue, and the call's result is returned.
    /// </summary>
    internal unsafe static bool SetCurrentMarkupValue(CXMarkup* self, int nValue)
    {
        return CXMarkup_SetData(self, *(int*)((byte*)self + 12), nValue);
    }

    internal unsafe static MCD_CSTR* InitMarkupString(MCD_CSTR* self, char* p)
    {
        *(char**)self = p;
        return self;
    }

    internal unsafe static char* GetMarkupStringPointer(MCD_CSTR* self)
    {
        return *(char**)self;
    }

    internal static uint GetDefaultMarkupMode()
    {
        return 3u;
    }

    /// <summary>
    /// Stores only the pointer that CSimpleStringT_GetString returns; no characters are copied
    /// here.
    /// </summary>
    internal unsafe static MCD_CSTR* InitMarkupString(MCD_CSTR* self, ATL.CStringT* s)
    {
        *(char**)self = CSimpleStringT_GetString((ATL.CSimpleStringT*)s);
        return self;
    }

    internal static unsafe sbyte* CharStringPtr(std.char_string_val* self)
    {
        sbyte* ptr = (sbyte*)self;
        bool isHeap = 16u <= *(uint*)((byte*)self + 20);
        if (isHeap)
        {
            ptr = *(sbyte**)self;
        }
        return ptr;
    }

    internal unsafe static void DeletePointer(void* p)
    {
        delete(p);
    }

    internal unsafe static void SerializeObject(CObject* self, CArchive* ar)
    {
    }

    internal unsafe static void AssertObjectValid(CObject* self)
    {
    }

    internal unsafe static void DumpObject(CObject* self, CDumpContext* dc)
    {
    }

    internal unsafe static void DoDataExchange(CWnd* self, CDataExchange* pDX)
    {
    }

    /// <summary>
    /// Reads the window handle at WindowHandleOffset. Passing 0 to EnableWindow disables the
    /// window, and EnableControlWindow passes 1.
    /// </summary>
    internal unsafe static void DisableControlWindow(CWnd* self)
    {
        EnableWindow(*(int*)((byte*)self + WindowHandleOffset), 0);
    }

    internal unsafe static void EnableControlWindow(CWnd* self)
    {
        EnableWindow(*(int*)((byte*)self + WindowHandleOffset), 1);
    }

    /// <summary>
    /// The template id is cut to 16 bits, so ids above 65535 lose their high bits. Example: 70000
    /// becomes 4464.
    /// </summary>
    internal unsafe static int CreateDialogFromTemplateId(CDialog* self, uint nIDTemplate, CWnd* pParentWnd)
    {
        return CDialog_Create(self, (ushort)nIDTemplate, pParentWnd);
    }

    internal static void delete(void* _Obj, void* _Where, ClrServices.__clr_placement_new_t placement)
    {
    }

    /// <summary>
    /// Allocates nothing and returns the address it was given. The matching delete overload with
    /// the same tag does nothing.
    /// </summary>
    internal static void* @new(uint _Size, void* _Where, ClrServices.__clr_placement_new_t placement)
    {
        return _Where;
    }

    internal static unsafe char* TokenizeWString(char* _String, char* _Delimiter)
    {
        return wcstok(_String, _Delimiter, null);
    }

    internal static unsafe DuiLib.CPaintManagerUI* GetEvaluationPaintManager(CEvalutionDlgUI* self)
    {
        return (DuiLib.CPaintManagerUI*)((byte*)self + 24);
    }

    internal static unsafe void OnEvaluationDialogFinalMessage(CEvalutionDlgUI* self)
    {
    }
}
