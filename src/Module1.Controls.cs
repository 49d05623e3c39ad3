internal unsafe partial class Module1
{
    /// <summary>
    /// Byte offsets into the native object layouts this file works on. Every handle or pointer
    /// field at these offsets is read and written as a 32-bit int, so the layouts only hold in a
    /// 32-bit process.
    /// </summary>
    private const int WindowHandleOffset = 32;
    private const int OwnerHandleOffset = 92;
    private const int GdiHandleOffset = 4;
    private const int DcHandleOffset = 4;
    private const int AttribDcHandleOffset = 8;
    private const int MenuHandleOffset = 4;
    private const int FolderDialogTitleOffset = 12;
    private const int ModuleStateAppOffset = 4;

    /// <summary>
    /// The four bitmap members sit 8 bytes apart, and each bitmap's GDI handle lies GdiHandleOffset
    /// bytes into its member. For example, the hot bitmap's handle is at 136 + 4 = 140.
    /// </summary>
    private const int BmpButtonNormalBitmapOffset = 128;
    private const int BmpButtonHotBitmapOffset = 136;
    private const int BmpButtonFocusBitmapOffset = 144;
    private const int BmpButtonDisabledBitmapOffset = 152;
    private const int BmpButtonStateOffset = 160;
    private const int BmpButtonBorderLeftOffset = 180;
    private const int BmpButtonBorderTopOffset = 184;
    private const int BmpButtonBorderRightOffset = 188;
    private const int BmpButtonBorderBottomOffset = 192;

    private const int EditButtonRectOffset = 176;
    private const int EditButtonExistsAlwaysOffset = 192;
    private const int EditButtonClickedMessageIdOffset = 196;

    private const int HyperLinkLinkColourOffset = 128;
    private const int HyperLinkVisitedColourOffset = 132;
    private const int HyperLinkHoverColourOffset = 136;
    private const int HyperLinkOverControlOffset = 140;
    private const int HyperLinkVisitedOffset = 144;
    private const int HyperLinkUnderlineOffset = 148;
    private const int HyperLinkAdjustToFitOffset = 152;
    private const int HyperLinkUrlOffset = 156;
    private const int HyperLinkUnderlinedFontOffset = 160;
    private const int HyperLinkNormalFontOffset = 168;
    private const int HyperLinkCursorOffset = 176;
    private const int HyperLinkToolTipWindowOffset = 216;
    private const int HyperLinkTimerIdOffset = 344;

    private const int RegistryErrorNoOffset = 4;
    private const int RegistryDataTypeOffset = 8;
    private const int RegistryDataSizeOffset = 12;
    private const int RegistryAppRootOffset = 16;
    private const int RegistryReadOnlyOffset = 28;

    private const int StringArraySizeOffset = 8;
    private const int WordArrayDataOffset = 4;
    private const int WordArraySizeOffset = 8;
    private const int ObListCountOffset = 12;
    private const int ArchiveModeOffset = 24;

    /// <summary>
    /// Button entries are CoolBarButtonEntrySize bytes apart. For button index i, the enabled flag
    /// is at 136 + 28*i and the command id at 140 + 28*i, so index 2 uses 192 and 196.
    /// </summary>
    private const int CoolBarMaxButtonsOffset = 132;
    private const int CoolBarFirstButtonEnabledOffset = 136;
    private const int CoolBarFirstButtonCommandOffset = 140;
    private const int CoolBarButtonEntrySize = 28;
    private const int CoolBarPressedBitmapOffset = 2936;
    private const int CoolBarNormalBitmapOffset = 2944;
    private const int CoolBarDisabledBitmapOffset = 2952;
    private const int CoolBarHotBitmapOffset = 2960;
    private const int CoolBarBitmapInfoOffset = 2968;
    private const int CoolBarBitmapWidthOffset = 2972;
    private const int CoolBarBitmapHeightOffset = 2976;
    private const int CoolBarHotButtonIndexOffset = 2992;
    private const int CoolBarPressedButtonIndexOffset = 2996;
    private const int CoolBarNotifyWindowOffset = 3000;
    private const int CoolBarNotifyMessageOffset = 3004;
    private const int CoolBarToolTipOffset = 3012;
    private const int CoolBarBitmapResourceIdsOffset = 3028;
    private const int CoolBarCustomBitmapsOffset = 3044;

    private const int WmSetFont = 48;
    private const int WmGetFont = 49;
    private const int EmSetRect = 179;
    private const int TtmRelayEvent = 1031;

    /// <summary>
    /// Returns the byte address at instance + offset. The offset counts bytes, not elements.
    /// </summary>
    private static byte* At(void* instance, int offset)
    {
        return (byte*)instance + offset;
    }

    /// <summary>
    /// Reads a 32-bit int at the given byte offset. Every handle getter in this file goes through
    /// here.
    /// </summary>
    private static int GetField(void* instance, int offset)
    {
        return *(int*)At(instance, offset);
    }

    private static void SetField(void* instance, int offset, int value)
    {
        *(int*)At(instance, offset) = value;
    }

    /// <summary>
    /// Reads the window handle stored at WindowHandleOffset. Most Win32 calls below take their
    /// target handle from this read.
    /// </summary>
    private static HWND__* WindowHandle(void* window)
    {
        return (HWND__*)GetField(window, WindowHandleOffset);
    }

    /// <summary>
    /// Writes x, then y, as two consecutive ints. This matches a point laid out as two 32-bit
    /// coordinates.
    /// </summary>
    internal static Gdiplus.Point* ConstructPoint(Gdiplus.Point* point, int x, int y)
    {
        int* coordinates = (int*)point;
        coordinates[0] = x;
        coordinates[1] = y;
        return point;
    }

    internal static byte GetA(Gdiplus.Color* color)
    {
        // Byte 3 of the packed 32-bit colour is the high byte on a little-endian machine, which
        // MakeARGB fills with alpha.
        return ((byte*)color)[3];
    }

    internal static byte GetAlpha(Gdiplus.Color* color)
    {
        return ((byte*)color)[3];
    }

    /// <summary>
    /// Stores the packed value built by MakeARGB straight into the colour's first four bytes.
    /// </summary>
    internal static Gdiplus.Color* ConstructColor(Gdiplus.Color* color, byte a, byte r, byte g, byte b)
    {
        *(uint*)color = MakeARGB(a, r, g, b);
        return color;
    }

    internal static uint MakeARGB(byte a, byte r, byte g, byte b)
    {
        // Packs the channels high to low as alpha, red, green, blue. For example, a=255, r=0x12,
        // g=0x34, b=0x56 gives 0xFF123456.
        return (((uint)a << 8 | r) << 8 | g) << 8 | b;
    }

    /// <summary>
    /// Same as the four-channel overload, with alpha fixed at 255.
    /// </summary>
    internal static Gdiplus.Color* ConstructColor(Gdiplus.Color* color, byte r, byte g, byte b)
    {
        *(uint*)color = MakeARGB(255, r, g, b);
        return color;
    }

    internal static Gdiplus.Point* ConstructPoint(Gdiplus.Point* point)
    {
        int* coordinates = (int*)point;
        coordinates[1] = 0;
        coordinates[0] = 0;
        return point;
    }

    internal static void SetTitle(CFolderDlg* dialog, ATL.CStringT* Title)
    {
        // Copies Title into the string member at FolderDialogTitleOffset through the string
        // assignment helper.
        CStringT_Assign((ATL.CStringT*)At(dialog, FolderDialogTitleOffset), Title);
    }

    internal static HWND__* GetSafeHwnd(CWnd* window)
    {
        // A null window gives a null handle instead of a read through a null pointer.
        return window == null ? null : WindowHandle(window);
    }

    internal static uint GetCurrentDirectory(uint nBufferLength, char* lpBuffer)
    {
        // Forwards to GetCurrentDirectoryW. If the buffer is too small, the result is the required
        // size rather than the length written.
        return GetCurrentDirectoryW(nBufferLength, lpBuffer);
    }

    internal static AFX_MSGMAP* GetBmpButtonMessageMap(CBmpButton* button)
    {
        // The button argument is not used; every button gets the same message map.
        return BmpButtonMessageMap();
    }

    /// <summary>
    /// The bitmap's handle lives GdiHandleOffset bytes into its member. The member is deleted only
    /// when that handle is non-zero, so a never-loaded bitmap is skipped.
    /// </summary>
    private static void DeleteBitmapIfLoaded(void* owner, int bitmapOffset)
    {
        if (GetField(owner, bitmapOffset + GdiHandleOffset) != 0)
        {
            CGdiObject_DeleteObject((CGdiObject*)At(owner, bitmapOffset));
        }
    }

    internal static void LoadBitmaps(CBmpButton* button, uint iNormalID, uint iHotID, uint iFocusID, uint iDisableID)
    {
        // All four IDs must be non-zero. If any is zero, the existing bitmaps stay in place and
        // nothing is loaded.
        if (iNormalID > 0u && iHotID > 0u && iFocusID > 0u && iDisableID > 0u)
        {
            // The old handles are released before loading, so each member is empty when LoadBitmap
            // attaches the new handle.
            DeleteBitmapIfLoaded(button, BmpButtonNormalBitmapOffset);
            DeleteBitmapIfLoaded(button, BmpButtonHotBitmapOffset);
            DeleteBitmapIfLoaded(button, BmpButtonFocusBitmapOffset);
            DeleteBitmapIfLoaded(button, BmpButtonDisabledBitmapOffset);
            LoadBitmap((CBitmap*)At(button, BmpButtonNormalBitmapOffset), iNormalID);
            LoadBitmap((CBitmap*)At(button, BmpButtonHotBitmapOffset), iHotID);
            LoadBitmap((CBitmap*)At(button, BmpButtonFocusBitmapOffset), iFocusID);
            LoadBitmap((CBitmap*)At(button, BmpButtonDisabledBitmapOffset), iDisableID);
        }
    }

    internal static void SetBorderWidths(CBmpButton* button, int nLeftWidth, int nTopWidth, int nRightWidth, int nBottomWidth)
    {
        // Only the four stored border widths change here. No repaint is requested.
        SetField(button, BmpButtonBorderLeftOffset, nLeftWidth);
        SetField(button, BmpButtonBorderTopOffset, nTopWidth);
        SetField(button, BmpButtonBorderRightOffset, nRightWidth);
        SetField(button, BmpButtonBorderBottomOffset, nBottomWidth);
    }

    private static void ChangeButtonState(CBmpButton* button, int state)
    {
        // The state is written and the window invalidated only when the value changes. Repeated
        // mouse moves in the same state therefore cause no extra repaints. The erase flag passed
        // is 0.
        if (GetField(button, BmpButtonStateOffset) != state)
        {
            SetField(button, BmpButtonStateOffset, state);
            InvalidateRect(WindowHandle(button), null, 0);
        }
    }

    internal static void OnBmpButtonMouseMove(CBmpButton* button, uint nFlags, CPoint point)
    {
        // A mouse move sets state 2, a left-button press sets state 1, and a mouse leave sets
        // state 0. Default processing still runs afterwards for moves and presses.
        ChangeButtonState(button, 2);
        CWnd_Default((CWnd*)button);
    }

    internal static void OnBmpButtonLButtonDown(CBmpButton* button, uint nFlags, CPoint point)
    {
        ChangeButtonState(button, 1);
        CWnd_Default((CWnd*)button);
    }

    internal static int OnBmpButtonMouseLeave(CBmpButton* button, uint wParam, int lParam)
    {
        // No default processing runs for the leave message; the handler returns 0.
        ChangeButtonState(button, 0);
        return 0;
    }

    internal static int OnBmpButtonEraseBkgnd(CBmpButton* button, CDC* pDC)
    {
        // Returning 1 reports the background as already erased, so no default erase happens before
        // painting.
        return 1;
    }

    internal static int RectWidth(CRect* rect)
    {
        // The rect is read as four ints: left, top, right, bottom. Width is right minus left, so
        // {10,20,110,70} gives width 100 and height 50.
        return GetField(rect, 8) - GetField(rect, 0);
    }

    internal static int RectHeight(CRect* rect)
    {
        return GetField(rect, 12) - GetField(rect, 4);
    }

    internal static int GetGdiObject(CGdiObject* gdiObject, int nCount, void* lpObject)
    {
        // Passes the object's raw GDI handle to GetObjectW, which fills lpObject with up to nCount
        // bytes.
        return GetObjectW((void*)GetField(gdiObject, GdiHandleOffset), nCount, lpObject);
    }

    internal static int GetGdiObjectData(CGdiObject* gdiObject, int nCount, void* lpObject)
    {
        return GetObjectW((void*)GetField(gdiObject, GdiHandleOffset), nCount, lpObject);
    }

    internal static CRect* ConstructRect(CRect* rect, int l, int t, int r, int b)
    {
        // Writes left, top, right and bottom at byte offsets 0, 4, 8 and 12, the same layout
        // RectWidth and RectHeight read.
        SetField(rect, 0, l);
        SetField(rect, 4, t);
        SetField(rect, 8, r);
        SetField(rect, 12, b);
        return rect;
    }

    internal static void WndOnLButtonDown(CWnd* window, uint nFlags, CPoint point)
    {
        CWnd_Default(window);
    }

    internal static void WndOnLButtonUp(CWnd* window, uint nFlags, CPoint point)
    {
        CWnd_Default(window);
    }

    internal static int CreateFont(CFont* font, int nHeight, int nWidth, int nEscapement, int nOrientation, int nWeight, byte bItalic, byte bUnderline, byte cStrikeOut, byte nCharSet, byte nOutPrecision, byte nClipPrecision, byte nQuality, byte nPitchAndFamily, char* lpszFacename)
    {
        // The handle from CreateFontW is handed to the attach helper, whose result becomes the
        // return value.
        return CGdiObject_Attach((CGdiObject*)font, CreateFontW(nHeight, nWidth, nEscapement, nOrientation, nWeight, bItalic, bUnderline, cStrikeOut, nCharSet, nOutPrecision, nClipPrecision, nQuality, nPitchAndFamily, lpszFacename));
    }

    internal static int LoadBitmap(CBitmap* bitmap, uint nIDResource)
    {
        // Only the low 16 bits of the ID are kept and passed as an integer resource name with
        // resource type 2. For example, 0x10065 becomes 0x0065, which is 101.
        ushort resourceId = (ushort)nIDResource;
        // The module that owns the resource is looked up first, so the bitmap loads from whichever
        // module AfxFindResourceHandle returns.
        return CGdiObject_Attach((CGdiObject*)bitmap, LoadBitmapW(AfxFindResourceHandle((char*)resourceId, (char*)2), (char*)resourceId));
    }

    internal static CSize* ConstructSize(CSize* size, int initCX, int initCY)
    {
        // Stores cx at offset 0 and cy at offset 4.
        SetField(size, 0, initCX);
        SetField(size, 4, initCY);
        return size;
    }

    internal static CRuntimeClass* GetEditWithButtonClass()
    {
        return EditWithButtonClass();
    }

    internal static AFX_MSGMAP* GetEditWithButtonMessageMap(CEditWithButton* edit)
    {
        return EditWithButtonMessageMap();
    }

    internal static void EditWithButtonPreSubclassWindow(CEditWithButton* edit)
    {
        // The button is positioned as soon as an existing window is subclassed, matching what
        // OnCreate does for newly created windows.
        EditWithButtonPlaceButton(edit);
    }

    internal static int EditWithButtonPreTranslateMessage(CEditWithButton* edit, tagMSG* pMsg)
    {
        return CWnd_PreTranslateMessage((CWnd*)edit, pMsg);
    }

    internal static void SetButtonClickedMessageId(CEditWithButton* edit, uint iButtonClickedMessageId)
    {
        // The stored ID is the message EditWithButtonOnLButtonUp sends to the owner when the
        // button is clicked.
        SetField(edit, EditButtonClickedMessageIdOffset, (int)iButtonClickedMessageId);
    }

    internal static void SetButtonExistsAlways(CEditWithButton* edit, int bButtonExistsAlways)
    {
        // When non-zero, the button responds to clicks even while the edit text is empty.
        SetField(edit, EditButtonExistsAlwaysOffset, bButtonExistsAlways);
    }

    internal static void EditWithButtonOnChar(CEditWithButton* edit, uint nChar, uint nRepCnt, uint nFlags)
    {
        // The whole window is invalidated with erase on every character, before the character
        // reaches default processing.
        InvalidateRect(WindowHandle(edit), null, 1);
        CWnd_Default((CWnd*)edit);
    }

    internal static void EditWithButtonOnLButtonUp(CEditWithButton* edit, uint nFlags, CPoint point)
    {
        tagPOINT clickPoint = point;
        // The click counts only if it lands inside the button rectangle stored at
        // EditButtonRectOffset, in the coordinates the mouse point uses.
        if (PtInRect((tagRECT*)At(edit, EditButtonRectOffset), clickPoint) != 0)
        {
            // A click on the button is ignored while the text is empty, unless the always-exists
            // flag is set.
            if (CWnd_GetWindowTextLength((CWnd*)edit) > 0 || GetField(edit, EditButtonExistsAlwaysOffset) != 0)
            {
                CWnd* owner = GetOwnerWindow((CWnd*)edit);
                if (owner != null)
                {
                    // SendMessageW is synchronous, so the owner handles the click before default
                    // processing of the button-up runs. Both message parameters are zero.
                    SendMessageW(WindowHandle(owner), (uint)GetField(edit, EditButtonClickedMessageIdOffset), 0u, 0);
                }
            }
        }
        // Default processing runs for every button-up, whether or not the button was hit.
        CWnd_Default((CWnd*)edit);
    }

    internal static int EditWithButtonOnCreate(CEditWithButton* edit, tagCREATESTRUCTW* lpCreateStruct)
    {
        // If default creation reports -1, that failure is passed on and the button is not placed.
        if (CWnd_Default((CWnd*)edit) == -1)
        {
            return -1;
        }
        EditWithButtonPlaceButton(edit);
        return 0;
    }

    internal static void EditWithButtonOnSize(CEditWithButton* edit, uint nType, int cx, int cy)
    {
        // Default sizing runs first, so the button is placed against the edit's new size.
        CWnd_Default((CWnd*)edit);
        EditWithButtonPlaceButton(edit);
    }

    internal static void WndOnSize(CWnd* window, uint nType, int cx, int cy)
    {
        CWnd_Default(window);
    }

    internal static int WndOnCreate(CWnd* window, tagCREATESTRUCTW* lpCreateStruct)
    {
        return CWnd_Default(window);
    }

    internal static int WndOnSetCursor(CWnd* window, CWnd* pWnd, uint nHitTest, uint message)
    {
        return CWnd_Default(window);
    }

    internal static CWinApp* AfxGetApp()
    {
        // The application pointer is read from ModuleStateAppOffset inside the current module
        // state.
        return (CWinApp*)GetField(AfxGetModuleState(), ModuleStateAppOffset);
    }

    internal static HICON__* LoadStandardCursor(CWinApp* app, char* lpszCursorName)
    {
        // The app argument is not used. A null module handle makes LoadCursorW look up a system
        // cursor by name.
        return LoadCursorW(null, lpszCursorName);
    }

    internal static void WindowScreenToClient(CWnd* window, tagPOINT* lpPoint)
    {
        ScreenToClient(WindowHandle(window), lpPoint);
    }

    internal static CPoint* ConstructCPoint(CPoint* point)
    {
        SetField(point, 0, 0);
        SetField(point, 4, 0);
        return point;
    }

    internal static CWnd* GetParentWindow(CWnd* window)
    {
        // Returns the wrapper for the Win32 parent handle, which the wrapper lookup provides.
        return CWnd_FromHandle(GetParent(WindowHandle(window)));
    }

    internal static CWnd* GetOwnerWindow(CWnd* window)
    {
        // A stored owner handle takes precedence. Only when it is null does the lookup fall back
        // to the window's Win32 parent.
        HWND__* owner = (HWND__*)GetField(window, OwnerHandleOffset);
        CWnd* result;
        if (owner != null)
        {
            result = CWnd_FromHandle(owner);
        }
        else
        {
            result = CWnd_FromHandle(GetParent(WindowHandle(window)));
        }
        return result;
    }

    internal static int PointInRect(CRect* rect, tagPOINT point)
    {
        return PtInRect((tagRECT*)rect, point);
    }

    internal static void WndOnKeyDown(CWnd* window, uint nChar, uint nRepCnt, uint nFlags)
    {
        CWnd_Default(window);
    }

    internal static void InvalidateWindowRect(CWnd* window, tagRECT* lpRect, int bErase)
    {
        InvalidateRect(WindowHandle(window), lpRect, bErase);
    }

    internal static void SetEditRect(CEdit* edit, tagRECT* lpRect)
    {
        // The rectangle pointer travels as the message's lParam, and wParam is 0.
        SendMessageW(WindowHandle(edit), EmSetRect, 0u, (int)lpRect);
    }

    internal static int RectEquals(CRect* rect, tagRECT* other)
    {
        return EqualRect((tagRECT*)rect, other);
    }

    internal static void WndOnKeyUp(CWnd* window, uint nChar, uint nRepCnt, uint nFlags)
    {
        CWnd_Default(window);
    }

    internal static void SetRectCoordinates(CRect* rect, int x1, int y1, int x2, int y2)
    {
        SetRect((tagRECT*)rect, x1, y1, x2, y2);
    }

    internal static uint GetMenuItemState(CMenu* menu, uint nID, uint nFlags)
    {
        // The menu handle is read from MenuHandleOffset and passed to GetMenuState with the
        // caller's ID and flags.
        return GetMenuState((HMENU__*)GetField(menu, MenuHandleOffset), nID, nFlags);
    }

    internal static void RectCopyFrom(CRect* rect, tagRECT* lpSrcRect)
    {
        CopyRect((tagRECT*)rect, lpSrcRect);
    }

    internal static int ReleaseWindowDC(CWnd* window, CDC* pDC)
    {
        // Releases the device context whose handle sits at DcHandleOffset. This pairs with
        // GetWindowDeviceContext, which gets it from GetDC.
        return ReleaseDC(WindowHandle(window), (HDC__*)GetField(pDC, DcHandleOffset));
    }

    internal static int GetTextMetrics(HDC__* hdc, tagTEXTMETRICW* lptm)
    {
        return GetTextMetricsW(hdc, lptm);
    }

    internal static int DcGetTextMetrics(CDC* dc, tagTEXTMETRICW* lpMetrics)
    {
        // Measures through the attribute DC handle at offset 8. DcGetOutputTextMetrics below uses
        // the output DC handle at offset 4.
        return GetTextMetricsW((HDC__*)GetField(dc, AttribDcHandleOffset), lpMetrics);
    }

    internal static int DcGetOutputTextMetrics(CDC* dc, tagTEXTMETRICW* lpMetrics)
    {
        return GetTextMetricsW((HDC__*)GetField(dc, DcHandleOffset), lpMetrics);
    }

    internal static CDC* GetWindowDeviceContext(CWnd* window)
    {
        return CDC_FromHandle(GetDC(WindowHandle(window)));
    }

    /// <summary>
    /// The placement form of delete does nothing, because placement new allocated nothing.
    /// </summary>
    internal static void delete(void* pointer, void* place, ah.__clr_placement_new_t tag)
    {
    }

    internal static void* @new(uint size, void* _Where, ah.__clr_placement_new_t placement)
    {
        // Placement new returns the caller's storage unchanged. The size argument is not used.
        return _Where;
    }

    internal static int DcStretchBlt(CDC* dc, int x, int y, int nWidth, int nHeight, CDC* pSrcDC, int xSrc, int ySrc, int nSrcWidth, int nSrcHeight, uint dwRop)
    {
        // A null source DC becomes a null source handle. Otherwise the source's output handle is
        // used.
        HDC__* sourceDc = pSrcDC == null ? null : (HDC__*)GetField(pSrcDC, DcHandleOffset);
        return StretchBlt((HDC__*)GetField(dc, DcHandleOffset), x, y, nWidth, nHeight, sourceDc, xSrc, ySrc, nSrcWidth, nSrcHeight, dwRop);
    }

    internal static int CreatePenObject(CPen* pen, int nPenStyle, int nWidth, uint crColor)
    {
        return CGdiObject_Attach((CGdiObject*)pen, CreatePen(nPenStyle, nWidth, crColor));
    }

    internal static void RectAssign(CRect* rect, tagRECT* srcRect)
    {
        CopyRect((tagRECT*)rect, srcRect);
    }

    internal static int CreateFontObjectIndirect(CFont* font, tagLOGFONTW* lpLogFont)
    {
        return CGdiObject_Attach((CGdiObject*)font, CreateFontIndirectW(lpLogFont));
    }

    /// <summary>
    /// The timer is killed while the window handle is still valid, before base destruction runs.
    /// </summary>
    internal static int HyperLinkOnDestroy(CHyperLink* link)
    {
        KillTimer(WindowHandle(link), (uint)GetField(link, HyperLinkTimerIdOffset));
        return CWnd_OnDestroy((CWnd*)link);
    }

    internal static int HyperLinkPreTranslateMessage(CHyperLink* link, tagMSG* pMsg)
    {
        // Each message is first relayed to the tooltip window, so the tooltip sees the mouse
        // events it needs. Normal pretranslation follows, and its result is returned.
        SendMessageW((HWND__*)GetField(link, HyperLinkToolTipWindowOffset), TtmRelayEvent, 0u, (int)pMsg);
        return CWnd_PreTranslateMessage((CWnd*)link, pMsg);
    }

    internal static AFX_MSGMAP* GetHyperLinkMessageMap(CHyperLink* link)
    {
        return HyperLinkMessageMap();
    }

    internal static void HyperLinkOnClicked(CHyperLink* link)
    {
        // The over-control flag is cleared before the URL is opened, so the next mouse move starts
        // the hover handling again.
        SetField(link, HyperLinkOverControlOffset, 0);
        int openResult = HyperLinkGotoURL(link, CSimpleStringT_GetString((ATL.CSimpleStringT*)At(link, HyperLinkUrlOffset)), 5);
        // A result above 32 counts as success. The visited field is first set to that success
        // flag.
        int succeeded = openResult > 32 ? 1 : 0;
        SetField(link, HyperLinkVisitedOffset, succeeded);
        if (succeeded == 0)
        {
            // On failure the code beeps and passes the raw result to the error reporter. On
            // success SetVisited rewrites the flag and repaints.
            MessageBeep(48u);
            HyperLinkReportError(link, openResult);
        }
        else
        {
            SetVisited(link, 1);
        }
    }

    internal static void HyperLinkOnMouseMove(CHyperLink* link, uint nFlags, CPoint point)
    {
        // Only the first move after the flag was cleared does the hover work. Later moves go
        // straight to default processing.
        if (GetField(link, HyperLinkOverControlOffset) == 0)
        {
            SetField(link, HyperLinkOverControlOffset, 1);
            // The underlined font is swapped in on hover only when the underline setting is -1.
            if (GetField(link, HyperLinkUnderlineOffset) == -1)
            {
                SetWindowFont((CWnd*)link, (CFont*)At(link, HyperLinkUnderlinedFontOffset), 1);
            }
            InvalidateRect(WindowHandle(link), null, 1);
            // Starts a 100 ms timer using the stored timer ID. HyperLinkOnDestroy kills the timer
            // with the same ID.
            SetTimer(WindowHandle(link), (uint)GetField(link, HyperLinkTimerIdOffset), 100u, null);
        }
        CWnd_Default((CWnd*)link);
    }

    internal static int HyperLinkOnSetCursor(CHyperLink* link, CWnd* pWnd, uint nHitTest, uint message)
    {
        // When a cursor handle is stored, it is shown and 1 tells the caller the cursor was set. A
        // null handle returns 0 without any default handling.
        HICON__* cursor = (HICON__*)GetField(link, HyperLinkCursorOffset);
        if (cursor != null)
        {
            SetCursor(cursor);
            return 1;
        }
        return 0;
    }

    internal static void SetColours(CHyperLink* link, uint crLinkColour, uint crVisitedColour, uint crHoverColour)
    {
        SetField(link, HyperLinkLinkColourOffset, (int)crLinkColour);
        SetField(link, HyperLinkVisitedColourOffset, (int)crVisitedColour);
        // uint.MaxValue works as a sentinel: the hover colour then comes from GetSysColor(13)
        // instead of the argument.
        if (crHoverColour == uint.MaxValue)
        {
            SetField(link, HyperLinkHoverColourOffset, (int)GetSysColor(13));
        }
        else
        {
            SetField(link, HyperLinkHoverColourOffset, (int)crHoverColour);
        }
        // The colours are stored even before the window exists. A repaint is requested only when
        // the handle refers to a live window.
        if (IsWindow(WindowHandle(link)) != 0)
        {
            InvalidateRect(WindowHandle(link), null, 1);
        }
    }

    internal static uint GetLinkColour(CHyperLink* link)
    {
        return (uint)GetField(link, HyperLinkLinkColourOffset);
    }

    internal static uint GetVisitedColour(CHyperLink* link)
    {
        return (uint)GetField(link, HyperLinkVisitedColourOffset);
    }

    internal static uint GetHoverColour(CHyperLink* link)
    {
        return (uint)GetField(link, HyperLinkHoverColourOffset);
    }

    internal static void SetVisited(CHyperLink* link, int bVisited)
    {
        // The flag is stored unconditionally. The redraw needs a live window.
        SetField(link, HyperLinkVisitedOffset, bVisited);
        if (IsWindow(WindowHandle(link)) != 0)
        {
            InvalidateRect(WindowHandle(link), null, 1);
        }
    }

    internal static int GetVisited(CHyperLink* link)
    {
        return GetField(link, HyperLinkVisitedOffset);
    }

    internal static void SetLinkCursor(CHyperLink* link, HICON__* hCursor)
    {
        // The new handle is stored first. A null handle then triggers HyperLinkSetDefaultCursor,
        // so the stored value may be replaced.
        SetField(link, HyperLinkCursorOffset, (int)hCursor);
        if (hCursor == null)
        {
            HyperLinkSetDefaultCursor(link);
        }
    }

    internal static HICON__* GetLinkCursor(CHyperLink* link)
    {
        return (HICON__*)GetField(link, HyperLinkCursorOffset);
    }

    internal static void SetUnderline(CHyperLink* link, int nUnderline)
    {
        // Passing the current value does nothing. Any other value is stored whether or not the
        // window exists.
        if (GetField(link, HyperLinkUnderlineOffset) != nUnderline)
        {
            if (IsWindow(WindowHandle(link)) != 0)
            {
                // With a live window, a value of 1 picks the underlined font and any other value
                // picks the normal font. The window is then redrawn.
                if (nUnderline == 1)
                {
                    SetWindowFont((CWnd*)link, (CFont*)At(link, HyperLinkUnderlinedFontOffset), 1);
                }
                else
                {
                    SetWindowFont((CWnd*)link, (CFont*)At(link, HyperLinkNormalFontOffset), 1);
                }
                InvalidateRect(WindowHandle(link), null, 1);
            }
            SetField(link, HyperLinkUnderlineOffset, nUnderline);
        }
    }

    internal static int GetUnderline(CHyperLink* link)
    {
        return GetField(link, HyperLinkUnderlineOffset);
    }

    internal static void SetAutoSize(CHyperLink* link, int bAutoSize)
    {
        // The window is repositioned only when it exists. Otherwise the setting simply waits in
        // the field.
        SetField(link, HyperLinkAdjustToFitOffset, bAutoSize);
        if (IsWindow(WindowHandle(link)) != 0)
        {
            HyperLinkPositionWindow(link);
        }
    }

    internal static int GetAutoSize(CHyperLink* link)
    {
        return GetField(link, HyperLinkAdjustToFitOffset);
    }

    internal static char* wcsstr(char* _String, char* _SubStr)
    {
        return CppRuntime.wcsstr(_String, _SubStr);
    }

    internal static void DeflateRect(CRect* rect, int x, int y)
    {
        // Shrinks the rect by negating the amounts passed to InflateRect. For example, x=2, y=3
        // turns {0,0,10,10} into {2,3,8,7}.
        InflateRect((tagRECT*)rect, -x, -y);
    }

    internal static void GetWindowRectangle(CWnd* window, tagRECT* lpRect)
    {
        GetWindowRect(WindowHandle(window), lpRect);
    }

    internal static void WndOnTimer(CWnd* window, uint nIDEvent)
    {
        CWnd_Default(window);
    }

    internal static CPoint* ConstructCPoint(CPoint* point, int dwPoint)
    {
        // The low 16 bits become x and the high 16 bits become y, each sign-extended through
        // short. For example, 0xFFFE0005 gives x=5, y=-2.
        SetField(point, 0, (short)dwPoint);
        SetField(point, 4, (short)((uint)dwPoint >> 16));
        return point;
    }

    internal static void SetWindowFont(CWnd* window, CFont* pFont, int bRedraw)
    {
        // A null font sends handle 0 in wParam. bRedraw goes in lParam.
        void* fontHandle = pFont == null ? null : (void*)GetField(pFont, GdiHandleOffset);
        SendMessageW(WindowHandle(window), WmSetFont, (uint)fontHandle, bRedraw);
    }

    internal static int GetLogFont(CFont* font, tagLOGFONTW* pLogFont)
    {
        // 92 bytes is the size of LOGFONTW: five 4-byte ints, eight 1-byte fields and a
        // 32-character wide face name.
        return GetObjectW((void*)GetField(font, GdiHandleOffset), 92, pLogFont);
    }

    internal static CFont* FontFromHandle(HFONT__* hFont)
    {
        return (CFont*)CGdiObject_FromHandle(hFont);
    }

    internal static CFont* GetWindowFont(CWnd* window)
    {
        // The font handle from the window is wrapped by the GDI object lookup, which returns its
        // own wrapper for that handle.
        return (CFont*)CGdiObject_FromHandle((void*)SendMessageW(WindowHandle(window), WmGetFont, 0u, 0));
    }

    internal static int KillWindowTimer(CWnd* window, uint nIDEvent)
    {
        return KillTimer(WindowHandle(window), nIDEvent);
    }

    internal static CObject* CreateRegistryObject()
    {
        // Allocates 40 bytes and constructs the registry object in them. If allocation returns
        // null, the result is null and no constructor runs.
        CARRegistry* memory = (CARRegistry*)@new(40u);
        bool constructed = false;
        CARRegistry* registry;
        try
        {
            registry = memory != null ? ConstructRegistryObject(memory) : null;
            constructed = true;
        }
        finally
        {
            // If the constructor throws, constructed is still false. The memory is then released
            // through the unwind deleter before the exception propagates.
            if (!constructed)
            {
                ___CxxCallUnwindDelDtor(&DeleteRegistryObject, memory);
            }
        }
        return (CObject*)registry;
    }

    internal static CRuntimeClass* GetRegistryClass()
    {
        return RegistryClass();
    }

    private static HKEY__* AppRootKey(CARRegistry* registry)
    {
        // Every registry call below works against the key handle at RegistryAppRootOffset.
        return (HKEY__*)GetField(registry, RegistryAppRootOffset);
    }

    internal static int ValueExists(CARRegistry* registry, char* pszValue)
    {
        // Null output buffers ask only whether the value exists. The error code is stored, the
        // size and type fields are reset to 0, and the result is 1 only when the error is 0.
        int error = RegQueryValueExW(AppRootKey(registry), pszValue, null, null, null, null);
        SetField(registry, RegistryErrorNoOffset, error);
        SetField(registry, RegistryDataSizeOffset, 0);
        SetField(registry, RegistryDataTypeOffset, 0);
        return error == 0 ? 1 : 0;
    }

    internal static int WriteValue(CARRegistry* registry, char* pszKey, char* pszVal)
    {
        // A read-only object returns 0 at once, and the stored error, size and type are left
        // untouched.
        if (GetField(registry, RegistryReadOnlyOffset) != 0)
        {
            return 0;
        }
        int length = 0;
        // Counts characters up to the terminator. The byte count passed to the registry covers two
        // bytes per character plus the terminator, so "abc" writes 8 bytes.
        while (pszVal[length] != '\0')
        {
            length++;
        }
        int error = RegSetValueExW(AppRootKey(registry), pszKey, 0u, 1u, (byte*)pszVal, (uint)(length * 2 + 2));
        SetField(registry, RegistryErrorNoOffset, error);
        // The size field records characters including the terminator, so 4 for "abc", together
        // with type code 1.
        SetField(registry, RegistryDataSizeOffset, length + 1);
        SetField(registry, RegistryDataTypeOffset, 1);
        return error == 0 ? 1 : 0;
    }

    internal static int WriteValue(CARRegistry* registry, char* pszKey, byte* pData, uint nBytes)
    {
        if (GetField(registry, RegistryReadOnlyOffset) != 0)
        {
            return 0;
        }
        // Raw bytes are written with type code 3. nBytes is stored as the size, and passing 0
        // writes an empty value.
        int error = RegSetValueExW(AppRootKey(registry), pszKey, 0u, 3u, pData, nBytes);
        SetField(registry, RegistryErrorNoOffset, error);
        SetField(registry, RegistryDataSizeOffset, (int)nBytes);
        SetField(registry, RegistryDataTypeOffset, 3);
        return error == 0 ? 1 : 0;
    }

    internal static int DeleteValue(CARRegistry* registry, char* pszValue)
    {
        // The error code is kept in the object, and the type and size fields are reset to 0
        // whether or not the delete succeeds.
        int error = RegDeleteValueW(AppRootKey(registry), pszValue);
        SetField(registry, RegistryErrorNoOffset, error);
        SetField(registry, RegistryDataTypeOffset, 0);
        SetField(registry, RegistryDataSizeOffset, 0);
        return error == 0 ? 1 : 0;
    }

    internal static int SetRuntimeClassIfDerived(CRuntimeClass* pRTI)
    {
        // A null class is accepted and stored. A non-null class that does not derive from the
        // registry class is rejected with 0, leaving the current class unchanged.
        if (pRTI != null && CRuntimeClass_IsDerivedFrom(pRTI, RegistryClass()) == 0)
        {
            return 0;
        }
        RegistryClassInUse = pRTI;
        return 1;
    }

    internal static int AddString(CStringArray* array, char* newElement)
    {
        // The new element goes at index size, so it is appended. The call returns that index,
        // which is 0 for an empty array.
        int index = GetField(array, StringArraySizeOffset);
        CStringArray_SetAtGrow(array, index, newElement);
        return index;
    }

    internal static CArchive* ReadObject(CArchive* ar, CObject** pOb)
    {
        *pOb = CArchive_ReadObject(ar, null);
        return ar;
    }

    internal static int IsListEmpty(CObList* list)
    {
        return GetField(list, ObListCountOffset) == 0 ? 1 : 0;
    }

    internal static void ReadExact(CArchive* ar, void* lpBuf, uint nCount)
    {
        // A short read raises an archive exception with code 3 instead of returning partial data.
        if (CArchive_Read(ar, lpBuf, nCount) != nCount)
        {
            AfxThrowArchiveException(3, null);
        }
    }

    internal static CArchive* ReadRect(CArchive* ar, tagRECT* rect)
    {
        // A rect is read as 16 raw bytes, four 4-byte ints. Fewer bytes raise the same archive
        // exception as ReadExact.
        if (CArchive_Read(ar, rect, 16u) != 16u)
        {
            AfxThrowArchiveException(3, null);
        }
        return ar;
    }

    internal static void RemoveAllStrings(CStringArray* array)
    {
        // Size 0 empties the array, and a grow-by of -1 leaves the growth setting unchanged.
        CStringArray_SetSize(array, 0, -1);
    }

    internal static int IsLoading(CArchive* ar)
    {
        // Bit 0 of the mode field marks loading. For example, mode 1 gives 1 here and 0 from
        // IsStoring.
        return GetField(ar, ArchiveModeOffset) & 1;
    }

    internal static CArchive* ReadInt32(CArchive* ar, int* i)
    {
        return CArchive_ReadInt(ar, i);
    }

    internal static void RemoveAllDWords(CDWordArray* array)
    {
        CDWordArray_SetSize(array, 0, -1);
    }

    internal static void RemoveAllBytes(CByteArray* array)
    {
        CByteArray_SetSize(array, 0, -1);
    }

    internal static CArchive* WriteRect(CArchive* ar, tagRECT* rect)
    {
        // Writes the same 16 raw bytes that ReadRect reads back.
        CArchive_Write(ar, rect, 16u);
        return ar;
    }

    private static ushort* WordElement(CWordArray* array, int nIndex)
    {
        // Valid indices run from 0 to size minus 1. Each element is 2 bytes from the data pointer,
        // so index 3 lies 6 bytes in. Any other index goes to AfxThrowInvalidArgException.
        if (nIndex >= 0 && nIndex < GetField(array, WordArraySizeOffset))
        {
            return (ushort*)GetField(array, WordArrayDataOffset) + nIndex;
        }
        AfxThrowInvalidArgException();
        return null;
    }

    internal static ushort* WordElementAt(CWordArray* array, int nIndex)
    {
        return WordElement(array, nIndex);
    }

    internal static ushort* WordAt(CWordArray* array, int nIndex)
    {
        return WordElement(array, nIndex);
    }

    internal static int GetWordCount(CWordArray* array)
    {
        return GetField(array, WordArraySizeOffset);
    }

    internal static int IsStoring(CArchive* ar)
    {
        // The complement of bit 0, so a mode of 0 reports storing.
        return ~GetField(ar, ArchiveModeOffset) & 1;
    }

    internal static CArchive* WriteInt32(CArchive* ar, int i)
    {
        return CArchive_WriteInt(ar, i);
    }

    internal static CArchive* WriteObject(CArchive* ar, CObject* pOb)
    {
        CArchive_WriteObject(ar, pOb);
        return ar;
    }

    internal static AFX_MSGMAP* GetCoolButtonBarMessageMap(CCoolButtonBar* bar)
    {
        return CoolButtonBarMessageMap();
    }

    private static void ReadBitmapInfo(CCoolButtonBar* bar)
    {
        // Fills a 24-byte bitmap description from the normal bitmap's handle. Width and height
        // land 4 and 8 bytes into that block, which is where GetBitmapSize reads them.
        GetObjectW((void*)GetField(bar, CoolBarNormalBitmapOffset + GdiHandleOffset), 24, At(bar, CoolBarBitmapInfoOffset));
    }

    internal static void InitializeButtons(CCoolButtonBar* bar, int nMaxButtons, _COOLBUTTONBAR_DATA* pData, int* nBitmapID, sbyte* resDllFile)
    {
        // The four IDs are used in a fixed order: normal, pressed, disabled, hot. The same order
        // is kept for the copies ReloadBitmaps uses.
        LoadBitmap((CBitmap*)At(bar, CoolBarNormalBitmapOffset), (uint)nBitmapID[0]);
        LoadBitmap((CBitmap*)At(bar, CoolBarPressedBitmapOffset), (uint)nBitmapID[1]);
        LoadBitmap((CBitmap*)At(bar, CoolBarDisabledBitmapOffset), (uint)nBitmapID[2]);
        LoadBitmap((CBitmap*)At(bar, CoolBarHotBitmapOffset), (uint)nBitmapID[3]);
        for (int index = 0; index < 4; index++)
        {
            // The IDs are stored so that ReloadBitmaps can load the same resources later.
            // ReloadBitmaps depends on these IDs being in place.
            SetField(bar, CoolBarBitmapResourceIdsOffset + index * 4, nBitmapID[index]);
        }
        SetField(bar, CoolBarCustomBitmapsOffset, 1);
        ReadBitmapInfo(bar);
        // The hot and pressed button indices are reset to -1 before the button data is copied in.
        SetField(bar, CoolBarHotButtonIndexOffset, -1);
        SetField(bar, CoolBarPressedButtonIndexOffset, -1);
        SetField(bar, CoolBarMaxButtonsOffset, nMaxButtons);
        CoolButtonBarCopyButtonData(bar, pData);
    }

    internal static void SetNotifyWindow(CCoolButtonBar* bar, HWND__* hNotifyWnd, uint nMsg)
    {
        SetField(bar, CoolBarNotifyWindowOffset, (int)hNotifyWnd);
        SetField(bar, CoolBarNotifyMessageOffset, (int)nMsg);
    }

    private static void SetButtonEnabled(CCoolButtonBar* bar, int buttonID, int enabled, int bRedraw)
    {
        // Searches the entries for the first matching command ID and changes only that one. An
        // unknown ID changes nothing and causes no redraw.
        int count = GetField(bar, CoolBarMaxButtonsOffset);
        for (int index = 0; index < count; index++)
        {
            if (GetField(bar, CoolBarFirstButtonCommandOffset + index * CoolBarButtonEntrySize) == buttonID)
            {
                SetField(bar, CoolBarFirstButtonEnabledOffset + index * CoolBarButtonEntrySize, enabled);
                if (bRedraw != 0)
                {
                    InvalidateRect(WindowHandle(bar), null, 0);
                }
                return;
            }
        }
    }

    internal static void DisableButton(CCoolButtonBar* bar, int buttonID, int bRedraw)
    {
        SetButtonEnabled(bar, buttonID, 0, bRedraw);
    }

    internal static void EnableButton(CCoolButtonBar* bar, int buttonID, int bRedraw)
    {
        SetButtonEnabled(bar, buttonID, 1, bRedraw);
    }

    private static void SetAllButtonsEnabled(CCoolButtonBar* bar, int enabled, int bRedraw)
    {
        // The count is re-read on each pass. A count of 0 changes no entries, but the redraw can
        // still happen.
        for (int index = 0; index < GetField(bar, CoolBarMaxButtonsOffset); index++)
        {
            SetField(bar, CoolBarFirstButtonEnabledOffset + index * CoolBarButtonEntrySize, enabled);
        }
        if (bRedraw != 0)
        {
            InvalidateRect(WindowHandle(bar), null, 0);
        }
    }

    internal static void DisableAllButtons(CCoolButtonBar* bar, int bRedraw)
    {
        SetAllButtonsEnabled(bar, 0, bRedraw);
    }

    internal static void EnableAllButtons(CCoolButtonBar* bar, int bRedraw)
    {
        SetAllButtonsEnabled(bar, 1, bRedraw);
    }

    internal static CSize* GetBitmapSize(CCoolButtonBar* bar, CSize* b)
    {
        // Copies the width and height last filled in by ReadBitmapInfo.
        SetField(b, 0, GetField(bar, CoolBarBitmapWidthOffset));
        SetField(b, 4, GetField(bar, CoolBarBitmapHeightOffset));
        return b;
    }

    internal static int CoolButtonBarOnEraseBkgnd(CCoolButtonBar* bar, CDC* pDC)
    {
        return 1;
    }

    internal static void CoolButtonBarPostNcDestroy(CCoolButtonBar* bar)
    {
        CWnd_PostNcDestroy((CWnd*)bar);
    }

    internal static int ReloadBitmaps(CCoolButtonBar* bar, uint wp, int lp)
    {
        // All four bitmaps are deleted before reloading from the IDs saved by InitializeButtons.
        CGdiObject_DeleteObject((CGdiObject*)At(bar, CoolBarNormalBitmapOffset));
        CGdiObject_DeleteObject((CGdiObject*)At(bar, CoolBarPressedBitmapOffset));
        CGdiObject_DeleteObject((CGdiObject*)At(bar, CoolBarDisabledBitmapOffset));
        CGdiObject_DeleteObject((CGdiObject*)At(bar, CoolBarHotBitmapOffset));
        LoadBitmap((CBitmap*)At(bar, CoolBarNormalBitmapOffset), (uint)GetField(bar, CoolBarBitmapResourceIdsOffset));
        LoadBitmap((CBitmap*)At(bar, CoolBarPressedBitmapOffset), (uint)GetField(bar, CoolBarBitmapResourceIdsOffset + 4));
        LoadBitmap((CBitmap*)At(bar, CoolBarDisabledBitmapOffset), (uint)GetField(bar, CoolBarBitmapResourceIdsOffset + 8));
        LoadBitmap((CBitmap*)At(bar, CoolBarHotBitmapOffset), (uint)GetField(bar, CoolBarBitmapResourceIdsOffset + 12));
        SetField(bar, CoolBarCustomBitmapsOffset, 1);
        ReadBitmapInfo(bar);
        // Old tool entries are removed only when a tooltip exists. Each entry's tool ID is the
        // command plus 100, so command 5 uses 105. The tooltips are then added again.
        if (GetField(bar, CoolBarToolTipOffset) != 0)
        {
            for (int index = 0; index < GetField(bar, CoolBarMaxButtonsOffset); index++)
            {
                int commandId = GetField(bar, CoolBarFirstButtonCommandOffset + index * CoolBarButtonEntrySize);
                CToolTipCtrl_DelTool((CToolTipCtrl*)GetField(bar, CoolBarToolTipOffset), (CWnd*)bar, (uint)(commandId + 100));
            }
        }
        CoolButtonBarAddToolTips(bar);
        // The whole bar is invalidated with erase, and 0 is returned.
        InvalidateRect(WindowHandle(bar), null, 1);
        return 0;
    }

    internal static CWnd* SetWindowCapture(CWnd* window)
    {
        // Returns the wrapper for the window that held the mouse capture before this call.
        return CWnd_FromHandle(SetCapture(WindowHandle(window)));
    }

    internal static void* @new(uint size, void* _Where, z.__clr_placement_new_t placement)
    {
        return _Where;
    }
}
