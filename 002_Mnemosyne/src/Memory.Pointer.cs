/*
 * Holds the void* overloads of Memory's copy, set and zero routines. The plain forms hand the
 * whole block to Unsafe's unaligned block operations. The Aligned forms write whole machine words
 * in a loop, then pass the leftover tail bytes to the plain forms. The static constructor sets the
 * word mask those loops use.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;

namespace Mnemosyne {
    public static partial class Memory {
        unsafe static Memory () {
            // sizeof(nuint) - 1 is 7 on 64-bit and 3 on 32-bit.
            AlignmentMask = (nuint)(sizeof(nuint) - 1);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void SetAligned (void* dest, byte value, int length) {
            // Negative values are rejected before the cast, since (uint)-1 would become
            // 4294967295.
            if (length >= 0)
                SetAligned(dest, value, (uint)length);
            else
                throw new ArgumentOutOfRangeException("length");
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void CopyAligned (void* dest, void* source, uint length) {
            // Rounds length down to whole words: on 64-bit, 13 & ~7 = 8, which leaves 5 tail bytes
            // for Copy.
            nuint words = length & ~AlignmentMask;
            for (nuint i = 0; i < words; i += (nuint)sizeof(nuint))
                *(nuint*)((byte*)dest + i) = *(nuint*)((byte*)source + i);
            Copy((byte*)dest + words, (byte*)source + words, length - (uint)words);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void Copy (void* dest, void* source, uint length) {
            Unsafe.CopyBlockUnaligned(dest, source, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void SetAligned (void* dest, byte value, uint length) {
            nuint words = length & ~AlignmentMask;
            // nuint.MaxValue / 255 is 0x0101…01, so multiplying by value repeats the byte in every
            // position; 0xAB gives 0xABAB…AB.
            nuint pattern = value * (nuint.MaxValue / byte.MaxValue);
            for (nuint i = 0; i < words; i += (nuint)sizeof(nuint))
                *(nuint*)((byte*)dest + i) = pattern;
            // The tail gets length - words bytes, which is zero when length is a multiple of the
            // word size.
            Set((byte*)dest + words, value, length - (uint)words);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void Set (void* dest, byte value, uint length) {
            Unsafe.InitBlockUnaligned(dest, value, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void ZeroAligned (void* dest, uint length) {
            SetAligned(dest, 0, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void Zero (void* dest, uint length) {
            Set(dest, 0, length);
        }
    }
}
