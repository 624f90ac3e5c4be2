/*
 * Keeps an unmanaged ANSI copy of a string, made in the constructor. c_str hands out its pointer,
 * and __dtor frees the memory, after which that pointer must not be used.
 */
using CoDIA.Infrastructure.Logging;
using System;
using System.Runtime.InteropServices;

namespace DeviceDriver
{
    public unsafe class CStringWrapper
    {
        private sbyte* chars;

        public CStringWrapper(string str)
        {
            chars = (sbyte*)Marshal.StringToHGlobalAnsi(str).ToPointer();
        }

        public sbyte* c_str()
        {
            return chars;
        }

        /// <summary>
        /// Suppresses finalization and then frees the HGlobal block; call it once, and only after
        /// native code no longer needs the pointer.
        /// </summary>
        public void __dtor()
        {
            GC.SuppressFinalize(this);

            Marshal.FreeHGlobal(new IntPtr(chars));
        }
    }
}
