/*
 * Computes MD5 digests as 32 lowercase hexadecimal characters; the string overload hashes the
 * text's UTF-8 bytes.
 */
using System.Security.Cryptography;
using System.Text;

namespace YoukiaCore.Misc
{
    /// <summary>
    /// MD5 摘要，小写十六进制
    /// </summary>
    public static class MD5Utils
    {
        public static string GetMD5(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in MD5.HashData(bytes))
            {
                // "x2" pads each byte to two digits, so 0x0A becomes "0a" rather than "a".
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        public static string GetMD5(string text)
        {
            return GetMD5(Encoding.UTF8.GetBytes(text));
        }
    }
}
