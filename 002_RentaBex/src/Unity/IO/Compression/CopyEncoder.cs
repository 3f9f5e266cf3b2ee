namespace Unity.IO.Compression {
    using System;

    /// <summary>
    /// Writes stored deflate blocks: a 3-bit header, alignment to a byte, LEN, its complement NLEN,
    /// then the raw bytes.
    /// </summary>
    internal class CopyEncoder {
        private const int PaddingSize = 5;
        /// <summary>
        /// LEN is 16 bits. The cap applied is 65536 - 5 = 65531 bytes per block.
        /// </summary>
        private const int MaxUncompressedBlockSize = 65536;

        public CopyEncoder() {
        }

        // GetBlock returns the next available uncompressed block.
        public void GetBlock(DeflateInput input, OutputBuffer output, bool isFinal) {

            int count = 0;
            // A null input still produces an empty block with LEN 0.
            if (input != null) {
                // (x+7)/8==(x/8[rounded up]); so (bitsInBuffer+7)/8==(bitsInBuffer/8) [rounded up];
                // (BitBufferSize - PaddingSize) is the space that is available for the user to use.
                // Out of that, (input.Count + (bitsInBuffer+7)/8) is the used space, which we need to keep it smaller or 
                // equal to (BitBufferSize - PaddingSize).
                // This gives the equation:
                // maximum value of 'count' = (BitBufferSize-PaddingSize) - (input.Count + (bitsInBuffer+7)/8) 
                //                          = FreeBytes-PaddingSize - (bitsInBuffer+7)/8.
                // Right shift both sides by 3 and knock off (bitsInBuffer+7)/8, and the following inequality results.
                count = Math.Min(input.Count, output.FreeBytes - PaddingSize - output.BitsInBuffer);

                // maxCount (and count) wil be less than 2^16 because bits.FreeBytes is smaller than 2^16
                // The following line guarantees the invariant.
                if (count > MaxUncompressedBlockSize - PaddingSize) {
                    // There isn't enough space then reset count to 65531
                    count = MaxUncompressedBlockSize - PaddingSize;
                }
            }

            // Bit 0 is BFINAL and the next two bits are 00 for a stored block. The value 1 marks
            // the last block.
            if (isFinal) {
                output.WriteBits(3, 0x1u);
            } else {
                output.WriteBits(3, 0x0u);

            }
            // LEN must start on a byte boundary, so pending bits are padded out.
            output.FlushBits();
            WriteLenNLen((ushort)count, output);
            // Zero-length blocks end after LEN/NLEN, with no payload.
            if (input != null && count > 0) {
                output.WriteBytes(input.Buffer, input.StartIndex, count);
                input.ConsumeBytes(count);
            }
        }

        private void WriteLenNLen(ushort len, OutputBuffer output) {
            output.WriteUInt16(len);
            // NLEN is the bitwise complement of LEN. For example, LEN 0x0005 gives 0xFFFA.
            ushort notLen = (ushort)~len;
            output.WriteUInt16(notLen);
        }
    }
}
