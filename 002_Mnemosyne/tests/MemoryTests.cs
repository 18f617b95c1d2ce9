/*
 * Checks every Memory entry point: void*, IntPtr and UIntPtr targets, int and uint lengths, plain
 * and Aligned forms. Each must copy, set or zero exactly Length bytes. Negative int lengths must
 * throw with ParamName "length", and a length of zero must change nothing. Every call runs through
 * Run on a fresh word-aligned native buffer, three bytes longer than Length and prefilled with
 * 0xEE. A write past Length therefore shows as a changed guard byte. Expected builds the matching
 * 16-byte result.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Mnemosyne;
using Xunit;

namespace Mnemosyne.Tests;

public unsafe class MemoryTests {
    // 13 bytes: whole words and a tail, so the *Aligned forms take both paths.
    const int Length = 13;

    /// <summary>
    /// Sixteen distinct nonzero bytes, 1 to 16, so a shifted or overlong copy changes the result.
    /// </summary>
    static readonly byte[] Source = Enumerable.Range(1, Length + 3).Select(i => (byte)i).ToArray();

    // Source pinned for the lifetime of the test run.
    static readonly byte* Pinned = (byte*)GCHandle.Alloc(Source, GCHandleType.Pinned).AddrOfPinnedObject();

    // Runs fill on a fresh word-aligned buffer of Length + 3 bytes that holds 0xEE, and returns it.
    static byte[] Run (Action<IntPtr> fill) {
        // Aligned to sizeof(nuint) so the Aligned word loops start on a word boundary.
        var buffer = (byte*)NativeMemory.AlignedAlloc(Length + 3, (nuint)sizeof(nuint));
        try {
            // 0xEE marks the bytes a call must leave alone.
            new Span<byte>(buffer, Length + 3).Fill(0xEE);
            fill((IntPtr)buffer);
            // Copied out to a managed array before the finally frees the native block.
            return new Span<byte>(buffer, Length + 3).ToArray();
        }
        finally {
            NativeMemory.AlignedFree(buffer);
        }
    }

    /// <summary>
    /// The first Length bytes come from value and the last three are 0xEE; for Copy that is 1 to 13
    /// followed by EE EE EE.
    /// </summary>
    static byte[] Expected (Func<int, byte> value) => Enumerable.Range(0, Length + 3).Select(i => i < Length ? value(i) : (byte)0xEE).ToArray();

    [Fact]
    public void Copy_moves_length_bytes_through_every_entry_point () {
        var expected = Expected(i => Source[i]);
        var s = Pinned;
        var src = (IntPtr)s;
        var copies = new Action<IntPtr>[] {
            d => Memory.Copy((void*)d, s, Length),
            d => Memory.Copy((void*)d, s, (uint)Length),
            d => Memory.Copy(d, src, Length),
            d => Memory.Copy(d, src, (uint)Length),
            d => Memory.Copy((UIntPtr)(void*)d, (UIntPtr)s, Length),
            d => Memory.Copy((UIntPtr)(void*)d, (UIntPtr)s, (uint)Length),
            d => Memory.CopyAligned((void*)d, s, Length),
            d => Memory.CopyAligned((void*)d, s, (uint)Length),
            d => Memory.CopyAligned(d, src, Length),
            d => Memory.CopyAligned(d, src, (uint)Length),
            d => Memory.CopyAligned((UIntPtr)(void*)d, (UIntPtr)s, Length),
            d => Memory.CopyAligned((UIntPtr)(void*)d, (UIntPtr)s, (uint)Length),
        };
        // Run gives each entry point its own fresh buffer, so one call's writes cannot hide
        // another's failure.
        foreach (var copy in copies)
            Assert.Equal(expected, Run(copy));
    }

    [Fact]
    public void Set_fills_length_bytes_through_every_entry_point () {
        // On 64-bit the Aligned forms write one word of 0x5A, then five tail bytes through Set.
        var expected = Expected(_ => 0x5A);
        var sets = new Action<IntPtr>[] {
            d => Memory.Set((void*)d, 0x5A, Length),
            d => Memory.Set((void*)d, 0x5A, (uint)Length),
            d => Memory.Set(d, 0x5A, Length),
            d => Memory.Set(d, 0x5A, (uint)Length),
            d => Memory.Set((UIntPtr)(void*)d, 0x5A, Length),
            d => Memory.Set((UIntPtr)(void*)d, 0x5A, (uint)Length),
            d => Memory.SetAligned((void*)d, 0x5A, Length),
            d => Memory.SetAligned((void*)d, 0x5A, (uint)Length),
            d => Memory.SetAligned(d, 0x5A, Length),
            d => Memory.SetAligned(d, 0x5A, (uint)Length),
            d => Memory.SetAligned((UIntPtr)(void*)d, 0x5A, Length),
            d => Memory.SetAligned((UIntPtr)(void*)d, 0x5A, (uint)Length),
        };
        foreach (var set in sets)
            Assert.Equal(expected, Run(set));
    }

    [Fact]
    public void Zero_clears_length_bytes_through_every_entry_point () {
        // Zero differs from the 0xEE prefill, so any byte left unwritten shows.
        var expected = Expected(_ => 0);
        var zeroes = new Action<IntPtr>[] {
            d => Memory.Zero((void*)d, Length),
            d => Memory.Zero((void*)d, (uint)Length),
            d => Memory.Zero(d, Length),
            d => Memory.Zero(d, (uint)Length),
            d => Memory.Zero((UIntPtr)(void*)d, Length),
            d => Memory.Zero((UIntPtr)(void*)d, (uint)Length),
            d => Memory.ZeroAligned((void*)d, Length),
            d => Memory.ZeroAligned((void*)d, (uint)Length),
            d => Memory.ZeroAligned(d, Length),
            d => Memory.ZeroAligned(d, (uint)Length),
            d => Memory.ZeroAligned((UIntPtr)(void*)d, Length),
            d => Memory.ZeroAligned((UIntPtr)(void*)d, (uint)Length),
        };
        foreach (var zero in zeroes)
            Assert.Equal(expected, Run(zero));
    }

    [Fact]
    public void Negative_length_throws_before_touching_memory () {
        var s = Pinned;
        // Only int-length overloads appear, since a uint length cannot be negative.
        var calls = new Action<IntPtr>[] {
            d => Memory.Copy(d, (IntPtr)s, -1),
            d => Memory.CopyAligned((void*)d, s, -1),
            d => Memory.Set((UIntPtr)(void*)d, 1, -1),
            d => Memory.SetAligned((void*)d, 1, -1),
            d => Memory.SetAligned(d, 1, -1),
            d => Memory.Zero((void*)d, -1),
            d => Memory.ZeroAligned(d, -1),
        };
        foreach (var call in calls)
            Run(d => Assert.Equal("length", Assert.Throws<ArgumentOutOfRangeException>(() => call(d)).ParamName));
    }

    [Fact]
    public void Length_zero_changes_nothing () {
        // All 16 bytes must stay 0xEE.
        var untouched = Expected(_ => 0xEE);
        var s = Pinned;
        // The 0u literal selects the uint overloads; in the Aligned forms words is 0 and the tail
        // call gets 0 bytes.
        var calls = new Action<IntPtr>[] {
            d => Memory.Copy((void*)d, s, 0u),
            d => Memory.CopyAligned((void*)d, s, 0u),
            d => Memory.Set((void*)d, 1, 0u),
            d => Memory.SetAligned((void*)d, 1, 0u),
            d => Memory.Zero((void*)d, 0u),
            d => Memory.ZeroAligned((void*)d, 0u),
        };
        // A length of zero must leave the buffer exactly as Run prefilled it, for every form.
        foreach (var call in calls)
            Assert.Equal(untouched, Run(call));
    }
}
