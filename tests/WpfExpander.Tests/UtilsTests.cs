/*
 * Checks that Utils.ToUtf8 writes a non-ASCII name as zero-terminated UTF-8 and that Utils.ToUtf16
 * reads it back unchanged.
 */
using WpfExpander;
using Xunit;

namespace WpfExpander.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void ToUtf8ThenToUtf16GivesBackANonAsciiName()
        {
            string name = "Ünïcødé-ß-名前.zip";
            SWIGTYPE_p_unsigned_char native = Utils.ToUtf8(name);

            int length = System.Text.Encoding.UTF8.GetByteCount(name);
            Assert.Equal(0, swigStuff.charArray_getitem(native, length));
            Assert.Equal(name, Utils.ToUtf16(native));
        }
    }
}
