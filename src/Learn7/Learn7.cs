/*
 * Holds the shared helpers of a small grid-based game: Win32, GDI, DirectDraw, DirectSound,
 * multimedia-I/O and C runtime routines are declared as static partial methods, and free functions
 * take a raw pointer to a native object and read or write its fields at fixed byte offsets. A
 * Level carries a 15 by 7 grid of ints that SetLevel fills by calling Clear and then LoadGrid, and
 * CheckMove and ShouldFall test the cells around the module's xpos and ypos against that grid.
 * SidePanel motion goes through SlideStep and RollStep, which step its position through Move and
 * its frame counter at offset 56. Keystrokes are routed by phase to per-phase handlers. CRandom,
 * CTimer and CViewPoint supply clock-seeded random numbers, millisecond timing and a view that
 * wraps around a world 1368 units wide.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal unsafe partial class Module
{
    /// <summary>
    /// Each native routine below is a static partial method with PreserveSig, which keeps its
    /// signature exactly as declared, so results such as BOOL ints, HRESULTs and handles come back
    /// as plain values the caller must test. SuppressUnmanagedCodeSecurity skips the per-call
    /// security stack walk on runtimes that honour it.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial void delete(void* block);
    /// <summary>
    /// The @ prefix lets the allocator use the C# keyword new as its name. Its partner delete is
    /// what the CBmpFileReader Destruct and both Destroy methods call to free blocks.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial void* @new(uint size);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int CloseHandle(void* hObject);
    /// <summary>
    /// Returns a nonzero int on success and writes the count of bytes actually read through
    /// lpNumberOfBytesRead. That count can be smaller than nNumberOfBytesToRead, for example at end
    /// of file, so callers should use it rather than the requested size.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int ReadFile(void* hFile, void* lpBuffer, uint nNumberOfBytesToRead, [Out] uint* lpNumberOfBytesRead, [Out] _OVERLAPPED* lpOverlapped);
    /// <summary>
    /// The file name is an ANSI, null-terminated byte string passed as sbyte*, not a .NET string. A
    /// failed open returns INVALID_HANDLE_VALUE, not null.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial void* CreateFileA(sbyte* lpFileName, uint dwDesiredAccess, uint dwShareMode, [Out] _SECURITY_ATTRIBUTES* lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, void* hTemplateFile);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial void* memcpy(void* dest, void* src, uint count);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial void* memset(void* dest, int c, uint count);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int DeleteObject(void* ho);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int DeleteDC(HDC__* hdc);
    /// <summary>
    /// Copies a rectangle from the source DC to the destination DC and scales it when the two sizes
    /// differ. rop picks the raster operation, and SetStretchBltMode below chooses how pixels are
    /// merged when the image shrinks.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int StretchBlt(HDC__* hdcDest, int xDest, int yDest, int wDest, int hDest, HDC__* hdcSrc, int xSrc, int ySrc, int wSrc, int hSrc, uint rop);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int SetStretchBltMode(HDC__* hdc, int mode);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial void* SelectObject(HDC__* hdc, void* h);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int GetMapMode(HDC__* hdc);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int SetMapMode(HDC__* hdc, int iMode);
    /// <summary>
    /// Makes a memory DC compatible with the given one. A bitmap has to be selected into such a DC
    /// with SelectObject before it can be a StretchBlt source, and the DC is released with
    /// DeleteDC.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial HDC__* CreateCompatibleDC(HDC__* hdc);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int GetObjectA(void* h, int c, void* pv);
    /// <summary>
    /// Returns the loaded image handle as void*, or null on failure. GDI objects such as bitmaps
    /// are released with DeleteObject, which is what the CBmpFileReader2 Destruct does for its
    /// handle.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial void* LoadImageA(HINSTANCE__* hInst, sbyte* name, uint type, int cx, int cy, uint fuLoad);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial uint SetPixel(HDC__* hdc, int x, int y, uint color);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial uint GetPixel(HDC__* hdc, int x, int y);
    /// <summary>
    /// Returns an HRESULT and hands the created IDirectDraw pointer back through lplpDD.
    /// DirectSoundCreate further down follows the same pattern for IDirectSound.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int DirectDrawCreate(_GUID* lpGUID, [Out] [Optional] IDirectDraw** lplpDD, [Optional] IUnknown* pUnkOuter);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int GetSystemMetrics(int nIndex);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial HWND__* CreateWindowExA(uint dwExStyle, sbyte* lpClassName, sbyte* lpWindowName, uint dwStyle, int X, int Y, int nWidth, int nHeight, HWND__* hWndParent, HMENU__* hMenu, HINSTANCE__* hInstance, void* lpParam);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial ushort RegisterClassA(tagWNDCLASSA* lpWndClass);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial HICON__* LoadCursorA(HINSTANCE__* hInstance, sbyte* lpCursorName);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial HICON__* LoadIconA(HINSTANCE__* hInstance, sbyte* lpIconName);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial void Sleep(uint dwMilliseconds);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int DefWindowProcA(HWND__* hWnd, uint Msg, uint wParam, int lParam);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial void PostQuitMessage(int nExitCode);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int ShowCursor(int bShow);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int DestroyWindow(HWND__* hWnd);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int WaitMessage();
    /// <summary>
    /// GetMessageA blocks until a message arrives and returns 0 for WM_QUIT. PeekMessageA returns
    /// at once, nonzero only when a message was waiting, and wRemoveMsg decides whether that
    /// message is taken off the queue.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int DispatchMessageA(tagMSG* lpMsg);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int TranslateMessage(tagMSG* lpMsg);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int GetMessageA(tagMSG* lpMsg, HWND__* hWnd, uint wMsgFilterMin, uint wMsgFilterMax);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int PeekMessageA(tagMSG* lpMsg, HWND__* hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial HWND__* SetFocus(HWND__* hWnd);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int UpdateWindow(HWND__* hWnd);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int ShowWindow(HWND__* hWnd, int nCmdShow);
    /// <summary>
    /// abs and sqrt come from the C runtime. Distance uses them, passing sqrt its argument as a
    /// double.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int abs(int n);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial double sqrt(double x);
    /// <summary>
    /// Milliseconds since Windows started, as a 32-bit unsigned value that wraps around. CRandom
    /// uses it as a seed and CTimer uses it as its clock.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial uint timeGetTime();
    /// <summary>
    /// srand and rand drive a single process-wide C runtime generator, which CRandom seeds and
    /// draws from.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial void srand(uint seed);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int rand();
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int DirectSoundCreate(_GUID* pcGuidDevice, [Out] [Optional] IDirectSound** ppDS, [Optional] IUnknown* pUnkOuter);
    /// <summary>
    /// The mmio routines walk a RIFF file. mmioOpenA opens it, mmioDescend enters a chunk, mmioRead
    /// reads its data, mmioAscend leaves the chunk and mmioClose closes the file.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial uint mmioAscend(HMMIO__* hmmio, [Out] _MMCKINFO* pmmcki, uint fuAscend);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial int mmioRead(HMMIO__* hmmio, sbyte* pch, int cch);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial uint mmioClose(HMMIO__* hmmio, uint fuClose);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial uint mmioDescend(HMMIO__* hmmio, [Out] [Optional] _MMCKINFO* pmmcki, [In] _MMCKINFO* pmmckiParent, uint fuDescend);
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    public static partial HMMIO__* mmioOpenA(sbyte* pszFileName, [Out] _MMIOINFO* pmmioinfo, uint fdwOpen);

    /// <summary>
    /// Sets the pointer field at byte offset 1080 of a CBmpFileReader to null, so Destruct has a
    /// known value to hand to delete when nothing was ever stored there. Returns the same pointer
    /// so construction can be chained.
    /// </summary>
    [SpecialName]
    public static CBmpFileReader* Construct(CBmpFileReader* h)
    {
        *(void**)((long)h + 1080L) = null;
        return h;
    }

    /// <summary>
    /// Frees the block whose pointer sits at offset 1080. The reader object itself is not freed
    /// here, and the field keeps its old value afterwards.
    /// </summary>
    public static void Destruct(CBmpFileReader* h)
    {
        delete(*(void**)((long)h + 1080L));
    }

    /// <summary>
    /// Clears the pointer-sized fields at offsets 0, 8 and 4 of a CBmpFileReader2. The field at
    /// offset 0 is the handle Destruct tests, so a reader that never got a handle is torn down
    /// without a DeleteObject call.
    /// </summary>
    [SpecialName]
    public static CBmpFileReader2* Construct(CBmpFileReader2* h)
    {
        *(void**)h = null;
        *(void**)((long)h + 8L) = null;
        *(void**)((long)h + 4L) = null;
        return h;
    }

    /// <summary>
    /// Releases the GDI object whose handle is stored at offset 0. The call is skipped when the
    /// handle is null, which is the state Construct leaves it in.
    /// </summary>
    public static void Destruct(CBmpFileReader2* h)
    {
        if (*(void**)h != null)
        {
            DeleteObject(*(void**)h);
        }
    }

    public static int Draw(CBmpFileReader2* h, IDirectDrawSurface* surface)
    {
        int result = 0;
        return result;
    }

    /// <summary>
    /// Forwards width and height twice, filling both size positions of the eight-argument overload,
    /// followed by x and y, and returns that overload's result unchanged.
    /// </summary>
    public static int Draw(CBmpFileReader2* image, IDirectDrawSurface* surface, int width, int height, int x, int y)
    {
        int result = Draw(image, surface, width, height, width, height, x, y);
        return result;
    }

    /// <summary>
    /// CBaseSprite stores its frame count at offset 8, its width at offset 12 and its height at
    /// offset 16, each a 32-bit int; this getter and the two that follow read those fields
    /// directly.
    /// </summary>
    public static int FrameCount(CBaseSprite* h)
    {
        return *(int*)((long)h + 8L);
    }

    public static int Height(CBaseSprite* h)
    {
        return *(int*)((long)h + 16L);
    }

    public static int Width(CBaseSprite* h)
    {
        return *(int*)((long)h + 12L);
    }

    /// <summary>
    /// The orientation is a single signed byte at offset 104. RollStep switches on the same byte
    /// and handles the values 98, 108, 114 and 116.
    /// </summary>
    public static sbyte Orientation(SidePanel* h)
    {
        return *(sbyte*)((long)h + 104L);
    }

    /// <summary>
    /// Puts a Level in its starting state: level number 1 at offset 52 and level set 0 at offset
    /// 44, then the same reset of counters, flags and grid that Clear performs, including setting
    /// the byte at offset 65 to 1. The ints at offsets 48, 56 and 60 are not written here; SetLevel
    /// and LoadGrid set them.
    /// </summary>
    [SpecialName]
    public static Level* Construct(Level* h)
    {
        *(int*)((long)h + 52L) = 1;
        *(int*)((long)h + 44L) = 0;
        *(int*)h = 0;
        *(int*)((long)h + 4L) = 0;
        *(int*)((long)h + 8L) = 0;
        *(byte*)((long)h + 12L) = 0;
        *(int*)((long)h + 16L) = 0;
        *(byte*)((long)h + 20L) = 0;
        *(int*)((long)h + 24L) = 0;
        *(int*)((long)h + 28L) = 0;
        *(byte*)((long)h + 64L) = 0;
        *(byte*)((long)h + 40L) = 0;
        *(byte*)((long)h + 65L) = 1;
        *(byte*)((long)h + 34L) = 0;
        *(byte*)((long)h + 35L) = 0;
        *(byte*)((long)h + 36L) = 0;
        *(byte*)((long)h + 33L) = 0;
        *(byte*)((long)h + 38L) = 0;
        *(byte*)((long)h + 37L) = 0;
        *(byte*)((long)h + 39L) = 0;
        // The grid holds 15 columns of 7 ints, stored column by column. Cell (x, y) sits at 68 +
        // x*28 + y*4, so the last cell, (14, 6), starts at 484 and ends at byte 488.
        for (var j = 0; j < 15; j++)
        {
            for (var i = 0; i < 7; i++)
            {
                *(int*)((long)h + 68L + (long)j * 28L + (long)i * 4L) = 0;
            }
        }

        return h;
    }

    /// <summary>
    /// Resets the per-attempt state of a Level but leaves the level number at 52, the level set at
    /// 44 and the ints at 48, 56 and 60 alone, so SetLevel can clear first and store those values
    /// afterwards. Every field listed here becomes 0 except the byte at offset 65, which becomes 1.
    /// The move code byte at 32 is not reset; only the pending flag at 33 is.
    /// </summary>
    public static void Clear(Level* h)
    {
        *(int*)h = 0;
        *(int*)((long)h + 4L) = 0;
        *(int*)((long)h + 8L) = 0;
        *(byte*)((long)h + 12L) = 0;
        *(int*)((long)h + 16L) = 0;
        *(byte*)((long)h + 20L) = 0;
        *(int*)((long)h + 24L) = 0;
        *(int*)((long)h + 28L) = 0;
        *(byte*)((long)h + 64L) = 0;
        *(byte*)((long)h + 40L) = 0;
        *(byte*)((long)h + 65L) = 1;
        *(byte*)((long)h + 34L) = 0;
        *(byte*)((long)h + 35L) = 0;
        *(byte*)((long)h + 36L) = 0;
        *(byte*)((long)h + 33L) = 0;
        *(byte*)((long)h + 38L) = 0;
        *(byte*)((long)h + 37L) = 0;
        *(byte*)((long)h + 39L) = 0;
        // Zeroes all 105 grid cells. LoadGrid writes only columns 0 to 11, so columns 12 to 14
        // keep these zeros after any load.
        for (var j = 0; j < 15; j++)
        {
            for (var i = 0; i < 7; i++)
            {
                *(int*)((long)h + 68L + (long)j * 28L + (long)i * 4L) = 0;
            }
        }
    }

    /// <summary>
    /// Switches the Level to a given level and level set. Clear runs first so that no cell of the
    /// previous grid survives outside the columns LoadGrid writes. The level number and set are
    /// stored before LoadGrid runs, because LoadGrid picks its layout by reading offsets 52 and 44
    /// back from the object.
    /// </summary>
    public static void SetLevel(Level* h, int level, int levelSet)
    {
        Clear(h);
        *(int*)((long)h + 52L) = level;
        *(int*)((long)h + 44L) = levelSet;
        // A level number outside 1 to 3 matches no case in LoadGrid, so the grid stays all zeros
        // as Clear left it.
        LoadGrid(h);
        if (*(int*)((long)h + 44L) == 1)
        {
            *(int*)((long)h + 48L) = 3;
        }
        else
        {
            *(int*)((long)h + 48L) = 3;
        }
    }

    /// <summary>
    /// Fills the grid with a fixed layout chosen by the level set at offset 44 and the level number
    /// at 52. Set 0 takes the first branch, any other value the second, and each branch defines
    /// levels 1 to 3. Every layout also writes one int at offset 56 and one at offset 60. Cells
    /// hold 0, 1, 2 or 3. ShouldFall and CheckMove accept 1 or 2 as support below the piece, and
    /// CheckMove looks for 1 beside or above it.
    /// </summary>
    public static void LoadGrid(Level* h)
    {
        int i;

        // Only the value 0 selects this branch; 1 and every other level set value go to the else
        // branch.
        if (*(int*)((long)h + 44L) == 0)
        {
            var j = *(int*)((long)h + 52L);
            // Each case writes columns 0 to 11 of rows 0 to 6. The first run of twelve writes, at
            // offsets 68, 96, and so on up to 376, is row 0 across those columns, and each later
            // run is shifted 4 bytes to the next row. For example, offset 128 is 68 + 2*28 + 1*4,
            // which is column 2, row 1.
            switch(j)
            {
                // Set 0, level 1 stores 6 at offset 56 and 1 at offset 60. Its grid has a 1 at
                // column 2 of row 1, 1s at columns 1, 3 to 8 and 10 of row 2, and 1s at columns 2
                // to 10 of row 5. It has no cell holding 3.
                case 1:
                    *(int*)((long)h + 56L) = 6;
                    *(int*)((long)h + 60L) = 1;
                    *(int*)((long)h + 68L) = 0;
                    *(int*)((long)h + 96L) = 0;
                    *(int*)((long)h + 124L) = 0;
                    *(int*)((long)h + 152L) = 0;
                    *(int*)((long)h + 180L) = 0;
                    *(int*)((long)h + 208L) = 0;
                    *(int*)((long)h + 236L) = 0;
                    *(int*)((long)h + 264L) = 0;
                    *(int*)((long)h + 292L) = 0;
                    *(int*)((long)h + 320L) = 0;
                    *(int*)((long)h + 348L) = 0;
                    *(int*)((long)h + 376L) = 0;
                    *(int*)((long)h + 72L) = 0;
                    *(int*)((long)h + 100L) = 0;
                    *(int*)((long)h + 128L) = 1;
                    *(int*)((long)h + 156L) = 0;
                    *(int*)((long)h + 184L) = 0;
                    *(int*)((long)h + 212L) = 0;
                    *(int*)((long)h + 240L) = 0;
                    *(int*)((long)h + 268L) = 0;
                    *(int*)((long)h + 296L) = 0;
                    *(int*)((long)h + 324L) = 0;
                    *(int*)((long)h + 352L) = 0;
                    *(int*)((long)h + 380L) = 0;
                    *(int*)((long)h + 76L) = 0;
                    *(int*)((long)h + 104L) = 1;
                    *(int*)((long)h + 132L) = 0;
                    *(int*)((long)h + 160L) = 1;
                    *(int*)((long)h + 188L) = 1;
                    *(int*)((long)h + 216L) = 1;
                    *(int*)((long)h + 244L) = 1;
                    *(int*)((long)h + 272L) = 1;
                    *(int*)((long)h + 300L) = 1;
                    *(int*)((long)h + 328L) = 0;
                    *(int*)((long)h + 356L) = 1;
                    *(int*)((long)h + 384L) = 0;
                    *(int*)((long)h + 80L) = 0;
                    *(int*)((long)h + 108L) = 0;
                    *(int*)((long)h + 136L) = 0;
                    *(int*)((long)h + 164L) = 0;
                    *(int*)((long)h + 192L) = 0;
                    *(int*)((long)h + 220L) = 0;
                    *(int*)((long)h + 248L) = 0;
                    *(int*)((long)h + 276L) = 0;
                    *(int*)((long)h + 304L) = 0;
                    *(int*)((long)h + 332L) = 0;
                    *(int*)((long)h + 360L) = 0;
                    *(int*)((long)h + 388L) = 0;
                    *(int*)((long)h + 84L) = 0;
                    *(int*)((long)h + 112L) = 0;
                    *(int*)((long)h + 140L) = 0;
                    *(int*)((long)h + 168L) = 0;
                    *(int*)((long)h + 196L) = 0;
                    *(int*)((long)h + 224L) = 0;
                    *(int*)((long)h + 252L) = 0;
                    *(int*)((long)h + 280L) = 0;
                    *(int*)((long)h + 308L) = 0;
                    *(int*)((long)h + 336L) = 0;
                    *(int*)((long)h + 364L) = 0;
                    *(int*)((long)h + 392L) = 0;
                    *(int*)((long)h + 88L) = 0;
                    *(int*)((long)h + 116L) = 0;
                    *(int*)((long)h + 144L) = 1;
                    *(int*)((long)h + 172L) = 1;
                    *(int*)((long)h + 200L) = 1;
                    *(int*)((long)h + 228L) = 1;
                    *(int*)((long)h + 256L) = 1;
                    *(int*)((long)h + 284L) = 1;
                    *(int*)((long)h + 312L) = 1;
                    *(int*)((long)h + 340L) = 1;
                    *(int*)((long)h + 368L) = 1;
                    *(int*)((long)h + 396L) = 0;
                    *(int*)((long)h + 92L) = 0;
                    *(int*)((long)h + 120L) = 0;
                    *(int*)((long)h + 148L) = 0;
                    *(int*)((long)h + 176L) = 0;
                    *(int*)((long)h + 204L) = 0;
                    *(int*)((long)h + 232L) = 0;
                    *(int*)((long)h + 260L) = 0;
                    *(int*)((long)h + 288L) = 0;
                    *(int*)((long)h + 316L) = 0;
                    *(int*)((long)h + 344L) = 0;
                    *(int*)((long)h + 372L) = 0;
                    *(int*)((long)h + 400L) = 0;
                    break;
                // Set 0, level 2 stores 4 at offset 56 and 2 at offset 60. Its one cell holding 3
                // is offset 256, which is 68 + 6*28 + 5*4, so column 6, row 5.
                case 2:
                    *(int*)((long)h + 56L) = 4;
                    *(int*)((long)h + 60L) = 2;
                    *(int*)((long)h + 68L) = 0;
                    *(int*)((long)h + 96L) = 0;
                    *(int*)((long)h + 124L) = 0;
                    *(int*)((long)h + 152L) = 0;
                    *(int*)((long)h + 180L) = 0;
                    *(int*)((long)h + 208L) = 0;
                    *(int*)((long)h + 236L) = 0;
                    *(int*)((long)h + 264L) = 0;
                    *(int*)((long)h + 292L) = 0;
                    *(int*)((long)h + 320L) = 0;
                    *(int*)((long)h + 348L) = 0;
                    *(int*)((long)h + 376L) = 0;
                    *(int*)((long)h + 72L) = 0;
                    *(int*)((long)h + 100L) = 0;
                    *(int*)((long)h + 128L) = 0;
                    *(int*)((long)h + 156L) = 0;
                    *(int*)((long)h + 184L) = 0;
                    *(int*)((long)h + 212L) = 0;
                    *(int*)((long)h + 240L) = 0;
                    *(int*)((long)h + 268L) = 0;
                    *(int*)((long)h + 296L) = 0;
                    *(int*)((long)h + 324L) = 0;
                    *(int*)((long)h + 352L) = 0;
                    *(int*)((long)h + 380L) = 0;
                    *(int*)((long)h + 76L) = 0;
                    *(int*)((long)h + 104L) = 1;
                    *(int*)((long)h + 132L) = 0;
                    *(int*)((long)h + 160L) = 0;
                    *(int*)((long)h + 188L) = 0;
                    *(int*)((long)h + 216L) = 0;
                    *(int*)((long)h + 244L) = 0;
                    *(int*)((long)h + 272L) = 0;
                    *(int*)((long)h + 300L) = 0;
                    *(int*)((long)h + 328L) = 1;
                    *(int*)((long)h + 356L) = 0;
                    *(int*)((long)h + 384L) = 0;
                    *(int*)((long)h + 80L) = 0;
                    *(int*)((long)h + 108L) = 1;
                    *(int*)((long)h + 136L) = 1;
                    *(int*)((long)h + 164L) = 1;
                    *(int*)((long)h + 192L) = 1;
                    *(int*)((long)h + 220L) = 1;
                    *(int*)((long)h + 248L) = 1;
                    *(int*)((long)h + 276L) = 1;
                    *(int*)((long)h + 304L) = 1;
                    *(int*)((long)h + 332L) = 1;
                    *(int*)((long)h + 360L) = 0;
                    *(int*)((long)h + 388L) = 0;
                    *(int*)((long)h + 84L) = 0;
                    *(int*)((long)h + 112L) = 0;
                    *(int*)((long)h + 140L) = 0;
                    *(int*)((long)h + 168L) = 0;
                    *(int*)((long)h + 196L) = 0;
                    *(int*)((long)h + 224L) = 1;
                    *(int*)((long)h + 252L) = 0;
                    *(int*)((long)h + 280L) = 0;
                    *(int*)((long)h + 308L) = 0;
                    *(int*)((long)h + 336L) = 0;
                    *(int*)((long)h + 364L) = 0;
                    *(int*)((long)h + 392L) = 0;
                    *(int*)((long)h + 88L) = 0;
                    *(int*)((long)h + 116L) = 0;
                    *(int*)((long)h + 144L) = 0;
                    *(int*)((long)h + 172L) = 0;
                    *(int*)((long)h + 200L) = 0;
                    *(int*)((long)h + 228L) = 1;
                    *(int*)((long)h + 256L) = 3;
                    *(int*)((long)h + 284L) = 0;
                    *(int*)((long)h + 312L) = 0;
                    *(int*)((long)h + 340L) = 0;
                    *(int*)((long)h + 368L) = 0;
                    *(int*)((long)h + 396L) = 0;
                    *(int*)((long)h + 92L) = 0;
                    *(int*)((long)h + 120L) = 0;
                    *(int*)((long)h + 148L) = 0;
                    *(int*)((long)h + 176L) = 0;
                    *(int*)((long)h + 204L) = 0;
                    *(int*)((long)h + 232L) = 1;
                    *(int*)((long)h + 260L) = 1;
                    *(int*)((long)h + 288L) = 1;
                    *(int*)((long)h + 316L) = 1;
                    *(int*)((long)h + 344L) = 1;
                    *(int*)((long)h + 372L) = 0;
                    *(int*)((long)h + 400L) = 0;
                    break;
                // Set 0, level 3 stores 3 at offset 56 and 5 at offset 60. It is the only shown
                // layout of set 0 that uses cell value 2. Its cell holding 3 is offset 268, which
                // is column 7, row 1.
                case 3:
                    *(int*)((long)h + 56L) = 3;
                    *(int*)((long)h + 60L) = 5;
                    *(int*)((long)h + 68L) = 0;
                    *(int*)((long)h + 96L) = 0;
                    *(int*)((long)h + 124L) = 0;
                    *(int*)((long)h + 152L) = 0;
                    *(int*)((long)h + 180L) = 0;
                    *(int*)((long)h + 208L) = 0;
                    *(int*)((long)h + 236L) = 0;
                    *(int*)((long)h + 264L) = 0;
                    *(int*)((long)h + 292L) = 0;
                    *(int*)((long)h + 320L) = 0;
                    *(int*)((long)h + 348L) = 0;
                    *(int*)((long)h + 376L) = 0;
                    *(int*)((long)h + 72L) = 0;
                    *(int*)((long)h + 100L) = 0;
                    *(int*)((long)h + 128L) = 0;
                    *(int*)((long)h + 156L) = 0;
                    *(int*)((long)h + 184L) = 0;
                    *(int*)((long)h + 212L) = 0;
                    *(int*)((long)h + 240L) = 0;
                    *(int*)((long)h + 268L) = 3;
                    *(int*)((long)h + 296L) = 0;
                    *(int*)((long)h + 324L) = 0;
                    *(int*)((long)h + 352L) = 0;
                    *(int*)((long)h + 380L) = 0;
                    *(int*)((long)h + 76L) = 0;
                    *(int*)((long)h + 104L) = 0;
                    *(int*)((long)h + 132L) = 0;
                    *(int*)((long)h + 160L) = 0;
                    *(int*)((long)h + 188L) = 0;
                    *(int*)((long)h + 216L) = 0;
                    *(int*)((long)h + 244L) = 2;
                    *(int*)((long)h + 272L) = 1;
                    *(int*)((long)h + 300L) = 0;
                    *(int*)((long)h + 328L) = 0;
                    *(int*)((long)h + 356L) = 0;
                    *(int*)((long)h + 384L) = 0;
                    *(int*)((long)h + 80L) = 0;
                    *(int*)((long)h + 108L) = 0;
                    *(int*)((long)h + 136L) = 0;
                    *(int*)((long)h + 164L) = 2;
                    *(int*)((long)h + 192L) = 2;
                    *(int*)((long)h + 220L) = 2;
                    *(int*)((long)h + 248L) = 1;
                    *(int*)((long)h + 276L) = 1;
                    *(int*)((long)h + 304L) = 0;
                    *(int*)((long)h + 332L) = 0;
                    *(int*)((long)h + 360L) = 0;
                    *(int*)((long)h + 388L) = 0;
                    *(int*)((long)h + 84L) = 0;
                    *(int*)((long)h + 112L) = 0;
                    *(int*)((long)h + 140L) = 2;
                    *(int*)((long)h + 168L) = 2;
                    *(int*)((long)h + 196L) = 2;
                    *(int*)((long)h + 224L) = 1;
                    *(int*)((long)h + 252L) = 1;
                    *(int*)((long)h + 280L) = 1;
                    *(int*)((long)h + 308L) = 0;
                    *(int*)((long)h + 336L) = 0;
                    *(int*)((long)h + 364L) = 0;
                    *(int*)((long)h + 392L) = 0;
                    *(int*)((long)h + 88L) = 0;
                    *(int*)((long)h + 116L) = 2;
                    *(int*)((long)h + 144L) = 1;
                    *(int*)((long)h + 172L) = 2;
                    *(int*)((long)h + 200L) = 1;
                    *(int*)((long)h + 228L) = 1;
                    *(int*)((long)h + 256L) = 1;
                    *(int*)((long)h + 284L) = 1;
                    *(int*)((long)h + 312L) = 0;
                    *(int*)((long)h + 340L) = 0;
                    *(int*)((long)h + 368L) = 0;
                    *(int*)((long)h + 396L) = 0;
                    *(int*)((long)h + 92L) = 0;
                    *(int*)((long)h + 120L) = 0;
                    *(int*)((long)h + 148L) = 1;
                    *(int*)((long)h + 176L) = 1;
                    *(int*)((long)h + 204L) = 1;
                    *(int*)((long)h + 232L) = 1;
                    *(int*)((long)h + 260L) = 1;
                    *(int*)((long)h + 288L) = 1;
                    *(int*)((long)h + 316L) = 0;
                    *(int*)((long)h + 344L) = 0;
                    *(int*)((long)h + 372L) = 0;
                    *(int*)((long)h + 400L) = 0;
                    break;
            }
        }
        else
        {
            i = *(int*)((long)h + 52L);
            switch(i)
            {
                // Level set other than 0, level 1, stores 7 at offset 56 and 0 at offset 60. Its
                // cell holding 3 is offset 284, which is column 7, row 5.
                case 1:
                    *(int*)((long)h + 56L) = 7;
                    *(int*)((long)h + 60L) = 0;
                    *(int*)((long)h + 68L) = 0;
                    *(int*)((long)h + 96L) = 0;
                    *(int*)((long)h + 124L) = 0;
                    *(int*)((long)h + 152L) = 0;
                    *(int*)((long)h + 180L) = 0;
                    *(int*)((long)h + 208L) = 0;
                    *(int*)((long)h + 236L) = 0;
                    *(int*)((long)h + 264L) = 0;
                    *(int*)((long)h + 292L) = 0;
                    *(int*)((long)h + 320L) = 0;
                    *(int*)((long)h + 348L) = 0;
                    *(int*)((long)h + 376L) = 0;
                    *(int*)((long)h + 72L) = 0;
                    *(int*)((long)h + 100L) = 0;
                    *(int*)((long)h + 128L) = 0;
                    *(int*)((long)h + 156L) = 0;
                    *(int*)((long)h + 184L) = 1;
                    *(int*)((long)h + 212L) = 1;
                    *(int*)((long)h + 240L) = 1;
                    *(int*)((long)h + 268L) = 1;
                    *(int*)((long)h + 296L) = 0;
                    *(int*)((long)h + 324L) = 0;
                    *(int*)((long)h + 352L) = 0;
                    *(int*)((long)h + 380L) = 0;
                    *(int*)((long)h + 76L) = 0;
                    *(int*)((long)h + 104L) = 0;
                    *(int*)((long)h + 132L) = 0;
                    *(int*)((long)h + 160L) = 0;
                    *(int*)((long)h + 188L) = 1;
                    *(int*)((long)h + 216L) = 0;
                    *(int*)((long)h + 244L) = 0;
                    *(int*)((long)h + 272L) = 0;
                    *(int*)((long)h + 300L) = 0;
                    *(int*)((long)h + 328L) = 0;
                    *(int*)((long)h + 356L) = 0;
                    *(int*)((long)h + 384L) = 0;
                    *(int*)((long)h + 80L) = 0;
                    *(int*)((long)h + 108L) = 0;
                    *(int*)((long)h + 136L) = 0;
                    *(int*)((long)h + 164L) = 0;
                    *(int*)((long)h + 192L) = 1;
                    *(int*)((long)h + 220L) = 0;
                    *(int*)((long)h + 248L) = 0;
                    *(int*)((long)h + 276L) = 0;
                    *(int*)((long)h + 304L) = 0;
                    *(int*)((long)h + 332L) = 0;
                    *(int*)((long)h + 360L) = 0;
                    *(int*)((long)h + 388L) = 0;
                    *(int*)((long)h + 84L) = 0;
                    *(int*)((long)h + 112L) = 0;
                    *(int*)((long)h + 140L) = 0;
                    *(int*)((long)h + 168L) = 0;
                    *(int*)((long)h + 196L) = 0;
                    *(int*)((long)h + 224L) = 0;
                    *(int*)((long)h + 252L) = 0;
                    *(int*)((long)h + 280L) = 0;
                    *(int*)((long)h + 308L) = 0;
                    *(int*)((long)h + 336L) = 0;
                    *(int*)((long)h + 364L) = 0;
                    *(int*)((long)h + 392L) = 0;
                    *(int*)((long)h + 88L) = 0;
                    *(int*)((long)h + 116L) = 0;
                    *(int*)((long)h + 144L) = 0;
                    *(int*)((long)h + 172L) = 0;
                    *(int*)((long)h + 200L) = 0;
                    *(int*)((long)h + 228L) = 1;
                    *(int*)((long)h + 256L) = 0;
                    *(int*)((long)h + 284L) = 3;
                    *(int*)((long)h + 312L) = 0;
                    *(int*)((long)h + 340L) = 0;
                    *(int*)((long)h + 368L) = 0;
                    *(int*)((long)h + 396L) = 0;
                    *(int*)((long)h + 92L) = 0;
                    *(int*)((long)h + 120L) = 0;
                    *(int*)((long)h + 148L) = 0;
                    *(int*)((long)h + 176L) = 1;
                    *(int*)((long)h + 204L) = 1;
                    *(int*)((long)h + 232L) = 1;
                    *(int*)((long)h + 260L) = 1;
                    *(int*)((long)h + 288L) = 1;
                    *(int*)((long)h + 316L) = 0;
                    *(int*)((long)h + 344L) = 0;
                    *(int*)((long)h + 372L) = 0;
                    *(int*)((long)h + 400L) = 0;

                    break;
                // Level 2 of this set stores 4 at offset 56 and 0 at offset 60. Its cells are only
                // 0 or 1, with a single 1 at column 3, row 1 and a run of 1s in row 6 from column
                // 2 to column 9.
                case 2:
                    *(int*)((long)h + 56L) = 4;
                    *(int*)((long)h + 60L) = 0;
                    *(int*)((long)h + 68L) = 0;
                    *(int*)((long)h + 96L) = 0;
                    *(int*)((long)h + 124L) = 0;
                    *(int*)((long)h + 152L) = 0;
                    *(int*)((long)h + 180L) = 0;
                    *(int*)((long)h + 208L) = 0;
                    *(int*)((long)h + 236L) = 0;
                    *(int*)((long)h + 264L) = 0;
                    *(int*)((long)h + 292L) = 0;
                    *(int*)((long)h + 320L) = 0;
                    *(int*)((long)h + 348L) = 0;
                    *(int*)((long)h + 376L) = 0;
                    *(int*)((long)h + 72L) = 0;
                    *(int*)((long)h + 100L) = 0;
                    *(int*)((long)h + 128L) = 0;
                    *(int*)((long)h + 156L) = 1;
                    *(int*)((long)h + 184L) = 0;
                    *(int*)((long)h + 212L) = 0;
                    *(int*)((long)h + 240L) = 0;
                    *(int*)((long)h + 268L) = 0;
                    *(int*)((long)h + 296L) = 0;
                    *(int*)((long)h + 324L) = 0;
                    *(int*)((long)h + 352L) = 0;
                    *(int*)((long)h + 380L) = 0;
                    *(int*)((long)h + 76L) = 0;
                    *(int*)((long)h + 104L) = 0;
                    *(int*)((long)h + 132L) = 0;
                    *(int*)((long)h + 160L) = 0;
                    *(int*)((long)h + 188L) = 0;
                    *(int*)((long)h + 216L) = 0;
                    *(int*)((long)h + 244L) = 0;
                    *(int*)((long)h + 272L) = 0;
                    *(int*)((long)h + 300L) = 0;
                    *(int*)((long)h + 328L) = 0;
                    *(int*)((long)h + 356L) = 0;
                    *(int*)((long)h + 384L) = 0;
                    *(int*)((long)h + 80L) = 0;
                    *(int*)((long)h + 108L) = 0;
                    *(int*)((long)h + 136L) = 0;
                    *(int*)((long)h + 164L) = 0;
                    *(int*)((long)h + 192L) = 0;
                    *(int*)((long)h + 220L) = 0;
                    *(int*)((long)h + 248L) = 0;
                    *(int*)((long)h + 276L) = 0;
                    *(int*)((long)h + 304L) = 0;
                    *(int*)((long)h + 332L) = 0;
                    *(int*)((long)h + 360L) = 0;
                    *(int*)((long)h + 388L) = 0;
                    *(int*)((long)h + 84L) = 0;
                    *(int*)((long)h + 112L) = 0;
                    *(int*)((long)h + 140L) = 0;
                    *(int*)((long)h + 168L) = 0;
                    *(int*)((long)h + 196L) = 0;
                    *(int*)((long)h + 224L) = 0;
                    *(int*)((long)h + 252L) = 0;
                    *(int*)((long)h + 280L) = 0;
                    *(int*)((long)h + 308L) = 0;
                    *(int*)((long)h + 336L) = 0;
                    *(int*)((long)h + 364L) = 0;
                    *(int*)((long)h + 392L) = 0;
                    *(int*)((long)h + 88L) = 0;
                    *(int*)((long)h + 116L) = 0;
                    *(int*)((long)h + 144L) = 0;
                    *(int*)((long)h + 172L) = 0;
                    *(int*)((long)h + 200L) = 0;
                    *(int*)((long)h + 228L) = 0;
                    *(int*)((long)h + 256L) = 0;
                    *(int*)((long)h + 284L) = 0;
                    *(int*)((long)h + 312L) = 0;
                    *(int*)((long)h + 340L) = 0;
                    *(int*)((long)h + 368L) = 0;
                    *(int*)((long)h + 396L) = 0;
                    *(int*)((long)h + 92L) = 0;
                    *(int*)((long)h + 120L) = 0;
                    *(int*)((long)h + 148L) = 1;
                    *(int*)((long)h + 176L) = 1;
                    *(int*)((long)h + 204L) = 1;
                    *(int*)((long)h + 232L) = 1;
                    *(int*)((long)h + 260L) = 1;
                    *(int*)((long)h + 288L) = 1;
                    *(int*)((long)h + 316L) = 1;
                    *(int*)((long)h + 344L) = 1;
                    *(int*)((long)h + 372L) = 0;
                    *(int*)((long)h + 400L) = 0;
                    break;
                 // Level 3 of this set stores 7 at offset 56 and 2 at offset 60. Its cell holding
                 // 3 is offset 108, which is 68 + 1*28 + 3*4, so column 1, row 3.
                 case 3:
                    *(int*)((long)h + 56L) = 7;
                    *(int*)((long)h + 60L) = 2;
                    *(int*)((long)h + 68L) = 0;
                    *(int*)((long)h + 96L) = 0;
                    *(int*)((long)h + 124L) = 0;
                    *(int*)((long)h + 152L) = 0;
                    *(int*)((long)h + 180L) = 0;
                    *(int*)((long)h + 208L) = 0;
                    *(int*)((long)h + 236L) = 0;
                    *(int*)((long)h + 264L) = 0;
                    *(int*)((long)h + 292L) = 0;
                    *(int*)((long)h + 320L) = 0;
                    *(int*)((long)h + 348L) = 0;
                    *(int*)((long)h + 376L) = 0;
                    *(int*)((long)h + 72L) = 0;
                    *(int*)((long)h + 100L) = 0;
                    *(int*)((long)h + 128L) = 0;
                    *(int*)((long)h + 156L) = 0;
                    *(int*)((long)h + 184L) = 0;
                    *(int*)((long)h + 212L) = 0;
                    *(int*)((long)h + 240L) = 0;
                    *(int*)((long)h + 268L) = 0;
                    *(int*)((long)h + 296L) = 0;
                    *(int*)((long)h + 324L) = 0;
                    *(int*)((long)h + 352L) = 0;
                    *(int*)((long)h + 380L) = 0;
                    *(int*)((long)h + 76L) = 0;
                    *(int*)((long)h + 104L) = 0;
                    *(int*)((long)h + 132L) = 0;
                    *(int*)((long)h + 160L) = 0;
                    *(int*)((long)h + 188L) = 0;
                    *(int*)((long)h + 216L) = 0;
                    *(int*)((long)h + 244L) = 0;
                    *(int*)((long)h + 272L) = 0;
                    *(int*)((long)h + 300L) = 0;
                    *(int*)((long)h + 328L) = 1;
                    *(int*)((long)h + 356L) = 0;
                    *(int*)((long)h + 384L) = 0;
                    *(int*)((long)h + 80L) = 0;
                    *(int*)((long)h + 108L) = 3;
                    *(int*)((long)h + 136L) = 0;
                    *(int*)((long)h + 164L) = 0;
                    *(int*)((long)h + 192L) = 0;
                    *(int*)((long)h + 220L) = 0;
                    *(int*)((long)h + 248L) = 0;
                    *(int*)((long)h + 276L) = 1;
                    *(int*)((long)h + 304L) = 1;
                    *(int*)((long)h + 332L) = 0;
                    *(int*)((long)h + 360L) = 0;
                    *(int*)((long)h + 388L) = 0;
                    *(int*)((long)h + 84L) = 0;
                    *(int*)((long)h + 112L) = 1;
                    *(int*)((long)h + 140L) = 1;
                    *(int*)((long)h + 168L) = 1;
                    *(int*)((long)h + 196L) = 1;
                    *(int*)((long)h + 224L) = 1;
                    *(int*)((long)h + 252L) = 0;
                    *(int*)((long)h + 280L) = 0;
                    *(int*)((long)h + 308L) = 1;
                    *(int*)((long)h + 336L) = 0;
                    *(int*)((long)h + 364L) = 0;
                    *(int*)((long)h + 392L) = 0;
                    *(int*)((long)h + 88L) = 0;
                    *(int*)((long)h + 116L) = 0;
                    *(int*)((long)h + 144L) = 0;
                    *(int*)((long)h + 172L) = 0;
                    *(int*)((long)h + 200L) = 0;
                    *(int*)((long)h + 228L) = 0;
                    *(int*)((long)h + 256L) = 0;
                    *(int*)((long)h + 284L) = 0;
                    *(int*)((long)h + 312L) = 0;
                    *(int*)((long)h + 340L) = 0;
                    *(int*)((long)h + 368L) = 0;
                    *(int*)((long)h + 396L) = 0;
                    *(int*)((long)h + 92L) = 0;
                    *(int*)((long)h + 120L) = 0;
                    *(int*)((long)h + 148L) = 0;
                    *(int*)((long)h + 176L) = 0;
                    *(int*)((long)h + 204L) = 0;
                    *(int*)((long)h + 232L) = 0;
                    *(int*)((long)h + 260L) = 0;
                    *(int*)((long)h + 288L) = 0;
                    *(int*)((long)h + 316L) = 0;
                    *(int*)((long)h + 344L) = 0;
                    *(int*)((long)h + 372L) = 0;
                    *(int*)((long)h + 400L) = 0;
                    break;
            }
        }
    }

    /// <summary>
    /// Reports whether the piece at the module's xpos and ypos has nothing under it. It returns
    /// true when the cell at ypos + 1 in the same column is neither 1 nor 2, as long as g_bInput is
    /// set and g_superGlitch is not. For xpos 4 and ypos 2 it reads offset 68 + 4*28 + 3*4 = 192.
    /// </summary>
    public static bool ShouldFall(Level* h)
    {
        var below = ypos + 1;
        return !g_superGlitch && (g_bInput && (*(int*)((long)h + 68L + (long)xpos * 28L + (long)below * 4L) != 1 && *(int*)((long)h + 68L + (long)xpos * 28L + (long)below * 4L) != 2));
    }

    /// <summary>
    /// Stores the pending flag at offset 33 and the move code at offset 32. CheckMove writes the
    /// same move byte whenever it accepts a move.
    /// </summary>
    public static void SetMove(Level* h, bool pending, sbyte move)
    {
        *(bool*)((long)h + 33L) = pending;
        *(sbyte*)((long)h + 32L) = move;
    }

    /// <summary>
    /// Decides whether a move in the given direction is allowed from the module's xpos and ypos for
    /// the given orientation, and on success writes the next move code at offset 32. Directions 114
    /// and 108 mirror each other. In each, one orientation is refused outright, and the other three
    /// each check a support cell, a blocking cell and a bound on the grid. Any other direction, or
    /// any call made while g_superGlitch is set, returns true without reading the grid.
    /// </summary>
    public static bool CheckMove(Level* h, sbyte direction, sbyte orient)
    {
        bool result;
        bool allowed;
        // These locals shadow the module's xpos and ypos, which is why the bound checks below
        // spell out Module.xpos and Module.ypos; both hold the same values throughout the call.
        int xpos = Module.xpos;
        int ypos;
        int above;
        int below;
        var back = xpos - 1;
        var forward = xpos + 1;
        ypos = Module.ypos;
        above = ypos - 1;
        below = ypos + 1;

        if ((g_superGlitch))
        {
            result = true;
        }
        else if(direction == 114)
        {
            allowed = true;
            // Subtracting 98 maps orientations 98, 108, 114 and 116 to cases 0, 10, 16 and 18. Any
            // other orientation matches no case, so allowed stays true and the call returns true
            // without writing a move code.
            switch(orient - 98)
            {
                case 0:
                    // Orientation 98 needs support of 1 or 2 in the cell below, no 1 in the cell
                    // at xpos + 1 on the same row, and xpos of at most 10; on success the move
                    // code becomes 114. For xpos 3 and ypos 2 the cells tested are (3, 3) and (4,
                    // 2).
                    if (*(int*)((long)h + 68L + (long)xpos * 28L + (long)below * 4L) != 1 && *(int*)((long)h + 68L + (long)xpos * 28L + (long)below * 4L) != 2)
                    {
                        allowed = false;
                    }
                    if (*(int*)((long)h + 68L + (long)forward * 28L + (long)ypos * 4L) == 1)
                    {
                        allowed = false;
                    }
                    if (Module.xpos > 10)
                    {
                        allowed = false;
                    }
                    if (allowed)
                    {
                        *(sbyte*)((long)h + 32L) = 114;
                    }
                    break;
                // Orientation 116 needs a 1 directly above, no 1 at xpos - 1 on the same row, and
                // xpos of at least 1; on success it records move code 108.
                case (18):
                    if (*(int*)((long)h + 68L + (long)xpos * 28L + (long)above * 4L) != 1)
                    {
                        allowed = false;
                    }
                    if (*(int*)((long)h + 68L + (long)back * 28L + (long)ypos * 4L) == 1)
                    {
                        allowed = false;
                    }
                    if (Module.xpos < 1)
                    {
                        allowed = false;
                    }
                    if (allowed)
                    {
                        *(sbyte*)((long)h + 32L) = 108;
                    }
                    break;
                // Orientation 114 needs a 1 at xpos + 1 on the same row, no 1 directly above, and
                // ypos of at least 1; on success it records move code 117.
                case (16):
                    if (*(int*)((long)h + 68L + (long)forward * 28L + (long)ypos * 4L) != 1)
                    {
                        allowed = false;
                    }
                    if (*(int*)((long)h + 68L + (long)xpos * 28L + (long)above * 4L) == 1)
                    {
                        allowed = false;
                    }
                    if (Module.ypos < 1)
                    {
                        allowed = false;
                    }
                    if (allowed)
                    {
                        *(sbyte*)((long)h + 32L) = 117;
                    }
                    break;
                // Orientation 108 is refused for direction 114 whatever the grid holds.
                case (10): {
                    allowed = false;
                    break;
                }
            }
            result = allowed;
        }
        else if(direction == 108)
        {
            // Mirror of the direction-114 block with back and forward swapped. Orientation 98
            // records code 108, orientation 108 records code 117 and orientation 116 records code
            // 114, while orientation 114 is refused.
            allowed = true;
            switch(orient - 98)
            {
                case 0:
                    if (*(int*)((long)h + 68L + (long)xpos * 28L + (long)below * 4L) != 1 && *(int*)((long)h + 68L + (long)xpos * 28L + (long)below * 4L) != 2)
                    {
                        allowed = false;
                    }
                    if (*(int*)((long)h + 68L + (long)back * 28L + (long)ypos * 4L) == 1)
                    {
                        allowed = false;
                    }
                    if (Module.xpos < 1)
                    {
                        allowed = false;
                    }
                    if (allowed)
                    {
                        *(sbyte*)((long)h + 32L) = 108;
                    }
                    break;
                case (10):
                    if (*(int*)((long)h + 68L + (long)back * 28L + (long)ypos * 4L) != 1)
                    {
                        allowed = false;
                    }
                    if (*(int*)((long)h + 68L + (long)xpos * 28L + (long)above * 4L) == 1)
                    {
                        allowed = false;
                    }
                    if (Module.ypos < 1)
                    {
                        allowed = false;
                    }
                    if (allowed)
                    {
                        *(sbyte*)((long)h + 32L) = 117;
                    }
                    break;
                case (18):
                    if (*(int*)((long)h + 68L + (long)xpos * 28L + (long)above * 4L) != 1)
                    {
                        allowed = false;
                    }
                    if (*(int*)((long)h + 68L + (long)forward * 28L + (long)ypos * 4L) == 1)
                    {
                        allowed = false;
                    }
                    if (Module.xpos > 10)
                    {
                        allowed = false;
                    }
                    if (allowed)
                    {
                        *(sbyte*)((long)h + 32L) = 114;
                    }
                    break;
                case (16): {
                    allowed = false;
                    break;
                }
            }
            result = allowed;
        }
        else
        {
            // Directions other than 114 and 108 are not checked against the grid and are reported
            // as allowed.
            result = true;
        }

        return result;
    }
    /// <summary>
    /// Returns the int at offset 28 of a Level, which Construct and Clear both reset to 0.
    /// </summary>
    public static int dc(Level* h)
    {
        return *(int*)((long)h + 28L);
    }

    /// <summary>
    /// Sets both g_bDone and g_bInput to true. With g_bInput true, ShouldFall can again report true
    /// when there is no support below.
    /// </summary>
    public static void resetVariables()
    {
        g_bDone = true;
        g_bInput = true;
    }

    /// <summary>
    /// Handles a key during the intro phase. Keystroke 71 turns on g_Glitch and then calls
    /// LoadImages, and keystroke 73 sets g_Dratenia. Every key, including those two, sets endphase.
    /// </summary>
    public static void intro_keyboard_handler(uint keystroke)
    {
        if (keystroke == 71)
        {
            g_Glitch = true;
            LoadImages();
        }
        if(keystroke == 73)
        {
          g_Dratenia = true;
        }
        endphase = true;
    }

    /// <summary>
    /// Routes a keystroke by the module's phase: 0 goes to the intro handler, 1 to the menu handler
    /// and 2 to the game handler. Only the menu handler's result is passed back, so phases 0 and 2,
    /// and any phase outside 0 to 2, return false.
    /// </summary>
    public static bool keyboard_handler(uint keystroke)
    {
        bool result = false;
        switch(phase)
        {
            case 0:
                intro_keyboard_handler(keystroke);
                break;
            case 1:
                result = menu_keyboard_handler(keystroke);
                break;
            case 2:
                game_keyboard_handler(keystroke);
                break;
        }
        return result;
    }

    /// <summary>
    /// Runs the clipped sprite's Destruct, then frees the object's own memory with delete only when
    /// bit 0 of flags is set. Flags 0 tears down the contents of an object whose memory is owned
    /// elsewhere, while flags 1 also releases the memory. The pointer is returned in both cases,
    /// and after flags 1 it no longer refers to live memory.
    /// </summary>
    public static unsafe void* Destroy(CClippedSprite* h, uint flags)
    {
        Destruct(h);
        if ((flags & 1u) != 0)
        {
            delete(h);
        }

        return h;
    }

    /// <summary>
    /// Same pattern for a CSoundManager: Destruct runs first, then delete when bit 0 of flags is
    /// set, and the pointer is returned in both cases.
    /// </summary>
    public static unsafe void* Destroy(CSoundManager* h, uint flags)
    {
        Destruct(h);
        if ((flags & 1u) != 0)
        {
            delete(h);
        }

        return h;
    }

    /// <summary>
    /// A CClippedSprite is torn down through the CBaseSprite Destruct by viewing it as its base
    /// type; nothing clipping-specific is released here.
    /// </summary>
    public static unsafe void Destruct(CClippedSprite* h)
    {
        Destruct((CBaseSprite*)h);
    }

    /// <summary>
    /// Adds the deltas to the velocity pair at offsets 12 and 16 and clamps each part to its own
    /// range: x between the ints at 40 and 44, y between those at 48 and 52. For example, x
    /// velocity 3, xdelta 4 and bounds -5 to 5 give 7, which is clamped to 5.
    /// </summary>
    public static void Accelerate(CObject* h, int xdelta, int ydelta)
    {
        *(int*)((long)h + 12L) = *(int*)((long)h + 12L) + xdelta;
        // The minimum is applied before the maximum, so if a minimum ever exceeded its maximum the
        // maximum would win.
        if (*(int*)((long)h + 12L) < *(int*)((long)h + 40L))
        {
            *(int*)((long)h + 12L) = *(int*)((long)h + 40L);
        }
        if (*(int*)((long)h + 12L) > *(int*)((long)h + 44L))
        {
            *(int*)((long)h + 12L) = *(int*)((long)h + 44L);
        }
        *(int*)((long)h + 16L) = *(int*)((long)h + 16L) + ydelta;
        if (*(int*)((long)h + 16L) < *(int*)((long)h + 48L))
        {
            *(int*)((long)h + 16L) = *(int*)((long)h + 48L);
        }
        if (*(int*)((long)h + 16L) > *(int*)((long)h + 52L))
        {
            *(int*)((long)h + 16L) = *(int*)((long)h + 52L);
        }
    }

    /// <summary>
    /// Stores the facing flag at offset 100 and sets the byte at offset 77 to 1 on every call, even
    /// when the facing does not change.
    /// </summary>
    public static void SetDirection(CObject* h, bool direction)
    {
        *(bool*)((long)h + 100L) = direction;
        *(sbyte*)((long)h + 77L) = 1;
    }

    /// <summary>
    /// Writes the frame counter at offset 56 with no range check; RollStep steps the same field for
    /// a SidePanel.
    /// </summary>
    public static void SetFrame(CObject* h, int frame)
    {
        *(int*)((long)h + 56L) = frame;
    }

    /// <summary>
    /// Uses the same frame field as the CObject version, but choosing frame 1 also plays sound 1
    /// through the shared SoundManager. The sound starts before the frame is stored, and each call
    /// with frame 1 plays it again.
    /// </summary>
    public static void SetFrame(Button* h, int frame)
    {
        if (frame == 1)
        {
            Play(SoundManager, 1, 0);
        }

        *(int*)((long)h + 56L) = frame;
    }

    /// <summary>
    /// Shifts the position pair at offsets 4 and 8 by the deltas, with no clamping and no wrapping.
    /// </summary>
    public static void Move(CObject* h, int xdelta, int ydelta)
    {
        *(int*)((long)h + 4L) = *(int*)((long)h + 4L) + xdelta;
        *(int*)((long)h + 8L) = *(int*)((long)h + 8L) + ydelta;
    }

    /// <summary>
    /// Slides a SidePanel one step. Direction 100 adds to y, 117 subtracts from y, 108 subtracts
    /// from x and 114 adds to x. Each step is 5 pixels except on frames 1 and 5, which take 4, so
    /// one step at each frame from 0 through 5 totals 5 + 4 + 5 + 5 + 5 + 4 = 28. Any other
    /// direction code leaves the panel where it is.
    /// </summary>
    public static void SlideStep(SidePanel* h, int frame, sbyte direction)
    {
        // Subtracting 100 maps direction codes 100, 108, 114 and 117 to cases 0, 8, 14 and 17.
        switch (direction - 100)
        {
        case 0:
            if (frame != 1 && frame != 5)
                *(int*)((long)h + 8L) = *(int*)((long)h + 8L) + 5;
            else
                *(int*)((long)h + 8L) += 4;
            break;
        case 8:
            if (frame != 1 && frame != 5)
                *(int*)((long)h + 4L) = *(int*)((long)h + 4L) - 5;
            else
                *(int*)((long)h + 4L) -= 4;
            break;
        case 14:
            if (frame != 1 && frame != 5)
                *(int*)((long)h + 4L) = *(int*)((long)h + 4L) + 5;
            else
                *(int*)((long)h + 4L) += 4;
            break;
        case 17:
            if (frame != 1 && frame != 5)
                *(int*)((long)h + 8L) = *(int*)((long)h + 8L) - 5;
            else
                *(int*)((long)h + 8L) -= 4;
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Rolls a SidePanel through block frames 0 to 3. It first moves the panel 9 or 10 pixels in x,
    /// forward when direction is true and backward otherwise, so the four frames together cover 9 +
    /// 10 + 9 + 10 = 38. It then applies a small x and y correction that depends on the frame and
    /// on the orientation byte at offset 104, and steps the frame counter at 56 up when rolling
    /// forward and down when rolling back.
    /// </summary>
    public static void RollStep(SidePanel* h, int blockFrame, bool direction)
    {
        if (direction)
        {
            switch (blockFrame)
            {
            case 0:
                Move((CObject*)h, 9, 0);
                break;
            case 1:
                Move((CObject*)h, 10, 0);
                break;
            case 2:
                Move((CObject*)h, 9, 0);
                break;
            case 3:
                Move((CObject*)h, 10, 0);
                break;
            }
        }
        else
        {
            switch (blockFrame)
            {
            case 0:
                Move((CObject*)h, -9, 0);
                break;
            case 1:
                Move((CObject*)h, -10, 0);
                break;
            case 2:
                Move((CObject*)h, -9, 0);
                break;
            case 3:
                Move((CObject*)h, -10, 0);
                break;
            }
        }
        // Forward and backward corrections are chosen separately for each case, so changing one
        // does not change its mirror. For example, orientation 98 at frame 0 corrects by (-1, -2)
        // forward, netting 9 - 1 = 8 in x, and by (1, -2) backward, netting -9 + 1 = -8. A
        // blockFrame outside 0 to 3 gets neither the main move nor a correction.
        switch (blockFrame)
        {
        case 0:
            // Orientation values 98, 108, 114 and 116 map to cases 0, 10, 16 and 18; any other
            // value skips the correction and leaves the frame counter unchanged.
            switch (*(sbyte*)((long)h + 104L) - 98)
            {
            case 0:
                if (direction)
                {
                    Move((CObject*)h, -1, -2);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) + 1;
                }
                else
                {
                    Move((CObject*)h, 1, -2);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) - 1;
                }
                break;
            case 10:
                if (direction)
                {
                    Move((CObject*)h, 7, 4);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) + 1;
                }
                else
                {
                    Move((CObject*)h, 7, 6);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) - 1;
                }
                break;
            case 16:
                if (direction)
                {
                    Move((CObject*)h, -7, 6);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) + 1;
                }
                else
                {
                    Move((CObject*)h, -6, 4);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) - 1;
                }
                break;
            case 18:
                if (direction)
                {
                    Move((CObject*)h, 1, 12);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) + 1;
                }
                else
                {
                    Move((CObject*)h, -1, 12);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) - 1;
                }
                break;
            }
            break;
        case 1:
            switch (*(sbyte*)((long)h + 104L) - 98)
            {
            case 0:
                if (direction)
                {
                    Move((CObject*)h, -7, -6);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) + 1;
                }
                else
                {
                    Move((CObject*)h, 3, -4);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) - 1;
                }
                break;
            case 10:
                if (direction)
                {
                    Move((CObject*)h, 1, -12);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) + 1;
                }
                else
                {
                    Move((CObject*)h, 5, 4);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) - 1;
                }
                break;
            case 16:
                if (direction)
                {
                    Move((CObject*)h, -1, 2);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) + 1;
                }
                else
                {
                    Move((CObject*)h, -5, -2);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) - 1;
                }
                break;
            case 18:
                if (direction)
                {
                    Move((CObject*)h, 6, -4);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) + 1;
                }
                else
                {
                    Move((CObject*)h, -3, 6);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) - 1;
                }
                break;
            }
            break;
        case 2:
            switch (*(sbyte*)((long)h + 104L) - 98)
            {
            case 0:
                if (direction)
                {
                    Move((CObject*)h, -5, -4);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) + 1;
                }
                else
                {
                    Move((CObject*)h, 5, -4);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) - 1;
                }
                break;
            case 10:
                if (direction)
                {
                    Move((CObject*)h, 3, -6);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) + 1;
                }
                else
                {
                    Move((CObject*)h, 3, 4);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) - 1;
                }
                break;
            case 16:
                if (direction)
                {
                    Move((CObject*)h, -3, 4);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) + 1;
                }
                else
                {
                    Move((CObject*)h, -4, -6);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) - 1;
                }
                break;
            case 18:
                if (direction)
                {
                    Move((CObject*)h, 5, 2);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) + 1;
                }
                else
                {
                    Move((CObject*)h, -5, 2);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) - 1;
                }
                break;
            }
            break;
        case 3:
            switch (*(sbyte*)((long)h + 104L) - 98)
            {
            case 0:
                if (direction)
                {
                    Move((CObject*)h, -3, -4);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) + 1;
                }
                else
                {
                    Move((CObject*)h, 7, -6);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) - 1;
                }
                break;
            case 10:
                if (direction)
                {
                    Move((CObject*)h, 5, -2);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) + 1;
                }
                else
                {
                    Move((CObject*)h, 1, 2);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) - 1;
                }
                break;
            case 16:
                if (direction)
                {
                    Move((CObject*)h, -5, 4);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) + 1;
                }
                else
                {
                    // Rolling backward from orientation 114 at frame 3 sets the frame counter to
                    // 15 instead of lowering it by one; no other case in RollStep assigns a fixed
                    // frame.
                    Move((CObject*)h, -1, -12);
                    *(int*)((long)h + 56L) = 15;
                }
                break;
            case 18:
                if (direction)
                {
                    Move((CObject*)h, 4, 6);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) + 1;
                }
                else
                {
                    Move((CObject*)h, -7, -4);
                    *(int*)((long)h + 56L) = *(int*)((long)h + 56L) - 1;
                }
                break;
            }
            break;
        }
    }

    /// <summary>
    /// Stores index at offset 44 only when it lies in the range 0 up to, but not including, the
    /// count at offset 0. An index out of range is ignored and the previous value stays.
    /// </summary>
    public static void em(CObjectManager* h, int index)
    {
        if (index >= 0 && index < *(int*)((long)h))
        {
            *(int*)((long)h + 44L) = index;
        }
    }

    /// <summary>
    /// Same check as em, but against the count at offset 8, storing at offset 48.
    /// </summary>
    public static void en(CObjectManager* h, int index)
    {
        if (index >= 0 && index < *(int*)((long)h + 8L))
        {
            *(int*)((long)h + 48L) = index;
        }
    }

    /// <summary>
    /// Checked against the count at offset 8 and stored at offset 52.
    /// </summary>
    public static void eo(CObjectManager* h, int index)
    {
        if (index >= 0 && index < *(int*)((long)h + 8L))
        {
            *(int*)((long)h + 52L) = index;
        }
    }

    /// <summary>
    /// Checked against the count at offset 0 and stored at offset 56.
    /// </summary>
    public static void ep(CObjectManager* h, int index)
    {
        if (index >= 0 && index < *(int*)((long)h))
        {
            *(int*)((long)h + 56L) = index;
        }
    }

    /// <summary>
    /// Checked against the count at offset 4 and stored at offset 60.
    /// </summary>
    public static void eq(CObjectManager* h, int index)
    {
        if (index >= 0 && index < *(int*)((long)h + 4L))
        {
            *(int*)((long)h + 60L) = index;
        }
    }

    /// <summary>
    /// Checked against the count at offset 4 and stored at offset 64.
    /// </summary>
    public static void er(CObjectManager* h, int index)
    {
        if (index >= 0 && index < *(int*)((long)h + 4L))
        {
            *(int*)((long)h + 64L) = index;
        }
    }

    /// <summary>
    /// Checked against the count at offset 4 and stored at offset 68. None of these setters writes
    /// offset 72.
    /// </summary>
    public static void es(CObjectManager* h, int index)
    {
        if (index >= 0 && index < *(int*)((long)h + 4L))
        {
            *(int*)((long)h + 68L) = index;
        }
    }

    /// <summary>
    /// Checked against the count at offset 0 and stored at offset 76.
    /// </summary>
    public static void et(CObjectManager* h, int index)
    {
        if (index >= 0 && index < *(int*)((long)h))
        {
            *(int*)((long)h + 76L) = index;
        }
    }

    /// <summary>
    /// Checked against the count at offset 0 and stored at offset 80.
    /// </summary>
    public static void eu(CObjectManager* h, int index)
    {
        if (index >= 0 && index < *(int*)((long)h))
        {
            *(int*)((long)h + 80L) = index;
        }
    }

    /// <summary>
    /// Checked against the count at offset 0 and stored at offset 84.
    /// </summary>
    public static void ev(CObjectManager* h, int index)
    {
        if (index >= 0 && index < *(int*)((long)h))
        {
            *(int*)((long)h + 84L) = index;
        }
    }

    /// <summary>
    /// Returns the straight-line distance between two points on a world that wraps in x every 1368
    /// units. An x gap above 684, half the width, is replaced by gap - 1368, which is negative but
    /// has the length of the shorter way round, and squaring removes the sign. For x1 1300, x2 100
    /// and equal y, the gap of 1200 becomes -168 and the result is 168. The y axis does not wrap,
    /// and the result is truncated to an int.
    /// </summary>
    public static int Distance(CObjectManager* h, int x1, int y1, int x2, int y2)
    {
        int result;

        int absX, absY;
        absX = abs(x1 - x2);
        absY = abs(y1 - y2);
        if (absX > 684)
        {
            absX -= 1368;
        }

        // The squares are computed in double, so large gaps cannot overflow int before the square
        // root is taken.
        result = (int)sqrt((double)absX * absX + (double)absY * absY);
        return result;
    }

    public static bool ff(CObjectManager* h)
    {
        bool result = false;
        return result;
    }

    /// <summary>
    /// Seeds on construction, so a new generator starts with its use counter at 0 and the C runtime
    /// generator seeded from the clock.
    /// </summary>
    [SpecialName]
    public static CRandom* Construct(CRandom* h)
    {
        Seed(h);
        return h;
    }

    /// <summary>
    /// Seeds the process-wide C runtime generator from timeGetTime and resets the use counter at
    /// offset 0. Because srand is global, reseeding here also changes what any other rand caller in
    /// the process sees.
    /// </summary>
    public static void Seed(CRandom* h)
    {
        srand(timeGetTime());
        *(int*)h = 0;
    }

    /// <summary>
    /// Returns a number from low to high inclusive. high must be at least low; when high - low + 1
    /// is 0 the modulus divides by zero.
    /// </summary>
    public static int Number(CRandom* h, int low, int high)
    {
        int result;

        *(int*)h = *(int*)h + 1;
        // The counter is raised before the check, so the reseed happens on the 1001st call after
        // the last seed, and that call already draws from the new seed.
        if (*(int*)h > 1000)
        {
            Seed(h);
        }
        int k;
        // For a range ending below 32767 a single rand result is used.
        if (high < 32767)
        {
            k = rand();
        }
        else
        {
            // Evaluated left to right, the first rand fills the high bits and the second the low
            // bits. When rand yields values up to 32767, the combined value spans 0 to 2^30 - 1
            // and stays non-negative, so the modulus below cannot go negative.
            k = rand() << 15 | rand();
        }
        // For low 1 and high 6, k % 6 lands in 0 to 5, and adding low gives 1 to 6.
        result = k % (high - low + 1) + low;

        return result;
    }

    /// <summary>
    /// Stops every sound slot by calling the per-index Stop for each index from 0 up to the count
    /// at offset 0. The whole call is skipped when the int at offset 520 is 0.
    /// </summary>
    public static void Stop(CSoundManager* h)
    {
        int i;

        if (*(int*)((long)h + 520L) == 0)
        {
            return;
        }

        for (i = 0; i < *(int*)h; i++)
        {
            Stop(h, i);
        }
    }

    /// <summary>
    /// Records the current timeGetTime reading, in milliseconds, at offset 4 as the mark Elapsed
    /// measures from.
    /// </summary>
    public static void Start(CTimer* h)
    {
        *(int*)((long)h + 4L) = (int)timeGetTime();
    }

    /// <summary>
    /// Milliseconds since the last Start. In the default unchecked context the 32-bit subtraction
    /// wraps, so a clock that rolled over between Start and now still gives the right small
    /// difference: a start of 4294967290, read as -6, and a current reading of 4 give 4 - (-6) =
    /// 10.
    /// </summary>
    public static int Elapsed(CTimer* h)
    {
        return (int)timeGetTime() - *(int*)((long)h + 4L);
    }

    /// <summary>
    /// Zeroes the three ints of a CViewPoint: the position at offset 8, the int at offset 0 that
    /// Follow moves at half speed, and the int at offset 4.
    /// </summary>
    [SpecialName]
    public static CViewPoint* Construct(CViewPoint* h)
    {
        *(int*)((long)h + 8L) = 0;
        *(int*)h = 0;
        *(int*)((long)h + 4L) = 0;
        return h;
    }

    /// <summary>
    /// Moves the view position at offset 8 toward x, by 4 units when it is more than 100 away and
    /// by 2 units when closer, while the int at offset 0 moves half as far in the same direction.
    /// Starting at 0 with x 250, one call gives 4 and 2. When the gap is odd the view overshoots:
    /// from 0 toward 3 it goes to 2, then 4, then back to 2, and keeps alternating around x.
    /// </summary>
    public static void Follow(CViewPoint* h, int x)
    {
        if (*(int*)((long)h + 8L) < x)
        {
            if (*(int*)((long)h + 8L) < x - 100)
            {
                *(int*)((long)h + 8L) = *(int*)((long)h + 8L) + 4;
                *(int*)h = *(int*)h + 2;
                return;
            }
            *(int*)((long)h + 8L) = *(int*)((long)h + 8L) + 2;
            *(int*)h = *(int*)h + 1;
            return;
        }
        if (*(int*)((long)h + 8L) > x)
        {
            if (*(int*)((long)h + 8L) > x + 100)
            {
                *(int*)((long)h + 8L) = *(int*)((long)h + 8L) - 4;
                *(int*)h = *(int*)h - 2;
                return;
            }
            *(int*)((long)h + 8L) = *(int*)((long)h + 8L) - 2;
            *(int*)h = *(int*)h - 1;
        }
    }

    /// <summary>
    /// Converts a world x into a screen x relative to the view position at offset 8. The gap goes
    /// the shorter way around the 1368-wide world, and the view position itself lands at screen x
    /// 320. For view 100 and x 1300, the gap of 1200 exceeds 684 and becomes -168, giving screen x
    /// 152. An x equal to the view gives 320.
    /// </summary>
    public static int ScreenX(CViewPoint* h, int x)
    {
        int result;

        result = x - *(int*)((long)h + 8L);
        if (result > 684)
        {
            result = result - 1368;
        }
        if (result < -684)
        {
            result += 1368;
        }
        result += 320;
        return result;
    }

    /// <summary>
    /// Brings x into the range 0 to 1367 by adding or subtracting 1368 as many times as needed, one
    /// width per pass: -5 becomes 1363 and 1400 becomes 32.
    /// </summary>
    public static void Normalize(CViewPoint* h, int* x)
    {
        while (*x < 0)
        {
            *x = *x + 1368;
        }
        while (*x >= 1368)
        {
            *x = *x - 1368;
        }
    }
}
