// Stand-in for the native expansion engine's SWIG wrapper types, which can't be had: native
// pointers, a zero-terminated UTF-8 string and the engine's enums, as WpfExpander calls them.
using System;
using System.Runtime.InteropServices;
using System.Text;

public class SWIGTYPE_p_unsigned_char
{
    internal readonly IntPtr m_ptr;

    public SWIGTYPE_p_unsigned_char(IntPtr cPtr, bool futureUse)
    {
        m_ptr = cPtr;
    }
}

public class SWIGTYPE_p_void
{
    internal readonly IntPtr m_ptr;

    public SWIGTYPE_p_void(IntPtr cPtr, bool futureUse)
    {
        m_ptr = cPtr;
    }
}

public class Utf8Str
{
    private readonly SWIGTYPE_p_unsigned_char m_chars;

    public Utf8Str(SWIGTYPE_p_unsigned_char chars)
    {
        m_chars = chars;
    }

    public override string ToString()
    {
        int length = 0;
        while (Marshal.ReadByte(m_chars.m_ptr, length) != 0)
            length++;
        byte[] buf = new byte[length];
        Marshal.Copy(m_chars.m_ptr, buf, 0, length);
        return Encoding.UTF8.GetString(buf);
    }
}

public enum DecompressorError { eDecompNoError, eDecompCancel, eDecompError }

public enum topFolderOption { never, whenMultipleFiles, always }
