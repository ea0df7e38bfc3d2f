/*
 * Groups four unsigned 32-bit values as public fields of a mutable value type.
 */
using System;

namespace WebSocket4Net
{
    struct ABCDStruct
    {
        public UInt32 A;
        public UInt32 B;
        public UInt32 C;
        public UInt32 D;
    }
}
