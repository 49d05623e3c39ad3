/*
 * Collects thin 32-bit helpers over Win32, MFC, GDI+, COM and DuiLib objects, reading and writing
 * fields at byte offsets from the object pointer. It also holds the storage routines for two
 * pointer lists, one of TemplateInfo entries and one of SrcFileInfo entries. Each list is three
 * 4-byte pointers (first, last, end of capacity), and At, Size, Resize and Clear work on those
 * pointers directly. CalculateGrowth picks a new capacity, Allocate obtains storage, and
 * CopyMemory, ValueConstruct and the guard helpers move and zero-fill slots. The redirector
 * helpers release a worker thread, an event, a child process and two pipe handles in a fixed
 * order. The hover-button handlers flip state flags and repaint the button.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ATL;
using Gdiplus;
using std;

internal partial class Module1
{
	/// <summary>
	/// Reads decimal digits from position iBegin until the first non-digit or the end of the string
	/// and returns their value. A result of zero, or no digits at all, comes back as -1. For
	/// example, "ab123x" with iBegin 2 gives 1, then 12, then 123, stops at 'x' and returns 123,
	/// while "0" or "abc" returns -1.
	/// </summary>
	internal unsafe static int GetInt(CStringT* sTemp, int iBegin)
	{
		int next;
		int i;
		int value = 0;
		for (i = iBegin; i < CSimpleStringT_GetLength((CSimpleStringT*)sTemp); i = next)
		{
			if (isdigit(CSimpleStringT_GetAt((CSimpleStringT*)sTemp, i)) == 0)
			{
				break;
			}
			// Subtracting 48 turns the character code of a digit into its value, so '7' adds 7
			// after the running total is multiplied by 10.
			value = value * 10 + CSimpleStringT_GetAt((CSimpleStringT*)sTemp, i) - 48;
			next = i + 1;
		}
		int result;
		if (value > 0)
		{
			result = value;
		}
		else
		{
			result = -1;
		}
		return result;
	}

	internal unsafe static void RedirWriteError(CMyRedir* self, sbyte* pszError)
	{
	}

	/// <summary>
	/// Shuts the redirector down: it stops the thread whose handle is at +4, then closes the
	/// handles at +8, +32, +24 and +28 and clears the thread id at +12. Each close goes through
	/// RedirectorDestroyHandle, which zeroes the slot, so a second call finds every handle zero and
	/// only clears the id again.
	/// </summary>
	internal unsafe static void RedirectorClose(CRedirector* self)
	{
		CRedirector* threadHandle = (CRedirector*)((nint)self + 4);
		CRedirector* firstPipe;
		CRedirector* secondPipe;
		if (*(int*)threadHandle != 0)
		{
			// The wait is skipped when Close runs on the thread whose id is stored at +12, because
			// that thread cannot wait for its own handle to become signalled. Its handle is still
			// closed below.
			if ((int)GetCurrentThreadId() != *(int*)((nint)self + 12))
			{
				// Signalling the event at +8 lets the worker end on its own. It then gets up to
				// 5000 ms before the wait gives up.
				SetEvent(*(int*)((nint)self + 8));
				// A return of 258 is WAIT_TIMEOUT. In that case the thread is forcibly ended with
				// exit code 4294967294 so that closing its handle does not leave it running.
				if (WaitForSingleObject(*(int*)threadHandle, 5000u) == 258)
				{
					TerminateThread(*(int*)threadHandle, 4294967294u);
				}
			}
			// The handle slots are reached through the same pointer casts, so
			// RedirectorDestroyHandle can zero them in place.
			RedirectorDestroyHandle(self, (void**)threadHandle);
		}
		RedirectorDestroyHandle(self, (void**)((nint)self + 8));
		CRedirector* processHandle = (CRedirector*)((nint)self + 32);
		uint process = (uint)(*(int*)processHandle);
		if (process != 0)
		{
			// A child process that is still recorded at +32 is terminated with exit code 0 before
			// its handle is closed.
			TerminateProcess(process, 0u);
		}
		if (*(int*)processHandle != 0)
		{
			RedirectorDestroyHandle(self, (void**)processHandle);
		}
		firstPipe = (CRedirector*)((nint)self + 24);
		if (*(int*)firstPipe != 0)
		{
			RedirectorDestroyHandle(self, (void**)firstPipe);
		}
		secondPipe = (CRedirector*)((nint)self + 28);
		if (*(int*)secondPipe != 0)
		{
			RedirectorDestroyHandle(self, (void**)secondPipe);
		}
		*(int*)((nint)self + 12) = 0;
	}

	/// <summary>
	/// Closes the handle stored at rhObject and writes zero back into the slot. A slot that already
	/// holds zero is left alone, so calling this twice on one slot closes the handle only once.
	/// </summary>
	internal unsafe static void RedirectorDestroyHandle(CRedirector* self, void** rhObject)
	{
		uint hObject = (uint)(*(int*)rhObject);
		if (hObject != 0)
		{
			CloseHandle(hObject);
			*(int*)rhObject = 0;
		}
	}

	/// <summary>
	/// Waits on the thread handle at +4 and passes back the raw WaitForSingleObject result. It does
	/// not check whether that handle is zero.
	/// </summary>
	internal unsafe static int RedirectorWait(CRedirector* self, uint dwTimeout)
	{
		return (int)WaitForSingleObject(*(int*)((nint)self + 4), dwTimeout);
	}

	internal unsafe static CRuntimeClass* GetRuntimeClassInfo()
	{
		return HoverButtonClass();
	}

	internal unsafe static AFX_MSGMAP* HoverButtonGetMessageMap(CHoverButton* self)
	{
		return HoverButtonMessageMap();
	}

	/// <summary>
	/// Creates the tooltip through HoverButtonInitToolTip first, then sends every message to the
	/// tooltip window at +224 with the same message id that ToolTipRelayEvent uses. Default
	/// pre-translation comes last.
	/// </summary>
	internal unsafe static int HoverButtonPreTranslateMessage(CHoverButton* self, tagMSG* pMsg)
	{
		HoverButtonInitToolTip(self);
		SendMessageW(*(int*)((nint)self + 224), 1031u, 0u, pMsg);
		return CWnd_PreTranslateMessage((CWnd*)self, pMsg);
	}

	/// <summary>
	/// Sends the activate message used by ToolTipActivate only when the tooltip at +224 reports a
	/// nonzero tool count, the same query as ToolTipGetToolCount. A tooltip with no tools is left
	/// untouched.
	/// </summary>
	internal unsafe static void HoverButtonActivateTooltip(CHoverButton* self, int bActivate)
	{
		if (SendMessageW(*(int*)((nint)self + 224), 1037u, 0u, 0) != 0)
		{
			SendMessageW(*(int*)((nint)self + 224), 1025u, (uint)bActivate, 0);
		}
	}

	/// <summary>
	/// Sets the flag at +160 and clears the one at +184, then repaints the whole client area. The
	/// null rectangle means the whole area, and the 0 erase flag leaves the background unerased.
	/// </summary>
	internal unsafe static int HoverButtonOnMouseHover(CHoverButton* self, uint wparam, int lparam)
	{
		*(int*)((nint)self + 184) = 0;
		*(int*)((nint)self + 160) = 1;
		InvalidateRect(*(int*)((nint)self + WindowHandleOffset), 0, 0);
		return 0;
	}

	/// <summary>
	/// Clears all three state flags at +160, +180 and +184 and repaints.
	/// </summary>
	internal unsafe static int HoverButtonOnMouseLeave(CHoverButton* self, uint wparam, int lparam)
	{
		// When CWnd_IsWindowEnabled returns zero, the hover and pressed state is left as it is and nothing is
		// repainted.
		if (CWnd_IsWindowEnabled((CWnd*)self) == 0)
		{
			return 0;
		}
		*(int*)((nint)self + 180) = 0;
		*(int*)((nint)self + 184) = 0;
		*(int*)((nint)self + 160) = 0;
		InvalidateRect(*(int*)((nint)self + WindowHandleOffset), 0, 0);
		return 0;
	}

	/// <summary>
	/// Sets the flag at +184, clears the one at +160 and turns tooltips off while the button is
	/// held. HoverButtonOnLButtonUp turns them back on.
	/// </summary>
	internal unsafe static int HoverButtonOnLButtonDown(CHoverButton* self)
	{
		*(int*)((nint)self + 184) = 1;
		*(int*)((nint)self + 160) = 0;
		CWnd_EnableToolTips((CWnd*)self, 0);
		InvalidateRect(*(int*)((nint)self + WindowHandleOffset), 0, 0);
		return 0;
	}

	/// <summary>
	/// Clears the same three flags as a mouse leave, turns tooltips back on and repaints.
	/// </summary>
	internal unsafe static int HoverButtonOnLButtonUp(CHoverButton* self)
	{
		*(int*)((nint)self + 180) = 0;
		*(int*)((nint)self + 184) = 0;
		*(int*)((nint)self + 160) = 0;
		CWnd_EnableToolTips((CWnd*)self, 1);
		InvalidateRect(*(int*)((nint)self + WindowHandleOffset), 0, 0);
		return 0;
	}

	internal unsafe static void WndInvalidate(CWnd* self, int bErase)
	{
		InvalidateRect(*(int*)((nint)self + WindowHandleOffset), 0, bErase);
	}

	internal unsafe static int GetObject(void* h, int c, void* pv)
	{
		return GetObjectW(h, c, pv);
	}

	/// <summary>
	/// Fills pBitMap from the bitmap's GDI handle. The caller's buffer must hold the 24 bytes
	/// passed as its size.
	/// </summary>
	internal unsafe static int BitmapGetBitmap(CBitmap* self, tagBITMAP* pBitMap)
	{
		return GetObjectW(*(int*)((nint)self + GdiHandleOffset), 24, (void*)pBitMap);
	}

	internal unsafe static HINSTANCE__* AfxGetInstanceHandle()
	{
		// The instance handle is the 4-byte field at +8 of the structure AfxGetModuleState
		// returns.
		return (HINSTANCE__*)(*(int*)((nint)AfxGetModuleState() + 8));
	}

	internal unsafe static int DCBitBlt(CDC* self, int x, int y, int nWidth, int nHeight, CDC* pSrcDC, int xSrc, int ySrc, uint dwRop)
	{
		// A null pSrcDC becomes a null source handle instead of being dereferenced, so only raster
		// operations that need no source are meaningful in that case.
		HDC__* hdcSrc = ((pSrcDC != null) ? ((HDC__*)(*(int*)((nint)pSrcDC + DcHandleOffset))) : null);
		return BitBlt(*(int*)((nint)self + DcHandleOffset), x, y, nWidth, nHeight, hdcSrc, xSrc, ySrc, dwRop);
	}

	internal unsafe static CPoint* PointInit(CPoint* self, int initX, int initY)
	{
		*(int*)self = initX;
		*(int*)((nint)self + 4) = initY;
		return self;
	}

	/// <summary>
	/// Null-tolerant: a null object yields a null handle instead of reading the field at
	/// GdiHandleOffset.
	/// </summary>
	internal unsafe static void* GdiObjectGetSafeHandle(CGdiObject* self)
	{
		int result = ((self != null) ? (*(int*)((nint)self + GdiHandleOffset)) : 0);
		return (void*)result;
	}

	internal unsafe static CBitmap* DCSelectBitmap(CDC* self, CBitmap* pBitmap)
	{
		// Passes the raw GDI handle of pBitmap, or null, and returns whatever CDC_SelectGdiObject
		// yields, cast to CBitmap*.
		return (CBitmap*)CDC_SelectGdiObject(*(int*)((nint)self + DcHandleOffset), (pBitmap != null) ? ((void*)(*(int*)((nint)pBitmap + GdiHandleOffset))) : null);
	}

	internal unsafe static HDC__* DCGetSafeHdc(CDC* self)
	{
		return (self != null) ? ((HDC__*)(*(int*)((nint)self + DcHandleOffset))) : null;
	}

	internal unsafe static int DCCreateCompatibleDC(CDC* self, CDC* pDC)
	{
		// A null pDC asks for a memory DC compatible with the screen. The new handle is then
		// attached to self.
		return CDC_Attach(self, CreateCompatibleDC((pDC != null) ? ((HDC__*)(*(int*)((nint)pDC + DcHandleOffset))) : null));
	}

	internal unsafe static void* AllocateObject(uint nSize)
	{
		return @new(nSize);
	}

	internal unsafe static void ToolTipActivate(CToolTipCtrl* self, int bActivate)
	{
		SendMessageW(*(int*)((nint)self + WindowHandleOffset), 1025u, (uint)bActivate, 0);
	}

	/// <summary>
	/// The cast works because CRect starts with the four RECT fields: left, top, right and bottom
	/// at +0, +4, +8 and +12.
	/// </summary>
	internal unsafe static tagRECT* RectToLPRect(CRect* self)
	{
		return (tagRECT*)self;
	}

	internal unsafe static void WndGetClientRect(CWnd* self, tagRECT* lpRect)
	{
		GetClientRect(*(int*)((nint)self + WindowHandleOffset), lpRect);
	}

	internal unsafe static CRect* RectInit(CRect* self)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		return self;
	}

	internal unsafe static int ToolTipGetToolCount(CToolTipCtrl* self)
	{
		return SendMessageW(*(int*)((nint)self + WindowHandleOffset), 1037u, 0u, 0);
	}

	internal unsafe static int SendMessage(HWND__* hWnd, uint Msg, uint wParam, int lParam)
	{
		return SendMessageW(hWnd, Msg, wParam, lParam);
	}

	internal unsafe static void ToolTipRelayEvent(CToolTipCtrl* self, tagMSG* lpMsg)
	{
		SendMessageW(*(int*)((nint)self + WindowHandleOffset), 1031u, 0u, lpMsg);
	}

	/// <summary>
	/// Ignores nFlags and point and hands the current message to CWnd_Default for default
	/// processing.
	/// </summary>
	internal unsafe static void WndOnMouseMove(CWnd* self, uint nFlags, CPoint point)
	{
		CWnd_Default(self);
	}

	internal unsafe static CSize* SizeInit(CSize* self)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		return self;
	}

	internal unsafe static CObject* ObjectInit(CObject* self)
	{
		return self;
	}

	internal unsafe static void ObjectDestroy(CObject* self)
	{
	}

	/// <summary>
	/// Stores the paint manager pointer in the 4-byte field at +16. The dialog does not take
	/// ownership through this call.
	/// </summary>
	internal unsafe static void BaseDlgSetPaintManager(CBaseDlgUI* self, DuiLib.CPaintManagerUI* pPaintMgr)
	{
		*(int*)((nint)self + 16) = (int)pPaintMgr;
	}

	/// <summary>
	/// Zero makes a null iterator. It only gets a real position once one of the Begin or End
	/// helpers or the three-argument Init writes it.
	/// </summary>
	internal unsafe static src_file_iterator* SrcFileIteratorInit(src_file_iterator* self)
	{
		*(int*)self = 0;
		return self;
	}

	internal unsafe static template_iterator* TemplateIteratorInit(template_iterator* self)
	{
		*(int*)self = 0;
		return self;
	}

	internal unsafe static void MainDlgClose(CMainDlgUI* self)
	{
		CWindowWnd_CenterWindow((DuiLib.CWindowWnd*)self);
	}

	internal unsafe static void MainDlgSetDpi(CMainDlgUI* self, int DPI)
	{
		// The paint manager is embedded at +48 inside the dialog, so its address is computed
		// rather than read.
		CPaintManagerUI_SetDPI((DuiLib.CPaintManagerUI*)((nint)self + 48), DPI);
	}

	/// <summary>
	/// Resets the field at +1912 and starts timer 1002 to fire every 600 ms. The timer is set on
	/// the window of the global g_pMainDlgUI, not on self, so both must refer to the same dialog
	/// for MainDlgStopTimer to find it.
	/// </summary>
	internal unsafe static void MainDlgStartTimer(CMainDlgUI* self)
	{
		*(int*)((nint)self + 1912) = 0;
		SetTimer(CWindowWnd_GetHWND((DuiLib.CWindowWnd*)g_pMainDlgUI), 1002u, 600u, 0);
	}

	/// <summary>
	/// Kills timer 1002 before posting wm_res through MainDlgUIPostResult, then resets +1912 last.
	/// </summary>
	internal unsafe static void MainDlgStopTimer(CMainDlgUI* self, int wm_res)
	{
		KillTimer(CWindowWnd_GetHWND((DuiLib.CWindowWnd*)g_pMainDlgUI), 1002u);
		MainDlgUIPostResult(self, wm_res);
		*(int*)((nint)self + 1912) = 0;
	}

	internal unsafe static TemplateInfo** TemplateIteratorGet(template_iterator* self)
	{
		return (TemplateInfo**)(*(int*)self);
	}

	internal unsafe static bool TemplateConstIteratorNotEqual(template_const_iterator* self, template_const_iterator* _Right)
	{
		// True when the two stored element addresses differ. It is the negation of
		// TemplateConstIteratorEqual.
		return (byte)(((byte)((*(int*)self == *(int*)_Right) ? 1u : 0u) == 0) ? 1u : 0u) != 0;
	}

	internal unsafe static template_const_iterator* TemplateConstIteratorInit(template_const_iterator* self)
	{
		*(int*)self = 0;
		return self;
	}

	internal unsafe static SrcFileInfo** SrcFileIteratorGet(src_file_iterator* self)
	{
		return (SrcFileInfo**)(*(int*)self);
	}

	internal unsafe static bool SrcFileConstIteratorNotEqual(src_file_const_iterator* self, src_file_const_iterator* _Right)
	{
		return (byte)(((byte)((*(int*)self == *(int*)_Right) ? 1u : 0u) == 0) ? 1u : 0u) != 0;
	}

	internal unsafe static src_file_const_iterator* SrcFileConstIteratorInit(src_file_const_iterator* self)
	{
		*(int*)self = 0;
		return self;
	}

	internal unsafe static void StringAssign(wstringstream* self, wstring* _Newstr)
	{
		StringAssignFrom((wstringbuf*)((nint)self + 4), _Newstr);
	}

	/// <summary>
	/// The list is three pointers: first at +0, last at +4 and end of capacity at +8. Each element
	/// is a 4-byte pointer, so 12 bytes between first and last means 3 elements. An index equal to
	/// or above the size goes to ThrowInvalidVectorSubscript before the address is formed.
	/// </summary>
	internal unsafe static TemplateInfo** TemplateListAt(template_list* self, uint _Pos)
	{
		int begin = *(int*)self;
		// The shift by 2 divides the byte span by the 4-byte element size. With begin at 0x1000
		// and last at 0x100C the size is 3: _Pos 2 returns 0x1008 and _Pos 3 throws.
		if ((uint)((*(int*)((nint)self + 4) - begin) >> 2) <= _Pos)
		{
			ThrowInvalidVectorSubscript();
		}
		return (TemplateInfo**)((int)(_Pos * 4) + begin);
	}

	internal unsafe static template_iterator* TemplateListEnd(template_list* self, template_iterator* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	internal unsafe static template_iterator* TemplateListBegin(template_list* self, template_iterator* result)
	{
		*(int*)result = *(int*)self;
		return result;
	}

	/// <summary>
	/// Clearing only moves last back to first. The capacity is kept, and the TemplateInfo objects
	/// the elements point to are not freed here.
	/// </summary>
	internal unsafe static void TemplateListClear(template_list* self)
	{
		int first = *(int*)self;
		if (first != *(int*)((nint)self + 4))
		{
			*(int*)((nint)self + 4) = first;
		}
	}

	internal unsafe static void TemplateListPushBack(template_list* self, TemplateInfo** _Val)
	{
		TemplateList_EmplaceBack(self, _Val);
	}

	internal unsafe static void TemplateListDestroy(template_list* self)
	{
		TemplateList_Tidy(self);
	}

	/// <summary>
	/// All three pointers zero gives an empty list with no storage, so size and capacity both read
	/// 0.
	/// </summary>
	internal unsafe static template_list* TemplateListInit(template_list* self)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		return self;
	}

	internal unsafe static SrcFileInfo** SrcFileListAt(src_file_list* self, uint _Pos)
	{
		int begin = *(int*)self;
		if ((uint)((*(int*)((nint)self + 4) - begin) >> 2) <= _Pos)
		{
			ThrowInvalidVectorSubscript();
		}
		return (SrcFileInfo**)((int)(_Pos * 4) + begin);
	}

	internal unsafe static uint SrcFileListSize(src_file_list* self)
	{
		// Element count is the byte span divided by 4. First 0x2000 and last 0x2010 give 4.
		return (uint)(*(int*)((nint)self + 4) - *(int*)self >> 2);
	}

	internal unsafe static src_file_iterator* SrcFileListEnd(src_file_list* self, src_file_iterator* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	internal unsafe static src_file_iterator* SrcFileListBegin(src_file_list* self, src_file_iterator* result)
	{
		*(int*)result = *(int*)self;
		return result;
	}

	/// <summary>
	/// Same rule as TemplateListClear: only last moves, storage and pointed-to objects stay.
	/// </summary>
	internal unsafe static void SrcFileListClear(src_file_list* self)
	{
		int first = *(int*)self;
		if (first != *(int*)((nint)self + 4))
		{
			*(int*)((nint)self + 4) = first;
		}
	}

	internal unsafe static void SrcFileListPushBack(src_file_list* self, SrcFileInfo** _Val)
	{
		SrcFileList_EmplaceBack(self, _Val);
	}

	internal unsafe static void SrcFileListDestroy(src_file_list* self)
	{
		SrcFileList_Tidy(self);
	}

	internal unsafe static src_file_list* SrcFileListInit(src_file_list* self)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		return self;
	}

	internal unsafe static bool StringEquals(CStringT* str1, CStringT* str2)
	{
		// True only when CStringT_Compare returns 0 for the two strings.
		return (byte)((CStringT_Compare(str1, CSimpleStringT_GetString((CSimpleStringT*)str2)) == 0) ? 1u : 0u) != 0;
	}

	internal unsafe static template_iterator* TemplateIteratorInit(template_iterator* self, TemplateInfo** pointer, _Container_base0* container)
	{
		*(int*)self = (int)pointer;
		return self;
	}

	internal unsafe static src_file_iterator* SrcFileIteratorInit(src_file_iterator* self, SrcFileInfo** pointer, _Container_base0* container)
	{
		*(int*)self = (int)pointer;
		return self;
	}

	internal unsafe static bool TemplateConstIteratorEqual(template_const_iterator* self, template_const_iterator* _Right)
	{
		return (byte)((*(int*)self == *(int*)_Right) ? 1u : 0u) != 0;
	}

	/// <summary>
	/// Advancing by 4 bytes moves to the next pointer element. No bounds check is made against the
	/// list's last.
	/// </summary>
	internal unsafe static template_const_iterator* TemplateConstIteratorIncrement(template_const_iterator* self)
	{
		*(int*)self += 4;
		return self;
	}

	internal unsafe static TemplateInfo** TemplateConstIteratorGet(template_const_iterator* self)
	{
		return (TemplateInfo**)(*(int*)self);
	}

	internal unsafe static template_const_iterator* TemplateConstIteratorInit(template_const_iterator* self, TemplateInfo** _Parg, _Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	internal unsafe static bool SrcFileConstIteratorEqual(src_file_const_iterator* self, src_file_const_iterator* _Right)
	{
		return (byte)((*(int*)self == *(int*)_Right) ? 1u : 0u) != 0;
	}

	internal unsafe static src_file_const_iterator* SrcFileConstIteratorIncrement(src_file_const_iterator* self)
	{
		*(int*)self += 4;
		return self;
	}

	internal unsafe static SrcFileInfo** SrcFileConstIteratorGet(src_file_const_iterator* self)
	{
		return (SrcFileInfo**)(*(int*)self);
	}

	internal unsafe static src_file_const_iterator* SrcFileConstIteratorInit(src_file_const_iterator* self, SrcFileInfo** _Parg, _Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	/// <summary>
	/// Tidy releases the old buffer contents first, then reinitializes the buffer from the new
	/// text. The mode word at +60 of the buffer is passed through unchanged.
	/// </summary>
	internal unsafe static void StringAssignFrom(wstringbuf* self, wstring* _Newstr)
	{
		WStringBuf_Tidy(self);
		char* text = (char*)_Newstr;
		// The wstring keeps short text inline at +0 and switches to a pointer stored at +0 once
		// the capacity at +20 reaches 8. The length at +16 is passed as the character count.
		if (8u <= (uint)(*(int*)((nint)_Newstr + 20)))
		{
			text = (char*)(*(int*)_Newstr);
		}
		WStringBuf_Init(self, text, (uint)(*(int*)((nint)_Newstr + 16)), *(int*)((nint)self + 60));
	}

	internal unsafe static template_allocator* TemplateListGetAllocator(template_list* self)
	{
		return (template_allocator*)self;
	}

	internal unsafe static void TemplateListOrphanRange(template_list* self, TemplateInfo** first, TemplateInfo** last)
	{
	}

	internal unsafe static src_file_allocator* SrcFileListGetAllocator(src_file_list* self)
	{
		return (src_file_allocator*)self;
	}

	internal unsafe static void SrcFileListOrphanRange(src_file_list* self, SrcFileInfo** first, SrcFileInfo** last)
	{
	}

	internal unsafe static void TemplateIteratorCompat(template_const_iterator* self, template_const_iterator* _Right)
	{
	}

	internal unsafe static void SrcFileIteratorCompat(src_file_const_iterator* self, src_file_const_iterator* _Right)
	{
	}

	internal unsafe static template_allocator* TemplateValueGetAllocator(template_list_pair* self)
	{
		return (template_allocator*)self;
	}

	internal unsafe static src_file_allocator* SrcFileValueGetAllocator(src_file_list_pair* self)
	{
		return (src_file_allocator*)self;
	}

	internal unsafe static template_list_values* TemplateValueForward(template_list_values* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Elements are raw pointers, so there is nothing to destroy, and the objects they point to are
	/// left alone.
	/// </summary>
	internal unsafe static void TemplateDestroyRange(TemplateInfo** _First, TemplateInfo** _Last, template_allocator* _Al)
	{
	}

	internal unsafe static TemplateInfo** TemplateMoveRange(TemplateInfo** _First, TemplateInfo** _Last, TemplateInfo** _Dest)
	{
		return TemplateCopyMemory(_First, _Last, _Dest);
	}

	internal unsafe static TemplateInfo** TemplateUnfancy(TemplateInfo** _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static void TemplateDestroyElement(template_allocator* allocator, TemplateInfo** _Ptr)
	{
	}

	/// <summary>
	/// Shrinking just moves last. Growing within capacity value-initializes the new slots in place.
	/// Growing past capacity is handed to TemplateList_Resize, which also sets the new size.
	/// </summary>
	internal unsafe static void TemplateListResize(template_list* self, uint _Newsize, _Value_init_tag* _Val)
	{
		int last = *(int*)((nint)self + 4);
		int first = *(int*)self;
		uint size = (uint)((last - first) >> 2);
		// With size 3 and capacity 4: new size 1 sets last to first + 4, new size 4 zero-fills one
		// slot and sets last to first + 16, and new size 6 goes to TemplateList_Resize. A new size
		// equal to the current one changes nothing.
		if (_Newsize < size)
		{
			*(int*)((nint)self + 4) = (int)_Newsize * 4 + first;
		}
		else if (_Newsize > size)
		{
			if (_Newsize > (uint)(*(int*)((nint)self + 8) - first >> 2))
			{
				TemplateList_Resize(self, _Newsize, _Val);
				return;
			}
			TemplateInfo** begin = (TemplateInfo**)last;
			*(int*)((nint)self + 4) = (int)TemplateValueConstruct(begin, _Newsize - size, (template_allocator*)self);
		}
	}

	internal unsafe static template_list_pair* TemplateValueInit(template_list_pair* self, _Zero_then_variadic_args_t tag)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		return self;
	}

	internal unsafe static src_file_list_values* SrcFileDataForward(src_file_list_values* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// As with TemplateDestroyRange, the elements are plain pointers and need no destruction.
	/// </summary>
	internal unsafe static void SrcFileDestroyRange(SrcFileInfo** _First, SrcFileInfo** _Last, src_file_allocator* _Al)
	{
	}

	internal unsafe static SrcFileInfo** SrcFileMoveRange(SrcFileInfo** _First, SrcFileInfo** _Last, SrcFileInfo** _Dest)
	{
		return SrcFileCopyMemory(_First, _Last, _Dest);
	}

	internal unsafe static SrcFileInfo** SrcFileUnfancy(SrcFileInfo** _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static void SrcFileDestroyElement(src_file_allocator* allocator, SrcFileInfo** _Ptr)
	{
	}

	internal unsafe static src_file_list_pair* SrcFileValueInit(src_file_list_pair* self, _Zero_then_variadic_args_t tag)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		return self;
	}

	internal unsafe static template_list_values* TemplateDataInit(template_list_values* self)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		return self;
	}

	internal unsafe static template_allocator* TemplateAllocatorInit(template_allocator* self)
	{
		return self;
	}

	internal unsafe static src_file_list_values* SrcFileDataInit(src_file_list_values* self)
	{
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		return self;
	}

	internal unsafe static src_file_allocator* SrcFileAllocatorInit(src_file_allocator* self)
	{
		return self;
	}

	/// <summary>
	/// memmove tolerates overlapping source and destination, so a range can be shifted within one
	/// buffer. The result is the end of the copied range: 3 elements are 12 bytes, so it returns
	/// _Dest + 12 bytes.
	/// </summary>
	internal unsafe static TemplateInfo** TemplateCopyMemory(TemplateInfo** _First, TemplateInfo** _Last, TemplateInfo** _Dest)
	{
		uint byteCount = (uint)_Last - (uint)_First;
		memmove((void*)_Dest, _First, byteCount);
		return (TemplateInfo**)((int)byteCount + (nint)_Dest);
	}

	internal unsafe static TemplateInfo** TemplateDereference(TemplateInfo*** _Val)
	{
		return (TemplateInfo**)(*(int*)_Val);
	}

	internal unsafe static TemplateInfo** TemplateIdentity(TemplateInfo** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Zeroes _Count pointer slots from _First and returns the end of them. _Count 2 zeroes 8 bytes
	/// and returns _First + 8 bytes.
	/// </summary>
	internal unsafe static TemplateInfo** TemplateValueConstruct(TemplateInfo** _First, uint _Count, template_allocator* _Al)
	{
		TemplateInfo** last = (TemplateInfo**)((int)(_Count * 4) + (nint)_First);
		ZeroRange(_First, last);
		return last;
	}

	internal unsafe static TemplateInfo** TemplateUnwrap(TemplateInfo** _Arg)
	{
		return _Arg;
	}

	internal unsafe static SrcFileInfo** SrcFileCopyMemory(SrcFileInfo** _First, SrcFileInfo** _Last, SrcFileInfo** _Dest)
	{
		uint byteCount = (uint)_Last - (uint)_First;
		memmove((void*)_Dest, _First, byteCount);
		return (SrcFileInfo**)((int)byteCount + (nint)_Dest);
	}

	internal unsafe static SrcFileInfo** SrcFileDereference(SrcFileInfo*** _Val)
	{
		return (SrcFileInfo**)(*(int*)_Val);
	}

	internal unsafe static SrcFileInfo** SrcFileUnwrap(SrcFileInfo** _Arg)
	{
		return _Arg;
	}

	internal unsafe static SrcFileInfo** SrcFileUnchecked(SrcFileInfo** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Copies the current position at +4 into +0 and returns it. After this the guard's start and
	/// current are equal, so its range is empty.
	/// </summary>
	internal unsafe static TemplateInfo** TemplateGuardRelease(template_guard* self)
	{
		int current = *(int*)((nint)self + 4);
		*(int*)self = current;
		return (TemplateInfo**)current;
	}

	internal unsafe static void TemplateGuardDestroy(template_guard* self)
	{
	}

	/// <summary>
	/// The start (+0) and the current position (+4) both begin at _Dest, and +8 keeps the allocator
	/// pointer.
	/// </summary>
	internal unsafe static template_guard* TemplateGuardInit(template_guard* self, TemplateInfo** _Dest, template_allocator* _Al_)
	{
		*(int*)self = (int)_Dest;
		*(int*)((nint)self + 4) = (int)_Dest;
		*(int*)((nint)self + 8) = (int)_Al_;
		return self;
	}

	/// <summary>
	/// Grows the capacity by half again, but never to less than _Newsize and never above
	/// 1073741823. Capacity 10 gives 15, or 20 when _Newsize is 20, and capacity 0 gives _Newsize.
	/// </summary>
	internal unsafe static uint TemplateListCalculateGrowth(template_list* self, uint _Newsize)
	{
		uint capacity = (uint)(*(int*)((nint)self + 8) - *(int*)self >> 2);
		uint half = capacity >> 1;
		// This test replaces capacity + half > 1073741823, which could wrap around. With capacity
		// 800000000, half is 400000000 and the limit check returns 1073741823 directly.
		if (capacity > 1073741823 - half)
		{
			return 1073741823u;
		}
		uint grown = half + capacity;
		return (grown < _Newsize) ? _Newsize : grown;
	}

	internal unsafe static uint TemplateListMaxSize(template_list* self)
	{
		return 1073741823u;
	}

	/// <summary>
	/// 1073741823 is the largest count whose size in 4-byte pointers still fits in 32 bits.
	/// Requests of 4096 bytes or more go through AllocateAligned, smaller ones through new, and a zero count
	/// yields null.
	/// </summary>
	internal unsafe static TemplateInfo** TemplateAllocate(template_allocator* self, uint _Count)
	{
		if (_Count > 1073741823)
		{
			ThrowBadArrayNewLength();
		}
		uint byteCount = _Count * 4;
		// 1024 elements make 4096 bytes and take the aligned path, while 1023 elements make 4092
		// bytes and use new.
		void* result = ((byteCount >= 4096) ? AllocateAligned(byteCount) : ((byteCount != 0) ? @new(byteCount) : null));
		return (TemplateInfo**)result;
	}

	/// <summary>
	/// Same growth rule as TemplateListCalculateGrowth, applied to the source-file list.
	/// </summary>
	internal unsafe static uint SrcFileListCalculateGrowth(src_file_list* self, uint _Newsize)
	{
		uint capacity = (uint)(*(int*)((nint)self + 8) - *(int*)self >> 2);
		uint half = capacity >> 1;
		if (capacity > 1073741823 - half)
		{
			return 1073741823u;
		}
		uint grown = half + capacity;
		return (grown < _Newsize) ? _Newsize : grown;
	}

	internal unsafe static uint SrcFileListMaxSize(src_file_list* self)
	{
		return 1073741823u;
	}

	/// <summary>
	/// Same limits and allocation split as TemplateAllocate: above 1073741823 throws, 4096 bytes or
	/// more goes to AllocateAligned, zero yields null.
	/// </summary>
	internal unsafe static SrcFileInfo** SrcFileAllocate(src_file_allocator* self, uint _Count)
	{
		if (_Count > 1073741823)
		{
			ThrowBadArrayNewLength();
		}
		uint byteCount = _Count * 4;
		void* result = ((byteCount >= 4096) ? AllocateAligned(byteCount) : ((byteCount != 0) ? @new(byteCount) : null));
		return (SrcFileInfo**)result;
	}

	internal unsafe static template_allocator* TemplateListGetAllocatorRef(template_list* self)
	{
		return (template_allocator*)self;
	}

	internal unsafe static uint TemplateListCapacity(template_list* self)
	{
		return (uint)(*(int*)((nint)self + 8) - *(int*)self >> 2);
	}

	internal unsafe static uint TemplateAllocatorMaxSize(template_allocator* allocator)
	{
		return 1073741823u;
	}

	internal unsafe static src_file_allocator* SrcFileListGetAllocatorRef(src_file_list* self)
	{
		return (src_file_allocator*)self;
	}

	internal unsafe static uint SrcFileListCapacity(src_file_list* self)
	{
		return (uint)(*(int*)((nint)self + 8) - *(int*)self >> 2);
	}

	internal unsafe static uint SrcFileAllocatorMaxSize(src_file_allocator* allocator)
	{
		return 1073741823u;
	}

	internal unsafe static template_allocator* TemplateValueGetAllocatorRef(template_list_pair* self)
	{
		return (template_allocator*)self;
	}

	internal unsafe static src_file_allocator* SrcFileValueGetAllocatorRef(src_file_list_pair* self)
	{
		return (src_file_allocator*)self;
	}

	/// <summary>
	/// The return value is recomputed from the element count: 3 elements give _Dest + 12 bytes, the
	/// same end TemplateCopyMemory reports.
	/// </summary>
	internal unsafe static TemplateInfo** TemplateUninitializedMove(TemplateInfo** _First, TemplateInfo** _Last, TemplateInfo** _Dest, template_allocator* _Al)
	{
		TemplateCopyMemory(_First, _Last, _Dest);
		return (TemplateInfo**)((nint)(_Last - _First) * 4 + (nint)_Dest);
	}

	internal unsafe static TemplateInfo** TemplateIteratorDereference(TemplateInfo*** _It)
	{
		return (TemplateInfo**)(*(int*)_It);
	}

	/// <summary>
	/// Copy-constructs an element by copying the 4-byte pointer value. The pointed-to TemplateInfo
	/// is shared, not duplicated.
	/// </summary>
	internal unsafe static void TemplateConstruct(TemplateInfo** _Obj, TemplateInfo** source)
	{
		*(int*)_Obj = *(int*)source;
	}

	internal unsafe static void TemplateAllocatorConstruct(template_allocator* allocator, TemplateInfo** _Ptr, TemplateInfo** source)
	{
		*(int*)_Ptr = *(int*)source;
	}

	internal unsafe static void SrcFileConstruct(SrcFileInfo** _Obj, SrcFileInfo** source)
	{
		*(int*)_Obj = *(int*)source;
	}

	internal unsafe static void SrcFileAllocatorConstruct(src_file_allocator* allocator, SrcFileInfo** _Ptr, SrcFileInfo** source)
	{
		*(int*)_Ptr = *(int*)source;
	}

	internal unsafe static SrcFileInfo** SrcFileUninitializedMove(SrcFileInfo** _First, SrcFileInfo** _Last, SrcFileInfo** _Dest, src_file_allocator* _Al)
	{
		SrcFileCopyMemory(_First, _Last, _Dest);
		return (SrcFileInfo**)((nint)(_Last - _First) * 4 + (nint)_Dest);
	}

	internal unsafe static SrcFileInfo** SrcFileIteratorDereference(SrcFileInfo*** _It)
	{
		return (SrcFileInfo**)(*(int*)_It);
	}

	/// <summary>
	/// Same behaviour as TemplateGuardRelease for the source-file guard.
	/// </summary>
	internal unsafe static SrcFileInfo** SrcFileGuardRelease(src_file_guard* self)
	{
		int current = *(int*)((nint)self + 4);
		*(int*)self = current;
		return (SrcFileInfo**)current;
	}

	internal unsafe static void SrcFileGuardDestroy(src_file_guard* self)
	{
	}

	internal unsafe static src_file_guard* SrcFileGuardInit(src_file_guard* self, SrcFileInfo** _Dest, src_file_allocator* _Al_)
	{
		*(int*)self = (int)_Dest;
		*(int*)((nint)self + 4) = (int)_Dest;
		*(int*)((nint)self + 8) = (int)_Al_;
		return self;
	}

	internal unsafe static TemplateInfo** TemplateForward(TemplateInfo** _Val)
	{
		return _Val;
	}

	internal unsafe static void* TemplateVoidify(TemplateInfo** _It)
	{
		return _It;
	}

	internal unsafe static SrcFileInfo** SrcFileForward(SrcFileInfo** _Val)
	{
		return _Val;
	}

	internal unsafe static void* SrcFileVoidify(SrcFileInfo** _It)
	{
		return _It;
	}

	internal unsafe static TemplateInfo** TemplateForwardArg(TemplateInfo** _Arg)
	{
		return _Arg;
	}

	internal unsafe static void TemplateAllocatorConstructCopy(template_allocator* allocator, TemplateInfo** _Ptr, TemplateInfo** source)
	{
		*(int*)_Ptr = *(int*)source;
	}

	internal unsafe static SrcFileInfo** SrcFileForwardArg(SrcFileInfo** _Arg)
	{
		return _Arg;
	}

	internal unsafe static void SrcFileAllocatorConstructCopy(src_file_allocator* allocator, SrcFileInfo** _Ptr, SrcFileInfo** source)
	{
		*(int*)_Ptr = *(int*)source;
	}

	/// <summary>
	/// Counts above 1073741823 are rejected through ThrowBadArrayNewLength, since count × 4 would no longer fit in 32
	/// bits.
	/// </summary>
	internal static uint GetPointerArraySize(uint _Count)
	{
		if (_Count > 1073741823)
		{
			ThrowBadArrayNewLength();
		}
		return _Count * 4;
	}

	internal unsafe static void delete(void* pointer, void* place, bo.__clr_placement_new_t tag)
	{
	}

	/// <summary>
	/// Placement form: no memory is obtained, and the given address is handed back for construction
	/// in place.
	/// </summary>
	internal unsafe static void* @new(uint size, void* _Where, bo.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal unsafe static __POSITION* FileDialogGetStartPosition(CFileDialog* self)
	{
		// The start position is the pointer stored at +28 inside the structure returned by
		// CFileDialog_GetOFN.
		return (__POSITION*)(*(int*)((nint)CFileDialog_GetOFN(self) + 28));
	}

	internal unsafe static int CopyFile(char* lpExistingFileName, char* lpNewFileName, int bFailIfExists)
	{
		return CopyFileW(lpExistingFileName, lpNewFileName, bFailIfExists);
	}

	internal unsafe static uint GetPrivateProfileInt(char* lpAppName, char* lpKeyName, int nDefault, char* lpFileName)
	{
		return GetPrivateProfileIntW(lpAppName, lpKeyName, nDefault, lpFileName);
	}

	internal unsafe static int WndSendMessage(CWnd* self, uint message, uint wParam, int lParam)
	{
		return SendMessageW(*(int*)((nint)self + WindowHandleOffset), message, wParam, lParam);
	}

	internal unsafe static int WndSendMessageEx(CWnd* self, uint message, uint wParam, int lParam)
	{
		return SendMessageW(*(int*)((nint)self + WindowHandleOffset), message, wParam, lParam);
	}

	/// <summary>
	/// A nonzero status is recorded at +8 and returned. Status 0 returns 0 without touching +8, so
	/// an earlier failure stays recorded.
	/// </summary>
	internal unsafe static Status ImageSetStatus(Image* self, Status status)
	{
		if (status != 0)
		{
			*(int*)((nint)self + 8) = (int)status;
			return status;
		}
		return (Status)0;
	}

	internal unsafe static void* GdiplusAlloc(uint in_size)
	{
		return GdipAlloc(in_size);
	}

	internal unsafe static void GdiplusDelete(void* in_pVoid)
	{
		GdipFree(in_pVoid);
	}

	internal unsafe static void GdiplusDeleteArray(void* in_pVoid)
	{
		GdipFree(in_pVoid);
	}

	internal unsafe static void ImageSetNativeImage(Image* self, GpImage* nativeImage)
	{
		*(int*)((nint)self + 4) = (int)nativeImage;
	}

	internal unsafe static long GetTime64(long* _Time)
	{
		return _time64(_Time);
	}

	internal unsafe static uint FormatMessage(uint dwFlags, void* lpSource, uint dwMessageId, uint dwLanguageId, char* lpBuffer, uint nSize, sbyte** Arguments)
	{
		return FormatMessageW(dwFlags, lpSource, dwMessageId, dwLanguageId, lpBuffer, nSize, Arguments);
	}

	internal static void ThrowComError(int hr)
	{
		// -2147024882 is the HRESULT the copy helpers below also use for a failed allocation. It
		// becomes an MFC memory exception, and every other code becomes an OLE exception carrying
		// hr.
		if (hr == -2147024882)
		{
			AfxThrowMemoryException();
		}
		AfxThrowOleException(hr);
	}

	/// <summary>
	/// Stores the copy in self first, then throws only when the source held a string but the copy
	/// came back null. A null source gives a null copy and no error.
	/// </summary>
	internal unsafe static CComBSTR* ComBstrCopy(CComBSTR* self, CComBSTR* src)
	{
		char* copy = ComBstrCopyString(src);
		*(int*)self = (int)copy;
		if ((byte)((*(int*)src == 0) ? 1u : 0u) == 0 && (byte)(((nint)copy == 0) ? 1u : 0u) != 0)
		{
			ThrowComError(-2147024882);
		}
		return self;
	}

	internal unsafe static char* ComBstrCopyString(CComBSTR* self)
	{
		uint bstr = (uint)(*(int*)self);
		if ((byte)((bstr == 0) ? 1u : 0u) != 0)
		{
			return null;
		}
		// The length is taken in bytes and the copy is made with SysAllocStringByteLen, so the
		// copy has the same byte length as the source.
		uint byteLen = ((bstr != 0) ? SysStringByteLen(bstr) : 0);
		uint source = (uint)(*(int*)self);
		return SysAllocStringByteLen(source, byteLen);
	}

	internal unsafe static bool ComBstrIsEmpty(CComBSTR* self)
	{
		return (byte)((*(int*)self == 0) ? 1u : 0u) != 0;
	}

	/// <summary>
	/// Sets the type to 0 (VT_EMPTY) before copying, because VariantCopy clears the destination
	/// first and must not act on leftover contents.
	/// </summary>
	internal unsafe static CComVariant* ComVariantCopy(CComVariant* self, CComVariant* varSrc)
	{
		*(short*)self = 0;
		int hr = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
		// On failure the variant is left as type 10 (VT_ERROR) with the HRESULT at +8, so it holds
		// the error before the exception is thrown.
		if (hr < 0)
		{
			*(short*)self = 10;
			*(int*)((nint)self + 8) = hr;
			ThrowComError(hr);
		}
		return self;
	}

	internal unsafe static int ComVariantInternalCopy(CComVariant* self, tagVARIANT* pSrc)
	{
		return VariantCopy((tagVARIANT*)self, pSrc);
	}

	/// <summary>
	/// Unlike ComVariantCopy, self is not reset first, so it must already hold a valid variant for
	/// VariantCopy to clear. A failure is recorded and thrown the same way.
	/// </summary>
	internal unsafe static void ComVariantCopyChecked(CComVariant* self, tagVARIANT* pSrc)
	{
		int hr = VariantCopy((tagVARIANT*)self, pSrc);
		if (hr < 0)
		{
			*(short*)self = 10;
			*(int*)((nint)self + 8) = hr;
			ThrowComError(hr);
		}
	}

	/// <summary>
	/// The span is one 8-byte value, copied whole.
	/// </summary>
	internal unsafe static CFileTimeSpan* FileTimeSpanCopy(CFileTimeSpan* self, CFileTimeSpan* span)
	{
		*(long*)self = *(long*)span;
		return self;
	}

	internal static int _AfxInitManaged()
	{
		return 0;
	}
}
