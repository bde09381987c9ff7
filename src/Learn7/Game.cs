/*
 * Runs a full-screen DirectDraw and DirectSound game with three phases: an intro picture, a
 * three-button menu and a 12-by-7 grid level. All of its state lives in the static fields below.
 * WinMain builds the level, the player and the buttons, sets up DirectDraw, loads the sprite
 * sheets and two wave files, then loops. Pending window messages are dispatched first, and while
 * the application is active each idle pass calls ProcessFrame. ProcessFrame advances the game
 * logic on timer ticks and ends with ComposeFrame, which draws the current phase into the back
 * buffer and flips it. The menu and game key handlers change phase only by setting endphase, which
 * ProcessFrame then acts on. Native objects are read at raw byte offsets, so their layouts must
 * stay in step with the offsets used here.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal unsafe partial class Module
{
    /// <summary>
    /// Selects what ComposeFrame draws: 0 is the intro picture, 1 the menu buttons and 2 the level
    /// grid. ProcessFrame moves phase 1 to 2 and any other phase to 1.
    /// </summary>
    public static int phase;
    /// <summary>
    /// Set by the key handlers or by finishing the last level; ProcessFrame acts on it once and
    /// clears it.
    /// </summary>
    public static bool endphase;
    /// <summary>
    /// While false, ProcessFrame keeps stepping the current roll or slide; while true, it checks
    /// whether a new move or a fall should start.
    /// </summary>
    public static bool g_bDone;
    /// <summary>
    /// Left and right keys are acted on only while this is true; it is cleared when a move is
    /// accepted or a fall starts.
    /// </summary>
    public static bool g_bInput;
    public static bool g_Glitch;
    public static bool g_Dratenia;
    public static bool g_superGlitch;
    /// <summary>
    /// The player's grid column and row, updated when a move's animation ends; the pixel position
    /// is 92 + 38 * xpos and 107 + 38 * ypos.
    /// </summary>
    public static int xpos;
    public static int ypos;
    public static CSoundManager* SoundManager;
    public static bool ActiveApp;
    public static IDirectDraw* lpDirectDrawObject;
    public static IDirectDrawSurface* lpPrimary;
    public static IDirectDrawSurface* lpSecondary;
    public static CTimer* Timer;
    public static Level* CurrentLevel;
    public static SidePanel* Player;
    /// <summary>
    /// Room for three 8-byte pointers, one per menu button, filled in WinMain before LoadImages
    /// writes each button's sprite.
    /// </summary>
    public static Button** Buttons = (Button**)@new(24);
    /// <summary>
    /// Six zeroed sprite slots, so the null checks in LoadImages and on window destruction can tell
    /// which slots were built.
    /// </summary>
    public static CClippedSprite** g_pSprite = (CClippedSprite**)memset(@new(48), 0, 48);
    public static int levelSet;
    /// <summary>
    /// Index 0 to 2 of the highlighted menu button; Enter on 0 or 1 copies it into levelSet.
    /// </summary>
    public static int menuItem;
    /// <summary>
    /// Counts the animation steps done for the current move; a roll ends after 4 steps and a slide
    /// after 8.
    /// </summary>
    public static int blockFrame;

    /// <summary>
    /// Loads a bitmap file with LoadImageA and the load-from-file flag, and keeps the handle in the
    /// first pointer of h; a null handle means failure.
    /// </summary>
    public static bool Load(CBmpFileReader2* h, sbyte* filename)
    {
        *(void**)h = LoadImageA(null, filename, 0, 0, 0, 16);
        return *(void**)h != null;
    }

    /// <summary>
    /// Copies a sourceWidth by sourceHeight area at (x, y) of the loaded bitmap, stretched to width
    /// by height, to the surface's top-left through GDI. Returns 1 on success, or 0 when the
    /// surface gives no device context.
    /// </summary>
    public static int Draw(CBmpFileReader2* image, IDirectDrawSurface* surface, int width, int height, int sourceWidth, int sourceHeight, int x, int y)
    {
        HDC__* hdc;
        var hdcImage = CreateCompatibleDC(null);
        SelectObject(hdcImage, *(void**)image);
        if (surface->lpVtbl->GetDC(surface, &hdc) != 0)
        {
            // The memory DC is deleted on this path too, so a failed GetDC does not leak it.
            DeleteDC(hdcImage);
            return 0;
        }

        // 13369376 is SRCCOPY, a plain pixel copy.
        StretchBlt(hdc, 0, 0, width, height, hdcImage, x, y, sourceWidth, sourceHeight, 13369376);
        // A surface's DC must be released before DirectDraw can blit to that surface or flip it
        // again.
        surface->lpVtbl->ReleaseDC(surface, hdc);
        DeleteDC(hdcImage);
        return 1;
    }

    /// <summary>
    /// Allocates an array of frames surface pointers at offset 0 and stores the frame count, width
    /// and height at offsets 8, 12 and 16. It then creates one offscreen surface of width by height
    /// for each frame. Each surface gets a source color key whose low and high bounds are both 0,
    /// so pixels of color 0 are skipped by blits that use the color key, as Draw does.
    /// </summary>
    [SpecialName]
    public static CBaseSprite* Construct(CBaseSprite* h, int frames, int width, int height)
    {
        _DDSURFACEDESC ddsd;
        _DDCOLORKEY ddck;
        *(IDirectDrawSurface***)h = (IDirectDrawSurface**)@new((uint)(frames * sizeof(void*)));
        *(int*)((long)h + 8L) = frames;
        *(int*)((long)h + 12L) = width;
        *(int*)((long)h + 16L) = height;
        ddck.dwColorSpaceLowValue = 0;
        ddck.dwColorSpaceHighValue = 0;
        for (var i = 0; i < frames; i++)
        {
            var surface = *(IDirectDrawSurface***)h + i;
            memset(&ddsd, 0, (uint)sizeof(_DDSURFACEDESC));
            ddsd.dwSize = (uint)sizeof(_DDSURFACEDESC);
            ddsd.dwFlags = 7;
            ddsd.ddsCaps.dwCaps = 64;
            ddsd.dwWidth = (uint)width;
            ddsd.dwHeight = (uint)height;
            lpDirectDrawObject->lpVtbl->CreateSurface(lpDirectDrawObject, &ddsd, surface, null);
            (*surface)->lpVtbl->SetColorKey(*surface, 8, &ddck);
        }

        return h;
    }

    /// <summary>
    /// Releases each frame surface and frees the pointer array; the memory of the sprite itself
    /// stays with the caller.
    /// </summary>
    public static void Destruct(CBaseSprite* h)
    {
        var surfaces = *(IDirectDrawSurface***)h;
        for (var i = 0; i < *(int*)((long)h + 8L); i++)
        {
            surfaces[i]->lpVtbl->Release(surfaces[i]);
        }

        delete(surfaces);
    }

    /// <summary>
    /// Passes this frame's surface, Width(h), Height(h) and the source point (x, y) to a
    /// six-argument Draw, and reports whether that call returned nonzero.
    /// </summary>
    public static bool Load(CBaseSprite* h, int frame, CBmpFileReader2* image, int x, int y)
    {
        return Draw(image, (*(IDirectDrawSurface***)h)[frame], Width(h), Height(h), x, y) != 0;
    }

    public static void Draw(CBaseSprite* h, int frame, int x, int y, IDirectDrawSurface* destination)
    {
        // Wraps any frame index into 0..count-1. With 16 frames, -1 gives (-1 % 16 + 16) % 16 = 15
        // and 17 gives 1.
        frame = (frame % FrameCount(h) + FrameCount(h)) % FrameCount(h);
        // Flag 17 makes BltFast honour the source color key and wait until the blitter is free.
        destination->lpVtbl->BltFast(destination, (uint)x, (uint)y, (*(IDirectDrawSurface***)h)[frame], null, 17);
    }

    [SpecialName]
    public static CObject* Construct(CObject* h, int x, int y, CClippedSprite* sprite)
    {
        // Zeroing the whole object first leaves the frame at offset 56 at 0. The sprite may be
        // null here; LoadImages fills it in later.
        memset(h, 0, (uint)sizeof(CObject));
        *(int*)((long)h + 4L) = x;
        *(int*)((long)h + 8L) = y;
        *(CClippedSprite**)((long)h + 24L) = sprite;
        return h;
    }

    public static void Draw(CObject* h, IDirectDrawSurface* destination)
    {
        // Draws the frame stored at offset 56 of the object's sprite at the object's position, x
        // from offset 4 and y from offset 8.
        Draw((CBaseSprite*)*(CClippedSprite**)((long)h + 24L), *(int*)((long)h + 56L), *(int*)((long)h + 4L), *(int*)((long)h + 8L), destination);
    }

    [SpecialName]
    public static CSoundManager* Construct(CSoundManager* h, HWND__* hwnd)
    {
        // Layout: the buffer count is at offset 0, the DirectSound object at 8 and the buffer
        // pointers from 16 on. The flag at 520 is 1 only when both creating DirectSound and
        // setting its cooperative level succeed, and Load, Play and Stop do nothing while it is 0.
        var directSound = (IDirectSound**)((long)h + 8L);
        *(int*)h = 0;
        *directSound = null;
        *(int*)((long)h + 520L) = DirectSoundCreate(null, directSound, null) == 0 && (*directSound)->lpVtbl->SetCooperativeLevel(*directSound, hwnd, 1) == 0 ? 1 : 0;
        return h;
    }

    /// <summary>
    /// Releases the loaded buffers before the DirectSound object that created them; the object is
    /// released only if creating it gave one.
    /// </summary>
    public static void Destruct(CSoundManager* h)
    {
        for (var i = 0; i < *(int*)h; i++)
        {
            var buffer = *(IDirectSoundBuffer**)((long)h + 16L + (long)i * 8L);
            buffer->lpVtbl->Release(buffer);
        }

        var directSound = *(IDirectSound**)((long)h + 8L);
        if (directSound != null)
        {
            directSound->lpVtbl->Release(directSound);
        }
    }

    /// <summary>
    /// Reads a wave file through the multimedia I/O calls and copies its samples into a new static
    /// DirectSound buffer at index count. Every failure before the buffer is made closes the file
    /// and returns false with the count unchanged, so sound indices follow the order of successful
    /// loads.
    /// </summary>
    public static bool Load(CSoundManager* h, sbyte* filename)
    {
        _MMCKINFO parent, child;
        tWAVEFORMATEX format;
        _DSBUFFERDESC desc;
        void* locked;
        uint lockedBytes;

        if (*(int*)((long)h + 520L) == 0)
        {
            return false;
        }

        var hmmio = mmioOpenA(filename, null, 65536);
        if (hmmio == null)
        {
            return false;
        }

        parent.fccType = 1163280727;
        child.ckid = 544501094;
        // Only 16 bytes of format are read below, so this zeroing keeps the remaining fields, such
        // as cbSize, at 0.
        memset(&format, 0, (uint)sizeof(tWAVEFORMATEX));
        // Descends into the file's RIFF form of the type set above, then into the child chunk
        // named by child.ckid, and requires exactly 16 bytes to be read from it.
        if (mmioDescend(hmmio, &parent, null, 32) != 0 || mmioDescend(hmmio, &child, &parent, 16) != 0 || mmioRead(hmmio, (sbyte*)&format, 16) != 16)
        {
            mmioClose(hmmio, 0);
            return false;
        }

        // Ascending out of the first child chunk is needed before the next search, so that the
        // search starts after that chunk.
        mmioAscend(hmmio, &child, 0);
        child.ckid = 1635017060;
        if (mmioDescend(hmmio, &child, &parent, 16) != 0)
        {
            mmioClose(hmmio, 0);
            return false;
        }

        // mmioDescend set cksize to the size of the chunk just found, and that size becomes the
        // size of the sound buffer.
        var data = @new(child.cksize);
        mmioRead(hmmio, (sbyte*)data, (int)child.cksize);
        mmioClose(hmmio, 0);
        memset(&desc, 0, (uint)sizeof(_DSBUFFERDESC));
        desc.dwSize = (uint)sizeof(_DSBUFFERDESC);
        desc.dwFlags = 2;
        desc.dwBufferBytes = child.cksize;
        desc.lpwfxFormat = &format;
        var directSound = *(IDirectSound**)((long)h + 8L);
        // The new buffer goes into the slot at index count; the count rises only after the samples
        // are copied in.
        var buffer = (IDirectSoundBuffer**)((long)h + 16L + (long)*(int*)h * 8L);
        directSound->lpVtbl->CreateSoundBuffer(directSound, &desc, buffer, null);
        (*buffer)->lpVtbl->Lock(*buffer, 0, child.cksize, &locked, &lockedBytes, null, null, 0);
        // Copies lockedBytes, the amount Lock granted, rather than cksize.
        memcpy(locked, data, lockedBytes);
        (*buffer)->lpVtbl->Unlock(*buffer, locked, lockedBytes, null, 0);
        delete(data);
        *(int*)h = *(int*)h + 1;
        return true;
    }

    /// <summary>
    /// Does nothing when sound is unavailable or the index is outside 0..count-1. Otherwise it
    /// rewinds to the start and plays once, or repeatedly when looping is nonzero.
    /// </summary>
    public static void Play(CSoundManager* h, int index, int looping)
    {
        if (*(int*)((long)h + 520L) == 0 || index < 0 || index >= *(int*)h)
        {
            return;
        }

        var buffer = *(IDirectSoundBuffer**)((long)h + 16L + (long)index * 8L);
        buffer->lpVtbl->SetCurrentPosition(buffer, 0);
        buffer->lpVtbl->Play(buffer, 0, 0, looping != 0 ? 1u : 0u);
    }

    /// <summary>
    /// Uses the same checks as Play; rewinding after the stop means the next Play starts from the
    /// beginning.
    /// </summary>
    public static void Stop(CSoundManager* h, int index)
    {
        if (*(int*)((long)h + 520L) == 0 || index < 0 || index >= *(int*)h)
        {
            return;
        }

        var buffer = *(IDirectSoundBuffer**)((long)h + 16L + (long)index * 8L);
        buffer->lpVtbl->Stop(buffer);
        buffer->lpVtbl->SetCurrentPosition(buffer, 0);
    }

    public static int Main()
    {
        return WinMain(null, null, null, 1);
    }

    public static int WinMain(HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, sbyte* lpCmdLine, int nCmdShow)
    {
        tagMSG msg;
        HWND__* hwnd;

        fixed (byte* name = "Learn7"u8)
        {
            hwnd = CreateDefaultWindow((sbyte*)name, hInstance);
        }

        ShowWindow(hwnd, nCmdShow);
        UpdateWindow(hwnd);
        SetFocus(hwnd);
        ShowCursor(0);
        // The timer must exist before Start(Timer) below and before ProcessFrame reads it.
        Timer = (CTimer*)@new((uint)sizeof(CTimer));
        CurrentLevel = Construct((Level*)@new((uint)sizeof(Level)));
        // The player and the buttons are created before LoadImages, which writes their sprite
        // pointers at offset 24. The buttons sit at x 220 and y 160, 220 and 280.
        Player = (SidePanel*)Construct((CObject*)@new((uint)sizeof(SidePanel)), 0, 0, null);
        for (var b = 0; b < 3; b++)
        {
            Buttons[b] = (Button*)Construct((CObject*)@new((uint)sizeof(Button)), 220, 160 + 60 * b, null);
        }

        // Destroying the window on failure runs the WM_DESTROY cleanup in WindowProc before
        // WinMain returns 0.
        if (!InitDirectDraw(hwnd) || !LoadImages())
        {
            DestroyWindow(hwnd);
            return 0;
        }

        // Sound is set up after graphics, and its failure does not stop the game: the manager's
        // flag stays 0 and every Play and Stop does nothing.
        SoundManager = Construct((CSoundManager*)@new((uint)sizeof(CSoundManager)), hwnd);
        LoadSounds();
        Start(Timer);
        phase = 0;
        endphase = false;
        while (true)
        {
            // Flag 0 only peeks at the queue. GetMessageA then removes the message and returns 0
            // for WM_QUIT, whose wParam (0 from PostQuitMessage) becomes the exit code.
            if (PeekMessageA(&msg, null, 0, 0, 0) != 0)
            {
                if (GetMessageA(&msg, null, 0, 0) == 0)
                {
                    return (int)msg.wParam;
                }

                TranslateMessage(&msg);
                DispatchMessageA(&msg);
            }
            else if (ActiveApp)
            {
                ProcessFrame();
            }
            else
            {
                // While the application is inactive, WaitMessage blocks instead of spinning, so no
                // frames are processed until a message arrives.
                WaitMessage();
            }
        }
    }

    /// <summary>
    /// Registers a window class called name that uses WindowProc, then creates a topmost popup
    /// window of that class whose size is GetSystemMetrics 0 by 1, the full screen width and
    /// height.
    /// </summary>
    public static HWND__* CreateDefaultWindow(sbyte* name, HINSTANCE__* hInstance)
    {
        tagWNDCLASSA wc = default;
        wc.lpfnWndProc = &WindowProc;
        wc.hInstance = hInstance;
        wc.hIcon = LoadIconA(null, (sbyte*)32512);
        wc.hCursor = LoadCursorA(null, (sbyte*)32512);
        wc.lpszClassName = name;
        RegisterClassA(&wc);
        return CreateWindowExA(8, name, name, 2147483648, 0, 0, GetSystemMetrics(0), GetSystemMetrics(1), null, null, hInstance, null);
    }

    /// <summary>
    /// Handles WM_ACTIVATEAPP (28), WM_KEYDOWN (256) and WM_DESTROY (2), and passes everything else
    /// to DefWindowProcA. On destroy it frees the six sprites, the primary surface, the DirectDraw
    /// object and the sound manager, nulling each so that a later pass skips it. It then shows the
    /// cursor again and posts the quit message that ends the WinMain loop.
    /// </summary>
    [UnmanagedCallersOnly]
    public static int WindowProc(HWND__* hwnd, uint message, uint wParam, int lParam)
    {
        switch (message)
        {
            case 28:
                // ActiveApp decides in WinMain whether idle passes run ProcessFrame or wait for a
                // message.
                ActiveApp = wParam != 0;
                break;
            case 256:
                // A true result closes the window, which leads to the WM_DESTROY case below.
                if (keyboard_handler(wParam))
                {
                    DestroyWindow(hwnd);
                }
                break;
            case 2:
                for (var i = 0; i < 6; i++)
                {
                    if (g_pSprite[i] != null)
                    {
                        Destroy(g_pSprite[i], 1);
                        g_pSprite[i] = null;
                    }
                }

                if (lpDirectDrawObject != null)
                {
                    // The primary surface is released before the DirectDraw object that created
                    // it.
                    if (lpPrimary != null)
                    {
                        lpPrimary->lpVtbl->Release(lpPrimary);
                        lpPrimary = null;
                    }

                    lpDirectDrawObject->lpVtbl->Release(lpDirectDrawObject);
                    lpDirectDrawObject = null;
                }

                if (SoundManager != null)
                {
                    Destroy(SoundManager, 1);
                    SoundManager = null;
                }

                ShowCursor(1);
                PostQuitMessage(0);
                break;
            default:
                return DefWindowProcA(hwnd, message, wParam, lParam);
        }

        return 0;
    }

    /// <summary>
    /// Creates DirectDraw, takes exclusive full-screen control (flags 17) and sets 640 by 480 at 16
    /// bits per pixel. It then creates a flippable primary surface with one back buffer, and stores
    /// that back buffer in lpSecondary, where every frame is drawn.
    /// </summary>
    public static bool InitDirectDraw(HWND__* hwnd)
    {
        _DDSURFACEDESC ddsd;
        _DDSCAPS ddscaps;
        IDirectDraw* directDraw;
        IDirectDrawSurface* surface;

        if (DirectDrawCreate(null, &directDraw, null) != 0)
        {
            return false;
        }

        // Stored before the later checks, so the WM_DESTROY cleanup still releases it when a later
        // step fails.
        lpDirectDrawObject = directDraw;
        if (directDraw->lpVtbl->SetCooperativeLevel(directDraw, hwnd, 17) != 0 || directDraw->lpVtbl->SetDisplayMode(directDraw, 640, 480, 16) != 0)
        {
            return false;
        }

        memset(&ddsd, 0, (uint)sizeof(_DDSURFACEDESC));
        ddsd.dwSize = (uint)sizeof(_DDSURFACEDESC);
        ddsd.dwFlags = 33;
        ddsd.ddsCaps.dwCaps = 536;
        ddsd.dwBackBufferCount = 1;
        if (directDraw->lpVtbl->CreateSurface(directDraw, &ddsd, &surface, null) != 0)
        {
            return false;
        }

        lpPrimary = surface;
        // Caps 4 asks for the back buffer; surface is reused as the out parameter because
        // lpPrimary already holds the primary.
        ddscaps.dwCaps = 4;
        if (surface->lpVtbl->GetAttachedSurface(surface, &ddscaps, &surface) != 0)
        {
            return false;
        }

        lpSecondary = surface;
        return true;
    }

    /// <summary>
    /// Rebuilds all six sprites from two bitmaps and frees any existing ones first, so it can run
    /// again; the first sheet is glitch.bmp when g_Glitch is set. Slot 0 holds 16 frames of 38 by
    /// 38 taken along y 0. Slot 1 holds 3 frames of 38 by 38 at y 38. Slots 2 to 4 each hold two
    /// 200 by 40 frames at x 0 and 200, at y 76, 116 and 156. Slot 5 holds the 640 by 480 intro
    /// picture. Returns false when either bitmap fails to load.
    /// </summary>
    public static bool LoadImages()
    {
        CBmpFileReader2 image;

        for (var i = 0; i < 6; i++)
        {
            if (g_pSprite[i] != null)
            {
                Destroy(g_pSprite[i], 1);
                g_pSprite[i] = null;
            }
        }

        fixed (byte* sprites = "images\\sprites.bmp"u8, glitch = "images\\glitch.bmp"u8, intro = "images\\intro.bmp"u8)
        {
            Construct(&image);
            if (!Load(&image, (sbyte*)(g_Glitch ? glitch : sprites)))
            {
                return false;
            }

            g_pSprite[0] = (CClippedSprite*)Construct((CBaseSprite*)@new((uint)sizeof(CClippedSprite)), 16, 38, 38);
            for (var i = 0; i < 16; i++)
            {
                Load((CBaseSprite*)g_pSprite[0], i, &image, 38 * i, 0);
            }

            g_pSprite[1] = (CClippedSprite*)Construct((CBaseSprite*)@new((uint)sizeof(CClippedSprite)), 3, 38, 38);
            for (var i = 0; i < 3; i++)
            {
                Load((CBaseSprite*)g_pSprite[1], i, &image, 38 * i, 38);
            }

            // Each button also gets its sprite at offset 24, which Draw for objects reads, and the
            // player gets slot 0 after the loop.
            for (var b = 0; b < 3; b++)
            {
                g_pSprite[2 + b] = (CClippedSprite*)Construct((CBaseSprite*)@new((uint)sizeof(CClippedSprite)), 2, 200, 40);
                for (var f = 0; f < 2; f++)
                {
                    Load((CBaseSprite*)g_pSprite[2 + b], f, &image, 200 * f, 76 + 40 * b);
                }

                *(CClippedSprite**)((long)Buttons[b] + 24L) = g_pSprite[2 + b];
            }

            *(CClippedSprite**)((long)Player + 24L) = g_pSprite[0];
            // The reader is destructed and constructed again before it is reused for the intro
            // bitmap.
            Destruct(&image);
            Construct(&image);
            if (!Load(&image, (sbyte*)intro))
            {
                return false;
            }

            g_pSprite[5] = (CClippedSprite*)Construct((CBaseSprite*)@new((uint)sizeof(CClippedSprite)), 1, 640, 480);
            Load((CBaseSprite*)g_pSprite[5], 0, &image, 0, 0);
            Destruct(&image);
        }

        return true;
    }

    /// <summary>
    /// Load appends in call order, so roll.wav is index 0 and button.wav index 1 when both load,
    /// and ProcessFrame plays index 0. The results are ignored, and a failed first load moves
    /// button.wav down to index 0.
    /// </summary>
    public static void LoadSounds()
    {
        fixed (byte* roll = "sounds\\roll.wav"u8, button = "sounds\\button.wav"u8)
        {
            Load(SoundManager, (sbyte*)roll);
            Load(SoundManager, (sbyte*)button);
        }
    }

    public static void ComposeFrame()
    {
        _DDBLTFX fx;

        memset(&fx, 0, (uint)sizeof(_DDBLTFX));
        fx.dwSize = (uint)sizeof(_DDBLTFX);
        // With fx zeroed, the color fill writes fill color 0 over the whole back buffer, so
        // nothing from the last frame stays.
        lpSecondary->lpVtbl->Blt(lpSecondary, null, null, null, 16778240, &fx);
        switch (phase)
        {
            case 0:
                Draw((CBaseSprite*)g_pSprite[5], 0, 0, 0, lpSecondary);
                break;
            case 1:
                for (var b = 0; b < 3; b++)
                {
                    Draw((CObject*)Buttons[b], lpSecondary);
                }
                break;
            case 2:
                for (var x = 0; x < 12; x++)
                {
                    for (var y = 0; y < 7; y++)
                    {
                        // The grid at offset 68 holds 12 columns of 7 ints, 28 bytes per column,
                        // so cell (2, 3) is at 68 + 56 + 12 = 136. Values 1 to 3 draw frames 0 to
                        // 2 of sprite 1; other values draw nothing.
                        var cell = *(int*)((long)CurrentLevel + 68L + (long)x * 28L + (long)y * 4L);
                        if (cell >= 1 && cell <= 3)
                        {
                            // Column 0 lands at x 92 and column 11 at 510; row 0 lands at y 107
                            // and row 6 at 335.
                            Draw((CBaseSprite*)g_pSprite[1], cell - 1, 92 + 38 * x, 107 + 38 * y, lpSecondary);
                        }
                    }
                }

                Draw((CObject*)Player, lpSecondary);
                break;
        }

        // Flip shows the back buffer, and flag 1 waits until the flip can be done.
        lpPrimary->lpVtbl->Flip(lpPrimary, null, 1);
    }

    /// <summary>
    /// Called on each idle pass while the application is active. In phase 2 the game logic advances
    /// only when Elapsed(Timer) reaches 40, and the timer restarts on each such tick. Pending phase
    /// changes are then applied, and every call ends by drawing a frame.
    /// </summary>
    public static void ProcessFrame()
    {
        if (phase == 2 && Elapsed(Timer) >= 40)
        {
            Start(Timer);
            // The byte at Level offset 32 holds the move code; 'r' (114) and 'l' (108) are rolls
            // of 4 steps, and any other code is a slide of 8 steps.
            var move = *(sbyte*)((long)CurrentLevel + 32L);
            var roll = move == 114 || move == 108;
            if (!g_bDone)
            {
                if (roll)
                {
                    RollStep(Player, blockFrame, *(bool*)((long)Player + 100L));
                }
                else
                {
                    SlideStep(Player, blockFrame, move);
                }

                blockFrame++;
                if (blockFrame == (roll ? 4 : 8))
                {
                    // The column changes by +1 for 'r' and -1 for 'l'; the row changes by +1 for
                    // 'd' (100) and -1 for 'u' (117).
                    xpos += move == 114 ? 1 : move == 108 ? -1 : 0;
                    ypos += move == 100 ? 1 : move == 117 ? -1 : 0;
                    *(int*)((long)Player + 56L) = *(int*)((long)Player + 56L) & 15;
                    *(int*)((long)Player + 4L) = 92 + 38 * xpos;
                    *(int*)((long)Player + 8L) = 107 + 38 * ypos;
                    // By now the frame at offset 56 has been masked to 0..15, so 18 becomes 2, and
                    // the pixel position has been recomputed from the grid. The move is then
                    // cleared.
                    SetMove(CurrentLevel, false, move);
                    resetVariables();
                    // The level ends when the player passes the left or right edge, goes below row
                    // 6 or lands on a cell of value 3. The bounds are tested first, so the grid is
                    // not read for a column outside 0..11.
                    if (xpos < 0 || xpos > 11 || ypos > 6 || *(int*)((long)CurrentLevel + 68L + (long)xpos * 28L + (long)ypos * 4L) == 3)
                    {
                        // Starts level (offset 52 value) + 1 while the value at offset 52 is below
                        // the one at 48; otherwise endphase returns to the menu.
                        if (*(int*)((long)CurrentLevel + 52L) < *(int*)((long)CurrentLevel + 48L))
                        {
                            StartLevel(*(int*)((long)CurrentLevel + 52L) + 1);
                        }
                        else
                        {
                            endphase = true;
                        }
                    }
                }
            }
            else if (*(bool*)((long)CurrentLevel + 33L) || ShouldFall(CurrentLevel))
            {
                // A new motion starts when the flag at Level offset 33 is set or ShouldFall
                // agrees. With the flag set, sound 0 plays; otherwise the move becomes a fall,
                // 'd'. In both cases the animation restarts, input stays locked and the facing is
                // set by whether the move byte is 'r'.
                if (*(bool*)((long)CurrentLevel + 33L))
                {
                    Play(SoundManager, 0, 0);
                }
                else
                {
                    SetMove(CurrentLevel, true, 100);
                }

                g_bDone = false;
                g_bInput = false;
                blockFrame = 0;
                SetDirection((CObject*)Player, *(sbyte*)((long)CurrentLevel + 32L) == 114);
            }
        }

        if (endphase)
        {
            Stop(SoundManager);
            endphase = false;
            // Phase 1 becomes 2, while 0 and 2 become 1, so the order runs intro, menu, game,
            // menu.
            phase = phase == 1 ? 2 : 1;
            if (phase == 1)
            {
                for (var b = 0; b < 3; b++)
                {
                    // Frame 1 highlights the button at menuItem, and the others show frame 0.
                    SetFrame((CObject*)Buttons[b], b == menuItem ? 1 : 0);
                }
            }
            else
            {
                // g_Dratenia is copied into g_superGlitch each time a game starts.
                g_superGlitch = g_Dratenia;
                StartLevel(1);
            }
        }

        ComposeFrame();
    }

    /// <summary>
    /// Loads level number of the current levelSet and places the player at the start cell stored at
    /// Level offsets 56 and 60. The player's frame becomes 0 and the byte at Player offset 104
    /// becomes 'b' (98).
    /// </summary>
    public static void StartLevel(int number)
    {
        SetLevel(CurrentLevel, number, levelSet);
        xpos = *(int*)((long)CurrentLevel + 56L);
        ypos = *(int*)((long)CurrentLevel + 60L);
        *(int*)((long)Player + 4L) = 92 + 38 * xpos;
        *(int*)((long)Player + 8L) = 107 + 38 * ypos;
        SetFrame((CObject*)Player, 0);
        *(sbyte*)((long)Player + 104L) = 98;
        resetVariables();
    }

    /// <summary>
    /// Up (38) and Down (40) move the highlight by one and stop at 0 and 2 instead of wrapping.
    /// Enter (13) on button 2 and Escape (27) return true. Enter on button 0 or 1 stores that
    /// button in levelSet and sets endphase. Every other key returns false.
    /// </summary>
    public static bool menu_keyboard_handler(uint keystroke)
    {
        switch (keystroke)
        {
            case 38:
            case 40:
                var item = keystroke == 38 ? menuItem - 1 : menuItem + 1;
                if (item >= 0 && item < 3)
                {
                    SetFrame(Buttons[menuItem], 0);
                    menuItem = item;
                    SetFrame(Buttons[menuItem], 1);
                }
                break;
            case 13:
                if (menuItem == 2)
                {
                    return true;
                }

                levelSet = menuItem;
                endphase = true;
                break;
            case 27:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Escape (27) sets endphase, which returns to the menu. Left (37) and Right (39) count only
    /// while g_bInput is set. The move is set tentatively, and if CheckMove accepts it, input locks
    /// and the move is left for ProcessFrame to animate.
    /// </summary>
    public static void game_keyboard_handler(uint keystroke)
    {
        if (keystroke == 27)
        {
            endphase = true;
        }

        if ((keystroke == 39 || keystroke == 37) && g_bInput)
        {
            var key = (sbyte)(keystroke == 39 ? 114 : 108);
            var ahead = keystroke == 39 ? xpos + 1 : xpos - 1;
            var orientation = Orientation(Player);
            SetMove(CurrentLevel, true, key);
            if (CheckMove(CurrentLevel, key, orientation))
            {
                g_bInput = false;
                return;
            }

            // A refused move is cleared, and the byte at Player offset 104 may change instead.
            SetMove(CurrentLevel, false, key);
            // From 'b', when the cell ahead holds 1, the facing becomes the key; pressing Right
            // with cell (xpos + 1, ypos) equal to 1 gives 'r'. When Orientation(Player) already
            // equals the key and the cell above holds 1, the facing becomes 't' (116). Any other
            // facing that is not 'b' goes back to 'b'.
            if (orientation == 98 && *(int*)((long)CurrentLevel + 68L + (long)ahead * 28L + (long)ypos * 4L) == 1)
            {
                *(sbyte*)((long)Player + 104L) = key;
            }
            else if (orientation == key && *(int*)((long)CurrentLevel + 68L + (long)xpos * 28L + (long)(ypos - 1) * 4L) == 1)
            {
                *(sbyte*)((long)Player + 104L) = 116;
            }
            else if (orientation != 98)
            {
                *(sbyte*)((long)Player + 104L) = 98;
            }
        }
    }
}
