/*
 * Opaque value type with a fixed 48-byte sequential layout for native interop.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 48)]
[UnsafeValueType]
[NativeCppClass]
internal struct tagBMI
{
    private int storage;
}
