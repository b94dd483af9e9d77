// Stand-in for Module1, the native C++ half of the Dalberen C++/CLI assembly, which is not part
// of this source. It holds exactly the functions the Dalberen files call, under the names they
// call them by. This file: memory, and the native objects (an 8-byte struct holding a handle to
// the stand-in's managed state). Module1.Modbus.cs and Module1.Vision.cs hold the rest.
using System;
using System.Runtime.InteropServices;

internal static unsafe partial class Module1
{
    public static void* @new(ulong Size)
    {
        return NativeMemory.Alloc((nuint)Size);
    }

    public static void delete(void* Ptr, ulong Size)
    {
        NativeMemory.Free(Ptr);
    }

    public static void* malloc(ulong Size)
    {
        return NativeMemory.Alloc((nuint)Size);
    }

    public static void free(void* Ptr)
    {
        NativeMemory.Free(Ptr);
    }

    public static void bbn(sbyte* Ptr)
    {
        NativeMemory.Free(Ptr);
    }

    /// <summary>
    /// An exception pointer holds a handle to the exception object in its first 8 bytes; a copy
    /// takes a handle of its own, so each one is destroyed on its own.
    /// </summary>
    public static void __ExceptionPtrCopy(std.exception_ptr* Dest, std.exception_ptr* Src)
    {
        IntPtr* dest = (IntPtr*)Dest;
        IntPtr src = Src == null ? IntPtr.Zero : *(IntPtr*)Src;
        dest[0] = src == IntPtr.Zero ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(GCHandle.FromIntPtr(src).Target));
        dest[1] = IntPtr.Zero;
    }

    public static void __ExceptionPtrDestroy(std.exception_ptr* Ptr)
    {
        if (Ptr != null && *(IntPtr*)Ptr != IntPtr.Zero)
        {
            GCHandle.FromIntPtr(*(IntPtr*)Ptr).Free();
            *(IntPtr*)Ptr = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Native constructor: stores a handle to the state in the object and returns the object.
    /// </summary>
    private static T* _construct<T>(T* Ptr, object State) where T : unmanaged
    {
        if (Ptr == null)
        {
            return null;
        }
        *(IntPtr*)Ptr = GCHandle.ToIntPtr(GCHandle.Alloc(State));
        return Ptr;
    }

    private static TState _state<TState>(void* Ptr) where TState : class
    {
        if (Ptr == null || *(IntPtr*)Ptr == IntPtr.Zero)
        {
            return null;
        }
        return GCHandle.FromIntPtr(*(IntPtr*)Ptr).Target as TState;
    }

    /// <summary>
    /// Native destructor: releases the handle; the caller frees the 8 bytes.
    /// </summary>
    private static void _release(void* Ptr)
    {
        if (Ptr != null && *(IntPtr*)Ptr != IntPtr.Zero)
        {
            GCHandle.FromIntPtr(*(IntPtr*)Ptr).Free();
            *(IntPtr*)Ptr = IntPtr.Zero;
        }
    }
}
