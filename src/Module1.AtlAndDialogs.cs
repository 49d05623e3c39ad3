/*
 * Helpers that work on native objects by reading and writing fields at fixed byte offsets,
 * together with message handlers for several dialogs. The helpers fall into groups: checked
 * arithmetic that reports overflow as an HRESULT, owners of handles and registry keys that move
 * ownership on assignment, a heap wrapper, a growable array, and the nodes of a balanced tree. In
 * the tree group, Tree_BuyHeadNode, AllocateNodes, Tree_EraseSubtree and FreeNode work together on
 * 64-byte nodes. The dialog handlers read control state with SendMessageW into globals such as
 * g_nImageLocationVal, then refresh a preview or show the other page through g_CpTextEditTempDlg
 * and g_CpImgEditTempDlg. The main dialog reacts to custom message codes by starting work, setting
 * an event, or ending progress.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

internal partial class Module1
{
	/// <summary>
	/// Forwards every argument unchanged to the wide-character GetPrivateProfileStringW and returns
	/// its count of characters copied.
	/// </summary>
	internal static unsafe uint GetPrivateProfileString(char* lpAppName, char* lpKeyName, char* lpDefault, char* lpReturnedString, uint nSize, char* lpFileName)
	{
		return GetPrivateProfileStringW(lpAppName, lpKeyName, lpDefault, lpReturnedString, nSize, lpFileName);
	}

	/// <summary>
	/// Values that are zero or negative when read as int pass through unchanged, so 0 stays success
	/// and an existing HRESULT keeps its value. A positive Win32 code keeps its low 16 bits under
	/// the 0x8007 prefix, so error 5 becomes 0x80070005.
	/// </summary>
	internal static int HRESULT_FROM_WIN32(uint x)
	{
		uint hr;
		if ((int)x <= 0)
		{
			hr = x;
		}
		else
		{
			hr = (x & 0xFFFFu) | 0x80070000u;
		}

		return (int)hr;
	}

	/// <summary>
	/// Multiplies in 64 bits so the true product is never lost. Anything above uint.MaxValue
	/// returns the HRESULT form of the arithmetic-overflow error and leaves *piResult untouched.
	/// For example, 65536 * 65536 = 2^32 fails, while 65535 * 65537 = 4294967295 fits.
	/// </summary>
	internal unsafe static int AtlMultiplyUInt(uint* piResult, uint iLeft, uint iRight)
	{
		ulong product = (ulong)iLeft * (ulong)iRight;
		if (product > 4294967295L)
		{
			return -2147024362;
		}

		*piResult = (uint)product;
		return 0;
	}

	/// <summary>
	/// Same check as AtlMultiplyUInt: a 64-bit product, with the overflow HRESULT returned when it
	/// exceeds 32 bits.
	/// </summary>
	internal unsafe static int AtlMultiplyULong(uint* piResult, uint iLeft, uint iRight)
	{
		ulong product = (ulong)iLeft * (ulong)iRight;
		if (product > 4294967295L)
		{
			return -2147024362;
		}

		*piResult = (uint)product;
		return 0;
	}

	internal unsafe static void CComCriticalSection_Construct(ATL.CComCriticalSection* self)
	{
	}

	/// <summary>
	/// Returns 0 on success. If InitializeCriticalSectionEx returns zero, the thread's last error is turned into a negative
	/// HRESULT by the same rule as HRESULT_FROM_WIN32.
	/// </summary>
	internal unsafe static int CComCriticalSection_Init(ATL.CComCriticalSection* self)
	{
		uint error = 0u;
		uint hr = 0u;
		// InitializeCriticalSectionEx is given a spin count of 0 and flags of 0. The critical
		// section structure itself sits at offset 0 of self.
		if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)self, 0u, 0u) == 0)
		{
			error = GetLastError();
			uint converted;
			if ((int)error <= 0)
			{
				converted = error;
			}
			else
			{
				converted = (error & 0xFFFFu) | 0x80070000u;
			}

			hr = converted;
		}

		int result = (int)hr;
		return result;
	}

	internal unsafe static int CComCriticalSection_Term(ATL.CComCriticalSection* self)
	{
		DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
		return 0;
	}

	/// <summary>
	/// The module instance handle is stored at offset +4 of the module object.
	/// </summary>
	internal unsafe static HINSTANCE__* CAtlBaseModule_GetModuleInstance(ATL.CAtlBaseModule* self)
	{
		return *(HINSTANCE__**)((nint)self + 4);
	}

	/// <summary>
	/// The heap handle is kept at +4. The flags are 0, so a failed allocation returns null rather
	/// than raising.
	/// </summary>
	internal unsafe static void* CWin32Heap_Allocate(ATL.CWin32Heap* self, uint nBytes)
	{
		return HeapAlloc(*(void**)((nint)self + 4), 0u, nBytes);
	}

	/// <summary>
	/// A null pointer is skipped, so freeing null is harmless and never reaches HeapFree.
	/// </summary>
	internal unsafe static void CWin32Heap_Free(ATL.CWin32Heap* self, void* p)
	{
		if (p != null)
		{
			HeapFree(*(void**)((nint)self + 4), 0u, p);
		}
	}

	internal unsafe static uint CWin32Heap_GetSize(ATL.CWin32Heap* self, void* p)
	{
		return HeapSize(*(void**)((nint)self + 4), 0u, p);
	}

	/// <summary>
	/// Every field is zeroed except the int at +12, which is set to 2. The two shorts at +16 and
	/// +18 give an empty, terminated character buffer.
	/// </summary>
	internal unsafe static ATL.CNilStringData* CNilStringData_Construct(ATL.CNilStringData* self)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 12) = 2;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(short*)((nint)self + 16) = 0;
		*(short*)((nint)self + 18) = 0;
		return self;
	}

	internal unsafe static void CNilStringData_SetManager(ATL.CNilStringData* self, ATL.IAtlStringMgr* pMgr)
	{
		*(ATL.IAtlStringMgr**)self = pMgr;
	}

	/// <summary>
	/// Moves ownership of the handle. The handle currently held is closed first, but only when it
	/// is a different object and not null. The source is then cleared, so exactly one owner
	/// remains. On self-assignment nothing is closed, and the value is read, cleared and written
	/// back.
	/// </summary>
	internal unsafe static ATL.CHandle* CHandle_Assign(ATL.CHandle* self, ATL.CHandle* h)
	{
		if (self != h && *(void**)self != null)
		{
			CloseHandle((uint)*(void**)self);
		}
		void* result = *(void**)h;
		*(void**)h = null;
		*(void**)self = result;
		return self;
	}

	/// <summary>
	/// Takes over the raw handle without closing any handle already held.
	/// </summary>
	internal unsafe static void CHandle_Attach(ATL.CHandle* self, void* h)
	{
		*(void**)self = h;
	}

	/// <summary>
	/// Hands the handle back to the caller and clears the field, so this object will no longer
	/// close it.
	/// </summary>
	internal unsafe static void* CHandle_Detach(ATL.CHandle* self)
	{
		void* result = *(void**)self;
		*(void**)self = null;
		return result;
	}

	internal unsafe static ATL.CAtlReleaseManagedClassFactories* CAtlReleaseManagedClassFactories_Construct(ATL.CAtlReleaseManagedClassFactories* self)
	{
		return self;
	}

	/// <summary>
	/// Registers ReleaseClassFactories to run when the process exits.
	/// </summary>
	internal unsafe static void RegisterClassFactoriesCleanup()
	{
		_atexit_m((delegate*<void>)(&ReleaseClassFactories));
	}

	/// <summary>
	/// Moves all three fields — the key at +0, the int at +4 and the pointer at +8 — and zeroes
	/// them in the source. As with CHandle_Assign, the current key is closed only when it is not
	/// null and not the same object.
	/// </summary>
	internal unsafe static ATL.CRegKey* CRegKey_Assign(ATL.CRegKey* self, ATL.CRegKey* key)
	{
		if (self != key && *(HKEY__**)self != null)
		{
			RegCloseKey(*(HKEY__**)self);
		}
		HKEY__* result = *(HKEY__**)key;
		uint options = (uint)(*(int*)((nint)key + 4));
		ATL.CAtlTransactionManager* value = *(ATL.CAtlTransactionManager**)((nint)key + 8);
		*(HKEY__**)key = null;
		*(int*)((nint)key + 4) = 0;
		*(int*)((nint)key + 8) = 0;
		*(HKEY__**)self = result;
		*(int*)((nint)self + 4) = (int)options;
		*(ATL.CAtlTransactionManager**)((nint)self + 8) = value;
		return self;
	}

	/// <summary>
	/// Releases ownership without calling RegCloseKey. All three fields are cleared, and the caller
	/// becomes responsible for the returned key.
	/// </summary>
	internal unsafe static HKEY__* CRegKey_Detach(ATL.CRegKey* self)
	{
		HKEY__* result = *(HKEY__**)self;
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		return result;
	}

	/// <summary>
	/// Resets the fields at +4 and +8 while storing the new key. Any key already held is
	/// overwritten and is not closed.
	/// </summary>
	internal unsafe static void CRegKey_Attach(ATL.CRegKey* self, HKEY__* hKey)
	{
		*(HKEY__**)self = hKey;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
	}

	/// <summary>
	/// Rejects a null module or one whose first int is not 44 with E_INVALIDARG (0x80070057).
	/// Otherwise it zeroes the int at +28 and returns the result of initialising the critical
	/// section embedded at +4.
	/// </summary>
	internal unsafe static int AtlWinModuleInit(ATL._ATL_WIN_MODULE70* pWinModule)
	{
		if (pWinModule == null)
		{
			return -2147024809;
		}

		if (*(int*)pWinModule != 44)
		{
			return -2147024809;
		}

		*(int*)((nint)pWinModule + 28) = 0;
		return CComCriticalSection_Init((ATL.CComCriticalSection*)((nint)pWinModule + 4));
	}

	internal unsafe static ATL.IAtlStringMgr* CAtlStringMgr_GetInterface(ATL.CAtlStringMgr* self)
	{
		return (ATL.IAtlStringMgr*)self;
	}

	/// <summary>
	/// Constructing this object sets up the static string manager as a side effect. The object
	/// itself carries no state.
	/// </summary>
	internal unsafe static ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* CAtlStringMgrStaticInitializer_Construct(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* self)
	{
		InitializeStaticStringMgr();
		return self;
	}

	internal unsafe static void* CAtlStringMgrStaticInitializer_GetPointer(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* self)
	{
		return self;
	}

	internal unsafe static void InitializeStringMgr()
	{
		InitializeStaticStringMgr();
	}

	/// <summary>
	/// Each CMenu helper reads the menu handle at MenuHandleOffset and calls the matching Win32
	/// menu function. Each returns that function's result unchanged.
	/// </summary>
	internal unsafe static uint CMenu_CheckMenuItem(CMenu* self, uint nIDCheckItem, uint nCheck)
	{
		return CheckMenuItem(*(HMENU__**)((nint)self + MenuHandleOffset), nIDCheckItem, nCheck);
	}

	internal unsafe static int CMenu_GetMenuItemCount(CMenu* self)
	{
		return GetMenuItemCount(*(HMENU__**)((nint)self + MenuHandleOffset));
	}

	internal unsafe static uint CMenu_GetMenuItemID(CMenu* self, int nPos)
	{
		return GetMenuItemID(*(HMENU__**)((nint)self + MenuHandleOffset), nPos);
	}

	/// <summary>
	/// The submenu handle is wrapped back into a CMenu through CMenu_FromHandle rather than
	/// returned raw.
	/// </summary>
	internal unsafe static CMenu* CMenu_GetSubMenu(CMenu* self, int nPos)
	{
		return CMenu_FromHandle(GetSubMenu(*(HMENU__**)((nint)self + MenuHandleOffset), nPos));
	}

	internal unsafe static int CMenu_ModifyMenu(CMenu* self, uint nPosition, uint nFlags, uint nIDNewItem, char* lpszNewItem)
	{
		return ModifyMenuW(*(HMENU__**)((nint)self + MenuHandleOffset), nPosition, nFlags, nIDNewItem, lpszNewItem);
	}

	internal unsafe static void ExceptionPtr_Destroy(std.exception_ptr* self)
	{
		__ExceptionPtrDestroy(self);
	}

	/// <summary>
	/// Copying goes through __ExceptionPtrCopy, so self ends up sharing the exception held by _Rhs.
	/// </summary>
	internal unsafe static std.exception_ptr* ExceptionPtr_Assign(std.exception_ptr* self, std.exception_ptr* _Rhs)
	{
		__ExceptionPtrCopy(self, _Rhs);
		return self;
	}

	/// <summary>
	/// Copies only the proxy pointer and clears the field at +4. The new iterator therefore does
	/// not take over the source's link at +4.
	/// </summary>
	internal unsafe static std._Iterator_base12* IteratorBase_Construct(std._Iterator_base12* self, std._Iterator_base12* _Right)
	{
		*(int*)((nint)self + 4) = 0;
		*(std._Container_proxy**)self = _Right->_Myproxy;
		return self;
	}

	internal unsafe static std._Iterator_base12* IteratorBase_Assign(std._Iterator_base12* self, std._Iterator_base12* _Right)
	{
		*(std._Container_proxy**)self = _Right->_Myproxy;
		return self;
	}

	internal unsafe static Gdiplus.SizeF* SizeF_Copy(Gdiplus.SizeF* self, Gdiplus.SizeF* size)
	{
		*(float*)self = *(float*)size;
		*(float*)((nint)self + 4) = *(float*)((nint)size + 4);
		return self;
	}

	internal unsafe static Gdiplus.Size* Size_Copy(Gdiplus.Size* self, Gdiplus.Size* size)
	{
		*(int*)self = *(int*)size;
		*(int*)((nint)self + 4) = *(int*)((nint)size + 4);
		return self;
	}

	internal unsafe static Gdiplus.PointF* PointF_Copy(Gdiplus.PointF* self, Gdiplus.PointF* point)
	{
		*(float*)self = *(float*)point;
		*(float*)((nint)self + 4) = *(float*)((nint)point + 4);
		return self;
	}

	/// <summary>
	/// Clears the native pointer first, then lets GdipCloneStringFormat write a new clone into it.
	/// The status the clone returns is kept in the int at +4.
	/// </summary>
	internal unsafe static Gdiplus.StringFormat* StringFormat_Copy(Gdiplus.StringFormat* self, Gdiplus.StringFormat* source)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 4) = (int)GdipCloneStringFormat(*(Gdiplus.GpStringFormat**)source, (Gdiplus.GpStringFormat**)self);
		return self;
	}

	internal unsafe static void GraphicsPath_SetNativePath(Gdiplus.GraphicsPath* self, Gdiplus.GpPath* nativePathArg)
	{
		*(Gdiplus.GpPath**)self = nativePathArg;
	}

	/// <summary>
	/// Only negative HRESULTs (failures) reach _com_issue_error. Zero and positive success codes
	/// return normally.
	/// </summary>
	internal static void ComCheckError(int hr)
	{
		if (hr < 0)
		{
			_com_issue_error(hr);
		}
	}

	internal unsafe static _variant_t* Variant_Copy(_variant_t* self, _variant_t* varSrc)
	{
		// VariantInit comes first because VariantCopy clears its destination before copying, which
		// needs a valid empty variant rather than uninitialised memory. A failed copy throws
		// through _com_issue_error.
		VariantInit((tagVARIANT*)self);
		int hr = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
		if (hr < 0)
		{
			_com_issue_error(hr);
		}

		return self;
	}

	internal unsafe static std.aan* EmptyAssign(std.aan* self, std.aan* other)
	{
		return self;
	}

	internal unsafe static void CDelegateStatic_Destruct(DuiLib.CDelegateStatic* self)
	{
		CDelegateBase_Destruct((DuiLib.CDelegateBase*)self);
	}

	internal unsafe static DuiLib.MenuObserverImpl.Iterator* MenuObserverIterator_Copy(DuiLib.MenuObserverImpl.Iterator* self, DuiLib.MenuObserverImpl.Iterator* v)
	{
		*(std.aad**)self = *(std.aad**)v;
		*(int*)((nint)self + 4) = *(int*)((nint)v + 4);
		*(int*)((nint)self + 8) = *(int*)((nint)v + 8);
		return self;
	}

	internal unsafe static void DestroyTree(std.global_tree* self)
	{
		TreeVal_EraseHead((std.tree_val*)self, (std.tree_node_allocator*)self);
	}

	/// <summary>
	/// Clears the head pointer and the count at +4, then installs a freshly allocated head node.
	/// The head node links to itself, so the tree starts out empty.
	/// </summary>
	internal unsafe static std.global_tree* ConstructTree(std.global_tree* self)
	{
		*(std.tree_node**)self = null;
		*(int*)((nint)self + 4) = 0;
		*(std.tree_node**)self = Tree_BuyHeadNode((std.tree_node_allocator*)self);
		return self;
	}

	internal unsafe static void DestroyTree(std.tree* self)
	{
		TreeVal_EraseHead((std.tree_val*)self, (std.tree_node_allocator*)self);
	}

	/// <summary>
	/// Elements are 2 bytes apart and the bound is the count at +4. An index outside 0..count-1
	/// goes to AtlThrow and yields null.
	/// </summary>
	internal unsafe static ushort* SimpleArray_ElementAt(ATL.CSimpleArray* self, int nIndex)
	{
		if (nIndex >= 0 && nIndex < *(int*)((nint)self + 4))
		{
			return (ushort*)((int)(*(ushort**)self) + nIndex * 2);
		}

		AtlThrow(-2147483637);
		return null;
	}

	/// <summary>
	/// Frees the buffer only when one exists, then zeroes both ints at +4 and +8. Calling this
	/// twice is harmless because the pointer is nulled after freeing.
	/// </summary>
	internal unsafe static void SimpleArray_RemoveAll(ATL.CSimpleArray* self)
	{
		void* data = *(void**)self;
		if (data != null)
		{
			free(data);
			*(void**)self = null;
		}

		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
	}

	internal unsafe static int SimpleArray_GetSize(ATL.CSimpleArray* self)
	{
		return *(int*)((nint)self + 4);
	}

	internal unsafe static ATL.CSimpleArray* SimpleArray_Construct(ATL.CSimpleArray* self)
	{
		*(void**)self = null;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		return self;
	}

	internal unsafe static std.tree_val* Tree_GetValue(std.tree* self)
	{
		return (std.tree_val*)self;
	}

	internal unsafe static std.tree_node_allocator* Tree_GetAllocator(std.tree* self)
	{
		return (std.tree_node_allocator*)self;
	}

	internal unsafe static std.tree* ConstructTree(std.tree* self, std.key_compare* _Parg)
	{
		*(std.tree_node**)self = null;
		*(int*)((nint)self + 4) = 0;
		*(std.tree_node**)self = Tree_BuyHeadNode((std.tree_node_allocator*)self);
		return self;
	}

	internal unsafe static std.char_allocator* EmptyAssign(std.char_allocator* self, std.char_allocator* other)
	{
		return self;
	}

	internal unsafe static std.tree_node_allocator* Tree_GetAllocator(std.tree_allocator_pair* self)
	{
		return (std.tree_node_allocator*)self;
	}

	/// <summary>
	/// Replaces the head pointer with a new head node. The old head is not freed here.
	/// </summary>
	internal unsafe static void Tree_ResetHead(std.tree* self)
	{
		*(std.tree_node**)self = Tree_BuyHeadNode((std.tree_node_allocator*)self);
	}

	internal unsafe static std.wchar_allocator* EmptyAssign(std.wchar_allocator* self, std.wchar_allocator* other)
	{
		return self;
	}

	/// <summary>
	/// Tests uint.MaxValue - tLeft &lt; tRight, so the check never computes a sum that has wrapped.
	/// With tLeft = 4294967290 and tRight = 6 the headroom is 5, which is less than 6, so the
	/// overflow HRESULT is returned and *ptResult is left unchanged.
	/// </summary>
	internal unsafe static int AtlAddUInt(uint* ptResult, uint tLeft, uint tRight)
	{
		if (uint.MaxValue - tLeft < tRight)
		{
			return -2147024362;
		}

		*ptResult = tLeft + tRight;
		return 0;
	}

	internal unsafe static int AtlAddULong(uint* ptResult, uint tLeft, uint tRight)
	{
		if (uint.MaxValue - tLeft < tRight)
		{
			return -2147024362;
		}

		*ptResult = tLeft + tRight;
		return 0;
	}

	/// <summary>
	/// Uses the same headroom check against int.MaxValue. On failure it returns the overflow
	/// HRESULT and leaves *ptResult unchanged.
	/// </summary>
	internal unsafe static int AtlAddInt(int* ptResult, int tLeft, int tRight)
	{
		if (int.MaxValue - tLeft < tRight)
		{
			return -2147024362;
		}

		*ptResult = tLeft + tRight;
		return 0;
	}

	internal unsafe static void SimpleArray_Destruct(ATL.CSimpleArray* self)
	{
		SimpleArray_RemoveAll(self);
	}

	/// <summary>
	/// Rounds n up to a multiple of nAlign, which must be a power of two for the mask to work. For
	/// n = 10 and nAlign = 8, 17 &amp; ~7 gives 16. A value that is already aligned, such as 16,
	/// stays 16.
	/// </summary>
	internal static int AtlAlignUp(int n, uint nAlign)
	{
		return (int)(nAlign + n - 1) & ~(int)((long)nAlign - 1L);
	}

	internal unsafe static std.tree_val* Forward(std.tree_val* _Val)
	{
		return _Val;
	}

	internal unsafe static std.tree_compare_pair* CompressedPair_Construct(std.tree_compare_pair* self, std._One_then_variadic_args_t _Dummy, std.key_compare* _Val1, std._Zero_then_variadic_args_t* _Val2)
	{
		*(std.tree_node**)self = null;
		*(int*)((nint)self + 4) = 0;
		return self;
	}

	/// <summary>
	/// Allocates one node and points its three links at +0, +4 and +8 back at itself. It sets both
	/// bytes at +12 and +13 to 1. Tree_EraseSubtree stops at the nonzero byte at +13, so the head
	/// itself is never freed as an ordinary node.
	/// </summary>
	internal unsafe static std.tree_node* Tree_BuyHeadNode(std.tree_node_allocator* _Al)
	{
		std.tree_node* ptr = AllocateNodes(_Al, 1u);
		*(std.tree_node**)ptr = ptr;
		*(std.tree_node**)((nint)ptr + 4) = ptr;
		*(std.tree_node**)((nint)ptr + 8) = ptr;
		*(sbyte*)((nint)ptr + 12) = 1;
		*(sbyte*)((nint)ptr + 13) = 1;
		return ptr;
	}

	internal unsafe static std.adv* EmptyAssign(std.adv* self, std.adv* other)
	{
		return self;
	}

	internal unsafe static std.tree_node* AllocateNodes(std.tree_node_allocator* _Al, uint _Count)
	{
		if (_Count > 67108863)
		{
			ThrowBadArrayNewLength();
		}

		uint size = _Count * 64;
		void* result;
		if (size >= 4096)
		{
			result = AllocateAligned(size);
		}
		else
		{
			if (size == 0)
			{
				result = null;
				return (std.tree_node*)result;
			}

			result = @new(size);
		}

		return (std.tree_node*)result;
	}

	internal unsafe static std.tree_allocator_pair* CompressedPair_Construct(std.tree_allocator_pair* self, std._Zero_then_variadic_args_t tag)
	{
		*(std.tree_node**)self = null;
		*(int*)((nint)self + 4) = 0;
		return self;
	}

	/// <summary>
	/// Recurses into the link at +8, then moves along the link at +0 in a loop, freeing each node
	/// with FreeNode. It continues only while the byte at +13 is zero, so it never frees the head node
	/// made by Tree_BuyHeadNode.
	/// </summary>
	internal unsafe static void Tree_EraseSubtree(std.tree_val* _Al, std.tree_node_allocator* _Rootnode, std.tree_node* _Ptr)
	{
		if (*(sbyte*)((nint)_Ptr + 13) == 0)
		{
			do
			{
				Tree_EraseSubtree(_Al, (std.tree_node_allocator*)_Rootnode, *(std.tree_node**)((nint)_Ptr + 8));
				std.tree_node* node = _Ptr;
				_Ptr = *(std.tree_node**)_Ptr;
				FreeNode((std.tree_node_allocator*)_Rootnode, node);
			}
			while (*(sbyte*)((nint)_Ptr + 13) == 0);
		}
	}

	/// <summary>
	/// Releases the node with the same 64-byte size that AllocateNodes used for each node.
	/// </summary>
	internal unsafe static void FreeNode(std.tree_node_allocator* _Al, std.tree_node* _Ptr)
	{
		delete((void*)_Ptr, 64u);
	}

	internal unsafe static std.key_compare* Forward(std.key_compare* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std._Zero_then_variadic_args_t* Forward(std._Zero_then_variadic_args_t* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void ConstructPointer(std.tree_node** _Obj, std.tree_node** _Val)
	{
		*(std.tree_node**)_Obj = *_Val;
	}

	/// <summary>
	/// Uses the same limit and node size as AllocateNodes. For example, a count of 3 gives 192
	/// bytes.
	/// </summary>
	internal static uint GetNodeBytes(uint _Count)
	{
		if (_Count > 67108863)
		{
			ThrowBadArrayNewLength();
		}

		return _Count * 64;
	}

	internal unsafe static std.tree_val* TreeValue_Construct(std.tree_val* self)
	{
		*(std.tree_node**)self = null;
		*(int*)((nint)self + 4) = 0;
		return self;
	}

	internal unsafe static std.tree_node_allocator* Allocator_Construct(std.tree_node_allocator* self)
	{
		return self;
	}

	/// <summary>
	/// Stores the new pointer and returns the one it replaced.
	/// </summary>
	internal unsafe static std.tree_node* Exchange(std.tree_node** _Val, std.tree_node** _New_val)
	{
		std.tree_node* result = *(std.tree_node**)_Val;
		*(std.tree_node**)_Val = *_New_val;
		return result;
	}

	internal unsafe static void DestroyPointer(std.tree_node** _Obj)
	{
	}

	internal unsafe static std.tree_node** AddressOf(std.tree_node** _Val)
	{
		return _Val;
	}

	internal unsafe static void* ToVoidPointer(std.tree_node** _It)
	{
		return _It;
	}

	internal unsafe static std.tree_node** Forward(std.tree_node** _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.afp* Forward(std.afp* _Val)
	{
		return _Val;
	}

	internal unsafe static void RegisterAtExitCleanup()
	{
		_atexit_m((delegate*<void>)(&DestroyGlobalTree));
	}

	/// <summary>
	/// Only values 0 to 127 are passed to isspace, because a negative char other than EOF is
	/// outside its defined input range. Any byte with the high bit set is never treated as
	/// whitespace.
	/// </summary>
	internal static bool Str_IsSpace(sbyte ch)
	{
		if (ch >= 0 && ch < 128)
		{
			return isspace(ch) != 0;
		}

		return false;
	}

	/// <summary>
	/// Zeroes the three 64-bit fields at +0, +8 and +16.
	/// </summary>
	internal unsafe static CFileStatus* CFileStatus_Construct(CFileStatus* self)
	{
		*(long*)self = 0L;
		*(long*)((nint)self + 8) = 0L;
		*(long*)((nint)self + 16) = 0L;
		return self;
	}

	internal unsafe static void delete(void* pointer, void* place, bh.__clr_placement_new_t tag)
	{
	}

	/// <summary>
	/// Placement form: returns the caller's buffer unchanged without allocating. The matching
	/// delete overloads do nothing for the same reason.
	/// </summary>
	internal unsafe static void* @new(uint size, void* place, bh.__clr_placement_new_t tag)
	{
		return place;
	}

	internal unsafe static ATL.CTime* CTime_Construct(ATL.CTime* self)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		return self;
	}

	internal unsafe static void CException_Construct(CException* self)
	{
	}

	/// <summary>
	/// Forwards to _time64, which returns the current time in seconds and also writes it through
	/// _Time when that pointer is not null.
	/// </summary>
	internal unsafe static long Time64(long* _Time)
	{
		return _time64(_Time);
	}

	internal unsafe static void AfxExceptionLink_Destruct(AFX_EXCEPTION_LINK* self)
	{
		AfxTryCleanup();
	}

	/// <summary>
	/// Binds control IDs to the CWnd members stored at fixed offsets in the dialog. The order of
	/// these calls follows the member layout, not any order the controls require.
	/// </summary>
	internal unsafe static void CustomMsgBoxDlg_DoDataExchange(CCustomMsgBoxDlg* self, CDataExchange* pDX)
	{
		DDX_Control(pDX, 1152, (CWnd*)((nint)self + 168));
		DDX_Control(pDX, 1151, (CWnd*)((nint)self + 296));
		DDX_Control(pDX, 1, (CWnd*)((nint)self + 424));
		DDX_Control(pDX, 1150, (CWnd*)((nint)self + 552));
	}

	internal unsafe static AFX_MSGMAP* CustomMsgBoxDlg_GetMessageMap(CCustomMsgBoxDlg* self)
	{
		return CustomMsgBoxDlgMessageMap();
	}

	/// <summary>
	/// Returns the brush chosen by the base CWnd handler, so this dialog keeps the default colours.
	/// </summary>
	internal unsafe static HBRUSH__* CustomMsgBoxDlg_OnCtlColor(CCustomMsgBoxDlg* self, CDC* pDC, CWnd* pWnd, uint nCtlColor)
	{
		HBRUSH__* result = CWnd_OnCtlColor((CWnd*)self, pDC, pWnd, nCtlColor);
		CWnd_GetDlgCtrlID(pWnd);
		return result;
	}

	internal unsafe static void CustomMsgBoxDlg_OnDrawItem(CCustomMsgBoxDlg* self, int nIDCtl, tagDRAWITEMSTRUCT* lpDrawItemStruct)
	{
	}

	/// <summary>
	/// The base OnDestroy runs first, and then the GDI object stored at +680 is deleted.
	/// </summary>
	internal unsafe static void CustomMsgBoxDlg_OnDestroy(CCustomMsgBoxDlg* self)
	{
		CDialog_OnDestroy((CWnd*)self);
		CGdiObject_DeleteObject((CGdiObject*)((nint)self + 680));
	}

	/// <summary>
	/// Maps ten control IDs to members. Most members are spaced 128 bytes apart, but the member at
	/// +1136 sits 200 bytes after the one at +936.
	/// </summary>
	internal unsafe static void EditTempImgDlg_DoDataExchange(CEditTempImgDlg* self, CDataExchange* pDX)
	{
		DDX_Control(pDX, 1125, (CWnd*)((nint)self + 168));
		DDX_Control(pDX, 1157, (CWnd*)((nint)self + 296));
		DDX_Control(pDX, 1094, (CWnd*)((nint)self + 424));
		DDX_Control(pDX, 1055, (CWnd*)((nint)self + 552));
		DDX_Control(pDX, 1090, (CWnd*)((nint)self + 680));
		DDX_Control(pDX, 1089, (CWnd*)((nint)self + 808));
		DDX_Control(pDX, 1084, (CWnd*)((nint)self + 936));
		DDX_Control(pDX, 1088, (CWnd*)((nint)self + 1136));
		DDX_Control(pDX, 1086, (CWnd*)((nint)self + 1264));
		DDX_Control(pDX, 1111, (CWnd*)((nint)self + 1392));
	}

	internal unsafe static AFX_MSGMAP* EditTempImgDlg_GetMessageMap(CEditTempImgDlg* self)
	{
		return EditTempImgDlgMessageMap();
	}

	/// <summary>
	/// Reads the message code at +4 and the wParam at +8 of the MSG. A WM_KEYDOWN (256) for Escape
	/// (27) or Enter (13) returns 1, which consumes the key so the dialog does not close. Every
	/// other message, including other keys, goes to CDialog_PreTranslateMessage.
	/// </summary>
	internal unsafe static int EditTempImgDlg_PreTranslateMessage(CEditTempImgDlg* self, tagMSG* pMsg)
	{
		char key = (char)(*(int*)((nint)pMsg + 8));
		if (*(int*)((nint)pMsg + 4) == 256)
		{
			if (key != 27)
			{
				if (key == 13)
				{
					return 1;
				}
			}
			else
			{
				return 1;
			}
		}

		return CDialog_PreTranslateMessage((CDialog*)self, pMsg);
	}

	/// <summary>
	/// Sends WM_COMMAND (273) with a fixed command ID to the text-page dialog held in
	/// g_CpTextEditTempDlg. SendMessageW waits until that dialog has handled it. The next two
	/// methods differ only in the ID.
	/// </summary>
	internal unsafe static void EditTempImgDlg_ForwardCommand1(CEditTempImgDlg* self)
	{
		SendMessageW(*(HWND__**)((nint)g_CpTextEditTempDlg + WindowHandleOffset), 273u, 32774u, 0);
	}

	internal unsafe static void EditTempImgDlg_ForwardCommand2(CEditTempImgDlg* self)
	{
		SendMessageW(*(HWND__**)((nint)g_CpTextEditTempDlg + WindowHandleOffset), 273u, 32775u, 0);
	}

	internal unsafe static void EditTempImgDlg_ForwardCommand3(CEditTempImgDlg* self)
	{
		SendMessageW(*(HWND__**)((nint)g_CpTextEditTempDlg + WindowHandleOffset), 273u, 32776u, 0);
	}

	/// <summary>
	/// CB_GETCURSEL (327) returns the zero-based index, or -1 when nothing is selected. That value
	/// is passed straight to TextPageSetSelection without being checked.
	/// </summary>
	internal unsafe static void EditTempImgDlg_OnComboSelChange(CEditTempImgDlg* self)
	{
		int selection = SendMessageW(*(HWND__**)((nint)self + 1296), 327u, 0u, 0);
		TextPageSetSelection(g_CpTextEditTempDlg, selection);
	}

	/// <summary>
	/// Stores the combo box selection in the global g_nImageLocationVal before redrawing the
	/// preview, so the preview reads the new value.
	/// </summary>
	internal unsafe static void EditTempImgDlg_OnImageLocationSelChange(CEditTempImgDlg* self)
	{
		g_nImageLocationVal = SendMessageW(*(HWND__**)((nint)self + 1168), 327u, 0u, 0);
		EditTempImgDlgUpdatePreview(self);
	}

	/// <summary>
	/// Message 1024 reads the slider position into g_nImageTransparencyVal, and the preview is then
	/// refreshed. Setting *pResult to 0 reports the notification as handled with the default
	/// result.
	/// </summary>
	internal unsafe static void EditTempImgDlg_OnTransparencyChanged(CEditTempImgDlg* self, tagNMHDR* pNMHDR, int* pResult)
	{
		g_nImageTransparencyVal = SendMessageW(*(HWND__**)((nint)self + 456), 1024u, 0u, 0);
		EditTempImgDlgUpdatePreview(self);
		*pResult = 0;
	}

	internal unsafe static int SliderCtrl_GetPos(CSliderCtrl* self)
	{
		return SendMessageW(*(HWND__**)((nint)self + WindowHandleOffset), 1024u, 0u, 0);
	}

	internal unsafe static void delete(void* pointer, void* place, aq.__clr_placement_new_t tag)
	{
	}

	internal unsafe static void* @new(uint size, void* place, aq.__clr_placement_new_t tag)
	{
		return place;
	}

	internal unsafe static int ComboBox_GetCurSel(CComboBox* self)
	{
		return SendMessageW(*(HWND__**)((nint)self + WindowHandleOffset), 327u, 0u, 0);
	}

	/// <summary>
	/// The resource ID is cut to 16 bits and used as an integer resource name. Type 4 is the menu
	/// resource type. The loaded handle is attached to self, and CMenu_Attach's result is returned.
	/// </summary>
	internal unsafe static int CMenu_LoadMenu(CMenu* self, uint nIDResource)
	{
		ushort lpMenuName = (ushort)nIDResource;
		HMENU__* handle = LoadMenuW(AfxFindResourceHandle(lpMenuName, 4u), lpMenuName);
		return CMenu_Attach(self, handle);
	}

	/// <summary>
	/// Message 1029 with wParam 1 sets the position and asks the slider to redraw.
	/// </summary>
	internal unsafe static void SliderCtrl_SetPos(CSliderCtrl* self, int nPos)
	{
		SendMessageW(*(HWND__**)((nint)self + WindowHandleOffset), 1029u, 1u, nPos);
	}

	/// <summary>
	/// Message 334 selects the item at nSelect. Passing -1 clears the selection.
	/// </summary>
	internal unsafe static int ComboBox_SetCurSel(CComboBox* self, int nSelect)
	{
		return SendMessageW(*(HWND__**)((nint)self + WindowHandleOffset), 334u, (uint)nSelect, 0);
	}

	internal unsafe static void ComboBox_ResetContent(CComboBox* self)
	{
		SendMessageW(*(HWND__**)((nint)self + WindowHandleOffset), 331u, 0u, 0);
	}

	/// <summary>
	/// Stores the owner's window handle, or null when no owner is given. This only updates the
	/// field and does not change any window's owner.
	/// </summary>
	internal unsafe static void CWnd_SetOwner(CWnd* self, CWnd* pOwnerWnd)
	{
		HWND__* hWndOwner;
		if (pOwnerWnd != null)
		{
			hWndOwner = *(HWND__**)((nint)pOwnerWnd + WindowHandleOffset);
		}
		else
		{
			hWndOwner = null;
		}

		*(HWND__**)((nint)self + OwnerHandleOffset) = hWndOwner;
	}

	/// <summary>
	/// Message 1135 takes the lower bound in wParam and the upper bound in lParam, so the full
	/// 32-bit range is available.
	/// </summary>
	internal unsafe static void SpinButtonCtrl_SetRange32(CSpinButtonCtrl* self, int nLower, int nUpper)
	{
		SendMessageW(*(HWND__**)((nint)self + WindowHandleOffset), 1135u, (uint)nLower, nUpper);
	}

	internal unsafe static void SliderCtrl_SetTicFreq(CSliderCtrl* self, int nFreq)
	{
		SendMessageW(*(HWND__**)((nint)self + WindowHandleOffset), 1044u, (uint)nFreq, 0);
	}

	/// <summary>
	/// Returns the index of the added string, or a negative value when the combo box could not add
	/// it.
	/// </summary>
	internal unsafe static int ComboBox_AddString(CComboBox* self, char* lpszString)
	{
		return SendMessageW(*(HWND__**)((nint)self + WindowHandleOffset), 323u, 0u, lpszString);
	}

	internal unsafe static int ComboBox_DeleteString(CComboBox* self, uint nIndex)
	{
		return SendMessageW(*(HWND__**)((nint)self + WindowHandleOffset), 324u, nIndex, 0);
	}

	internal unsafe static int ComboBox_GetCount(CComboBox* self)
	{
		return SendMessageW(*(HWND__**)((nint)self + WindowHandleOffset), 326u, 0u, 0);
	}

	internal unsafe static void EditTemplateDlg_DoDataExchange(CEditTemplateDlg* self, CDataExchange* pDX)
	{
		DDX_Control(pDX, 1125, (CWnd*)((nint)self + 168));
		DDX_Control(pDX, 1027, (CWnd*)((nint)self + 296));
	}

	internal unsafe static AFX_MSGMAP* EditTemplateDlg_GetMessageMap(CEditTemplateDlg* self)
	{
		return EditTemplateDlgMessageMap();
	}

	/// <summary>
	/// Returns the base handler's brush. DoWatermark is called with all-null and all-zero arguments
	/// every time the dialog asks for control colours.
	/// </summary>
	internal unsafe static HBRUSH__* EditTemplateDlg_OnCtlColor(CEditTemplateDlg* self, CDC* pDC, CWnd* pWnd, uint nCtlColor)
	{
		HBRUSH__* result = CWnd_OnCtlColor((CWnd*)self, pDC, pWnd, nCtlColor);
		DoWatermark(null, 0, 0, 0);
		return result;
	}

	/// <summary>
	/// Message 4875 returns the selected tab. Tab 0 shows the text page and hides the image page,
	/// and tab 1 does the reverse (5 shows, 0 hides). Any other result, such as -1 when no tab is
	/// selected, leaves both pages as they are.
	/// </summary>
	internal unsafe static void EditTemplateDlg_OnTabSelChange(CEditTemplateDlg* self, tagNMHDR* pNMHDR, int* pResult)
	{
		int selection = SendMessageW(*(HWND__**)((nint)self + 328), 4875u, 0u, 0);
		if (selection == 0)
		{
			EditTemplateDlgShowTextPage(self);
			CWnd_ShowWindow((CWnd*)g_CpTextEditTempDlg, 5);
			CWnd_ShowWindow((CWnd*)g_CpImgEditTempDlg, 0);
		}
		else if (selection == 1)
		{
			EditTemplateDlgShowImagePage(self);
			CWnd_ShowWindow((CWnd*)g_CpTextEditTempDlg, 0);
			CWnd_ShowWindow((CWnd*)g_CpImgEditTempDlg, 5);
		}

		*pResult = 0;
	}

	internal unsafe static int TabCtrl_GetCurSel(CTabCtrl* self)
	{
		return SendMessageW(*(HWND__**)((nint)self + WindowHandleOffset), 4875u, 0u, 0);
	}

	/// <summary>
	/// Mask 3 combines the text flag (1) and the image flag (2), so both lpszItem and nImage are
	/// used.
	/// </summary>
	internal unsafe static int TabCtrl_InsertItem(CTabCtrl* self, int nItem, char* lpszItem, int nImage)
	{
		return CTabCtrl_InsertItem(self, 3u, nItem, lpszItem, nImage, 0);
	}

	/// <summary>
	/// The sign of (int)GetVersion() decides the result. A set high bit shifts to -1, and ~(-1)
	/// &amp; 1 = 0 gives false. A clear high bit gives ~0 &amp; 1 = 1, which is true.
	/// </summary>
	internal static void InitIsNT()
	{
		g_bNT = ((~((int)GetVersion() >> 31) & 1) != 0);
	}

	internal unsafe static AFX_MSGMAP* App_GetMessageMap(CStarPDFWatermarkApp* self)
	{
		return AppMessageMap();
	}

	internal unsafe static void App_Destruct(CStarPDFWatermarkApp* self)
	{
		CWinApp_Destruct((CWinApp*)self);
	}

	internal unsafe static uint WinApp_GetApplicationRecoveryPingInterval(CWinApp* self)
	{
		return 5000u;
	}

	internal unsafe static void* WinApp_GetApplicationRecoveryParameter(CWinApp* self)
	{
		return null;
	}

	internal unsafe static uint WinApp_GetApplicationRestartFlags(CWinApp* self)
	{
		return 0u;
	}

	/// <summary>
	/// Each of these tests one bit of the flags word at +172 and returns the masked value, not 0 or
	/// 1. If bit 0x20 is set, this method returns 32 and any caller should test for nonzero. The
	/// methods that follow use bits 0x10, 8, 4, 2 and 1.
	/// </summary>
	internal unsafe static int WinApp_SupportsApplicationRecovery(CWinApp* self)
	{
		return *(int*)((nint)self + 172) & 0x20;
	}

	internal unsafe static int WinApp_RestoreAutosavedFilesAtRestart(CWinApp* self)
	{
		return *(int*)((nint)self + 172) & 0x10;
	}

	internal unsafe static int WinApp_ReopenPreviousFilesAtRestart(CWinApp* self)
	{
		return *(int*)((nint)self + 172) & 8;
	}

	internal unsafe static int WinApp_SupportsAutosaveAtInterval(CWinApp* self)
	{
		return *(int*)((nint)self + 172) & 4;
	}

	internal unsafe static int WinApp_SupportsAutosaveAtRestart(CWinApp* self)
	{
		return *(int*)((nint)self + 172) & 2;
	}

	internal unsafe static int WinApp_SupportsRestartManager(CWinApp* self)
	{
		return *(int*)((nint)self + 172) & 1;
	}

	internal unsafe static int WinApp_AlwaysTrue(CWinApp* self)
	{
		return 1;
	}

	internal static int ReadGlobalValue()
	{
		return bdd;
	}

	internal unsafe static void MainDlg_DoDataExchange(CStarPdfWatermarkDlg* self, CDataExchange* pDX)
	{
		DDX_Control(pDX, 1159, (CWnd*)((nint)self + 168));
		DDX_Control(pDX, 1004, (CWnd*)((nint)self + 3216));
	}

	internal unsafe static AFX_MSGMAP* MainDlg_GetMessageMap(CStarPdfWatermarkDlg* self)
	{
		return MainDlgMessageMap();
	}

	/// <summary>
	/// The low four bits of a system command ID are masked off before comparing. Commands whose
	/// masked ID is 16 are swallowed, and all other commands go to CWnd_Default.
	/// </summary>
	internal unsafe static void MainDlg_OnSysCommand(CStarPdfWatermarkDlg* self, uint nID, int lParam)
	{
		if ((nID & 0xFFF0u) != 16)
		{
			CWnd_Default((CWnd*)self);
		}
	}

	/// <summary>
	/// Returning 1 tells Windows the background is already erased, so no default erase happens.
	/// </summary>
	internal unsafe static int MainDlg_OnEraseBkgnd(CStarPdfWatermarkDlg* self, CDC* pDC)
	{
		return 1;
	}

	internal unsafe static HICON__* MainDlg_OnQueryDragIcon(CStarPdfWatermarkDlg* self)
	{
		return *(HICON__**)((nint)self + 6264);
	}

	/// <summary>
	/// Thread entry point. It waits one second, then posts EndMessage to the window whose CWnd is
	/// pParameter. PostMessageW only queues the message, so this thread does not wait for it to be
	/// handled.
	/// </summary>
	internal unsafe static uint DelayedPostProc(void* pParameter)
	{
		Sleep(1000u);
		PostMessageW(*(HWND__**)((nint)pParameter + WindowHandleOffset), EndMessage, 0u, 0);
		return 0u;
	}

	/// <summary>
	/// Only code 21 starts the timer on g_pMainDlgUI. Any other code is ignored, and 0 is always
	/// returned.
	/// </summary>
	internal unsafe static int MainDlg_OnUiCommand(CStarPdfWatermarkDlg* self, uint wp, int lp)
	{
		if (wp == 21)
		{
			MainDlgStartTimer(g_pMainDlgUI);
		}

		return 0;
	}

	internal unsafe static int MainDlg_OnUiEnd(CStarPdfWatermarkDlg* self, uint wp, int lp)
	{
		MainDlgUIStopProgress(g_pMainDlgUI);
		return 0;
	}

	/// <summary>
	/// Code 13 starts the watermark work, and code 14 signals the event handle stored at +6288. Any
	/// other code does nothing.
	/// </summary>
	internal unsafe static int MainDlg_OnProcessMessage(CStarPdfWatermarkDlg* self, uint wp, int lp)
	{
		if (wp != 13)
		{
			if (wp == 14)
			{
				SetEvent(*(void**)((nint)self + 6288));
			}
		}
		else
		{
			MainDlgStartWatermark(self);
		}

		return 0;
	}

	/// <summary>
	/// Thread entry point that casts its parameter back to the main dialog before running the
	/// watermark work. The dialog must therefore stay alive while the thread runs.
	/// </summary>
	internal unsafe static uint ProcessWatermarkProc(void* pParameter)
	{
		ProcessWatermark((CStarPdfWatermarkDlg*)pParameter);
		return 0u;
	}

	internal unsafe static void MainDlg_OnSize(CStarPdfWatermarkDlg* self, uint nType, int cx, int cy)
	{
		CWnd_Default((CWnd*)self);
	}

	internal unsafe static void MainDlg_OnGetMinMaxInfo(CStarPdfWatermarkDlg* self, tagMINMAXINFO* lpMMI)
	{
		CWnd_Default((CWnd*)self);
	}

	internal unsafe static void Wnd_OnDropFiles(CWnd* self, HDROP__* hDropInfo)
	{
		CWnd_Default(self);
	}

	internal unsafe static void Wnd_OnGetMinMaxInfo(CWnd* self, tagMINMAXINFO* lpMMI)
	{
		CWnd_Default(self);
	}

	internal unsafe static int Wnd_PostMessage(CWnd* self, uint message, uint wParam, int lParam)
	{
		return PostMessageW(*(HWND__**)((nint)self + WindowHandleOffset), message, wParam, lParam);
	}

	internal unsafe static void delete(void* pointer, void* place, j.__clr_placement_new_t tag)
	{
	}

	internal unsafe static void* @new(uint size, void* place, j.__clr_placement_new_t tag)
	{
		return place;
	}

	internal unsafe static int DC_DrawIcon(CDC* self, int x, int y, HICON__* hIcon)
	{
		return DrawIcon(*(HDC__**)((nint)self + DcHandleOffset), x, y, hIcon);
	}

	internal unsafe static int Wnd_IsIconic(CWnd* self)
	{
		return IsIconic(*(HWND__**)((nint)self + WindowHandleOffset));
	}

	internal unsafe static void Wnd_OnSysCommand(CWnd* self, uint nID, int lParam)
	{
		CWnd_Default(self);
	}

	/// <summary>
	/// Message 128 sets the large icon when bBigIcon is nonzero and the small icon otherwise. It
	/// returns the icon that was set before.
	/// </summary>
	internal unsafe static HICON__* Wnd_SetIcon(CWnd* self, HICON__* hIcon, int bBigIcon)
	{
		return SendMessageW(*(HWND__**)((nint)self + WindowHandleOffset), 128u, (uint)bBigIcon, hIcon);
	}

	internal unsafe static int CMenu_AppendMenu(CMenu* self, uint nFlags, uint nIDNewItem, char* lpszNewItem)
	{
		return AppendMenuW(*(HMENU__**)((nint)self + MenuHandleOffset), nFlags, nIDNewItem, lpszNewItem);
	}

	internal unsafe static CMenu* Wnd_GetSystemMenu(CWnd* self, int bRevert)
	{
		return CMenu_FromHandle(GetSystemMenu(*(HWND__**)((nint)self + WindowHandleOffset), bRevert));
	}

	/// <summary>
	/// The resource ID is cut to 16 bits, and type 14 is the icon-group resource type. The found
	/// handle lets LoadIconW search the module that actually contains the resource.
	/// </summary>
	internal unsafe static HICON__* WinApp_LoadIcon(CWinApp* self, uint nIDResource)
	{
		ushort lpIconName = (ushort)nIDResource;
		return LoadIconW(AfxFindResourceHandle(lpIconName, 14u), lpIconName);
	}

	internal unsafe static void* @new(uint size, void* place, ad.__clr_placement_new_t tag)
	{
		return place;
	}

	internal unsafe static void delete(void* pointer, void* place, ad.__clr_placement_new_t tag)
	{
	}

	/// <summary>
	/// Stores the current time from _time64 as one 64-bit value across the same eight bytes that
	/// CTime_Construct zeroes.
	/// </summary>
	internal unsafe static ATL.CTime* CTime_GetCurrentTime(ATL.CTime* self)
	{
		*(long*)self = _time64(null);
		return self;
	}
}
