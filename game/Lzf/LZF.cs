/*
 * Compress hashes each three-byte position into a table of recent positions and emits literal
 * bytes until a position repeats three bytes seen within the last 8192. It then writes a back
 * reference and resumes after the match. Each literal run is written behind a reserved control
 * byte, which is filled in once the run's length is known. Decompress replays the stream into a
 * growing buffer, copying literal runs and re-copying earlier output for references, and throws
 * FormatException on a truncated or out-of-range stream.
 */
using System;

namespace Lzf
{
    // LZF compression (the standard LZF format): a stream of literal runs (control byte 0..31 =
    // run of 1..32 bytes) and back references (control byte: 3 bits length, 5 high bits of the
    // offset; length 7 continues in the next byte; then the low 8 bits of the offset).
    // The stream has no header, as the server's saved state carries it.
    public static class LZF
    {
        private const int HashLog = 14;
        private const int HashSize = 1 << HashLog;
        private const int MaxLiteral = 1 << 5;
        /// <summary>
        /// Back references reach at most 8192 bytes behind, the 13 offset bits.
        /// </summary>
        private const int MaxOffset = 1 << 13;
        /// <summary>
        /// 264 caps a match so that its stored length, minus 2, fits as 7 plus an extension byte of
        /// at most 255.
        /// </summary>
        private const int MaxRef = (1 << 8) + (1 << 3);

        /// <summary>
        /// "abcabcabc" compresses to 2 a b c, 64 2, 1 b c: three literals, a 4-byte reference with
        /// off 2, then the last two bytes as literals.
        /// </summary>
        public static byte[] Compress(byte[] input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
            int length = input.Length;
            // Worst case: one control byte for every 32 literals.
            byte[] output = new byte[length + length / MaxLiteral + 2];
            int[] table = new int[HashSize];
            // -1 marks an empty slot, since 0 is a valid position.
            for (int i = 0; i < HashSize; i++)
                table[i] = -1;

            // op starts at 1, leaving output[0] for the first literal run's control byte.
            int ip = 0, op = 1, lit = 0;
            if (length == 0)
                return new byte[0];

            // Copies one byte into the literal run, closing the run when it is full.
            void CopyLiteral()
            {
                lit++;
                output[op++] = input[ip++];
                if (lit == MaxLiteral)
                {
                    // A full run gets control 31 (32 bytes), and op++ reserves the next run's
                    // control byte.
                    output[op - lit - 1] = (byte)(lit - 1);
                    lit = 0;
                    op++;
                }
            }

            // A match needs three bytes, so the last two bytes are copied as literals after the
            // loop.
            while (ip < length - 2)
            {
                int hval = (input[ip] << 16) | (input[ip + 1] << 8) | input[ip + 2];
                int slot = ((hval >> (3 * 8 - HashLog)) - hval * 5) & (HashSize - 1);
                int reference = table[slot];
                table[slot] = ip;

                int off;
                // The three-byte comparison confirms the match, because different triples can
                // share a slot.
                if (reference >= 0 && (off = ip - reference - 1) < MaxOffset
                    && input[reference] == input[ip] && input[reference + 1] == input[ip + 1] && input[reference + 2] == input[ip + 2])
                {
                    int len = 2;
                    // Keeps the final two bytes out of any match and caps the length at MaxRef.
                    int maxLen = Math.Min(length - ip - len, MaxRef);
                    do
                        len++;
                    while (len < maxLen && input[reference + len] == input[ip + len]);

                    // Close the pending literal run (or drop its unused control byte).
                    if (lit > 0)
                        output[op - lit - 1] = (byte)(lit - 1);
                    else
                        op--;

                    // The stored length is the match length minus 2, so a 3-byte match stores 1
                    // and the decoder adds 2 back.
                    len -= 2;
                    ip++;
                    if (len < 7)
                    {
                        // Stored lengths here are 1..6, so reference controls are at least 32 and
                        // never collide with literal controls 0..31.
                        output[op++] = (byte)((off >> 8) + (len << 5));
                    }
                    else
                    {
                        output[op++] = (byte)((off >> 8) + (7 << 5));
                        // A 20-byte match stores 18, written as 7 in the control byte and 11 in
                        // the extension byte.
                        output[op++] = (byte)(len - 7);
                    }
                    output[op++] = (byte)off;

                    lit = 0;
                    op++; // control byte of the next literal run
                    ip += len + 1;
                    if (ip >= length - 2)
                        break;

                    // Hash the two positions skipped inside the match.
                    for (int k = ip - 2; k < ip; k++)
                    {
                        int hv = (input[k] << 16) | (input[k + 1] << 8) | input[k + 2];
                        table[((hv >> (3 * 8 - HashLog)) - hv * 5) & (HashSize - 1)] = k;
                    }
                }
                else
                    CopyLiteral();
            }

            // Flushes the tail: the last two bytes, or the whole input when it is shorter than
            // three bytes.
            while (ip < length)
                CopyLiteral();

            if (lit > 0)
                output[op - lit - 1] = (byte)(lit - 1);
            else
                op--;

            byte[] result = new byte[op];
            Array.Copy(output, result, op);
            return result;
        }

        public static byte[] Decompress(byte[] input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
            // An initial size guess; Ensure grows the buffer as needed.
            byte[] output = new byte[Math.Max(64, input.Length * 4)];
            int ip = 0, op = 0;
            while (ip < input.Length)
            {
                int ctrl = input[ip++];
                if (ctrl < MaxLiteral)
                {
                    int run = ctrl + 1;
                    if (ip + run > input.Length)
                        throw new FormatException("LZF: literal run past the end of the input");
                    Ensure(ref output, op + run);
                    Buffer.BlockCopy(input, ip, output, op, run);
                    ip += run;
                    op += run;
                }
                else
                {
                    int len = ctrl >> 5;
                    if (ip >= input.Length)
                        throw new FormatException("LZF: truncated back reference");
                    if (len == 7)
                    {
                        len += input[ip++];
                        if (ip >= input.Length)
                            throw new FormatException("LZF: truncated back reference");
                    }
                    // Reverses the encoder's off: in the example, off 2 at output length 3 points
                    // back to position 0.
                    int reference = op - ((ctrl & 0x1f) << 8) - input[ip++] - 1;
                    if (reference < 0)
                        throw new FormatException("LZF: back reference before the start of the output");
                    len += 2;
                    Ensure(ref output, op + len);
                    // Copies byte by byte so a reference may overlap the bytes it is writing:
                    // distance 1 with length 5 repeats the last byte five times.
                    for (int k = 0; k < len; k++)
                        output[op++] = output[reference++];
                }
            }
            byte[] result = new byte[op];
            Buffer.BlockCopy(output, 0, result, 0, op);
            return result;
        }

        private static void Ensure(ref byte[] buffer, int size)
        {
            if (size <= buffer.Length)
                return;
            // Doubles until the size fits, so 64 needing 200 grows to 256.
            int newSize = buffer.Length * 2;
            while (newSize < size)
                newSize *= 2;
            Array.Resize(ref buffer, newSize);
        }
    }
}
