/*
 * Declares structs for native interop with sequential layout and byte packing, nesting a size
 * field before a record that holds an int pair and a length, plus a signed mode enum.
 */
using System.Runtime.InteropServices;

namespace App.Confirmation
{
    internal sealed class InteropTypes
    {
        internal enum Mode
        {
            None = 0,
            Bit3 = 8,
            Bit1 = 2,
            Bit0 = 1,
            Minus1 = -1,
            Minus2 = -2
        }
        /// <summary>
        /// Pack = 1 removes all padding, so this pair takes 8 bytes, PairRecord 12 and NestedRecord
        /// 16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct IntPair
        {
            public int Low;
            public int High;
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct PairRecord
        {
            public InteropTypes.IntPair Pair;
            public int Length;
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct NestedRecord
        {
            public int Size;
            public InteropTypes.PairRecord Payload;
        }
    }
}
