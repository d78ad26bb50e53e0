/*
 * Holds 166 UTF-8 strings in one XOR-masked byte array, unmasks the whole array once in the static
 * constructor, and hands each string out through its own numbered accessor. Each TextN method
 * checks slot N of StringCache and, on a miss, calls Decode with a fixed offset and byte length;
 * Decode builds the string from EncodedBytes and stores it in that slot, so later calls return the
 * same instance without decoding again. The slices sit end to end from offset 0 up to 1548 with no
 * gaps or overlaps, and accessor N always uses cache slot N. Both arrays are static state shared
 * by the whole process.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace App.Strings;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal class StringTable
{
    /// <summary>
    /// Masked until the static constructor finishes and plain UTF-8 afterwards. Every accessor's
    /// slice indexes into this one array, so its length and contents must stay as the constructor
    /// leaves them; the last slice ends at byte 1548.
    /// </summary>
    internal static byte[] EncodedBytes;

    /// <summary>
    /// One slot per accessor, indexed by the accessor's number, where null means not yet decoded.
    /// Its size has to be the highest accessor number plus one, or the top accessor would throw
    /// IndexOutOfRangeException.
    /// </summary>
    internal static string[] StringCache;

    /// <summary>
    /// Turns length bytes starting at offset into a string, records it in StringCache[index], then
    /// returns it. Length counts bytes, not characters, so a slice holding multi-byte UTF-8
    /// sequences yields a shorter string, and bytes that are not valid UTF-8 become replacement
    /// characters instead of throwing. If offset plus length runs past the array end, GetString
    /// throws ArgumentOutOfRangeException and nothing is cached.
    /// </summary>
    private static string Decode(int index, int offset, int length)
    {
        string text = Encoding.UTF8.GetString(EncodedBytes, offset, length);
        // Storing here is what lets later calls to the same accessor skip decoding. When two
        // threads miss at once, each decodes and writes an equal string, and the slot keeps
        // whichever write lands last.
        StringCache[index] = text;
        return text;
    }

    /// <summary>
    /// Runs once, before the first use of any static member, so no accessor can read the array
    /// while it is still masked. The cache is allocated first with every slot null, then the byte
    /// literal is built and unmasked in place.
    /// </summary>
    static StringTable()
    {
        // 166 slots, one for each accessor from Text0 through Text165.
        StringCache = new string[166];
        EncodedBytes = new byte[]
        {
            238, 249, 225, 255, 235, 253, 243, 225, 227, 225, 229, 237, 221, 151, 217, 133,
            214, 218, 218, 220, 210, 159, 204, 207, 219, 221, 196, 212, 196, 151, 86, 53,
            30, 171, 243, 184, 243, 213, 220, 193, 193, 211, 195, 205, 174, 219, 224, 254,
            169, 230, 177, 197, 237, 181, 248, 237, 251, 212, 245, 255, 243, 229, 253, 246,
            190, 184, 184, 165, 206, 199, 222, 221, 209, 195, 132, 145, 143, 206, 176, 182,
            170, 183, 216, 209, 205, 207, 204, 221, 150, 131, 153, 216, 162, 164, 164, 185,
            234, 227, 254, 249, 254, 239, 168, 189, 171, 234, 148, 146, 133, 147, 129, 247,
            234, 235, 248, 241, 236, 239, 239, 253, 182, 163, 185, 248, 130, 146, 230, 228,
            26, 11, 0, 27, 30, 28, 12, 73, 82, 74, 9, 117, 99, 20, 20, 21,
            26, 19, 11, 9, 14, 31, 88, 77, 91, 26, 100, 116, 5, 6, 4, 21,
            34, 56, 56, 57, 46, 107, 124, 100, 43, 71, 65, 51, 55, 55, 36, 45,
            40, 43, 43, 57, 122, 111, 117, 52, 86, 82, 34, 35, 38, 55, 60, 39,
            90, 88, 72, 13, 30, 6, 69, 41, 35, 80, 81, 81, 70, 79, 87, 85,
            74, 91, 28, 9, 23, 86, 56, 60, 65, 65, 64, 81, 94, 68, 68, 69,
            106, 47, 56, 32, 103, 27, 24, 29, 111, 113, 116, 117, 102, 23, 54, 42,
            122, 115, 106, 105, 109, 127, 56, 45, 59, 122, 4, 5, 6, 122, 103, 97,
            159, 139, 128, 154, 158, 159, 140, 201, 210, 202, 137, 245, 254, 149, 148, 149,
            154, 147, 138, 137, 141, 159, 216, 205, 219, 154, 228, 233, 133, 135, 132, 149,
            162, 184, 184, 185, 174, 235, 252, 228, 171, 215, 216, 183, 182, 183, 164, 173,
            172, 171, 168, 185, 250, 239, 245, 180, 202, 227, 226, 248, 248, 227, 241, 231,
            178, 187, 197, 218, 216, 223, 174, 205, 202, 209, 208, 210, 198, 131, 148, 140,
            211, 163, 168, 212, 205, 201, 201, 191, 210, 219, 194, 193, 197, 215, 144, 133,
            163, 226, 144, 153, 227, 251, 254, 253, 128, 227, 232, 243, 246, 244, 228, 161,
            170, 178, 241, 129, 142, 242, 232, 234, 226, 145, 240, 249, 228, 231, 231, 245,
            78, 91, 65, 0, 105, 78, 69, 67, 81, 64, 72, 64, 97, 116, 9, 23,
            14, 11, 14, 109, 30, 23, 14, 13, 1, 19, 84, 65, 95, 30, 115, 102,
            39, 56, 60, 57, 59, 91, 44, 37, 49, 51, 48, 33, 98, 119, 109, 44,
            64, 75, 84, 57, 54, 45, 44, 46, 50, 119, 96, 120, 63, 77, 68, 89,
            74, 67, 91, 89, 94, 79, 8, 29, 11, 74, 58, 49, 42, 71, 76, 83,
            74, 75, 88, 29, 14, 22, 85, 39, 23, 17, 2, 16, 49, 60, 64, 71,
            122, 63, 104, 97, 124, 127, 127, 109, 38, 51, 41, 104, 1, 12, 112, 119,
            106, 63, 120, 113, 108, 111, 111, 125, 54, 35, 57, 120, 17, 15, 96, 103,
            154, 223, 136, 129, 156, 159, 159, 141, 198, 211, 201, 136, 225, 255, 144, 150,
            138, 207, 152, 145, 141, 143, 140, 157, 214, 195, 217, 152, 236, 243, 134, 135,
            186, 171, 160, 187, 190, 188, 172, 233, 242, 234, 169, 219, 194, 181, 183, 181,
            186, 179, 170, 169, 173, 191, 248, 237, 251, 186, 202, 213, 162, 165, 165, 181,
            194, 217, 216, 218, 206, 139, 156, 132, 203, 185, 164, 213, 212, 214, 196, 205,
            201, 203, 200, 217, 154, 143, 149, 212, 168, 183, 198, 195, 199, 215, 220, 199,
            250, 248, 232, 173, 190, 166, 229, 151, 134, 245, 242, 240, 230, 239, 247, 245,
            234, 251, 188, 169, 183, 246, 134, 137, 224, 224, 224, 241, 254, 229, 228, 230,
            10, 79, 88, 64, 7, 117, 120, 31, 17, 19, 0, 9, 21, 23, 20, 5,
            94, 75, 81, 16, 100, 107, 8, 12, 3, 19, 24, 3, 6, 4, 20, 81,
            122, 98, 33, 83, 90, 59, 61, 60, 34, 43, 51, 49, 54, 39, 96, 117,
            115, 50, 66, 77, 42, 46, 45, 61, 58, 37, 32, 33, 54, 115, 100, 124,
            67, 40, 56, 42, 34, 79, 68, 95, 82, 80, 64, 5, 22, 14, 77, 38,
            42, 56, 52, 89, 86, 76, 76, 77, 82, 23, 0, 24, 95, 38, 56, 27,
            120, 121, 120, 105, 102, 125, 124, 126, 98, 39, 48, 40, 111, 22, 8, 43,
            105, 105, 104, 121, 118, 109, 108, 110, 114, 55, 32, 56, 127, 6, 24, 59,
            158, 153, 152, 137, 134, 157, 156, 158, 130, 199, 208, 200, 143, 253, 245, 150,
            136, 139, 152, 145, 140, 143, 143, 157, 214, 195, 217, 152, 236, 230, 129, 135,
            186, 171, 160, 187, 190, 188, 172, 233, 242, 234, 169, 219, 215, 177, 182, 181,
            186, 179, 170, 169, 173, 191, 248, 237, 251, 186, 249, 220, 204, 164, 166, 165,
            202, 195, 218, 217, 221, 207, 136, 157, 139, 202, 178, 182, 210, 213, 212, 197,
            210, 201, 200, 202, 222, 155, 140, 148, 219, 157, 149, 133, 129, 152, 134, 158,
            159, 152, 141, 154, 145, 129, 137, 153, 149, 140, 146, 138, 153, 134, 128, 129,
            136, 158, 139, 138, 139, 140, 153, 142, 141, 157, 149, 133, 129, 152, 134, 158,
            117, 123, 103, 123, 122, 107, 105, 107, 99, 118, 108, 117, 121, 105, 97, 113,
            109, 116, 106, 114, 97, 111, 115, 111, 102, 64, 85, 67, 95, 86, 88, 21,
            122, 100, 122, 125, 91, 92, 73, 94, 93, 80, 69, 83, 79, 70, 72, 90,
            74, 84, 74, 77, 75, 76, 89, 78, 77, 81, 81, 68, 82, 72, 70, 84,
            62, 46, 61, 58, 44, 28, 21, 30, 22, 6, 13, 65, 22, 21, 13, 11,
            14, 30, 10, 44, 45, 58, 47, 34, 54, 60, 51, 36, 59, 50, 58, 33,
            21, 27, 26, 0, 0, 27, 9, 31, 22, 16, 16, 13, 118, 118, 118, 118,
            110, 110, 110, 110, 102, 102, 29, 31, 17, 23, 21, 23, 63, 58, 53, 50,
            207, 206, 196, 197, 199, 223, 223, 200, 192, 194, 210, 194, 201, 195, 193, 132,
            154, 139, 152, 180, 180, 239, 235, 157, 244, 252, 226, 252, 187, 189, 228, 231,
            195, 197, 220, 132, 132, 251, 233, 245, 246, 239, 233, 239, 227, 245, 225, 230,
            238, 253, 241, 252, 242, 251, 236, 239, 251, 240, 245, 197, 211, 207, 192, 193,
            175, 179, 188, 219, 217, 223, 184, 168, 186, 183, 209, 217, 214, 179, 161, 189,
            174, 194, 200, 170, 187, 171, 177, 188, 181, 211, 208, 193, 214, 199, 212, 166,
            143, 159, 133, 136, 137, 239, 253, 237, 243, 206, 202, 141, 143, 137, 129, 229,
            147, 149, 142, 156, 140, 140, 153, 240, 158, 154, 158, 148, 246, 149, 155, 141,
            10, 110, 100, 108, 99, 106, 98, 121, 125, 118, 110, 114, 115, 119, 116, 106,
            104, 111, 125, 125, 80, 74, 80, 81, 3, 1, 8, 2, 15, 114, 117, 123,
            59, 56, 77, 72, 64, 55, 89, 93, 65, 66, 85, 81, 69, 66, 77, 55,
            85, 93, 45, 74, 71, 82, 94, 82, 94, 92, 87, 72, 73, 66, 90, 70,
            63, 59, 56, 38, 60, 59, 41, 41, 32, 34, 50, 34, 41, 35, 33, 72,
            46, 62, 32, 45, 94, 48, 58, 59, 127, 121, 50, 48, 36, 52, 59, 49,
            15, 102, 28, 12, 22, 27, 108, 122, 98, 115, 96, 116, 75, 77, 6, 4,
            8, 24, 23, 29, 27, 29, 29, 15, 17, 28, 20, 20, 111, 103, 116, 100,
            138, 153, 136, 137, 134, 193, 195, 217, 130, 209, 193, 210, 210, 194, 214, 204,
            201, 222, 220, 144, 251, 248, 156, 238, 251, 233, 245, 145, 150, 218, 217, 153,
            170, 230, 229, 132, 132, 200, 205, 221, 162, 163, 237, 236, 170, 183, 164, 232,
            247, 150, 146, 221, 215, 205, 217, 222, 198, 218, 223, 223, 182, 166, 153, 159,
            169, 167, 187, 228, 228, 191, 190, 164, 172, 183, 192, 205, 215, 234, 238, 177,
            191, 163, 172, 217, 210, 211, 222, 206, 208, 223, 220, 211, 212, 250, 254, 183,
            139, 153, 232, 152, 156, 140, 131, 137, 135, 227, 236, 140, 234, 241, 232, 132,
            246, 159, 149, 152, 138, 141, 149, 133, 242, 225, 229, 147, 151, 133, 151, 154,
            110, 110, 8, 11, 2, 3, 30, 1, 22, 15, 2, 99, 111, 115, 105, 100,
            106, 27, 20, 9, 18, 15, 18, 30, 17, 109, 104, 112, 59, 61, 106, 101,
            93, 85, 68, 69, 80, 76, 69, 63, 58, 14, 10, 95, 86, 86, 90, 93,
            64, 22, 18, 71, 88, 80, 66, 92, 34, 77, 86, 85, 72, 81, 71, 24,
            96, 53, 47, 43, 48, 40, 47, 65, 32, 61, 38, 50, 107, 109, 58, 39,
            43, 87, 74, 85, 72, 33, 58, 57, 35, 50, 92, 47, 52, 47, 88, 71,
            122, 123, 22, 15, 10, 17, 14, 14, 110, 13, 108, 15, 24, 5, 119, 105,
            20, 119, 116, 23, 0, 29, 25, 3, 16, 107, 14, 19, 3, 123, 26, 121,
            243, 245, 234, 144, 240, 237, 158, 243, 229, 229, 225, 141
        };
        // Unmasks every byte in place by XOR with its own position and the constant 0xAA (170).
        // The int result is cast back to byte, which keeps only the low eight bits, so positions
        // 256 apart share the same positional mask: position 300 masks like position 44. XOR
        // undoes itself, so a second pass would mask the data again; the loop must run exactly
        // once.
        for (int i = 0; i < EncodedBytes.Length; i++)
        {
            EncodedBytes[i] = (byte)(EncodedBytes[i] ^ i ^ 0xAA);
        }
    }

    /// <summary>
    /// Slot 0 covers bytes 0 to 11, the first 12 bytes. The ?? operator sends only a null slot to
    /// Decode, so any cached string, including an empty one, is returned as is.
    /// </summary>
    public static string Text0()
    {
        return StringCache[0] ?? Decode(0, 0, 12);
    }

    /// <summary>
    /// Starts at 12, right where Text0 ends (0 + 12), and takes 25 bytes, stopping just before 37,
    /// the offset Text2 uses.
    /// </summary>
    public static string Text1()
    {
        return StringCache[1] ?? Decode(1, 12, 25);
    }

    /// <summary>
    /// Three bytes, 37 to 39. Each offset equals the previous offset plus its length, so changing
    /// one length means shifting every later offset.
    /// </summary>
    public static string Text2()
    {
        return StringCache[2] ?? Decode(2, 37, 3);
    }

    public static string Text3()
    {
        return StringCache[3] ?? Decode(3, 40, 4);
    }

    /// <summary>
    /// Bytes 44 to 56 (13 bytes); 44 + 13 = 57 is where Text5 begins.
    /// </summary>
    public static string Text4()
    {
        return StringCache[4] ?? Decode(4, 44, 13);
    }

    public static string Text5()
    {
        return StringCache[5] ?? Decode(5, 57, 7);
    }

    /// <summary>
    /// Text6, Text7 and Text8 are three 14-byte slices back to back at 64, 78 and 92, together
    /// ending before 106.
    /// </summary>
    public static string Text6()
    {
        return StringCache[6] ?? Decode(6, 64, 14);
    }

    public static string Text7()
    {
        return StringCache[7] ?? Decode(7, 78, 14);
    }

    public static string Text8()
    {
        return StringCache[8] ?? Decode(8, 92, 14);
    }

    /// <summary>
    /// Three bytes, 106 to 108, between the 14-byte run and the 15-byte run.
    /// </summary>
    public static string Text9()
    {
        return StringCache[9] ?? Decode(9, 106, 3);
    }

    /// <summary>
    /// Text10 through Text17 are eight 15-byte slices from 109 up to 228, each offset 15 above the
    /// last: 109, 124, 139 and so on to 214.
    /// </summary>
    public static string Text10()
    {
        return StringCache[10] ?? Decode(10, 109, 15);
    }

    public static string Text11()
    {
        return StringCache[11] ?? Decode(11, 124, 15);
    }

    public static string Text12()
    {
        return StringCache[12] ?? Decode(12, 139, 15);
    }

    public static string Text13()
    {
        return StringCache[13] ?? Decode(13, 154, 15);
    }

    public static string Text14()
    {
        return StringCache[14] ?? Decode(14, 169, 15);
    }

    public static string Text15()
    {
        return StringCache[15] ?? Decode(15, 184, 15);
    }

    public static string Text16()
    {
        return StringCache[16] ?? Decode(16, 199, 15);
    }

    public static string Text17()
    {
        return StringCache[17] ?? Decode(17, 214, 15);
    }

    /// <summary>
    /// 21 bytes, 229 to 249; it starts at 214 + 15 = 229, right after Text17.
    /// </summary>
    public static string Text18()
    {
        return StringCache[18] ?? Decode(18, 229, 21);
    }

    /// <summary>
    /// 17 bytes, 250 to 266.
    /// </summary>
    public static string Text19()
    {
        return StringCache[19] ?? Decode(19, 250, 17);
    }

    /// <summary>
    /// Text20 to Text22 are 15-byte slices at 267, 282 and 297, ending before 312.
    /// </summary>
    public static string Text20()
    {
        return StringCache[20] ?? Decode(20, 267, 15);
    }

    public static string Text21()
    {
        return StringCache[21] ?? Decode(21, 282, 15);
    }

    public static string Text22()
    {
        return StringCache[22] ?? Decode(22, 297, 15);
    }

    /// <summary>
    /// Eight bytes, 312 to 319.
    /// </summary>
    public static string Text23()
    {
        return StringCache[23] ?? Decode(23, 312, 8);
    }

    /// <summary>
    /// Text24 to Text27 are 17-byte slices at 320, 337, 354 and 371, ending before 388.
    /// </summary>
    public static string Text24()
    {
        return StringCache[24] ?? Decode(24, 320, 17);
    }

    public static string Text25()
    {
        return StringCache[25] ?? Decode(25, 337, 17);
    }

    public static string Text26()
    {
        return StringCache[26] ?? Decode(26, 354, 17);
    }

    public static string Text27()
    {
        return StringCache[27] ?? Decode(27, 371, 17);
    }

    /// <summary>
    /// Eight bytes, 388 to 395.
    /// </summary>
    public static string Text28()
    {
        return StringCache[28] ?? Decode(28, 388, 8);
    }

    /// <summary>
    /// Text29 and Text30 are 18-byte slices at 396 and 414.
    /// </summary>
    public static string Text29()
    {
        return StringCache[29] ?? Decode(29, 396, 18);
    }

    public static string Text30()
    {
        return StringCache[30] ?? Decode(30, 414, 18);
    }

    /// <summary>
    /// Text31 to Text33 are 13-byte slices at 432, 445 and 458, ending before 471.
    /// </summary>
    public static string Text31()
    {
        return StringCache[31] ?? Decode(31, 432, 13);
    }

    public static string Text32()
    {
        return StringCache[32] ?? Decode(32, 445, 13);
    }

    public static string Text33()
    {
        return StringCache[33] ?? Decode(33, 458, 13);
    }

    /// <summary>
    /// Five bytes, 471 to 475.
    /// </summary>
    public static string Text34()
    {
        return StringCache[34] ?? Decode(34, 471, 5);
    }

    /// <summary>
    /// Text35 to Text38 are 16-byte slices at 476, 492, 508 and 524, ending before 540.
    /// </summary>
    public static string Text35()
    {
        return StringCache[35] ?? Decode(35, 476, 16);
    }

    public static string Text36()
    {
        return StringCache[36] ?? Decode(36, 492, 16);
    }

    public static string Text37()
    {
        return StringCache[37] ?? Decode(37, 508, 16);
    }

    public static string Text38()
    {
        return StringCache[38] ?? Decode(38, 524, 16);
    }

    /// <summary>
    /// Text39 through Text49 are eleven 15-byte slices starting at 540; 540 + 11 × 15 = 705, where
    /// Text50 begins.
    /// </summary>
    public static string Text39()
    {
        return StringCache[39] ?? Decode(39, 540, 15);
    }

    public static string Text40()
    {
        return StringCache[40] ?? Decode(40, 555, 15);
    }

    public static string Text41()
    {
        return StringCache[41] ?? Decode(41, 570, 15);
    }

    public static string Text42()
    {
        return StringCache[42] ?? Decode(42, 585, 15);
    }

    public static string Text43()
    {
        return StringCache[43] ?? Decode(43, 600, 15);
    }

    public static string Text44()
    {
        return StringCache[44] ?? Decode(44, 615, 15);
    }

    public static string Text45()
    {
        return StringCache[45] ?? Decode(45, 630, 15);
    }

    public static string Text46()
    {
        return StringCache[46] ?? Decode(46, 645, 15);
    }

    public static string Text47()
    {
        return StringCache[47] ?? Decode(47, 660, 15);
    }

    public static string Text48()
    {
        return StringCache[48] ?? Decode(48, 675, 15);
    }

    public static string Text49()
    {
        return StringCache[49] ?? Decode(49, 690, 15);
    }

    /// <summary>
    /// Text50 and Text51 are 14-byte slices at 705 and 719.
    /// </summary>
    public static string Text50()
    {
        return StringCache[50] ?? Decode(50, 705, 14);
    }

    public static string Text51()
    {
        return StringCache[51] ?? Decode(51, 719, 14);
    }

    /// <summary>
    /// Text52 to Text54 are 16-byte slices at 733, 749 and 765, ending before 781.
    /// </summary>
    public static string Text52()
    {
        return StringCache[52] ?? Decode(52, 733, 16);
    }

    public static string Text53()
    {
        return StringCache[53] ?? Decode(53, 749, 16);
    }

    public static string Text54()
    {
        return StringCache[54] ?? Decode(54, 765, 16);
    }

    /// <summary>
    /// Text55 to Text57 are 15-byte slices at 781, 796 and 811.
    /// </summary>
    public static string Text55()
    {
        return StringCache[55] ?? Decode(55, 781, 15);
    }

    public static string Text56()
    {
        return StringCache[56] ?? Decode(56, 796, 15);
    }

    public static string Text57()
    {
        return StringCache[57] ?? Decode(57, 811, 15);
    }

    /// <summary>
    /// 16 bytes, 826 to 841. This breaks the 15-byte run, so Text59 starts at 842, not 841.
    /// </summary>
    public static string Text58()
    {
        return StringCache[58] ?? Decode(58, 826, 16);
    }

    public static string Text59()
    {
        return StringCache[59] ?? Decode(59, 842, 15);
    }

    /// <summary>
    /// Seven bytes, 857 to 863.
    /// </summary>
    public static string Text60()
    {
        return StringCache[60] ?? Decode(60, 857, 7);
    }

    /// <summary>
    /// 20 bytes, 864 to 883.
    /// </summary>
    public static string Text61()
    {
        return StringCache[61] ?? Decode(61, 864, 20);
    }

    public static string Text62()
    {
        return StringCache[62] ?? Decode(62, 884, 17);
    }

    /// <summary>
    /// 20 bytes, 901 to 920; Text62 (17 bytes from 884) fills the gap before it.
    /// </summary>
    public static string Text63()
    {
        return StringCache[63] ?? Decode(63, 901, 20);
    }

    public static string Text64()
    {
        return StringCache[64] ?? Decode(64, 921, 11);
    }

    public static string Text65()
    {
        return StringCache[65] ?? Decode(65, 932, 16);
    }

    public static string Text66()
    {
        return StringCache[66] ?? Decode(66, 948, 14);
    }

    /// <summary>
    /// Three bytes, 962 to 964.
    /// </summary>
    public static string Text67()
    {
        return StringCache[67] ?? Decode(67, 962, 3);
    }

    public static string Text68()
    {
        return StringCache[68] ?? Decode(68, 965, 14);
    }

    /// <summary>
    /// 21 bytes, 979 to 999, so Text70 begins at exactly 1000.
    /// </summary>
    public static string Text69()
    {
        return StringCache[69] ?? Decode(69, 979, 21);
    }

    public static string Text70()
    {
        return StringCache[70] ?? Decode(70, 1000, 4);
    }

    public static string Text71()
    {
        return StringCache[71] ?? Decode(71, 1004, 16);
    }

    public static string Text72()
    {
        return StringCache[72] ?? Decode(72, 1020, 5);
    }

    public static string Text73()
    {
        return StringCache[73] ?? Decode(73, 1025, 7);
    }

    public static string Text74()
    {
        return StringCache[74] ?? Decode(74, 1032, 7);
    }

    public static string Text75()
    {
        return StringCache[75] ?? Decode(75, 1039, 4);
    }

    /// <summary>
    /// Two bytes, 1043 to 1044, the shortest slice so far; it can decode to one or two characters.
    /// </summary>
    public static string Text76()
    {
        return StringCache[76] ?? Decode(76, 1043, 2);
    }

    public static string Text77()
    {
        return StringCache[77] ?? Decode(77, 1045, 3);
    }

    public static string Text78()
    {
        return StringCache[78] ?? Decode(78, 1048, 6);
    }

    public static string Text79()
    {
        return StringCache[79] ?? Decode(79, 1054, 7);
    }

    public static string Text80()
    {
        return StringCache[80] ?? Decode(80, 1061, 4);
    }

    public static string Text81()
    {
        return StringCache[81] ?? Decode(81, 1065, 4);
    }

    public static string Text82()
    {
        return StringCache[82] ?? Decode(82, 1069, 4);
    }

    public static string Text83()
    {
        return StringCache[83] ?? Decode(83, 1073, 5);
    }

    public static string Text84()
    {
        return StringCache[84] ?? Decode(84, 1078, 5);
    }

    public static string Text85()
    {
        return StringCache[85] ?? Decode(85, 1083, 4);
    }

    public static string Text86()
    {
        return StringCache[86] ?? Decode(86, 1087, 7);
    }

    public static string Text87()
    {
        return StringCache[87] ?? Decode(87, 1094, 7);
    }

    public static string Text88()
    {
        return StringCache[88] ?? Decode(88, 1101, 6);
    }

    public static string Text89()
    {
        return StringCache[89] ?? Decode(89, 1107, 7);
    }

    public static string Text90()
    {
        return StringCache[90] ?? Decode(90, 1114, 5);
    }

    /// <summary>
    /// 12 bytes, 1119 to 1130.
    /// </summary>
    public static string Text91()
    {
        return StringCache[91] ?? Decode(91, 1119, 12);
    }

    public static string Text92()
    {
        return StringCache[92] ?? Decode(92, 1131, 5);
    }

    public static string Text93()
    {
        return StringCache[93] ?? Decode(93, 1136, 13);
    }

    public static string Text94()
    {
        return StringCache[94] ?? Decode(94, 1149, 4);
    }

    /// <summary>
    /// 19 bytes, 1153 to 1171.
    /// </summary>
    public static string Text95()
    {
        return StringCache[95] ?? Decode(95, 1153, 19);
    }

    public static string Text96()
    {
        return StringCache[96] ?? Decode(96, 1172, 4);
    }

    public static string Text97()
    {
        return StringCache[97] ?? Decode(97, 1176, 3);
    }

    public static string Text98()
    {
        return StringCache[98] ?? Decode(98, 1179, 2);
    }

    public static string Text99()
    {
        return StringCache[99] ?? Decode(99, 1181, 5);
    }

    public static string Text100()
    {
        return StringCache[100] ?? Decode(100, 1186, 4);
    }

    public static string Text101()
    {
        return StringCache[101] ?? Decode(101, 1190, 4);
    }

    public static string Text102()
    {
        return StringCache[102] ?? Decode(102, 1194, 4);
    }

    public static string Text103()
    {
        return StringCache[103] ?? Decode(103, 1198, 5);
    }

    /// <summary>
    /// 21 bytes, 1203 to 1223, after a run of short slices.
    /// </summary>
    public static string Text104()
    {
        return StringCache[104] ?? Decode(104, 1203, 21);
    }

    public static string Text105()
    {
        return StringCache[105] ?? Decode(105, 1224, 18);
    }

    /// <summary>
    /// 20 bytes, 1242 to 1261.
    /// </summary>
    public static string Text106()
    {
        return StringCache[106] ?? Decode(106, 1242, 20);
    }

    public static string Text107()
    {
        return StringCache[107] ?? Decode(107, 1262, 7);
    }

    public static string Text108()
    {
        return StringCache[108] ?? Decode(108, 1269, 9);
    }

    public static string Text109()
    {
        return StringCache[109] ?? Decode(109, 1278, 5);
    }

    /// <summary>
    /// 17 bytes, 1283 to 1299.
    /// </summary>
    public static string Text110()
    {
        return StringCache[110] ?? Decode(110, 1283, 17);
    }

    public static string Text111()
    {
        return StringCache[111] ?? Decode(111, 1300, 3);
    }

    public static string Text112()
    {
        return StringCache[112] ?? Decode(112, 1303, 5);
    }

    public static string Text113()
    {
        return StringCache[113] ?? Decode(113, 1308, 4);
    }

    public static string Text114()
    {
        return StringCache[114] ?? Decode(114, 1312, 5);
    }

    public static string Text115()
    {
        return StringCache[115] ?? Decode(115, 1317, 4);
    }

    /// <summary>
    /// Ten bytes, 1321 to 1330.
    /// </summary>
    public static string Text116()
    {
        return StringCache[116] ?? Decode(116, 1321, 10);
    }

    public static string Text117()
    {
        return StringCache[117] ?? Decode(117, 1331, 13);
    }

    public static string Text118()
    {
        return StringCache[118] ?? Decode(118, 1344, 5);
    }

    public static string Text119()
    {
        return StringCache[119] ?? Decode(119, 1349, 6);
    }

    public static string Text120()
    {
        return StringCache[120] ?? Decode(120, 1355, 4);
    }

    public static string Text121()
    {
        return StringCache[121] ?? Decode(121, 1359, 5);
    }

    /// <summary>
    /// A single byte at 1364, so the result has at most one character, and only if that byte is a
    /// one-byte UTF-8 sequence.
    /// </summary>
    public static string Text122()
    {
        return StringCache[122] ?? Decode(122, 1364, 1);
    }

    public static string Text123()
    {
        return StringCache[123] ?? Decode(123, 1365, 5);
    }

    public static string Text124()
    {
        return StringCache[124] ?? Decode(124, 1370, 2);
    }

    public static string Text125()
    {
        return StringCache[125] ?? Decode(125, 1372, 3);
    }

    public static string Text126()
    {
        return StringCache[126] ?? Decode(126, 1375, 4);
    }

    public static string Text127()
    {
        return StringCache[127] ?? Decode(127, 1379, 7);
    }

    public static string Text128()
    {
        return StringCache[128] ?? Decode(128, 1386, 7);
    }

    /// <summary>
    /// Eight bytes, 1393 to 1400.
    /// </summary>
    public static string Text129()
    {
        return StringCache[129] ?? Decode(129, 1393, 8);
    }

    public static string Text130()
    {
        return StringCache[130] ?? Decode(130, 1401, 2);
    }

    /// <summary>
    /// Eight bytes, 1403 to 1410, sitting between the two-byte slices of Text130 (1401) and Text132
    /// (1411).
    /// </summary>
    public static string Text131()
    {
        return StringCache[131] ?? Decode(131, 1403, 8);
    }

    public static string Text132()
    {
        return StringCache[132] ?? Decode(132, 1411, 2);
    }

    public static string Text133()
    {
        return StringCache[133] ?? Decode(133, 1413, 6);
    }

    public static string Text134()
    {
        return StringCache[134] ?? Decode(134, 1419, 7);
    }

    public static string Text135()
    {
        return StringCache[135] ?? Decode(135, 1426, 3);
    }

    public static string Text136()
    {
        return StringCache[136] ?? Decode(136, 1429, 4);
    }

    public static string Text137()
    {
        return StringCache[137] ?? Decode(137, 1433, 5);
    }

    public static string Text138()
    {
        return StringCache[138] ?? Decode(138, 1438, 3);
    }

    public static string Text139()
    {
        return StringCache[139] ?? Decode(139, 1441, 3);
    }

    public static string Text140()
    {
        return StringCache[140] ?? Decode(140, 1444, 7);
    }

    public static string Text141()
    {
        return StringCache[141] ?? Decode(141, 1451, 3);
    }

    public static string Text142()
    {
        return StringCache[142] ?? Decode(142, 1454, 5);
    }

    public static string Text143()
    {
        return StringCache[143] ?? Decode(143, 1459, 3);
    }

    public static string Text144()
    {
        return StringCache[144] ?? Decode(144, 1462, 3);
    }

    public static string Text145()
    {
        return StringCache[145] ?? Decode(145, 1465, 3);
    }

    public static string Text146()
    {
        return StringCache[146] ?? Decode(146, 1468, 5);
    }

    public static string Text147()
    {
        return StringCache[147] ?? Decode(147, 1473, 3);
    }

    public static string Text148()
    {
        return StringCache[148] ?? Decode(148, 1476, 3);
    }

    public static string Text149()
    {
        return StringCache[149] ?? Decode(149, 1479, 7);
    }

    public static string Text150()
    {
        return StringCache[150] ?? Decode(150, 1486, 3);
    }

    /// <summary>
    /// Ten bytes, 1489 to 1498.
    /// </summary>
    public static string Text151()
    {
        return StringCache[151] ?? Decode(151, 1489, 10);
    }

    public static string Text152()
    {
        return StringCache[152] ?? Decode(152, 1499, 3);
    }

    public static string Text153()
    {
        return StringCache[153] ?? Decode(153, 1502, 7);
    }

    public static string Text154()
    {
        return StringCache[154] ?? Decode(154, 1509, 3);
    }

    public static string Text155()
    {
        return StringCache[155] ?? Decode(155, 1512, 4);
    }

    public static string Text156()
    {
        return StringCache[156] ?? Decode(156, 1516, 3);
    }

    public static string Text157()
    {
        return StringCache[157] ?? Decode(157, 1519, 3);
    }

    /// <summary>
    /// Two bytes, 1522 to 1523.
    /// </summary>
    public static string Text158()
    {
        return StringCache[158] ?? Decode(158, 1522, 2);
    }

    public static string Text159()
    {
        return StringCache[159] ?? Decode(159, 1524, 3);
    }

    public static string Text160()
    {
        return StringCache[160] ?? Decode(160, 1527, 3);
    }

    public static string Text161()
    {
        return StringCache[161] ?? Decode(161, 1530, 3);
    }

    public static string Text162()
    {
        return StringCache[162] ?? Decode(162, 1533, 4);
    }

    public static string Text163()
    {
        return StringCache[163] ?? Decode(163, 1537, 3);
    }

    public static string Text164()
    {
        return StringCache[164] ?? Decode(164, 1540, 3);
    }

    /// <summary>
    /// The last slice, five bytes at 1543 to 1547, so the used region ends at 1548. It reads slot
    /// 165, the highest index the 166-slot cache allows.
    /// </summary>
    public static string Text165()
    {
        return StringCache[165] ?? Decode(165, 1543, 5);
    }
}
