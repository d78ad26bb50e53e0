/*
 * Reinterprets existing memory as another element type, either as a read-only span over a buffer
 * or as a reference to an element.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Restaurant;

internal sealed class MemoryViews
{
    internal static ReadOnlySpan<T> AsReadOnlySpan<TBuffer, T>(in TBuffer buffer, int length)
        => MemoryMarshal.CreateReadOnlySpan(ref Unsafe.As<TBuffer, T>(ref Unsafe.AsRef(in buffer)), length);

    /// <summary>
    /// The offset counts TTyped elements, not T elements or bytes.
    /// </summary>
    internal static ref TTyped ElementRef<T, TTyped>(ref T source, int elementOffset)
        => ref Unsafe.Add(ref Unsafe.As<T, TTyped>(ref source), elementOffset);
}
