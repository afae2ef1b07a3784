/*
 * Helpers used across the app. GotoURL hands a web or mailto URL to the shell and reports any
 * failure in a message box instead of throwing. ToUtf16 and ToUtf8 convert between .NET strings
 * and zero-terminated UTF-8 byte arrays held in swigStuff char arrays.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.ComponentModel;

namespace WpfExpander
{
	class Utils
	{

        public static void GotoURL(string url)
        {
            try
            {
                // Process.Start with a URL asks the shell to open it with the program registered
                // for its scheme.
                Process.Start(url); //open the default internet browser
            }
	        catch ( System.ComponentModel.Win32Exception e )
	        {
                // The "mailto" prefix only decides whether the message talks about a mail client
                // or a web browser. Process.Start raises Win32Exception when no program handles
                // the URL.
                if (url.Substring(0, 6) == "mailto")
                {
                    System.Windows.MessageBox.Show(
                        string.Format("A mail client could not be opened.  The system reported:\n{0}",e.Message), //TLP:IGNORE
                        "Browser Launch Error", 
                        MessageBoxButton.OK, 
                        MessageBoxImage.Exclamation,
                        MessageBoxResult.OK);
                }
                else
                {
                    System.Windows.MessageBox.Show(
                        string.Format("A web browser could not be opened.  The system reported:\n{0}", e.Message),  //TLP:IGNORE
                        "Browser Launch Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation,
                        MessageBoxResult.OK);
                }
	        }
            catch(Exception e)
            {
                if (url.Substring(0, 6) == "mailto")
                {
                    System.Windows.MessageBox.Show(
                        string.Format("A mail client could not be opened.  The system reported:\n{0}", e.Message), //TLP:IGNORE
                        "Browser Launch Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation,
                        MessageBoxResult.OK);
                }
                else
                {
                    System.Windows.MessageBox.Show(
                        string.Format("A web browser could not be opened.  The system reported:\n{0}", e.Message), //TLP:IGNORE
                        "Browser Launch Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation,
                        MessageBoxResult.OK);
                }
            }
        }

		public static string ToUtf16(SWIGTYPE_p_unsigned_char s) //TLP:IGNORE
		{
			// The first pass counts bytes up to the terminating zero, which is left out of the
			// count. For the bytes 'h','i',0 the length is 2.
			int length=0;
			while(swigStuff.charArray_getitem(s,length)!=0) //TLP:IGNORE
				length++;
			byte[] buf = new byte[length];
			for(int i=0;i<length;i++)
				buf[i]=swigStuff.charArray_getitem(s,i); //TLP:IGNORE
			// The UTF-8 bytes are re-encoded as UTF-16 and then decoded, which gives the same text
			// as decoding the UTF-8 bytes directly.
			byte[] buf2 = Encoding.Convert(Encoding.UTF8,Encoding.Unicode,buf);
			return Encoding.Unicode.GetString(buf2);
		}

		public static SWIGTYPE_p_unsigned_char ToUtf8(string s)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			byte[] buf = encoding.GetBytes(s);
			// One extra byte is allocated for the terminator. For example, "hé" encodes to 3
			// bytes, so a 4-byte array is created.
			SWIGTYPE_p_unsigned_char str = swigStuff.new_charArray(buf.Length+1); //TLP:IGNORE
			int i;
			for(i=0;i<buf.Length;i++)
				swigStuff.charArray_setitem(str,i,buf[i]); //TLP:IGNORE
			// After the loop, i equals buf.Length, so the zero lands in the last slot. A '\0'
			// inside s would make ToUtf16 stop reading at that point.
			swigStuff.charArray_setitem(str,i,(byte)0); //TLP:IGNORE
			return str;

		}

	}
}
