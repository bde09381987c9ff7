// Stand-in for Windows (msvcrt, kernel32, winmm, user32, gdi32): one window whose keys are read from standard input, one key a line, taken at most one a frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

internal struct HWND__ { public int unused; }
internal struct HDC__ { public int unused; }
internal struct HINSTANCE__ { public int unused; }
internal struct HICON__ { public int unused; }
internal struct HMENU__ { public int unused; }
internal struct HBRUSH__ { public int unused; }
internal struct HMMIO__ { public int unused; }

internal unsafe struct _OVERLAPPED { public nuint Internal; public nuint InternalHigh; public uint Offset; public uint OffsetHigh; public void* hEvent; }
internal unsafe struct _SECURITY_ATTRIBUTES { public uint nLength; public void* lpSecurityDescriptor; public int bInheritHandle; }
internal struct _MMCKINFO { public uint ckid; public uint cksize; public uint fccType; public uint dwDataOffset; public uint dwFlags; }
[StructLayout(LayoutKind.Sequential, Size = 72)]
internal struct _MMIOINFO { }
internal struct tagPOINT { public int x; public int y; }
internal unsafe struct tagMSG { public HWND__* hwnd; public uint message; public uint wParam; public int lParam; public uint time; public tagPOINT pt; }
internal unsafe struct tagWNDCLASSA
{
    public uint style;
    public delegate* unmanaged<HWND__*, uint, uint, int, int> lpfnWndProc;
    public int cbClsExtra;
    public int cbWndExtra;
    public HINSTANCE__* hInstance;
    public HICON__* hIcon;
    public HICON__* hCursor;
    public HBRUSH__* hbrBackground;
    public sbyte* lpszMenuName;
    public sbyte* lpszClassName;
}

internal unsafe partial class Module
{
    static Random random = new Random(1);
    static long lastHandle;
    static delegate* unmanaged<HWND__*, uint, uint, int, int> windowProcedure;
    static Queue<tagMSG> messages = new Queue<tagMSG>();
    static HWND__* window;
    static bool inputInFrame;

    static void* NewHandle() => (void*)Interlocked.Increment(ref lastHandle);

    static string HostPath(sbyte* name) => new string(name).Replace('\\', Path.DirectorySeparatorChar);

    static void* StreamHandle(FileStream stream) => (void*)GCHandle.ToIntPtr(GCHandle.Alloc(stream));

    static FileStream HandleStream(void* handle) => (FileStream)GCHandle.FromIntPtr((IntPtr)handle).Target;

    static int CloseStream(void* handle)
    {
        HandleStream(handle).Dispose();
        GCHandle.FromIntPtr((IntPtr)handle).Free();
        return 1;
    }

    static void Post(HWND__* hwnd, uint message, uint wParam)
    {
        lock (messages)
        {
            if (hwnd == window || message == 18)
            {
                messages.Enqueue(new tagMSG { hwnd = hwnd, message = message, wParam = wParam });
                Monitor.PulseAll(messages);
            }
        }
    }

    static tagMSG NextMessage(bool remove)
    {
        lock (messages)
        {
            while (messages.Count == 0)
            {
                Monitor.Wait(messages);
            }
            return remove ? messages.Dequeue() : messages.Peek();
        }
    }

    static void ReadKeys(TextReader input, HWND__* hwnd)
    {
        string line;
        while ((line = input.ReadLine()) != null)
        {
            var key = line.Trim().ToUpperInvariant();
            var code = key switch
            {
                "LEFT" => 37, "UP" => 38, "RIGHT" => 39, "DOWN" => 40, "RETURN" => 13, "ESCAPE" => 27, "SPACE" => 32,
                _ => key.Length == 1 && char.IsAsciiLetterOrDigit(key[0]) ? key[0] : 0,
            };
            if (code != 0)
            {
                Post(hwnd, 256, (uint)code);
            }
        }
        Post(hwnd, 16, 0);
    }

    public static partial void delete(void* block) => NativeMemory.Free(block);
    public static partial void* @new(uint size) => NativeMemory.Alloc(size);
    public static partial void* memcpy(void* dest, void* src, uint count)
    {
        Buffer.MemoryCopy(src, dest, count, count);
        return dest;
    }
    public static partial void* memset(void* dest, int c, uint count)
    {
        NativeMemory.Fill(dest, count, (byte)c);
        return dest;
    }
    public static partial int abs(int n) => Math.Abs(n);
    public static partial double sqrt(double x) => Math.Sqrt(x);
    /// <summary>
    /// Seeding starts a System.Random sequence, so rand gives other numbers than msvcrt for the
    /// same seed, though in the same 0 to 32767 range.
    /// </summary>
    public static partial void srand(uint seed) => random = new Random((int)seed);
    public static partial int rand() => random.Next(32768);

    public static partial void* CreateFileA(sbyte* lpFileName, uint dwDesiredAccess, uint dwShareMode, _SECURITY_ATTRIBUTES* lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, void* hTemplateFile)
    {
        var access = ((dwDesiredAccess & 0x80000000) != 0 ? FileAccess.Read : 0) | ((dwDesiredAccess & 0x40000000) != 0 ? FileAccess.Write : 0);
        try
        {
            return StreamHandle(new FileStream(HostPath(lpFileName), (FileMode)dwCreationDisposition, access));
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException)
        {
            return (void*)-1;
        }
    }
    public static partial int ReadFile(void* hFile, void* lpBuffer, uint nNumberOfBytesToRead, uint* lpNumberOfBytesRead, _OVERLAPPED* lpOverlapped)
    {
        *lpNumberOfBytesRead = (uint)HandleStream(hFile).Read(new Span<byte>(lpBuffer, (int)nNumberOfBytesToRead));
        return 1;
    }
    public static partial int CloseHandle(void* hObject) => CloseStream(hObject);
    public static partial void Sleep(uint dwMilliseconds) => Thread.Sleep((int)dwMilliseconds);

    public static partial uint timeGetTime() => (uint)Environment.TickCount;
    public static partial HMMIO__* mmioOpenA(sbyte* pszFileName, _MMIOINFO* pmmioinfo, uint fdwOpen)
    {
        var path = HostPath(pszFileName);
        return File.Exists(path) ? (HMMIO__*)StreamHandle(File.OpenRead(path)) : null;
    }
    public static partial int mmioRead(HMMIO__* hmmio, sbyte* pch, int cch) => HandleStream(hmmio).Read(new Span<byte>(pch, cch));
    public static partial uint mmioClose(HMMIO__* hmmio, uint fuClose) => (uint)CloseStream(hmmio) - 1;
    public static partial uint mmioDescend(HMMIO__* hmmio, _MMCKINFO* pmmcki, _MMCKINFO* pmmckiParent, uint fuDescend)
    {
        var stream = HandleStream(hmmio);
        var end = pmmckiParent != null ? pmmckiParent->dwDataOffset + pmmckiParent->cksize : stream.Length;
        var header = stackalloc uint[3];
        while (stream.Position + 8 <= end)
        {
            var start = stream.Position;
            header[2] = 0;
            stream.ReadAtLeast(new Span<byte>(header, 12), 12, false);
            var form = header[0] == 0x46464952 || header[0] == 0x5453494C;
            var found = (fuDescend & 0x20) != 0 ? header[0] == 0x46464952 && header[2] == pmmcki->fccType : (fuDescend & 0x10) == 0 || header[0] == pmmcki->ckid;
            if (found)
            {
                pmmcki->ckid = header[0];
                pmmcki->cksize = header[1];
                pmmcki->fccType = form ? header[2] : 0;
                pmmcki->dwDataOffset = (uint)start + 8;
                stream.Position = start + (form ? 12 : 8);
                return 0;
            }
            stream.Position = start + 8 + header[1] + (header[1] & 1);
        }
        return 265;
    }
    public static partial uint mmioAscend(HMMIO__* hmmio, _MMCKINFO* pmmcki, uint fuAscend)
    {
        HandleStream(hmmio).Position = pmmcki->dwDataOffset + pmmcki->cksize + (pmmcki->cksize & 1);
        return 0;
    }

    public static partial ushort RegisterClassA(tagWNDCLASSA* lpWndClass)
    {
        windowProcedure = lpWndClass->lpfnWndProc;
        return 1;
    }
    public static partial HWND__* CreateWindowExA(uint dwExStyle, sbyte* lpClassName, sbyte* lpWindowName, uint dwStyle, int X, int Y, int nWidth, int nHeight, HWND__* hWndParent, HMENU__* hMenu, HINSTANCE__* hInstance, void* lpParam)
    {
        var hwnd = (nint)NewHandle();
        var input = Console.In;
        lock (messages)
        {
            messages.Clear();
            window = (HWND__*)hwnd;
            inputInFrame = true;
        }
        new Thread(() => ReadKeys(input, (HWND__*)hwnd)) { IsBackground = true }.Start();
        return (HWND__*)hwnd;
    }
    public static partial int ShowWindow(HWND__* hWnd, int nCmdShow)
    {
        windowProcedure(hWnd, 28, 1, 0);
        return 0;
    }
    public static partial int UpdateWindow(HWND__* hWnd) => 1;
    public static partial HWND__* SetFocus(HWND__* hWnd) => null;
    /// <summary>
    /// Returns a fixed 0 or -1 here, unlike Windows, which returns the updated display counter.
    /// </summary>
    public static partial int ShowCursor(int bShow) => bShow != 0 ? 0 : -1;
    public static partial HICON__* LoadIconA(HINSTANCE__* hInstance, sbyte* lpIconName) => (HICON__*)NewHandle();
    public static partial HICON__* LoadCursorA(HINSTANCE__* hInstance, sbyte* lpCursorName) => (HICON__*)NewHandle();
    /// <summary>
    /// Index 0 gives 640 and any other index gives 480 in this stub, unlike Windows, which reports
    /// each metric of the actual system.
    /// </summary>
    public static partial int GetSystemMetrics(int nIndex) => nIndex == 0 ? 640 : 480;
    /// <summary>
    /// Messages 256 and 16 at the head of the queue are held back here while inputInFrame is set.
    /// The window and filter arguments are ignored, unlike Windows, which hands over any queued
    /// message that matches them.
    /// </summary>
    public static partial int PeekMessageA(tagMSG* lpMsg, HWND__* hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg)
    {
        lock (messages)
        {
            if (messages.Count == 0 || inputInFrame && messages.Peek().message is 256 or 16)
            {
                return 0;
            }
            *lpMsg = (wRemoveMsg & 1) != 0 ? messages.Dequeue() : messages.Peek();
            return 1;
        }
    }
    public static partial int GetMessageA(tagMSG* lpMsg, HWND__* hWnd, uint wMsgFilterMin, uint wMsgFilterMax)
    {
        *lpMsg = NextMessage(true);
        inputInFrame |= lpMsg->message is 256 or 16;
        return lpMsg->message == 18 ? 0 : 1;
    }
    public static partial int WaitMessage()
    {
        NextMessage(false);
        return 1;
    }
    /// <summary>
    /// Nothing is translated here and 0 comes back, unlike Windows, which posts character messages
    /// for translated key presses.
    /// </summary>
    public static partial int TranslateMessage(tagMSG* lpMsg) => 0;
    public static partial int DispatchMessageA(tagMSG* lpMsg) => windowProcedure(lpMsg->hwnd, lpMsg->message, lpMsg->wParam, lpMsg->lParam);
    public static partial int DefWindowProcA(HWND__* hWnd, uint Msg, uint wParam, int lParam)
    {
        if (Msg == 16)
        {
            DestroyWindow(hWnd);
        }
        return 0;
    }
    public static partial int DestroyWindow(HWND__* hWnd)
    {
        lock (messages)
        {
            messages.Clear();
            window = null;
        }
        windowProcedure(hWnd, 2, 0, 0);
        return 1;
    }
    public static partial void PostQuitMessage(int nExitCode) => Post(null, 18, (uint)nExitCode);

    public static partial void* LoadImageA(HINSTANCE__* hInst, sbyte* name, uint type, int cx, int cy, uint fuLoad)
    {
        var path = HostPath(name);
        var header = File.Exists(path) ? File.ReadAllBytes(path) : Array.Empty<byte>();
        if (header.Length < 26 || header[0] != 'B' || header[1] != 'M')
        {
            return null;
        }
        var bitmap = (int*)NativeMemory.Alloc(8);
        bitmap[0] = BitConverter.ToInt32(header, 18);
        bitmap[1] = BitConverter.ToInt32(header, 22);
        return bitmap;
    }
    public static partial int GetObjectA(void* h, int c, void* pv)
    {
        ((int*)pv)[1] = ((int*)h)[0];
        ((int*)pv)[2] = ((int*)h)[1];
        return c;
    }
    public static partial int DeleteObject(void* ho)
    {
        NativeMemory.Free(ho);
        return 1;
    }
    public static partial HDC__* CreateCompatibleDC(HDC__* hdc) => (HDC__*)NewHandle();
    public static partial int DeleteDC(HDC__* hdc) => 1;
    public static partial void* SelectObject(HDC__* hdc, void* h) => null;
    /// <summary>
    /// These GDI calls draw nothing in this stub and report success. GetPixel always gives 0, and
    /// SetPixel echoes the requested color, unlike Windows, which returns the color actually set.
    /// </summary>
    public static partial int StretchBlt(HDC__* hdcDest, int xDest, int yDest, int wDest, int hDest, HDC__* hdcSrc, int xSrc, int ySrc, int wSrc, int hSrc, uint rop) => 1;
    public static partial int SetStretchBltMode(HDC__* hdc, int mode) => 1;
    public static partial int GetMapMode(HDC__* hdc) => 1;
    public static partial int SetMapMode(HDC__* hdc, int iMode) => 1;
    public static partial uint SetPixel(HDC__* hdc, int x, int y, uint color) => color;
    public static partial uint GetPixel(HDC__* hdc, int x, int y) => 0;
}
