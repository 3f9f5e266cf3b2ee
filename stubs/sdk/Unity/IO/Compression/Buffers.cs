// The project's own deflate helpers (Unity.IO.Compression), as CopyEncoder reads and writes them: the input
// window it consumes and the output bit-buffer (bits are written least significant first, as deflate wants).
namespace Unity.IO.Compression
{
    using System;

    internal class DeflateInput
    {
        internal byte[] Buffer { get; set; }
        internal int Count { get; set; }
        internal int StartIndex { get; set; }

        internal void ConsumeBytes(int n)
        {
            StartIndex += n;
            Count -= n;
        }
    }

    internal class OutputBuffer
    {
        readonly byte[] byteBuffer;
        int pos;
        uint bitBuf;
        int bitCount;

        internal OutputBuffer(byte[] output)
        {
            byteBuffer = output;
        }

        internal int FreeBytes { get { return byteBuffer.Length - pos; } }

        /// <summary>The bytes the pending bits will take once flushed.</summary>
        internal int BitsInBuffer { get { return (bitCount + 7) / 8; } }

        internal void WriteUInt16(ushort value)
        {
            byteBuffer[pos++] = (byte)value;
            byteBuffer[pos++] = (byte)(value >> 8);
        }

        internal void WriteBits(int n, uint bits)
        {
            bitBuf |= bits << bitCount;
            bitCount += n;
            if (bitCount >= 16)
            {
                byteBuffer[pos++] = (byte)bitBuf;
                byteBuffer[pos++] = (byte)(bitBuf >> 8);
                bitCount -= 16;
                bitBuf >>= 16;
            }
        }

        /// <summary>Writes the pending bits, padding the last byte with zeros.</summary>
        internal void FlushBits()
        {
            while (bitCount >= 8)
            {
                byteBuffer[pos++] = (byte)bitBuf;
                bitCount -= 8;
                bitBuf >>= 8;
            }
            if (bitCount > 0)
            {
                byteBuffer[pos++] = (byte)bitBuf;
                bitBuf = 0;
                bitCount = 0;
            }
        }

        internal void WriteBytes(byte[] array, int offset, int count)
        {
            if (bitCount == 0)
            {
                Array.Copy(array, offset, byteBuffer, pos, count);
                pos += count;
                return;
            }
            for (int i = 0; i < count; i++)
                WriteBits(8, array[offset + i]);
        }
    }
}
