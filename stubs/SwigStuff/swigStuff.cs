// Stand-in for the native expansion engine behind the SWIG wrapper, which can't be had. It keeps
// the wrapper's calls and hands the archive work on to SharpCompress.
using System;
using System.Runtime.InteropServices;

public static class swigStuff
{
    internal static volatile bool s_abort;

    public static SWIGTYPE_p_unsigned_char new_charArray(int nelements)
    {
        IntPtr ptr = Marshal.AllocHGlobal(nelements);
        for (int i = 0; i < nelements; i++)
            Marshal.WriteByte(ptr, i, 0);
        return new SWIGTYPE_p_unsigned_char(ptr, true);
    }

    public static byte charArray_getitem(SWIGTYPE_p_unsigned_char ary, int index)
    {
        return Marshal.ReadByte(ary.m_ptr, index);
    }

    public static void charArray_setitem(SWIGTYPE_p_unsigned_char ary, int index, byte value)
    {
        Marshal.WriteByte(ary.m_ptr, index, value);
    }

    // true asks a running expansion to stop at its next step; false clears that before a run.
    public static void AbortExpansion(bool abort)
    {
        s_abort = abort;
    }

    // callbacks points at eight function pointers: conflict, write failure, progress, password,
    // find file, unsupported, alert and alert2. analytics has no service behind it.
    public static DecompressorError SimpleExpand(Utf8Str file, Utf8Str dest, SWIGTYPE_p_void reserved,
        SWIGTYPE_p_void callbacks, topFolderOption topFolder, bool analytics)
    {
        IntPtr[] set = new IntPtr[8];
        Marshal.Copy(callbacks.m_ptr, set, 0, set.Length);
        return new Expansion(set).Run(file.ToString(), dest.ToString(), topFolder);
    }
}
