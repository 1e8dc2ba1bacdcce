/*
 * Encrypts a buffer in place with AES in CBC mode, using a 16- or 32-byte key and a chain block
 * that starts as zeros. AesEncBlock does the setup in order. It sets the round count and key
 * length, builds GF(2^8) power and log tables, derives the S-box from them, and expands the key
 * into the power table's storage. It then passes each whole 16-byte block through AesEncrypt,
 * which XORs the block with the previous ciphertext before Cipher. The S-box, expanded key, round
 * count and key length are static fields that each call sets and every helper reads.
 */
using System;
using System.Linq;

namespace Welnovel.Periphery.FirmwareLoader.Helpers
{
    public static class Aes128
    {

        private static byte[] _sBox;
        /// <summary>
        /// Holds 16 * (rounds + 1) round-key bytes: 176 for 10 rounds and 240 for 14, both within
        /// its 256 bytes.
        /// </summary>
        private static byte[] _expandedKey;

        /// <summary>
        /// AesEncBlock sets this on every call; Cipher and KeyExpansion read it.
        /// </summary>
        private static byte _rounds = 10; // increased in AES256
        private static byte _keyLength = 16; // length of each cipher key - 16 or 32 bytes
        private static byte _blockSize = 16;
                                             // Constant for Reduction by X8 + X4 + X3 + X + 1 (Polynomial for GF(2**8) see p87
                                             // of text by N. Ferguson, B. Schneier and Tadayoshi Kohno).
        private const byte BPoly = 0x1B;

        private static readonly byte[] KTable =
                            {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                             0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                             0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00}; // 32 bytes for kTable

        private static byte[] ChainCipherBlock =
                            {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                             0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

        /// <summary>
        /// A mode above 128 selects 14 rounds and a 32-byte key, and any other value selects 10
        /// rounds and 16 bytes. The key must hold at least that many bytes. Only whole blocks are
        /// encrypted: with len 40, blocks start at 0 and 16, and the last 8 bytes stay as they
        /// were.
        /// </summary>
        public static void AesEncBlock(byte[] buffer, byte[] key, int len, int mode = 128)
        {
            if (mode > 128)
            {
                _rounds = 14;
                _keyLength = 32;
            }
            else
            {
                _rounds = 10;
                _keyLength = 16;
            }

            // Cloned so that copying the key in leaves the shared template unchanged.
            var kTable = (byte[])KTable.Clone();

            Array.Copy(key, kTable, _keyLength);  // Write key into first 16 or 32 bytes of the table

            var pow_Tbl = new byte[256];
            var log_Tbl = new byte[256];

            CalcPowLog(pow_Tbl, log_Tbl);

            _sBox = new byte[256];

            CalcSBox(pow_Tbl, log_Tbl);

            _expandedKey = pow_Tbl; // This is allowable out of convenience because the powTable is no longer needed

            // Must come after CalcSBox, because key expansion substitutes bytes through _sBox.
            KeyExpansion(_expandedKey, kTable);

            // A fresh chain block for each call, so every buffer's chain starts from zeros.
            var tmpBuffer = new byte[16];

            for (int i = 0; i <= len - _blockSize; i += _blockSize)
            {
                Array.Copy(AesEncrypt(buffer.Skip(i).Take(_blockSize).ToArray(), tmpBuffer), 0, buffer, i, _blockSize);
            }
        }

        /// <summary>
        /// The result takes the length of first, and second must be at least as long.
        /// </summary>
        private static byte[] XORBytes(byte[] first, byte[] second)
        {
            return first.Select((value, i) => (byte)(value ^ (byte)(second.GetValue(i) ?? (byte)0))).ToArray();
        }

        private static byte[] SubBytes(byte[] bytes)
        {
            return bytes.Select(value => _sBox[value]).ToArray();
        }

        /// <summary>
        /// The state is stored column by column, so row r is bytes r, r+4, r+8 and r+12. Row 1
        /// rotates left by one, row 2 by two (as two swaps), and row 3 by three, done as one step
        /// right.
        /// </summary>
        private static void ShiftRows(byte[] state)
        {
            var temp = state[1];
            state[1] = state[5];
            state[5] = state[9];
            state[9] = state[13];
            state[13] = temp;

            temp = state[2];
            state[2] = state[10];
            state[10] = temp;

            temp = state[6];
            state[6] = state[14];
            state[14] = temp;

            temp = state[15];
            state[15] = state[11];
            state[11] = state[7];
            state[7] = state[3];
            state[3] = temp;
        }

        /// <summary>
        /// For each of the 8 bits of factor, the current multiple of num is XORed in when that bit
        /// is set, and num is then doubled with reduction.
        /// </summary>
        private static byte Multiply(byte num, byte factor)
        {
            byte mask = 1;
            byte product = 0;

            while (mask != 0)
            {
                if ((mask & factor) != 0)
                {
                    product ^= num;
                }

                mask <<= 1;
                num = CalcDat(num);
            }

            return product;
        }

        private static byte DotProduct(byte[] vector1, byte[] vector2, byte firstIndex)
        {
            byte result = 0;
            for (var i = 0; i < 4; i++)
            {
                result ^= Multiply(vector1[firstIndex + i], vector2[i]);
            }
            return result;
        }

        /// <summary>
        /// Windows of the doubled coefficient row give each matrix row: offset 0 gives 2 3 1 1,
        /// offset 3 gives 1 2 3 1, offset 2 gives 1 1 2 3, and offset 1 gives 3 1 1 2. The input
        /// bytes are copied first because the outputs overwrite them.
        /// </summary>
        private static void MixColumn(byte[] column, int startIndex)
        {
            byte[] row = {0x02, 0x03, 0x01, 0x01, 0x02, 0x03, 0x01, 0x01};
            var vector = column.Skip(startIndex).Take(4).ToArray();

            column[0 + startIndex] = DotProduct(row, vector, 0);
            column[1 + startIndex] = DotProduct(row, vector, 3);
            column[2 + startIndex] = DotProduct(row, vector, 2);
            column[3 + startIndex] = DotProduct(row, vector, 1);
        }

        private static void MixColumns(byte[] state)
        {
            MixColumn(state, 0);
            MixColumn(state, 4);
            MixColumn(state, 8);
            MixColumn(state, 12);
        }

        /// <summary>
        /// An initial round-key XOR, then rounds - 1 full rounds, then a last round without
        /// MixColumns. Round key i starts at byte 16 * i, so with 10 rounds the last key is bytes
        /// 160 to 175.
        /// </summary>
        private static byte[] Cipher(byte[] block, byte[] key)
        {
            block = XORBytes(block, key);

            for (var i = 1; i < _rounds; i++)
            {
                block = SubBytes(block);
                ShiftRows(block);
                MixColumns(block);
                block = XORBytes(block, key.Skip(_blockSize * i).Take(_blockSize).ToArray());
            }

            block = SubBytes(block);
            ShiftRows(block);
            return XORBytes(block, key.Skip(_blockSize * _rounds).Take(_blockSize).ToArray());
        }

        /// <summary>
        /// Copying the ciphertext into chainBlock makes the next block XOR with this one.
        /// </summary>
        private static byte[] AesEncrypt(byte[] block, byte[] chainBlock)
        {
            block = Cipher(XORBytes(block, chainBlock), _expandedKey);
            Array.Copy(block, chainBlock, _blockSize);
            return block;
        }

        /// <summary>
        /// Shifts t left, and if the top bit was set, reduces with BPoly; the cast drops the ninth
        /// bit. For example, 0x80 becomes 0x100 ^ 0x1B, which casts to 0x1B.
        /// </summary>
        private static byte CalcDat(byte t)
        {
            return (byte) ((t & 0x80) == 0x80 ? ((t * 2) ^ BPoly) : t*2);
        }

        /// <summary>
        /// Since t ^ 2t is 3t, this fills the powers of 3 and their logarithms, ending when t
        /// returns to 1. logTbl[0] is never set. powTbl[255] repeats powTbl[0] so that CalcSBox can
        /// use index 255 - 0 for i = 1.
        /// </summary>
        private static void CalcPowLog(byte[] powTbl, byte[] logTbl)
        {
            byte t = 1;
            byte loop;

            for (loop = 0; loop < 255; loop++)
            {
                powTbl[loop] = t;
                logTbl[t] = loop;
                t ^= CalcDat(t);

                if (t == 1)
                    break;
            }

            powTbl[0xFF] = powTbl[0x00];
        }

        /// <summary>
        /// Each entry is the inverse of i (0 maps to 0) XORed with its four left rotations and
        /// 0x63.
        /// </summary>
        private static void CalcSBox(byte[] powTbl, byte[] logTbl)
        {
            for (var i = 0; i <= 255; i++)
            {
                var temp = i > 0 ? powTbl[255 - logTbl[i]] : (byte)0;
                var result = temp ^ 0x63;

                for (var x = 0; x < 4; x++)
                {
                    temp = (byte)(temp << 1 | temp >> 7);
                    result ^= temp;
                }
                _sBox[i] = (byte) result;
            }
        }

        /// <summary>
        /// Each new 4-byte word is the previous word XORed with the word _keyLength bytes back. At
        /// each key-length boundary the word is first rotated, substituted and given the round
        /// constant in its first byte. With a 32-byte key, the word halfway through each key length
        /// is also substituted.
        /// </summary>
        private static void KeyExpansion(byte[] expandedKey, byte[] kTable)
        {
            // The round constant; only its first byte changes, doubling after each use: 01, 02, 04
            // … 80, 1B, 36.
            byte[] tempArr = { 0x01, 0x00, 0x00, 0x00 };
            byte bytesGenerated = 0;

            // Write the bytes we start with, the first keyLength (16 or 32) bytes
            Array.Copy(kTable, expandedKey, _keyLength);
            bytesGenerated += (byte)(_keyLength - 4); // position of the last 4 bytes written to the expanded key

            var newArr = new byte[4];
            Array.Copy(expandedKey, bytesGenerated, newArr, 0, 4);
            bytesGenerated += 4;

            // With a 16-byte key, i runs from 16 to 172, adding 40 words.
            for (var i = _keyLength; i < _blockSize * (_rounds + 1); i += (4))
            {
                if (i % _keyLength == 0)
                {
                    var temp = newArr[0]; // shift, sub, and xor byte operations
                    newArr[0] = newArr[1];
                    newArr[1] = newArr[2];
                    newArr[2] = newArr[3];
                    newArr[3] = temp;
                    newArr = XORBytes(SubBytes(newArr), tempArr);
                    tempArr[0] = CalcDat(tempArr[0]); // Round constant update
                }
                else if (_keyLength == 32 && i % _keyLength == 16)
                {
                    newArr = SubBytes(newArr);
                }

                newArr = XORBytes(newArr, expandedKey.Skip(bytesGenerated - _keyLength).Take(4).ToArray());
                Array.Copy(newArr, 0, expandedKey, bytesGenerated, 4);
                bytesGenerated += 4;
            }
        }
    }
}
