/*
 * A growable byte buffer that is written at _top and read from _position. Shorts are big-endian,
 * and strings are a 16-bit length followed by UTF-8. toArray returns only the bytes written.
 */
using System;
using System.Text;

namespace YoukiaCore
{
    /// <summary>A growable byte buffer written and read in network (big-endian) order; strings are a 16-bit byte length and UTF-8.</summary>
    public class ByteBuffer
    {
        byte[] _bytes;
        int _top;
        int _position;

        public ByteBuffer()
        {
            // Starts with 32 bytes of capacity and grows through _grow.
            _bytes = new byte[32];
        }

        public ByteBuffer(byte[] bytes)
        {
            // Wraps the given array itself, with everything already counted as written and reading
            // starting at 0.
            _bytes = bytes;
            _top = bytes.Length;
        }

        public void writeShort(int v)
        {
            _grow(2);
            // High byte first: 0x1234 is stored as 12 34.
            _bytes[_top++] = (byte)(v >> 8);
            _bytes[_top++] = (byte)v;
        }

        public int readShort()
        {
            // The short cast sign-extends, so FF FE reads as -2.
            int v = (short)((_bytes[_position] << 8) | _bytes[_position + 1]);
            _position += 2;
            return v;
        }

        public void writeUTF(string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            // The length is a 16-bit prefix, so only strings up to 65535 UTF-8 bytes round-trip.
            writeShort(b.Length);
            _grow(b.Length);
            Array.Copy(b, 0, _bytes, _top, b.Length);
            _top += b.Length;
        }

        public string readUTF()
        {
            // Masking undoes the sign extension: a stored 0x8000 reads as -32768 and becomes 32768
            // here.
            int len = readShort() & 0xFFFF;
            string s = Encoding.UTF8.GetString(_bytes, _position, len);
            _position += len;
            return s;
        }

        public void writeString(string s)
        {
            writeUTF(s);
        }

        public string readString()
        {
            return readUTF();
        }

        /// <summary>The bytes written so far.</summary>
        public byte[] toArray()
        {
            byte[] b = new byte[_top];
            Array.Copy(_bytes, b, _top);
            return b;
        }

        void _grow(int n)
        {
            if (_top + n > _bytes.Length)
                Array.Resize(ref _bytes, Math.Max(_bytes.Length * 2, _top + n));
        }
    }
}
