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

    public static partial void delete(void* p0) => NativeMemory.Free(p0);
    public static partial void* @new(uint p0) => NativeMemory.Alloc(p0);
    public static partial void* memcpy(void* p0, void* p1, uint p2)
    {
        Buffer.MemoryCopy(p1, p0, p2, p2);
        return p0;
    }
    public static partial void* memset(void* p0, int p1, uint p2)
    {
        NativeMemory.Fill(p0, p2, (byte)p1);
        return p0;
    }
    public static partial int abs(int p0) => Math.Abs(p0);
    public static partial double sqrt(double p0) => Math.Sqrt(p0);
    public static partial void srand(uint p0) => random = new Random((int)p0);
    public static partial int rand() => random.Next(32768);

    public static partial void* CreateFileA(sbyte* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6)
    {
        var access = ((p1 & 0x80000000) != 0 ? FileAccess.Read : 0) | ((p1 & 0x40000000) != 0 ? FileAccess.Write : 0);
        try
        {
            return StreamHandle(new FileStream(HostPath(p0), (FileMode)p4, access));
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException)
        {
            return (void*)-1;
        }
    }
    public static partial int ReadFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4)
    {
        *p3 = (uint)HandleStream(p0).Read(new Span<byte>(p1, (int)p2));
        return 1;
    }
    public static partial int CloseHandle(void* p0) => CloseStream(p0);
    public static partial void Sleep(uint p0) => Thread.Sleep((int)p0);

    public static partial uint timeGetTime() => (uint)Environment.TickCount;
    public static partial HMMIO__* mmioOpenA(sbyte* p0, _MMIOINFO* p1, uint p2)
    {
        var path = HostPath(p0);
        return File.Exists(path) ? (HMMIO__*)StreamHandle(File.OpenRead(path)) : null;
    }
    public static partial int mmioRead(HMMIO__* p0, sbyte* p1, int p2) => HandleStream(p0).Read(new Span<byte>(p1, p2));
    public static partial uint mmioClose(HMMIO__* p0, uint p1) => (uint)CloseStream(p0) - 1;
    public static partial uint mmioDescend(HMMIO__* p0, _MMCKINFO* p1, _MMCKINFO* p2, uint p3)
    {
        var stream = HandleStream(p0);
        var end = p2 != null ? p2->dwDataOffset + p2->cksize : stream.Length;
        var header = stackalloc uint[3];
        while (stream.Position + 8 <= end)
        {
            var start = stream.Position;
            header[2] = 0;
            stream.ReadAtLeast(new Span<byte>(header, 12), 12, false);
            var form = header[0] == 0x46464952 || header[0] == 0x5453494C;
            var found = (p3 & 0x20) != 0 ? header[0] == 0x46464952 && header[2] == p1->fccType : (p3 & 0x10) == 0 || header[0] == p1->ckid;
            if (found)
            {
                p1->ckid = header[0];
                p1->cksize = header[1];
                p1->fccType = form ? header[2] : 0;
                p1->dwDataOffset = (uint)start + 8;
                stream.Position = start + (form ? 12 : 8);
                return 0;
            }
            stream.Position = start + 8 + header[1] + (header[1] & 1);
        }
        return 265;
    }
    public static partial uint mmioAscend(HMMIO__* p0, _MMCKINFO* p1, uint p2)
    {
        HandleStream(p0).Position = p1->dwDataOffset + p1->cksize + (p1->cksize & 1);
        return 0;
    }

    public static partial ushort RegisterClassA(tagWNDCLASSA* p0)
    {
        windowProcedure = p0->lpfnWndProc;
        return 1;
    }
    public static partial HWND__* CreateWindowExA(uint p0, sbyte* p1, sbyte* p2, uint p3, int p4, int p5, int p6, int p7, HWND__* p8, HMENU__* p9, HINSTANCE__* p10, void* p11)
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
    public static partial int ShowWindow(HWND__* p0, int p1)
    {
        windowProcedure(p0, 28, 1, 0);
        return 0;
    }
    public static partial int UpdateWindow(HWND__* p0) => 1;
    public static partial HWND__* SetFocus(HWND__* p0) => null;
    public static partial int ShowCursor(int p0) => p0 != 0 ? 0 : -1;
    public static partial HICON__* LoadIconA(HINSTANCE__* p0, sbyte* p1) => (HICON__*)NewHandle();
    public static partial HICON__* LoadCursorA(HINSTANCE__* p0, sbyte* p1) => (HICON__*)NewHandle();
    public static partial int GetSystemMetrics(int p0) => p0 == 0 ? 640 : 480;
    public static partial int PeekMessageA(tagMSG* p0, HWND__* p1, uint p2, uint p3, uint p4)
    {
        lock (messages)
        {
            if (messages.Count == 0 || inputInFrame && messages.Peek().message is 256 or 16)
            {
                return 0;
            }
            *p0 = (p4 & 1) != 0 ? messages.Dequeue() : messages.Peek();
            return 1;
        }
    }
    public static partial int GetMessageA(tagMSG* p0, HWND__* p1, uint p2, uint p3)
    {
        *p0 = NextMessage(true);
        inputInFrame |= p0->message is 256 or 16;
        return p0->message == 18 ? 0 : 1;
    }
    public static partial int WaitMessage()
    {
        NextMessage(false);
        return 1;
    }
    public static partial int TranslateMessage(tagMSG* p0) => 0;
    public static partial int DispatchMessageA(tagMSG* p0) => windowProcedure(p0->hwnd, p0->message, p0->wParam, p0->lParam);
    public static partial int DefWindowProcA(HWND__* p0, uint p1, uint p2, int p3)
    {
        if (p1 == 16)
        {
            DestroyWindow(p0);
        }
        return 0;
    }
    public static partial int DestroyWindow(HWND__* p0)
    {
        lock (messages)
        {
            messages.Clear();
            window = null;
        }
        windowProcedure(p0, 2, 0, 0);
        return 1;
    }
    public static partial void PostQuitMessage(int p0) => Post(null, 18, (uint)p0);

    public static partial void* LoadImageA(HINSTANCE__* p0, sbyte* p1, uint p2, int p3, int p4, uint p5)
    {
        var path = HostPath(p1);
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
    public static partial int GetObjectA(void* p0, int p1, void* p2)
    {
        ((int*)p2)[1] = ((int*)p0)[0];
        ((int*)p2)[2] = ((int*)p0)[1];
        return p1;
    }
    public static partial int DeleteObject(void* p0)
    {
        NativeMemory.Free(p0);
        return 1;
    }
    public static partial HDC__* CreateCompatibleDC(HDC__* p0) => (HDC__*)NewHandle();
    public static partial int DeleteDC(HDC__* p0) => 1;
    public static partial void* SelectObject(HDC__* p0, void* p1) => null;
    public static partial int StretchBlt(HDC__* p0, int p1, int p2, int p3, int p4, HDC__* p5, int p6, int p7, int p8, int p9, uint p10) => 1;
    public static partial int SetStretchBltMode(HDC__* p0, int p1) => 1;
    public static partial int GetMapMode(HDC__* p0) => 1;
    public static partial int SetMapMode(HDC__* p0, int p1) => 1;
    public static partial uint SetPixel(HDC__* p0, int p1, int p2, uint p3) => p3;
    public static partial uint GetPixel(HDC__* p0, int p1, int p2) => 0;
}
