// Stand-in for DirectX 7's DirectDraw and DirectSound (ddraw, dsound): nothing is drawn or heard; a Flip that shows a new picture prints a frame: line, a Play a sound: line.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

internal unsafe struct _GUID { public uint Data1; public ushort Data2; public ushort Data3; public fixed byte Data4[8]; }
internal unsafe struct IUnknown { public void* lpVtbl; }
internal struct _DDSCAPS { public uint dwCaps; }
internal struct _DDCOLORKEY { public uint dwColorSpaceLowValue; public uint dwColorSpaceHighValue; }
internal struct _DDPIXELFORMAT { public uint dwSize, dwFlags, dwFourCC, dwRGBBitCount, dwRBitMask, dwGBitMask, dwBBitMask, dwRGBAlphaBitMask; }
internal unsafe struct _DDSURFACEDESC
{
    public uint dwSize, dwFlags, dwHeight, dwWidth;
    public int lPitch;
    public uint dwBackBufferCount, dwRefreshRate, dwAlphaBitDepth, dwReserved;
    public void* lpSurface;
    public _DDCOLORKEY ddckCKDestOverlay, ddckCKDestBlt, ddckCKSrcOverlay, ddckCKSrcBlt;
    public _DDPIXELFORMAT ddpfPixelFormat;
    public _DDSCAPS ddsCaps;
}
internal struct tagRECT { public int left, top, right, bottom; }
[StructLayout(LayoutKind.Sequential, Size = 100)]
internal struct _DDBLTFX
{
    public uint dwSize, dwDDFX, dwROP, dwDDROP, dwRotationAngle, dwZBufferOpCode, dwZBufferLow, dwZBufferHigh, dwZBufferBaseDest, dwZDestConstBitDepth;
    public uint dwZDestConst, dwZSrcConstBitDepth, dwZSrcConst, dwAlphaEdgeBlendBitDepth, dwAlphaEdgeBlend, dwReserved, dwAlphaDestConstBitDepth, dwAlphaDestConst, dwAlphaSrcConstBitDepth, dwAlphaSrcConst, dwFillColor;
}
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct tWAVEFORMATEX { public ushort wFormatTag, nChannels; public uint nSamplesPerSec, nAvgBytesPerSec; public ushort nBlockAlign, wBitsPerSample, cbSize; }
internal unsafe struct _DSBUFFERDESC { public uint dwSize, dwFlags, dwBufferBytes, dwReserved; public tWAVEFORMATEX* lpwfxFormat; }

internal unsafe struct IDirectDraw { public IDirectDrawVtbl* lpVtbl; }
internal unsafe struct IDirectDrawVtbl
{
    public void* QueryInterface, AddRef;
    public delegate* unmanaged<IDirectDraw*, uint> Release;
    public void* Compact, CreateClipper, CreatePalette;
    public delegate* unmanaged<IDirectDraw*, _DDSURFACEDESC*, IDirectDrawSurface**, IUnknown*, int> CreateSurface;
    public void* DuplicateSurface, EnumDisplayModes, EnumSurfaces, FlipToGDISurface, GetCaps, GetDisplayMode, GetFourCCCodes, GetGDISurface, GetMonitorFrequency, GetScanLine, GetVerticalBlankStatus, Initialize, RestoreDisplayMode;
    public delegate* unmanaged<IDirectDraw*, HWND__*, uint, int> SetCooperativeLevel;
    public delegate* unmanaged<IDirectDraw*, uint, uint, uint, int> SetDisplayMode;
}
internal unsafe struct IDirectDrawSurface { public IDirectDrawSurfaceVtbl* lpVtbl; }
internal unsafe struct IDirectDrawSurfaceVtbl
{
    public void* QueryInterface, AddRef;
    public delegate* unmanaged<IDirectDrawSurface*, uint> Release;
    public void* AddAttachedSurface, AddOverlayDirtyRect;
    public delegate* unmanaged<IDirectDrawSurface*, tagRECT*, IDirectDrawSurface*, tagRECT*, uint, _DDBLTFX*, int> Blt;
    public void* BltBatch;
    public delegate* unmanaged<IDirectDrawSurface*, uint, uint, IDirectDrawSurface*, tagRECT*, uint, int> BltFast;
    public void* DeleteAttachedSurface, EnumAttachedSurfaces, EnumOverlayZOrders;
    public delegate* unmanaged<IDirectDrawSurface*, IDirectDrawSurface*, uint, int> Flip;
    public delegate* unmanaged<IDirectDrawSurface*, _DDSCAPS*, IDirectDrawSurface**, int> GetAttachedSurface;
    public void* GetBltStatus, GetCaps, GetClipper, GetColorKey;
    public delegate* unmanaged<IDirectDrawSurface*, HDC__**, int> GetDC;
    public void* GetFlipStatus, GetOverlayPosition, GetPalette, GetPixelFormat, GetSurfaceDesc, Initialize, IsLost, Lock;
    public delegate* unmanaged<IDirectDrawSurface*, HDC__*, int> ReleaseDC;
    public void* Restore, SetClipper;
    public delegate* unmanaged<IDirectDrawSurface*, uint, _DDCOLORKEY*, int> SetColorKey;
}
internal unsafe struct IDirectSound { public IDirectSoundVtbl* lpVtbl; }
internal unsafe struct IDirectSoundVtbl
{
    public void* QueryInterface, AddRef;
    public delegate* unmanaged<IDirectSound*, uint> Release;
    public delegate* unmanaged<IDirectSound*, _DSBUFFERDESC*, IDirectSoundBuffer**, IUnknown*, int> CreateSoundBuffer;
    public void* GetCaps, DuplicateSoundBuffer;
    public delegate* unmanaged<IDirectSound*, HWND__*, uint, int> SetCooperativeLevel;
}
internal unsafe struct IDirectSoundBuffer { public IDirectSoundBufferVtbl* lpVtbl; }
internal unsafe struct IDirectSoundBufferVtbl
{
    public void* QueryInterface, AddRef;
    public delegate* unmanaged<IDirectSoundBuffer*, uint> Release;
    public void* GetCaps, GetCurrentPosition, GetFormat, GetVolume, GetPan, GetFrequency, GetStatus, Initialize;
    public delegate* unmanaged<IDirectSoundBuffer*, uint, uint, void**, uint*, void**, uint*, uint, int> Lock;
    public delegate* unmanaged<IDirectSoundBuffer*, uint, uint, uint, int> Play;
    public delegate* unmanaged<IDirectSoundBuffer*, uint, int> SetCurrentPosition;
    public void* SetFormat, SetVolume, SetPan, SetFrequency;
    public delegate* unmanaged<IDirectSoundBuffer*, int> Stop;
    public delegate* unmanaged<IDirectSoundBuffer*, void*, uint, void*, uint, int> Unlock;
}

internal unsafe struct StandInSurface { public IDirectDrawSurface Interface; public int Number; public IDirectDrawSurface* BackBuffer; }
internal unsafe struct StandInSoundBuffer { public IDirectSoundBuffer Interface; public int Number; public uint Bytes; public byte* Memory; }

internal unsafe partial class Module
{
    static int surfaceCount;
    static int soundBufferCount;
    static string lastFrame;
    static Dictionary<nint, List<string>> drawings = new Dictionary<nint, List<string>>();

    static T* NewVtbl<T>() where T : unmanaged => (T*)NativeMemory.AllocZeroed((nuint)sizeof(T));

    static IDirectDrawSurface* NewSurface()
    {
        var surface = (StandInSurface*)NativeMemory.AllocZeroed((nuint)sizeof(StandInSurface));
        surface->Interface.lpVtbl = surfaceVtbl;
        surface->Number = ++surfaceCount;
        drawings[(nint)surface] = new List<string>();
        return &surface->Interface;
    }

    static IDirectDrawVtbl* directDrawVtbl = MakeDirectDrawVtbl();
    static IDirectDrawSurfaceVtbl* surfaceVtbl = MakeSurfaceVtbl();
    static IDirectSoundVtbl* directSoundVtbl = MakeDirectSoundVtbl();
    static IDirectSoundBufferVtbl* soundBufferVtbl = MakeSoundBufferVtbl();

    static IDirectDrawVtbl* MakeDirectDrawVtbl()
    {
        var vtbl = NewVtbl<IDirectDrawVtbl>();
        vtbl->Release = &DirectDrawRelease;
        vtbl->CreateSurface = &DirectDrawCreateSurface;
        vtbl->SetCooperativeLevel = &DirectDrawSetCooperativeLevel;
        vtbl->SetDisplayMode = &DirectDrawSetDisplayMode;
        return vtbl;
    }

    static IDirectDrawSurfaceVtbl* MakeSurfaceVtbl()
    {
        var vtbl = NewVtbl<IDirectDrawSurfaceVtbl>();
        vtbl->Release = &SurfaceRelease;
        vtbl->Blt = &SurfaceBlt;
        vtbl->BltFast = &SurfaceBltFast;
        vtbl->Flip = &SurfaceFlip;
        vtbl->GetAttachedSurface = &SurfaceGetAttachedSurface;
        vtbl->GetDC = &SurfaceGetDC;
        vtbl->ReleaseDC = &SurfaceReleaseDC;
        vtbl->SetColorKey = &SurfaceSetColorKey;
        return vtbl;
    }

    static IDirectSoundVtbl* MakeDirectSoundVtbl()
    {
        var vtbl = NewVtbl<IDirectSoundVtbl>();
        vtbl->Release = &DirectSoundRelease;
        vtbl->CreateSoundBuffer = &DirectSoundCreateSoundBuffer;
        vtbl->SetCooperativeLevel = &DirectSoundSetCooperativeLevel;
        return vtbl;
    }

    static IDirectSoundBufferVtbl* MakeSoundBufferVtbl()
    {
        var vtbl = NewVtbl<IDirectSoundBufferVtbl>();
        vtbl->Release = &SoundBufferRelease;
        vtbl->Lock = &SoundBufferLock;
        vtbl->Play = &SoundBufferPlay;
        vtbl->SetCurrentPosition = &SoundBufferSetCurrentPosition;
        vtbl->Stop = &SoundBufferStop;
        vtbl->Unlock = &SoundBufferUnlock;
        return vtbl;
    }

    public static partial int DirectDrawCreate(_GUID* lpGUID, IDirectDraw** lplpDD, IUnknown* pUnkOuter)
    {
        surfaceCount = 0;
        lastFrame = null;
        *lplpDD = (IDirectDraw*)NativeMemory.Alloc((nuint)sizeof(IDirectDraw));
        (*lplpDD)->lpVtbl = directDrawVtbl;
        return 0;
    }

    public static partial int DirectSoundCreate(_GUID* pcGuidDevice, IDirectSound** ppDS, IUnknown* pUnkOuter)
    {
        soundBufferCount = 0;
        *ppDS = (IDirectSound*)NativeMemory.Alloc((nuint)sizeof(IDirectSound));
        (*ppDS)->lpVtbl = directSoundVtbl;
        return 0;
    }

    [UnmanagedCallersOnly]
    static uint DirectDrawRelease(IDirectDraw* self)
    {
        // Frees the object at once and returns 0, whereas a COM Release lowers a reference count
        // and frees only at zero.
        NativeMemory.Free(self);
        return 0;
    }

    [UnmanagedCallersOnly]
    static int DirectDrawCreateSurface(IDirectDraw* self, _DDSURFACEDESC* desc, IDirectDrawSurface** surface, IUnknown* outer)
    {
        *surface = NewSurface();
        if ((desc->ddsCaps.dwCaps & 0x200) != 0 && desc->dwBackBufferCount > 0)
        {
            ((StandInSurface*)*surface)->BackBuffer = NewSurface();
        }
        return 0;
    }

    /// <summary>
    /// Returns success and changes nothing, where DirectDraw would take exclusive control of the
    /// display.
    /// </summary>
    [UnmanagedCallersOnly]
    static int DirectDrawSetCooperativeLevel(IDirectDraw* self, HWND__* hwnd, uint flags) => 0;

    /// <summary>
    /// Returns success without changing the display mode, unlike DirectDraw, which switches the
    /// screen to the given mode.
    /// </summary>
    [UnmanagedCallersOnly]
    static int DirectDrawSetDisplayMode(IDirectDraw* self, uint width, uint height, uint bitsPerPixel) => 0;

    [UnmanagedCallersOnly]
    static uint SurfaceRelease(IDirectDrawSurface* self)
    {
        drawings.Remove((nint)self);
        NativeMemory.Free(self);
        return 0;
    }

    [UnmanagedCallersOnly]
    static int SurfaceBlt(IDirectDrawSurface* self, tagRECT* destination, IDirectDrawSurface* source, tagRECT* sourceRect, uint flags, _DDBLTFX* fx)
    {
        var at = destination != null ? $"{destination->left},{destination->top}" : "0,0";
        drawings[(nint)self].Add((flags & 0x400) != 0 ? "fill" : $"{at} #{((StandInSurface*)source)->Number}");
        return 0;
    }

    /// <summary>
    /// Records a text entry instead of copying pixels, and ignores the color key and the flags.
    /// </summary>
    [UnmanagedCallersOnly]
    static int SurfaceBltFast(IDirectDrawSurface* self, uint x, uint y, IDirectDrawSurface* source, tagRECT* sourceRect, uint flags)
    {
        drawings[(nint)self].Add($"{x},{y} #{((StandInSurface*)source)->Number}");
        return 0;
    }

    [UnmanagedCallersOnly]
    static int SurfaceFlip(IDirectDrawSurface* self, IDirectDrawSurface* target, uint flags)
    {
        // 1000 / 60 is 16 in integer division. Instead of swapping the front and back buffers as
        // DirectDraw does, this prints the back buffer's record when it differs from the last one,
        // then clears it.
        Thread.Sleep(1000 / 60);
        var drawing = drawings[(nint)((StandInSurface*)self)->BackBuffer];
        var frame = "frame: " + string.Join(" ", drawing);
        if (frame != lastFrame)
        {
            Console.WriteLine(frame);
            lastFrame = frame;
        }
        inputInFrame = false;
        drawing.Clear();
        return 0;
    }

    /// <summary>
    /// Ignores caps and returns BackBuffer with success even when it is null, whereas DirectDraw
    /// reports an error when no attached surface matches.
    /// </summary>
    [UnmanagedCallersOnly]
    static int SurfaceGetAttachedSurface(IDirectDrawSurface* self, _DDSCAPS* caps, IDirectDrawSurface** surface)
    {
        *surface = ((StandInSurface*)self)->BackBuffer;
        return 0;
    }

    /// <summary>
    /// The handle is not tied to the surface, so GDI drawing through it, such as StretchBlt, leaves
    /// the surface unchanged.
    /// </summary>
    [UnmanagedCallersOnly]
    static int SurfaceGetDC(IDirectDrawSurface* self, HDC__** hdc)
    {
        *hdc = (HDC__*)NewHandle();
        return 0;
    }

    [UnmanagedCallersOnly]
    static int SurfaceReleaseDC(IDirectDrawSurface* self, HDC__* hdc) => 0;

    /// <summary>
    /// The key is ignored, so the stub never makes any color transparent.
    /// </summary>
    [UnmanagedCallersOnly]
    static int SurfaceSetColorKey(IDirectDrawSurface* self, uint flags, _DDCOLORKEY* key) => 0;

    [UnmanagedCallersOnly]
    static uint DirectSoundRelease(IDirectSound* self)
    {
        NativeMemory.Free(self);
        return 0;
    }

    [UnmanagedCallersOnly]
    static int DirectSoundCreateSoundBuffer(IDirectSound* self, _DSBUFFERDESC* desc, IDirectSoundBuffer** buffer, IUnknown* outer)
    {
        var standIn = (StandInSoundBuffer*)NativeMemory.Alloc((nuint)sizeof(StandInSoundBuffer));
        standIn->Interface.lpVtbl = soundBufferVtbl;
        standIn->Number = ++soundBufferCount;
        standIn->Bytes = desc->dwBufferBytes;
        standIn->Memory = (byte*)NativeMemory.AllocZeroed(desc->dwBufferBytes);
        *buffer = &standIn->Interface;
        return 0;
    }

    [UnmanagedCallersOnly]
    static int DirectSoundSetCooperativeLevel(IDirectSound* self, HWND__* hwnd, uint level) => 0;

    [UnmanagedCallersOnly]
    static uint SoundBufferRelease(IDirectSoundBuffer* self)
    {
        NativeMemory.Free(((StandInSoundBuffer*)self)->Memory);
        NativeMemory.Free(self);
        return 0;
    }

    [UnmanagedCallersOnly]
    static int SoundBufferLock(IDirectSoundBuffer* self, uint offset, uint bytes, void** part1, uint* bytes1, void** part2, uint* bytes2, uint flags)
    {
        var standIn = (StandInSoundBuffer*)self;
        *part1 = standIn->Memory + offset;
        *bytes1 = Math.Min(bytes, standIn->Bytes - offset);
        if (part2 != null)
        {
            *part2 = null;
            *bytes2 = 0;
        }
        return 0;
    }

    /// <summary>
    /// Prints a line instead of playing audio, and ignores the looping flag that DirectSound uses
    /// to repeat a buffer.
    /// </summary>
    [UnmanagedCallersOnly]
    static int SoundBufferPlay(IDirectSoundBuffer* self, uint reserved, uint priority, uint flags)
    {
        Console.WriteLine($"sound: #{((StandInSoundBuffer*)self)->Number}");
        return 0;
    }

    [UnmanagedCallersOnly]
    static int SoundBufferSetCurrentPosition(IDirectSoundBuffer* self, uint position) => 0;

    /// <summary>
    /// Does nothing, because this stub's Play never starts playback.
    /// </summary>
    [UnmanagedCallersOnly]
    static int SoundBufferStop(IDirectSoundBuffer* self) => 0;

    [UnmanagedCallersOnly]
    static int SoundBufferUnlock(IDirectSoundBuffer* self, void* part1, uint bytes1, void* part2, uint bytes2) => 0;
}
