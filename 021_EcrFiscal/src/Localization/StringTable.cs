/*
 * Supplies the driver's fixed texts from one byte array, which the static constructor converts in
 * place into UTF-8 bytes. Each GetTextN reads a slice at a fixed offset and length, decodes it on
 * first use and caches the string at index N in TextCache, so later calls return the cached
 * instance. The offsets are contiguous, each entry starting where the previous one ends, so
 * changing any text means rewriting the array and every later offset.
 */
using System.Text;

namespace Localization
{
    internal class StringTable
    {
        internal static byte[] EncodedData;
        internal static string[] TextCache;

        /// <summary>
        /// Stores the string before returning it, so the cache slot is filled on first use; two
        /// threads racing here would only decode the same bytes twice.
        /// </summary>
        private static string Decode(int index, int offset, int length)
        {
            string text = Encoding.UTF8.GetString(EncodedData, offset, length);
            TextCache[index] = text;
            return text;
        }

        public static string GetText0()
        {
            // The null check makes the cache lazy, and the index, offset and length must match
            // this entry's slot and range in EncodedData.
            return TextCache[0] ?? Decode(0, 0, 20);
        }
        public static string GetText1()
        {
            return TextCache[1] ?? Decode(1, 20, 17);
        }
        public static string GetText2()
        {
            return TextCache[2] ?? Decode(2, 37, 13);
        }
        public static string GetText3()
        {
            return TextCache[3] ?? Decode(3, 50, 16);
        }
        public static string GetText4()
        {
            return TextCache[4] ?? Decode(4, 66, 1);
        }
        public static string GetText5()
        {
            return TextCache[5] ?? Decode(5, 67, 19);
        }
        public static string GetText6()
        {
            return TextCache[6] ?? Decode(6, 86, 22);
        }
        public static string GetText7()
        {
            return TextCache[7] ?? Decode(7, 108, 4);
        }
        public static string GetText8()
        {
            return TextCache[8] ?? Decode(8, 112, 18);
        }
        public static string GetText9()
        {
            return TextCache[9] ?? Decode(9, 130, 21);
        }
        public static string GetText10()
        {
            return TextCache[10] ?? Decode(10, 151, 13);
        }
        public static string GetText11()
        {
            return TextCache[11] ?? Decode(11, 164, 16);
        }
        public static string GetText12()
        {
            return TextCache[12] ?? Decode(12, 180, 7);
        }
        public static string GetText13()
        {
            return TextCache[13] ?? Decode(13, 187, 7);
        }
        public static string GetText14()
        {
            return TextCache[14] ?? Decode(14, 194, 26);
        }
        public static string GetText15()
        {
            return TextCache[15] ?? Decode(15, 220, 4);
        }
        public static string GetText16()
        {
            return TextCache[16] ?? Decode(16, 224, 7);
        }
        public static string GetText17()
        {
            return TextCache[17] ?? Decode(17, 231, 0);
        }
        public static string GetText18()
        {
            return TextCache[18] ?? Decode(18, 231, 24);
        }
        public static string GetText19()
        {
            return TextCache[19] ?? Decode(19, 255, 11);
        }
        public static string GetText20()
        {
            return TextCache[20] ?? Decode(20, 266, 11);
        }
        public static string GetText21()
        {
            return TextCache[21] ?? Decode(21, 277, 15);
        }

        static StringTable()
        {
            // Sized 22, one slot for each GetText method, so it must grow when a method is added.
            TextCache = new string[22];
            EncodedData = new byte[] {
                255, 248, 237, 250, 241, 225, 233, 249, 245, 236, 242, 234, 249, 230, 224, 225, 232, 254, 235, 234,
                235, 236, 249, 238, 237, 253, 245, 229, 225, 248, 230, 254, 213, 219, 199, 219, 218, 218, 223, 200,
                209, 220, 208, 192, 213, 212, 211, 202, 200, 223, 220, 220, 216, 222, 201, 209, 198, 204, 192, 208,
                197, 196, 195, 218, 184, 175, 220, 188, 189, 170, 191, 178, 163, 167, 173, 168, 168, 184, 180, 164,
                169, 168, 175, 182, 172, 187, 184, 184, 180, 178, 165, 189, 162, 168, 181, 177, 135, 130, 134, 150,
                158, 142, 159, 158, 149, 140, 146, 133, 247, 245, 247, 241, 143, 136, 157, 138, 129, 144, 140, 152,
                128, 146, 132, 158, 132, 136, 151, 154, 110, 110, 108, 108, 104, 110, 121, 97, 118, 124, 111, 113,
                99, 117, 101, 113, 117, 105, 103, 122, 113, 123, 121, 104, 97, 118, 99, 110, 115, 121, 119, 122,
                78, 66, 70, 78, 74, 74, 74, 76, 87, 79, 84, 94, 67, 73, 71, 74, 94, 82, 86, 94,
                78, 126, 110, 105, 124, 118, 98, 92, 80, 58, 38, 38, 95, 90, 42, 8, 10, 44, 3, 0,
                15, 22, 14, 8, 5, 6, 16, 12, 21, 21, 40, 24, 12, 30, 17, 24, 6, 22, 2, 2,
                70, 71, 68, 69, 4, 36, 24, 40, 62, 42, 62, 15, 35, 39, 16, 51, 47, 41, 48, 32,
                40, 8, 44, 56, 42, 42, 47, 15, 55, 48, 53, 56, 32, 50, 48, 23, 203, 207, 248, 200,
                221, 220, 219, 194, 208, 199, 243, 212, 203, 232, 210, 192, 200, 221, 212, 214, 201, 158, 177, 183,
                247, 193, 194, 222, 196, 151, 215, 218, 238, 238, 178, 169
            };
            // XORs each byte in place with its own index and 170, and applying the same XOR again
            // would restore the stored form, so the loop must run exactly once, which the static
            // constructor ensures. After the byte cast only the low 8 bits of i count, so at index
            // 256 the mask is 0 ^ 170.
            for (int i = 0; i < EncodedData.Length; i++)
            {
                EncodedData[i] = (byte)(EncodedData[i] ^ i ^ 170);
            }
        }
    }
}
