// Stand-in for the native expansion engine, which can't be had: one run of SimpleExpand. SharpCompress
// reads the archive; the engine's eight callbacks are called back through their pointers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Readers;

internal class Expansion
{
    private delegate void PathCallback(IntPtr path, ref string resolution);
    private delegate void ProgressCallback(string name, string percent);
    private unsafe delegate void PasswordCallback(string attemptNumber, byte* buffer);
    private delegate void NameCallback(string name, ref string resolution);
    private delegate void AlertCallback(string code, string icon);
    private delegate void Alert2Callback(string code, string name, string icon);

    private const int eConflict = 0, eWriteFail = 1, eProgress = 2, ePassword = 3, eFindFile = 4,
        eUnsupported = 5, eAlert = 6, eAlert2 = 7;

    private readonly IntPtr[] m_callbacks;
    private readonly List<FileInfo> m_parts = new List<FileInfo>();
    private IArchive m_archive;
    private List<IArchiveEntry> m_entries;
    private string m_password;
    private int m_attempt;
    private long m_total, m_done;

    internal Expansion(IntPtr[] callbacks)
    {
        m_callbacks = callbacks;
    }

    // A pointer made from a managed delegate gives that delegate back, whatever its type, so the
    // call goes through the Delegate as it comes; ref arguments come back in args, and an IntPtr
    // stands for a byte*.
    private object[] Call(int index, Type type, params object[] args)
    {
        Marshal.GetDelegateForFunctionPointer(m_callbacks[index], type).DynamicInvoke(args);
        return args;
    }

    private string CallWithPath(int index, string text, string resolution)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text + "\0");
        IntPtr ptr = Marshal.AllocHGlobal(bytes.Length);
        try
        {
            Marshal.Copy(bytes, 0, ptr, bytes.Length);
            return (string)Call(index, typeof(PathCallback), ptr, resolution)[1];
        }
        finally
        {
            Marshal.FreeHGlobal(ptr);
        }
    }

    private void Open()
    {
        ReaderOptions options = new ReaderOptions();
        options.Password = m_password;
        IArchive archive = ArchiveFactory.Open(m_parts, options);
        try
        {
            m_entries = archive.Entries.ToList();
        }
        catch (Exception)
        {
            archive.Dispose();
            throw;
        }
        if (m_archive != null)
            m_archive.Dispose();
        m_archive = archive;
    }

    internal DecompressorError Run(string file, string dest, topFolderOption topFolder)
    {
        try
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".sit" || ext == ".sit5" || ext == ".sitx")
            {
                if ((string)Call(eUnsupported, typeof(NameCallback), file, "cancel")[1] != "continue")
                    return DecompressorError.eDecompCancel;
            }

            // Segments <name>.001, <name>.002, ... are joined in order.
            bool segmented = Regex.IsMatch(file, @"\.\d{3}$");
            string stem = segmented ? file.Substring(0, file.Length - 4) : file;
            m_parts.Add(new FileInfo(file));
            while (m_archive == null)
            {
                if (swigStuff.s_abort)
                    return DecompressorError.eDecompCancel;
                try
                {
                    Open();
                }
                catch (Exception) when (segmented)
                {
                    // The data ran out before the archive ended: join the next segment.
                    string next = stem + "." + (m_parts.Count + 1).ToString("D3");
                    if (!File.Exists(next))
                    {
                        next = (string)Call(eFindFile, typeof(NameCallback), next, next)[1];
                        if (swigStuff.s_abort || !File.Exists(next))
                            return DecompressorError.eDecompCancel;
                    }
                    m_parts.Add(new FileInfo(next));
                }
                catch (Exception)
                {
                    Call(eAlert2, typeof(Alert2Callback), "open_archive_failed", Path.GetFileName(file), "stop");
                    return DecompressorError.eDecompError;
                }
            }

            return Expand(dest, Path.GetFileNameWithoutExtension(stem), topFolder, Path.GetFileName(file));
        }
        finally
        {
            if (m_archive != null)
                m_archive.Dispose();
        }
    }

    private DecompressorError Expand(string dest, string name, topFolderOption topFolder, string archiveName)
    {
        int topItems = m_entries.Select(e => e.Key.Replace('\\', '/').Trim('/').Split('/')[0]).Distinct().Count();
        string root = dest;
        if (topFolder == topFolderOption.always || (topFolder == topFolderOption.whenMultipleFiles && topItems > 1))
            root = Path.Combine(dest, name);
        try
        {
            Directory.CreateDirectory(root);
        }
        catch (Exception)
        {
            Call(eAlert, typeof(AlertCallback), "create_dest_failed", "stop");
            return DecompressorError.eDecompError;
        }

        m_total = m_entries.Where(e => !e.IsDirectory).Sum(e => e.Size);
        try
        {
            for (int i = 0; i < m_entries.Count; i++)
            {
                if (swigStuff.s_abort)
                    return DecompressorError.eDecompCancel;
                string target = Path.Combine(root, m_entries[i].Key);
                if (!m_entries[i].IsDirectory && File.Exists(target))
                {
                    string resolution = CallWithPath(eConflict, target, "skip");
                    if (resolution == "cancel")
                        return DecompressorError.eDecompCancel;
                    if (resolution != "overwrite")
                    {
                        m_done += m_entries[i].Size;
                        continue;
                    }
                }
                long before = m_done;
                while (true)
                {
                    m_done = before;
                    try
                    {
                        if (!WriteEntry(m_entries[i], target))
                            return DecompressorError.eDecompCancel;
                        break;
                    }
                    catch (CryptographicException)
                    {
                        if (!AskPassword())
                            return DecompressorError.eDecompCancel;
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        string resolution = CallWithPath(eWriteFail, target + "\t" + ex.Message, "cancel");
                        if (resolution == "no")
                        {
                            m_done = before + m_entries[i].Size;
                            break;
                        }
                        if (resolution != "yes")
                            return DecompressorError.eDecompCancel;
                    }
                }
            }
        }
        catch (Exception)
        {
            Call(eAlert2, typeof(Alert2Callback), "open_archive_failed", archiveName, "stop");
            return DecompressorError.eDecompError;
        }
        return swigStuff.s_abort ? DecompressorError.eDecompCancel : DecompressorError.eDecompNoError;
    }

    // Gives false when the expansion was aborted before the entry was written whole.
    private bool WriteEntry(IArchiveEntry entry, string target)
    {
        if (entry.IsDirectory)
        {
            Directory.CreateDirectory(target);
            return true;
        }
        using (Stream input = entry.OpenEntryStream())
        {
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (FileStream output = new FileStream(target, FileMode.Create))
            {
                byte[] buffer = new byte[81920];
                int read;
                long lastPercent = -1;
                do
                {
                    if (swigStuff.s_abort)
                        return false;
                    read = input.Read(buffer, 0, buffer.Length);
                    output.Write(buffer, 0, read);
                    m_done += read;
                    long percent = m_total > 0 ? m_done * 100 / m_total : 100;
                    if (percent != lastPercent)
                        Call(eProgress, typeof(ProgressCallback), entry.Key, percent.ToString());
                    lastPercent = percent;
                } while (read > 0);
            }
        }
        return true;
    }

    // Asks for the password into a zeroed buffer of 1024 bytes, then opens the archive again with
    // it. Gives false when the user aborted.
    private bool AskPassword()
    {
        byte[] zeros = new byte[1024];
        IntPtr buffer = Marshal.AllocHGlobal(zeros.Length);
        try
        {
            Marshal.Copy(zeros, 0, buffer, zeros.Length);
            Call(ePassword, typeof(PasswordCallback), (m_attempt++).ToString(), buffer);
            if (swigStuff.s_abort)
                return false;
            m_password = new Utf8Str(new SWIGTYPE_p_unsigned_char(buffer, false)).ToString();
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
        Open();
        return true;
    }
}
