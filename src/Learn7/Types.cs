using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Holds no managed fields. NativeCppClass marks it as a native C++ class, and Size alone reserves
/// its 1088 bytes, so that value must match the native object or copies and pointer offsets land on
/// the wrong bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1088)]
[NativeCppClass]
internal struct CBmpFileReader
{
}

/// <summary>
/// It takes 16 bytes, not 1088, so the two reader types cannot stand in for each other in memory.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct CBmpFileReader2
{
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct CBaseSprite
{
}

/// <summary>
/// The same 24-byte size as CBaseSprite makes them swappable only by size; their contents are still
/// opaque.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct CClippedSprite
{
}

[StructLayout(LayoutKind.Sequential, Size = 104)]
[NativeCppClass]
internal struct CObject
{
}

[StructLayout(LayoutKind.Sequential, Size = 104)]
[NativeCppClass]
internal struct Button
{
}

[StructLayout(LayoutKind.Sequential, Size = 112)]
[NativeCppClass]
internal struct SidePanel
{
}

[StructLayout(LayoutKind.Sequential, Size = 488)]
[NativeCppClass]
internal struct Level
{
}

[StructLayout(LayoutKind.Sequential, Size = 528)]
[NativeCppClass]
internal struct CSoundManager
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CTimer
{
}

[StructLayout(LayoutKind.Sequential, Size = 88)]
[NativeCppClass]
internal struct CObjectManager
{
}

/// <summary>
/// Its 4 bytes hold one 32-bit value's worth of room.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CRandom
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct CViewPoint
{
}
