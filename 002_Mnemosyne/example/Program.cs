/*
 * Runs the Memory routines on a 12-byte buffer. Both arrays are pinned so raw pointers can be
 * passed, and the buffer is printed in hex after each step.
 */
using System;
using System.Runtime.InteropServices;
using Mnemosyne;

// Copies, sets and zeroes a buffer through the IntPtr and void* entry points and prints the bytes.
var source = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
var buffer = new byte[source.Length];

unsafe {
    fixed (byte* s = source, d = buffer) {
        Memory.Copy((IntPtr)d, (IntPtr)s, source.Length);
        Print("Copy (IntPtr)", buffer);

        Memory.SetAligned(d, 0xAB, 8u);
        Print("SetAligned (void*, 8)", buffer);

        // Writes bytes 8 to 10 and leaves byte 11 as 0xAB.
        Memory.Set((IntPtr)(d + 8), 0x7F, 3);
        Print("Set (IntPtr + 8, 3)", buffer);

        Memory.ZeroAligned(d, (uint)buffer.Length);
        Print("ZeroAligned (void*)", buffer);

        // Copies source bytes 1 to 10 into positions 0 to 9; the last two stay zero.
        Memory.CopyAligned(d, s, 10u);
        Print("CopyAligned (void*, 10)", buffer);

        Memory.Zero((IntPtr)d, 4);
        Print("Zero (IntPtr, 4)", buffer);
    }
}

static void Print (string label, byte[] bytes) {
    Console.WriteLine($"{label,-24} {Convert.ToHexString(bytes)}");
}
