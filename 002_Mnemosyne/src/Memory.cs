/*
 * Provides copy, fill and zero routines over raw memory, in aligned and plain forms. Overloads
 * accept void*, IntPtr or UIntPtr addresses with an int or uint byte count. The overloads here
 * only adapt their arguments: IntPtr and UIntPtr addresses are cast to void*, and int counts are
 * sign-checked and then cast to uint. IntPtr and UIntPtr overloads with an int count pass through
 * the void* int forms, so the Copy, CopyAligned, Set, Zero and ZeroAligned paths reject a negative
 * length before touching memory. These adapters read and write no shared state.
 */
using System;
using System.Security;

namespace Mnemosyne {
    public static partial class Memory {
        /// <summary>
        /// Being static readonly, it can only be assigned during type initialization and then keeps
        /// one value for the life of the process.
        /// </summary>
        static readonly nuint AlignmentMask;

        /// <summary>
        /// Marked not CLS-compliant because pointer parameters are not CLS types; languages without
        /// pointers can call the IntPtr overloads instead.
        /// </summary>
        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void CopyAligned (void* dest, void* source, int length) {
            // The sign check must come before the cast. In an unchecked context, (uint)(-1)
            // becomes 4294967295, which would ask for about 4 GiB. A length of 0 passes the check
            // and is forwarded as 0.
            if (length >= 0)
                CopyAligned(dest, source, (uint)length);
            else
                throw new ArgumentOutOfRangeException("length");
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void Copy (void* dest, void* source, int length) {
            // Uses the same guard as CopyAligned. Because the exception names the parameter, the
            // caller can see which argument was out of range.
            if (length >= 0)
                Copy(dest, source, (uint)length);
            else
                throw new ArgumentOutOfRangeException("length");
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void Set (void* dest, byte value, int length) {
            // A negative length throws here before any byte at dest is written.
            if (length >= 0)
                Set(dest, value, (uint)length);
            else
                throw new ArgumentOutOfRangeException("length");
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void ZeroAligned (void* dest, int length) {
            // Uses the same sign guard, so zeroing with a negative count fails fast instead of
            // clearing a huge region.
            if (length >= 0)
                ZeroAligned(dest, (uint)length);
            else
                throw new ArgumentOutOfRangeException("length");
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void Zero (void* dest, int length) {
            // Zero follows the same pattern: validate the sign, then call the unsigned overload.
            if (length >= 0)
                Zero(dest, (uint)length);
            else
                throw new ArgumentOutOfRangeException("length");
        }

        [SecurityCritical]
        public unsafe static void CopyAligned (IntPtr dest, IntPtr source, int length) {
            // The explicit IntPtr-to-void* conversion keeps the address unchanged. Routing through
            // the int pointer overload keeps the negative-length check.
            CopyAligned((void*)dest, (void*)source, length);
        }

        [SecurityCritical]
        public unsafe static void Copy (IntPtr dest, IntPtr source, int length) {
            Copy((void*)dest, (void*)source, length);
        }

        [SecurityCritical]
        public unsafe static void SetAligned (IntPtr dest, byte value, int length) {
            // Forwards the int count as is, with the address converted to a pointer.
            SetAligned((void*)dest, value, length);
        }

        [SecurityCritical]
        public unsafe static void Set (IntPtr dest, byte value, int length) {
            Set((void*)dest, value, length);
        }

        [SecurityCritical]
        public unsafe static void ZeroAligned (IntPtr dest, int length) {
            ZeroAligned((void*)dest, length);
        }

        [SecurityCritical]
        public unsafe static void Zero (IntPtr dest, int length) {
            Zero((void*)dest, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void CopyAligned (IntPtr dest, IntPtr source, uint length) {
            // A uint count cannot be negative, so it goes straight to the unsigned pointer
            // overload without a check.
            CopyAligned((void*)dest, (void*)source, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void Copy (IntPtr dest, IntPtr source, uint length) {
            Copy((void*)dest, (void*)source, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void SetAligned (IntPtr dest, byte value, uint length) {
            SetAligned((void*)dest, value, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void Set (IntPtr dest, byte value, uint length) {
            Set((void*)dest, value, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void ZeroAligned (IntPtr dest, uint length) {
            ZeroAligned((void*)dest, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void Zero (IntPtr dest, uint length) {
            Zero((void*)dest, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void CopyAligned (UIntPtr dest, UIntPtr source, int length) {
            // UIntPtr addresses are also converted explicitly to void*. With an int count, these
            // reach the sign-checking pointer forms.
            CopyAligned((void*)dest, (void*)source, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void Copy (UIntPtr dest, UIntPtr source, int length) {
            Copy((void*)dest, (void*)source, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void SetAligned (UIntPtr dest, byte value, int length) {
            SetAligned((void*)dest, value, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void Set (UIntPtr dest, byte value, int length) {
            Set((void*)dest, value, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void ZeroAligned (UIntPtr dest, int length) {
            ZeroAligned((void*)dest, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void Zero (UIntPtr dest, int length) {
            Zero((void*)dest, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void CopyAligned (UIntPtr dest, UIntPtr source, uint length) {
            // Both arguments convert directly, and no validation happens on this path.
            CopyAligned((void*)dest, (void*)source, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void Copy (UIntPtr dest, UIntPtr source, uint length) {
            Copy((void*)dest, (void*)source, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void SetAligned (UIntPtr dest, byte value, uint length) {
            SetAligned((void*)dest, value, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void Set (UIntPtr dest, byte value, uint length) {
            Set((void*)dest, value, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void ZeroAligned (UIntPtr dest, uint length) {
            ZeroAligned((void*)dest, length);
        }

        [CLSCompliant(false)]
        [SecurityCritical]
        public unsafe static void Zero (UIntPtr dest, uint length) {
            // Even a count of 0 is forwarded unchanged to the unsigned pointer form.
            Zero((void*)dest, length);
        }
    }
}
