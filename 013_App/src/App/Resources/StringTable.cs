/*
 * Serves 705 fixed strings, stored as UTF-8 byte runs packed into one byte array, each through its
 * own numbered getter. The static constructor runs before any getter can read. It allocates the
 * 705-slot cache, then rewrites the whole array in place by XOR-ing each byte with its position
 * and the constant 170. Each getter checks its cache slot first. On a miss it passes a fixed slot
 * index, byte offset and byte length to Decode, which converts that run and stores the result in
 * the slot. The runs lie end to end from offset 0: GetString0 covers bytes 0 to 13 and GetString1
 * starts at 14.
 */
using System.Text;

namespace App.Resources {
	internal class StringTable {
		/// <summary>
		/// Holds the masked table until the static constructor finishes, and plain UTF-8 bytes
		/// after that. Getters address it only by offset and byte length, never by separators, so
		/// moving or resizing one run shifts every later offset. A run is half-open: offset 14 with
		/// length 4 means bytes 14, 15, 16 and 17.
		/// </summary>
		internal static byte[] EncodedData;

		/// <summary>
		/// One slot per getter, indices 0 to 704. A null slot means that string has not been
		/// decoded yet. A filled slot is returned as is by every later call to its getter, so each
		/// run is converted at most once per slot unless two threads miss at the same moment.
		/// </summary>
		internal static string[] CachedStrings;

		/// <summary>
		/// Shared by every getter. It converts length bytes starting at offset, stores the string
		/// at slot index, and returns it. The index must match the getter's own slot. Otherwise the
		/// getter keeps missing its own slot and decodes on every call, and it overwrites another
		/// getter's cached value.
		/// </summary>
		private static string Decode(int index, int offset, int length)
		{
			// The length is a byte count, not a character count, so a run holding multi-byte
			// characters gives a shorter string than its length. Encoding.UTF8 replaces invalid
			// byte sequences with U+FFFD rather than throwing. An offset plus length beyond the
			// array makes GetString throw ArgumentOutOfRangeException.
			string value = Encoding.UTF8.GetString(StringTable.EncodedData, offset, length);
			// The string is stored before it is returned, so the next call's null check finds it.
			// If two threads miss at once, each decodes the same bytes and writes an equal string,
			// and the later write stays.
			StringTable.CachedStrings[index] = value;
			return value;
		}

		/// <summary>
		/// Reads bytes 0 through 13. Because the first run is 14 bytes long, GetString1 begins at
		/// offset 14, which shows how the packed offsets chain together.
		/// </summary>
		public static string GetString0()
		{
			// If slot 0 is non-null, the left side of ?? returns it and Decode is skipped. Only
			// the first call, or a call racing it, pays for the UTF-8 conversion.
			return StringTable.CachedStrings[0] ?? StringTable.Decode(0, 0, 14);
		}

		/// <summary>
		/// Covers bytes 14 to 17, so the following run starts at 14 + 4 = 18.
		/// </summary>
		public static string GetString1()
		{
			return StringTable.CachedStrings[1] ?? StringTable.Decode(1, 14, 4);
		}

		/// <summary>
		/// Covers bytes 18 to 35. The mask removed from its first byte by the static constructor
		/// was 18 ^ 170 = 184.
		/// </summary>
		public static string GetString2()
		{
			return StringTable.CachedStrings[2] ?? StringTable.Decode(2, 18, 18);
		}

		/// <summary>
		/// Covers bytes 36 to 57, and GetString4 starts at 58. Its first byte was unmasked with 36
		/// ^ 170 = 142.
		/// </summary>
		public static string GetString3()
		{
			return StringTable.CachedStrings[3] ?? StringTable.Decode(3, 36, 22);
		}

		public static string GetString4()
		{
			return StringTable.CachedStrings[4] ?? StringTable.Decode(4, 58, 11);
		}

		/// <summary>
		/// Covers bytes 69 to 79, ending just before GetString6 at 80.
		/// </summary>
		public static string GetString5()
		{
			return StringTable.CachedStrings[5] ?? StringTable.Decode(5, 69, 11);
		}

		/// <summary>
		/// A 41-byte run over bytes 80 to 120. Its first byte's mask was 80 ^ 170 = 250, and each
		/// later byte's mask changes as the index grows.
		/// </summary>
		public static string GetString6()
		{
			return StringTable.CachedStrings[6] ?? StringTable.Decode(6, 80, 41);
		}

		public static string GetString7()
		{
			return StringTable.CachedStrings[7] ?? StringTable.Decode(7, 121, 15);
		}

		public static string GetString8()
		{
			return StringTable.CachedStrings[8] ?? StringTable.Decode(8, 136, 15);
		}

		/// <summary>
		/// Covers bytes 151 to 168. The first byte's mask was 151 ^ 170 = 61.
		/// </summary>
		public static string GetString9()
		{
			return StringTable.CachedStrings[9] ?? StringTable.Decode(9, 151, 18);
		}

		public static string GetString10()
		{
			return StringTable.CachedStrings[10] ?? StringTable.Decode(10, 169, 11);
		}

		/// <summary>
		/// A single byte at offset 180. Only a character below code point 128 fits in one UTF-8
		/// byte. Any other lone byte decodes to U+FFFD.
		/// </summary>
		public static string GetString11()
		{
			return StringTable.CachedStrings[11] ?? StringTable.Decode(11, 180, 1);
		}

		public static string GetString12()
		{
			return StringTable.CachedStrings[12] ?? StringTable.Decode(12, 181, 8);
		}

		public static string GetString13()
		{
			return StringTable.CachedStrings[13] ?? StringTable.Decode(13, 189, 9);
		}

		/// <summary>
		/// Covers bytes 198 to 217. The first byte's mask was 198 ^ 170 = 108.
		/// </summary>
		public static string GetString14()
		{
			return StringTable.CachedStrings[14] ?? StringTable.Decode(14, 198, 20);
		}

		public static string GetString15()
		{
			return StringTable.CachedStrings[15] ?? StringTable.Decode(15, 218, 3);
		}

		/// <summary>
		/// Another one-byte run, at offset 221, with the same one-byte limit as GetString11.
		/// </summary>
		public static string GetString16()
		{
			return StringTable.CachedStrings[16] ?? StringTable.Decode(16, 221, 1);
		}

		public static string GetString17()
		{
			return StringTable.CachedStrings[17] ?? StringTable.Decode(17, 222, 10);
		}

		public static string GetString18()
		{
			return StringTable.CachedStrings[18] ?? StringTable.Decode(18, 232, 3);
		}

		public static string GetString19()
		{
			return StringTable.CachedStrings[19] ?? StringTable.Decode(19, 235, 6);
		}

		/// <summary>
		/// Covers bytes 241 to 267 and spans index 256. Byte 255 was unmasked with 255 ^ 170 = 85.
		/// Byte 256 keeps only its low 8 bits, 0, so its mask drops back to 170.
		/// </summary>
		public static string GetString20()
		{
			return StringTable.CachedStrings[20] ?? StringTable.Decode(20, 241, 27);
		}

		public static string GetString21()
		{
			return StringTable.CachedStrings[21] ?? StringTable.Decode(21, 268, 7);
		}

		public static string GetString22()
		{
			return StringTable.CachedStrings[22] ?? StringTable.Decode(22, 275, 6);
		}

		/// <summary>
		/// Covers bytes 281 to 290. The low byte of 281 is 25, so the first byte's mask was 25 ^
		/// 170 = 179.
		/// </summary>
		public static string GetString23()
		{
			return StringTable.CachedStrings[23] ?? StringTable.Decode(23, 281, 10);
		}

		public static string GetString24()
		{
			return StringTable.CachedStrings[24] ?? StringTable.Decode(24, 291, 9);
		}

		public static string GetString25()
		{
			return StringTable.CachedStrings[25] ?? StringTable.Decode(25, 300, 10);
		}

		/// <summary>
		/// Covers bytes 310 to 324. The low byte of 310 is 54, giving a first-byte mask of 54 ^ 170
		/// = 156.
		/// </summary>
		public static string GetString26()
		{
			return StringTable.CachedStrings[26] ?? StringTable.Decode(26, 310, 15);
		}

		public static string GetString27()
		{
			return StringTable.CachedStrings[27] ?? StringTable.Decode(27, 325, 12);
		}

		/// <summary>
		/// Four bytes at 337 to 340. GetString29 follows directly with another 4 bytes at 341.
		/// </summary>
		public static string GetString28()
		{
			return StringTable.CachedStrings[28] ?? StringTable.Decode(28, 337, 4);
		}

		public static string GetString29()
		{
			return StringTable.CachedStrings[29] ?? StringTable.Decode(29, 341, 4);
		}

		public static string GetString30()
		{
			return StringTable.CachedStrings[30] ?? StringTable.Decode(30, 345, 3);
		}

		public static string GetString31()
		{
			return StringTable.CachedStrings[31] ?? StringTable.Decode(31, 348, 3);
		}

		/// <summary>
		/// A single byte at offset 351. GetString33 starts at 352.
		/// </summary>
		public static string GetString32()
		{
			return StringTable.CachedStrings[32] ?? StringTable.Decode(32, 351, 1);
		}

		public static string GetString33()
		{
			return StringTable.CachedStrings[33] ?? StringTable.Decode(33, 352, 12);
		}

		public static string GetString34()
		{
			return StringTable.CachedStrings[34] ?? StringTable.Decode(34, 364, 4);
		}

		public static string GetString35()
		{
			return StringTable.CachedStrings[35] ?? StringTable.Decode(35, 368, 8);
		}

		public static string GetString36()
		{
			return StringTable.CachedStrings[36] ?? StringTable.Decode(36, 376, 8);
		}

		public static string GetString37()
		{
			return StringTable.CachedStrings[37] ?? StringTable.Decode(37, 384, 12);
		}

		public static string GetString38()
		{
			return StringTable.CachedStrings[38] ?? StringTable.Decode(38, 396, 4);
		}

		public static string GetString39()
		{
			return StringTable.CachedStrings[39] ?? StringTable.Decode(39, 400, 13);
		}

		/// <summary>
		/// Two bytes at 413 and 414. In UTF-8 this holds either two ASCII characters or one
		/// two-byte character.
		/// </summary>
		public static string GetString40()
		{
			return StringTable.CachedStrings[40] ?? StringTable.Decode(40, 413, 2);
		}

		public static string GetString41()
		{
			return StringTable.CachedStrings[41] ?? StringTable.Decode(41, 415, 9);
		}

		public static string GetString42()
		{
			return StringTable.CachedStrings[42] ?? StringTable.Decode(42, 424, 7);
		}

		public static string GetString43()
		{
			return StringTable.CachedStrings[43] ?? StringTable.Decode(43, 431, 10);
		}

		public static string GetString44()
		{
			return StringTable.CachedStrings[44] ?? StringTable.Decode(44, 441, 5);
		}

		/// <summary>
		/// Covers bytes 446 to 460. Low byte 190 gives a first-byte mask of 190 ^ 170 = 20.
		/// </summary>
		public static string GetString45()
		{
			return StringTable.CachedStrings[45] ?? StringTable.Decode(45, 446, 15);
		}

		public static string GetString46()
		{
			return StringTable.CachedStrings[46] ?? StringTable.Decode(46, 461, 10);
		}

		public static string GetString47()
		{
			return StringTable.CachedStrings[47] ?? StringTable.Decode(47, 471, 12);
		}

		public static string GetString48()
		{
			return StringTable.CachedStrings[48] ?? StringTable.Decode(48, 483, 12);
		}

		/// <summary>
		/// Covers bytes 495 to 508 and ends three bytes short of the 512 boundary that GetString50
		/// crosses.
		/// </summary>
		public static string GetString49()
		{
			return StringTable.CachedStrings[49] ?? StringTable.Decode(49, 495, 14);
		}

		/// <summary>
		/// Covers bytes 509 to 525 and spans index 512. Bytes 509 to 511 use masks built from low
		/// bytes 253 to 255. Byte 512 is back to a mask of 170.
		/// </summary>
		public static string GetString50()
		{
			return StringTable.CachedStrings[50] ?? StringTable.Decode(50, 509, 17);
		}

		public static string GetString51()
		{
			return StringTable.CachedStrings[51] ?? StringTable.Decode(51, 526, 8);
		}

		/// <summary>
		/// A 63-byte run over 534 to 596. Low byte 22 gives a first-byte mask of 22 ^ 170 = 188.
		/// </summary>
		public static string GetString52()
		{
			return StringTable.CachedStrings[52] ?? StringTable.Decode(52, 534, 63);
		}

		public static string GetString53()
		{
			return StringTable.CachedStrings[53] ?? StringTable.Decode(53, 597, 12);
		}

		public static string GetString54()
		{
			return StringTable.CachedStrings[54] ?? StringTable.Decode(54, 609, 33);
		}

		/// <summary>
		/// Covers bytes 642 to 699. Low byte 130 gives a first-byte mask of 130 ^ 170 = 40.
		/// </summary>
		public static string GetString55()
		{
			return StringTable.CachedStrings[55] ?? StringTable.Decode(55, 642, 58);
		}

		public static string GetString56()
		{
			return StringTable.CachedStrings[56] ?? StringTable.Decode(56, 700, 20);
		}

		public static string GetString57()
		{
			return StringTable.CachedStrings[57] ?? StringTable.Decode(57, 720, 11);
		}

		public static string GetString58()
		{
			return StringTable.CachedStrings[58] ?? StringTable.Decode(58, 731, 6);
		}

		public static string GetString59()
		{
			return StringTable.CachedStrings[59] ?? StringTable.Decode(59, 737, 10);
		}

		public static string GetString60()
		{
			return StringTable.CachedStrings[60] ?? StringTable.Decode(60, 747, 3);
		}

		public static string GetString61()
		{
			return StringTable.CachedStrings[61] ?? StringTable.Decode(61, 750, 5);
		}

		/// <summary>
		/// Two bytes at 755 and 756.
		/// </summary>
		public static string GetString62()
		{
			return StringTable.CachedStrings[62] ?? StringTable.Decode(62, 755, 2);
		}

		public static string GetString63()
		{
			return StringTable.CachedStrings[63] ?? StringTable.Decode(63, 757, 5);
		}

		/// <summary>
		/// Covers bytes 762 to 768. Its last byte sits on 768 = 3 × 256, so that byte's mask was
		/// exactly 170.
		/// </summary>
		public static string GetString64()
		{
			return StringTable.CachedStrings[64] ?? StringTable.Decode(64, 762, 7);
		}

		public static string GetString65()
		{
			return StringTable.CachedStrings[65] ?? StringTable.Decode(65, 769, 12);
		}

		public static string GetString66()
		{
			return StringTable.CachedStrings[66] ?? StringTable.Decode(66, 781, 16);
		}

		public static string GetString67()
		{
			return StringTable.CachedStrings[67] ?? StringTable.Decode(67, 797, 19);
		}

		public static string GetString68()
		{
			return StringTable.CachedStrings[68] ?? StringTable.Decode(68, 816, 24);
		}

		/// <summary>
		/// A 51-byte run over 840 to 890. 840 - 768 = 72, so the first byte's mask was 72 ^ 170 =
		/// 226.
		/// </summary>
		public static string GetString69()
		{
			return StringTable.CachedStrings[69] ?? StringTable.Decode(69, 840, 51);
		}

		public static string GetString70()
		{
			return StringTable.CachedStrings[70] ?? StringTable.Decode(70, 891, 13);
		}

		public static string GetString71()
		{
			return StringTable.CachedStrings[71] ?? StringTable.Decode(71, 904, 11);
		}

		public static string GetString72()
		{
			return StringTable.CachedStrings[72] ?? StringTable.Decode(72, 915, 17);
		}

		public static string GetString73()
		{
			return StringTable.CachedStrings[73] ?? StringTable.Decode(73, 932, 22);
		}

		public static string GetString74()
		{
			return StringTable.CachedStrings[74] ?? StringTable.Decode(74, 954, 8);
		}

		public static string GetString75()
		{
			return StringTable.CachedStrings[75] ?? StringTable.Decode(75, 962, 6);
		}

		public static string GetString76()
		{
			return StringTable.CachedStrings[76] ?? StringTable.Decode(76, 968, 11);
		}

		/// <summary>
		/// Covers bytes 979 to 988, directly after GetString76 ends at 978.
		/// </summary>
		public static string GetString77()
		{
			return StringTable.CachedStrings[77] ?? StringTable.Decode(77, 979, 10);
		}

		public static string GetString78()
		{
			return StringTable.CachedStrings[78] ?? StringTable.Decode(78, 989, 10);
		}

		public static string GetString79()
		{
			return StringTable.CachedStrings[79] ?? StringTable.Decode(79, 999, 9);
		}

		/// <summary>
		/// Has length 0, so Decode returns an empty string without reading any byte. That string is
		/// not null, so later calls return it from the cache. The offset 1008 is not read here.
		/// </summary>
		public static string GetString80()
		{
			return StringTable.CachedStrings[80] ?? StringTable.Decode(80, 1008, 0);
		}

		/// <summary>
		/// Starts at 1008, the same offset as GetString80. The zero-length run before it consumed
		/// no bytes. This run covers 1008 to 1014.
		/// </summary>
		public static string GetString81()
		{
			return StringTable.CachedStrings[81] ?? StringTable.Decode(81, 1008, 7);
		}

		public static string GetString82()
		{
			return StringTable.CachedStrings[82] ?? StringTable.Decode(82, 1015, 9);
		}

		/// <summary>
		/// Starts exactly at 1024 = 4 × 256, so its first byte's mask was 170. The run covers 1024
		/// to 1033.
		/// </summary>
		public static string GetString83()
		{
			return StringTable.CachedStrings[83] ?? StringTable.Decode(83, 1024, 10);
		}

		public static string GetString84()
		{
			return StringTable.CachedStrings[84] ?? StringTable.Decode(84, 1034, 12);
		}

		public static string GetString85()
		{
			return StringTable.CachedStrings[85] ?? StringTable.Decode(85, 1046, 5);
		}

		/// <summary>
		/// A 42-byte run over 1051 to 1092. Low byte 27 gives a first-byte mask of 27 ^ 170 = 177.
		/// </summary>
		public static string GetString86()
		{
			return StringTable.CachedStrings[86] ?? StringTable.Decode(86, 1051, 42);
		}

		public static string GetString87()
		{
			return StringTable.CachedStrings[87] ?? StringTable.Decode(87, 1093, 12);
		}

		public static string GetString88()
		{
			return StringTable.CachedStrings[88] ?? StringTable.Decode(88, 1105, 37);
		}

		/// <summary>
		/// A 65-byte run over 1142 to 1206. 1142 - 1024 = 118, so the first byte's mask was 118 ^
		/// 170 = 220.
		/// </summary>
		public static string GetString89()
		{
			return StringTable.CachedStrings[89] ?? StringTable.Decode(89, 1142, 65);
		}

		public static string GetString90()
		{
			return StringTable.CachedStrings[90] ?? StringTable.Decode(90, 1207, 21);
		}

		public static string GetString91()
		{
			return StringTable.CachedStrings[91] ?? StringTable.Decode(91, 1228, 10);
		}

		public static string GetString92()
		{
			return StringTable.CachedStrings[92] ?? StringTable.Decode(92, 1238, 5);
		}

		public static string GetString93()
		{
			return StringTable.CachedStrings[93] ?? StringTable.Decode(93, 1243, 16);
		}

		public static string GetString94()
		{
			return StringTable.CachedStrings[94] ?? StringTable.Decode(94, 1259, 3);
		}

		public static string GetString95()
		{
			return StringTable.CachedStrings[95] ?? StringTable.Decode(95, 1262, 9);
		}

		public static string GetString96()
		{
			return StringTable.CachedStrings[96] ?? StringTable.Decode(96, 1271, 2);
		}

		/// <summary>
		/// Covers bytes 1273 to 1283 and spans 1280 = 5 × 256. Byte 1279 used mask 85 and byte 1280
		/// used 170.
		/// </summary>
		public static string GetString97()
		{
			return StringTable.CachedStrings[97] ?? StringTable.Decode(97, 1273, 11);
		}

		public static string GetString98()
		{
			return StringTable.CachedStrings[98] ?? StringTable.Decode(98, 1284, 7);
		}

		public static string GetString99()
		{
			return StringTable.CachedStrings[99] ?? StringTable.Decode(99, 1291, 11);
		}

		public static string GetString100()
		{
			return StringTable.CachedStrings[100] ?? StringTable.Decode(100, 1302, 2);
		}

		/// <summary>
		/// A 50-byte run over 1304 to 1353. Low byte 24 gives a first-byte mask of 178.
		/// </summary>
		public static string GetString101()
		{
			return StringTable.CachedStrings[101] ?? StringTable.Decode(101, 1304, 50);
		}

		public static string GetString102()
		{
			return StringTable.CachedStrings[102] ?? StringTable.Decode(102, 1354, 12);
		}

		public static string GetString103()
		{
			return StringTable.CachedStrings[103] ?? StringTable.Decode(103, 1366, 10);
		}

		/// <summary>
		/// A one-byte run at 1376, between two 10-byte runs.
		/// </summary>
		public static string GetString104()
		{
			return StringTable.CachedStrings[104] ?? StringTable.Decode(104, 1376, 1);
		}

		public static string GetString105()
		{
			return StringTable.CachedStrings[105] ?? StringTable.Decode(105, 1377, 10);
		}

		/// <summary>
		/// A 60-byte run over 1387 to 1446. Low byte 107 gives a first-byte mask of 107 ^ 170 =
		/// 193.
		/// </summary>
		public static string GetString106()
		{
			return StringTable.CachedStrings[106] ?? StringTable.Decode(106, 1387, 60);
		}

		public static string GetString107()
		{
			return StringTable.CachedStrings[107] ?? StringTable.Decode(107, 1447, 22);
		}

		public static string GetString108()
		{
			return StringTable.CachedStrings[108] ?? StringTable.Decode(108, 1469, 5);
		}

		public static string GetString109()
		{
			return StringTable.CachedStrings[109] ?? StringTable.Decode(109, 1474, 3);
		}

		public static string GetString110()
		{
			return StringTable.CachedStrings[110] ?? StringTable.Decode(110, 1477, 10);
		}

		public static string GetString111()
		{
			return StringTable.CachedStrings[111] ?? StringTable.Decode(111, 1487, 18);
		}

		public static string GetString112()
		{
			return StringTable.CachedStrings[112] ?? StringTable.Decode(112, 1505, 7);
		}

		public static string GetString113()
		{
			return StringTable.CachedStrings[113] ?? StringTable.Decode(113, 1512, 8);
		}

		public static string GetString114()
		{
			return StringTable.CachedStrings[114] ?? StringTable.Decode(114, 1520, 10);
		}

		/// <summary>
		/// Covers bytes 1530 to 1539 and spans 1536 = 6 × 256, where the mask wraps to 170.
		/// </summary>
		public static string GetString115()
		{
			return StringTable.CachedStrings[115] ?? StringTable.Decode(115, 1530, 10);
		}

		public static string GetString116()
		{
			return StringTable.CachedStrings[116] ?? StringTable.Decode(116, 1540, 15);
		}

		public static string GetString117()
		{
			return StringTable.CachedStrings[117] ?? StringTable.Decode(117, 1555, 6);
		}

		public static string GetString118()
		{
			return StringTable.CachedStrings[118] ?? StringTable.Decode(118, 1561, 7);
		}

		public static string GetString119()
		{
			return StringTable.CachedStrings[119] ?? StringTable.Decode(119, 1568, 11);
		}

		public static string GetString120()
		{
			return StringTable.CachedStrings[120] ?? StringTable.Decode(120, 1579, 4);
		}

		public static string GetString121()
		{
			return StringTable.CachedStrings[121] ?? StringTable.Decode(121, 1583, 8);
		}

		public static string GetString122()
		{
			return StringTable.CachedStrings[122] ?? StringTable.Decode(122, 1591, 5);
		}

		public static string GetString123()
		{
			return StringTable.CachedStrings[123] ?? StringTable.Decode(123, 1596, 4);
		}

		public static string GetString124()
		{
			return StringTable.CachedStrings[124] ?? StringTable.Decode(124, 1600, 6);
		}

		public static string GetString125()
		{
			return StringTable.CachedStrings[125] ?? StringTable.Decode(125, 1606, 8);
		}

		public static string GetString126()
		{
			return StringTable.CachedStrings[126] ?? StringTable.Decode(126, 1614, 9);
		}

		public static string GetString127()
		{
			return StringTable.CachedStrings[127] ?? StringTable.Decode(127, 1623, 7);
		}

		public static string GetString128()
		{
			return StringTable.CachedStrings[128] ?? StringTable.Decode(128, 1630, 22);
		}

		public static string GetString129()
		{
			return StringTable.CachedStrings[129] ?? StringTable.Decode(129, 1652, 9);
		}

		public static string GetString130()
		{
			return StringTable.CachedStrings[130] ?? StringTable.Decode(130, 1661, 7);
		}

		public static string GetString131()
		{
			return StringTable.CachedStrings[131] ?? StringTable.Decode(131, 1668, 7);
		}

		/// <summary>
		/// A 53-byte run over 1675 to 1727. 1675 - 1536 = 139, so the first byte's mask was 139 ^
		/// 170 = 33.
		/// </summary>
		public static string GetString132()
		{
			return StringTable.CachedStrings[132] ?? StringTable.Decode(132, 1675, 53);
		}

		public static string GetString133()
		{
			return StringTable.CachedStrings[133] ?? StringTable.Decode(133, 1728, 7);
		}

		/// <summary>
		/// A 91-byte run over 1735 to 1825 that spans 1792 = 7 × 256. Masks built from low bytes
		/// 199 to 255 are followed by ones built from 0 to 33.
		/// </summary>
		public static string GetString134()
		{
			return StringTable.CachedStrings[134] ?? StringTable.Decode(134, 1735, 91);
		}

		public static string GetString135()
		{
			return StringTable.CachedStrings[135] ?? StringTable.Decode(135, 1826, 8);
		}

		public static string GetString136()
		{
			return StringTable.CachedStrings[136] ?? StringTable.Decode(136, 1834, 2);
		}

		/// <summary>
		/// A 47-byte run over 1836 to 1882. Low byte 44 gives a first-byte mask of 44 ^ 170 = 134.
		/// </summary>
		public static string GetString137()
		{
			return StringTable.CachedStrings[137] ?? StringTable.Decode(137, 1836, 47);
		}

		public static string GetString138()
		{
			return StringTable.CachedStrings[138] ?? StringTable.Decode(138, 1883, 8);
		}

		/// <summary>
		/// A 50-byte run over 1891 to 1940. Low byte 99 gives a first-byte mask of 201.
		/// </summary>
		public static string GetString139()
		{
			return StringTable.CachedStrings[139] ?? StringTable.Decode(139, 1891, 50);
		}

		/// <summary>
		/// A 129-byte run over 1941 to 2069 that spans 2048 = 8 × 256. The byte at 2048 was
		/// unmasked with 170.
		/// </summary>
		public static string GetString140()
		{
			return StringTable.CachedStrings[140] ?? StringTable.Decode(140, 1941, 129);
		}

		public static string GetString141()
		{
			return StringTable.CachedStrings[141] ?? StringTable.Decode(141, 2070, 6);
		}

		public static string GetString142()
		{
			return StringTable.CachedStrings[142] ?? StringTable.Decode(142, 2076, 11);
		}

		/// <summary>
		/// A 125-byte run over 2087 to 2211. Low byte 39 gives a first-byte mask of 39 ^ 170 = 141.
		/// </summary>
		public static string GetString143()
		{
			return StringTable.CachedStrings[143] ?? StringTable.Decode(143, 2087, 125);
		}

		public static string GetString144()
		{
			return StringTable.CachedStrings[144] ?? StringTable.Decode(144, 2212, 4);
		}

		/// <summary>
		/// A 142-byte run over 2216 to 2357 that spans 2304 = 9 × 256. The mask pattern restarts at
		/// 170 on that byte.
		/// </summary>
		public static string GetString145()
		{
			return StringTable.CachedStrings[145] ?? StringTable.Decode(145, 2216, 142);
		}

		/// <summary>
		/// A 98-byte run over 2358 to 2455. Low byte 54 gives a first-byte mask of 156, the same as
		/// GetString26's, because both offsets share low byte 54.
		/// </summary>
		public static string GetString146()
		{
			return StringTable.CachedStrings[146] ?? StringTable.Decode(146, 2358, 98);
		}

		/// <summary>
		/// One byte at 2456. GetString148 takes the very next byte, 2457.
		/// </summary>
		public static string GetString147()
		{
			return StringTable.CachedStrings[147] ?? StringTable.Decode(147, 2456, 1);
		}

		/// <summary>
		/// One byte at 2457. Its neighbour GetString149 starts at 2458.
		/// </summary>
		public static string GetString148()
		{
			return StringTable.CachedStrings[148] ?? StringTable.Decode(148, 2457, 1);
		}

		public static string GetString149()
		{
			return StringTable.CachedStrings[149] ?? StringTable.Decode(149, 2458, 8);
		}

		public static string GetString150()
		{
			return StringTable.CachedStrings[150] ?? StringTable.Decode(150, 2466, 33);
		}

		public static string GetString151()
		{
			return StringTable.CachedStrings[151] ?? StringTable.Decode(151, 2499, 18);
		}

		public static string GetString152()
		{
			return StringTable.CachedStrings[152] ?? StringTable.Decode(152, 2517, 37);
		}

		/// <summary>
		/// Covers bytes 2554 to 2589 and spans 2560 = 10 × 256. The mask changes from 85 at byte
		/// 2559 to 170 at byte 2560.
		/// </summary>
		public static string GetString153()
		{
			return StringTable.CachedStrings[153] ?? StringTable.Decode(153, 2554, 36);
		}

		public static string GetString154()
		{
			return StringTable.CachedStrings[154] ?? StringTable.Decode(154, 2590, 35);
		}

		public static string GetString155()
		{
			return StringTable.CachedStrings[155] ?? StringTable.Decode(155, 2625, 15);
		}

		public static string GetString156()
		{
			return StringTable.CachedStrings[156] ?? StringTable.Decode(156, 2640, 6);
		}

		public static string GetString157()
		{
			return StringTable.CachedStrings[157] ?? StringTable.Decode(157, 2646, 18);
		}

		public static string GetString158()
		{
			return StringTable.CachedStrings[158] ?? StringTable.Decode(158, 2664, 8);
		}

		public static string GetString159()
		{
			return StringTable.CachedStrings[159] ?? StringTable.Decode(159, 2672, 13);
		}

		public static string GetString160()
		{
			return StringTable.CachedStrings[160] ?? StringTable.Decode(160, 2685, 9);
		}

		public static string GetString161()
		{
			return StringTable.CachedStrings[161] ?? StringTable.Decode(161, 2694, 9);
		}

		/// <summary>
		/// A 64-byte run over 2703 to 2766. 2703 - 2560 = 143, so the first byte's mask was 143 ^
		/// 170 = 37.
		/// </summary>
		public static string GetString162()
		{
			return StringTable.CachedStrings[162] ?? StringTable.Decode(162, 2703, 64);
		}

		public static string GetString163()
		{
			return StringTable.CachedStrings[163] ?? StringTable.Decode(163, 2767, 14);
		}

		public static string GetString164()
		{
			return StringTable.CachedStrings[164] ?? StringTable.Decode(164, 2781, 8);
		}

		public static string GetString165()
		{
			return StringTable.CachedStrings[165] ?? StringTable.Decode(165, 2789, 10);
		}

		public static string GetString166()
		{
			return StringTable.CachedStrings[166] ?? StringTable.Decode(166, 2799, 11);
		}

		/// <summary>
		/// Covers bytes 2810 to 2821 and spans 2816 = 11 × 256.
		/// </summary>
		public static string GetString167()
		{
			return StringTable.CachedStrings[167] ?? StringTable.Decode(167, 2810, 12);
		}

		public static string GetString168()
		{
			return StringTable.CachedStrings[168] ?? StringTable.Decode(168, 2822, 13);
		}

		public static string GetString169()
		{
			return StringTable.CachedStrings[169] ?? StringTable.Decode(169, 2835, 9);
		}

		public static string GetString170()
		{
			return StringTable.CachedStrings[170] ?? StringTable.Decode(170, 2844, 7);
		}

		public static string GetString171()
		{
			return StringTable.CachedStrings[171] ?? StringTable.Decode(171, 2851, 11);
		}

		public static string GetString172()
		{
			return StringTable.CachedStrings[172] ?? StringTable.Decode(172, 2862, 6);
		}

		public static string GetString173()
		{
			return StringTable.CachedStrings[173] ?? StringTable.Decode(173, 2868, 8);
		}

		public static string GetString174()
		{
			return StringTable.CachedStrings[174] ?? StringTable.Decode(174, 2876, 7);
		}

		public static string GetString175()
		{
			return StringTable.CachedStrings[175] ?? StringTable.Decode(175, 2883, 8);
		}

		public static string GetString176()
		{
			return StringTable.CachedStrings[176] ?? StringTable.Decode(176, 2891, 3);
		}

		public static string GetString177()
		{
			return StringTable.CachedStrings[177] ?? StringTable.Decode(177, 2894, 7);
		}

		public static string GetString178()
		{
			return StringTable.CachedStrings[178] ?? StringTable.Decode(178, 2901, 7);
		}

		public static string GetString179()
		{
			return StringTable.CachedStrings[179] ?? StringTable.Decode(179, 2908, 22);
		}

		public static string GetString180()
		{
			return StringTable.CachedStrings[180] ?? StringTable.Decode(180, 2930, 16);
		}

		public static string GetString181()
		{
			return StringTable.CachedStrings[181] ?? StringTable.Decode(181, 2946, 3);
		}

		/// <summary>
		/// A 48-byte run over 2949 to 2996. 2949 - 2816 = 133, so the first byte's mask was 133 ^
		/// 170 = 47.
		/// </summary>
		public static string GetString182()
		{
			return StringTable.CachedStrings[182] ?? StringTable.Decode(182, 2949, 48);
		}

		public static string GetString183()
		{
			return StringTable.CachedStrings[183] ?? StringTable.Decode(183, 2997, 20);
		}

		public static string GetString184()
		{
			return StringTable.CachedStrings[184] ?? StringTable.Decode(184, 3017, 7);
		}

		public static string GetString185()
		{
			return StringTable.CachedStrings[185] ?? StringTable.Decode(185, 3024, 4);
		}

		public static string GetString186()
		{
			return StringTable.CachedStrings[186] ?? StringTable.Decode(186, 3028, 8);
		}

		public static string GetString187()
		{
			return StringTable.CachedStrings[187] ?? StringTable.Decode(187, 3036, 4);
		}

		public static string GetString188()
		{
			return StringTable.CachedStrings[188] ?? StringTable.Decode(188, 3040, 28);
		}

		/// <summary>
		/// Covers bytes 3068 to 3082 and spans 3072 = 12 × 256. Bytes 3068 to 3071 use masks from
		/// low bytes 252 to 255.
		/// </summary>
		public static string GetString189()
		{
			return StringTable.CachedStrings[189] ?? StringTable.Decode(189, 3068, 15);
		}

		public static string GetString190()
		{
			return StringTable.CachedStrings[190] ?? StringTable.Decode(190, 3083, 19);
		}

		public static string GetString191()
		{
			return StringTable.CachedStrings[191] ?? StringTable.Decode(191, 3102, 21);
		}

		public static string GetString192()
		{
			return StringTable.CachedStrings[192] ?? StringTable.Decode(192, 3123, 5);
		}

		public static string GetString193()
		{
			return StringTable.CachedStrings[193] ?? StringTable.Decode(193, 3128, 22);
		}

		public static string GetString194()
		{
			return StringTable.CachedStrings[194] ?? StringTable.Decode(194, 3150, 6);
		}

		public static string GetString195()
		{
			return StringTable.CachedStrings[195] ?? StringTable.Decode(195, 3156, 8);
		}

		public static string GetString196()
		{
			return StringTable.CachedStrings[196] ?? StringTable.Decode(196, 3164, 5);
		}

		public static string GetString197()
		{
			return StringTable.CachedStrings[197] ?? StringTable.Decode(197, 3169, 5);
		}

		public static string GetString198()
		{
			return StringTable.CachedStrings[198] ?? StringTable.Decode(198, 3174, 11);
		}

		public static string GetString199()
		{
			return StringTable.CachedStrings[199] ?? StringTable.Decode(199, 3185, 6);
		}

		public static string GetString200()
		{
			return StringTable.CachedStrings[200] ?? StringTable.Decode(200, 3191, 7);
		}

		public static string GetString201()
		{
			return StringTable.CachedStrings[201] ?? StringTable.Decode(201, 3198, 14);
		}

		public static string GetString202()
		{
			return StringTable.CachedStrings[202] ?? StringTable.Decode(202, 3212, 9);
		}

		public static string GetString203()
		{
			return StringTable.CachedStrings[203] ?? StringTable.Decode(203, 3221, 6);
		}

		/// <summary>
		/// A single byte at 3227. GetString205 starts right after, at 3228.
		/// </summary>
		public static string GetString204()
		{
			return StringTable.CachedStrings[204] ?? StringTable.Decode(204, 3227, 1);
		}

		/// <summary>
		/// A 52-byte run over 3228 to 3279. 3228 - 3072 = 156, so the first byte's mask was 156 ^
		/// 170 = 54.
		/// </summary>
		public static string GetString205()
		{
			return StringTable.CachedStrings[205] ?? StringTable.Decode(205, 3228, 52);
		}

		public static string GetString206()
		{
			return StringTable.CachedStrings[206] ?? StringTable.Decode(206, 3280, 16);
		}

		public static string GetString207()
		{
			return StringTable.CachedStrings[207] ?? StringTable.Decode(207, 3296, 20);
		}

		/// <summary>
		/// Covers bytes 3316 to 3333 and spans 3328 = 13 × 256.
		/// </summary>
		public static string GetString208()
		{
			return StringTable.CachedStrings[208] ?? StringTable.Decode(208, 3316, 18);
		}

		public static string GetString209()
		{
			return StringTable.CachedStrings[209] ?? StringTable.Decode(209, 3334, 27);
		}

		public static string GetString210()
		{
			return StringTable.CachedStrings[210] ?? StringTable.Decode(210, 3361, 11);
		}

		public static string GetString211()
		{
			return StringTable.CachedStrings[211] ?? StringTable.Decode(211, 3372, 15);
		}

		public static string GetString212()
		{
			return StringTable.CachedStrings[212] ?? StringTable.Decode(212, 3387, 9);
		}

		public static string GetString213()
		{
			return StringTable.CachedStrings[213] ?? StringTable.Decode(213, 3396, 6);
		}

		public static string GetString214()
		{
			return StringTable.CachedStrings[214] ?? StringTable.Decode(214, 3402, 5);
		}

		public static string GetString215()
		{
			return StringTable.CachedStrings[215] ?? StringTable.Decode(215, 3407, 3);
		}

		public static string GetString216()
		{
			return StringTable.CachedStrings[216] ?? StringTable.Decode(216, 3410, 15);
		}

		public static string GetString217()
		{
			return StringTable.CachedStrings[217] ?? StringTable.Decode(217, 3425, 13);
		}

		/// <summary>
		/// Covers bytes 3438 to 3451, directly after GetString217 ends at 3437.
		/// </summary>
		public static string GetString218()
		{
			return StringTable.CachedStrings[218] ?? StringTable.Decode(218, 3438, 14);
		}

		public static string GetString219()
		{
			return StringTable.CachedStrings[219] ?? StringTable.Decode(219, 3452, 15);
		}

		public static string GetString220()
		{
			return StringTable.CachedStrings[220] ?? StringTable.Decode(220, 3467, 16);
		}

		public static string GetString221()
		{
			return StringTable.CachedStrings[221] ?? StringTable.Decode(221, 3483, 6);
		}

		public static string GetString222()
		{
			return StringTable.CachedStrings[222] ?? StringTable.Decode(222, 3489, 4);
		}

		public static string GetString223()
		{
			return StringTable.CachedStrings[223] ?? StringTable.Decode(223, 3493, 17);
		}

		public static string GetString224()
		{
			return StringTable.CachedStrings[224] ?? StringTable.Decode(224, 3510, 14);
		}

		public static string GetString225()
		{
			return StringTable.CachedStrings[225] ?? StringTable.Decode(225, 3524, 15);
		}

		public static string GetString226()
		{
			return StringTable.CachedStrings[226] ?? StringTable.Decode(226, 3539, 15);
		}

		public static string GetString227()
		{
			return StringTable.CachedStrings[227] ?? StringTable.Decode(227, 3554, 8);
		}

		/// <summary>
		/// A single byte at 3562, between runs of 8 and 12 bytes.
		/// </summary>
		public static string GetString228()
		{
			return StringTable.CachedStrings[228] ?? StringTable.Decode(228, 3562, 1);
		}

		public static string GetString229()
		{
			return StringTable.CachedStrings[229] ?? StringTable.Decode(229, 3563, 12);
		}

		public static string GetString230()
		{
			return StringTable.CachedStrings[230] ?? StringTable.Decode(230, 3575, 8);
		}

		/// <summary>
		/// Covers bytes 3583 to 3589. Its first byte sits at low byte 255 with mask 85, and its
		/// second sits on 3584 = 14 × 256 with mask 170.
		/// </summary>
		public static string GetString231()
		{
			return StringTable.CachedStrings[231] ?? StringTable.Decode(231, 3583, 7);
		}

		public static string GetString232()
		{
			return StringTable.CachedStrings[232] ?? StringTable.Decode(232, 3590, 14);
		}

		public static string GetString233()
		{
			return StringTable.CachedStrings[233] ?? StringTable.Decode(233, 3604, 16);
		}

		/// <summary>
		/// A 113-byte run over 3620 to 3732. 3620 - 3584 = 36, so the first byte's mask was 142.
		/// </summary>
		public static string GetString234()
		{
			return StringTable.CachedStrings[234] ?? StringTable.Decode(234, 3620, 113);
		}

		/// <summary>
		/// At 177 bytes, 3733 to 3909, this is the longest run among the getters. It spans 3840 =
		/// 15 × 256, so its masks wrap once partway through.
		/// </summary>
		public static string GetString235()
		{
			return StringTable.CachedStrings[235] ?? StringTable.Decode(235, 3733, 177);
		}

		/// <summary>
		/// Three bytes at 3910 to 3912. GetString237 is also 3 bytes long and follows at 3913.
		/// </summary>
		public static string GetString236()
		{
			return StringTable.CachedStrings[236] ?? StringTable.Decode(236, 3910, 3);
		}

		public static string GetString237()
		{
			return StringTable.CachedStrings[237] ?? StringTable.Decode(237, 3913, 3);
		}

		public static string GetString238()
		{
			return StringTable.CachedStrings[238] ?? StringTable.Decode(238, 3916, 26);
		}

		public static string GetString239()
		{
			return StringTable.CachedStrings[239] ?? StringTable.Decode(239, 3942, 31);
		}

		public static string GetString240()
		{
			return StringTable.CachedStrings[240] ?? StringTable.Decode(240, 3973, 37);
		}

		public static string GetString241()
		{
			return StringTable.CachedStrings[241] ?? StringTable.Decode(241, 4010, 8);
		}

		public static string GetString242()
		{
			return StringTable.CachedStrings[242] ?? StringTable.Decode(242, 4018, 8);
		}

		public static string GetString243()
		{
			return StringTable.CachedStrings[243] ?? StringTable.Decode(243, 4026, 11);
		}

		public static string GetString244()
		{
			return StringTable.CachedStrings[244] ?? StringTable.Decode(244, 4037, 16);
		}

		public static string GetString245()
		{
			return StringTable.CachedStrings[245] ?? StringTable.Decode(245, 4053, 20);
		}

		public static string GetString246()
		{
			return StringTable.CachedStrings[246] ?? StringTable.Decode(246, 4073, 16);
		}

		/// <summary>
		/// Covers bytes 4089 to 4099 and spans 4096 = 16 × 256.
		/// </summary>
		public static string GetString247()
		{
			return StringTable.CachedStrings[247] ?? StringTable.Decode(247, 4089, 11);
		}

		public static string GetString248()
		{
			return StringTable.CachedStrings[248] ?? StringTable.Decode(248, 4100, 16);
		}

		public static string GetString249()
		{
			return StringTable.CachedStrings[249] ?? StringTable.Decode(249, 4116, 17);
		}

		public static string GetString250()
		{
			return StringTable.CachedStrings[250] ?? StringTable.Decode(250, 4133, 16);
		}

		public static string GetString251()
		{
			return StringTable.CachedStrings[251] ?? StringTable.Decode(251, 4149, 23);
		}

		public static string GetString252()
		{
			return StringTable.CachedStrings[252] ?? StringTable.Decode(252, 4172, 24);
		}

		public static string GetString253()
		{
			return StringTable.CachedStrings[253] ?? StringTable.Decode(253, 4196, 4);
		}

		public static string GetString254()
		{
			return StringTable.CachedStrings[254] ?? StringTable.Decode(254, 4200, 10);
		}

		public static string GetString255()
		{
			return StringTable.CachedStrings[255] ?? StringTable.Decode(255, 4210, 8);
		}

		public static string GetString256()
		{
			return StringTable.CachedStrings[256] ?? StringTable.Decode(256, 4218, 13);
		}

		public static string GetString257()
		{
			return StringTable.CachedStrings[257] ?? StringTable.Decode(257, 4231, 13);
		}

		public static string GetString258()
		{
			return StringTable.CachedStrings[258] ?? StringTable.Decode(258, 4244, 20);
		}

		public static string GetString259()
		{
			return StringTable.CachedStrings[259] ?? StringTable.Decode(259, 4264, 8);
		}

		public static string GetString260()
		{
			return StringTable.CachedStrings[260] ?? StringTable.Decode(260, 4272, 20);
		}

		public static string GetString261()
		{
			return StringTable.CachedStrings[261] ?? StringTable.Decode(261, 4292, 23);
		}

		/// <summary>
		/// A 63-byte run over 4315 to 4377 that spans 4352 = 17 × 256.
		/// </summary>
		public static string GetString262()
		{
			return StringTable.CachedStrings[262] ?? StringTable.Decode(262, 4315, 63);
		}

		/// <summary>
		/// A 62-byte run over 4378 to 4439. 4378 - 4352 = 26, so the first byte's mask was 26 ^ 170
		/// = 176.
		/// </summary>
		public static string GetString263()
		{
			return StringTable.CachedStrings[263] ?? StringTable.Decode(263, 4378, 62);
		}

		public static string GetString264()
		{
			return StringTable.CachedStrings[264] ?? StringTable.Decode(264, 4440, 10);
		}

		public static string GetString265()
		{
			return StringTable.CachedStrings[265] ?? StringTable.Decode(265, 4450, 4);
		}

		/// <summary>
		/// A 32-byte run over 4454 to 4485. 4454 - 4352 = 102, so the first byte's mask was 204.
		/// </summary>
		public static string GetString266()
		{
			return StringTable.CachedStrings[266] ?? StringTable.Decode(266, 4454, 32);
		}

		public static string GetString267()
		{
			return StringTable.CachedStrings[267] ?? StringTable.Decode(267, 4486, 9);
		}

		public static string GetString268()
		{
			return StringTable.CachedStrings[268] ?? StringTable.Decode(268, 4495, 40);
		}

		/// <summary>
		/// A 54-byte run over 4535 to 4588. 4535 - 4352 = 183, so the first byte's mask was 183 ^
		/// 170 = 29.
		/// </summary>
		public static string GetString269()
		{
			return StringTable.CachedStrings[269] ?? StringTable.Decode(269, 4535, 54);
		}

		public static string GetString270()
		{
			return StringTable.CachedStrings[270] ?? StringTable.Decode(270, 4589, 5);
		}

		public static string GetString271()
		{
			return StringTable.CachedStrings[271] ?? StringTable.Decode(271, 4594, 8);
		}

		/// <summary>
		/// Covers bytes 4602 to 4620 and spans 4608 = 18 × 256.
		/// </summary>
		public static string GetString272()
		{
			return StringTable.CachedStrings[272] ?? StringTable.Decode(272, 4602, 19);
		}

		public static string GetString273()
		{
			return StringTable.CachedStrings[273] ?? StringTable.Decode(273, 4621, 6);
		}

		public static string GetString274()
		{
			return StringTable.CachedStrings[274] ?? StringTable.Decode(274, 4627, 8);
		}

		public static string GetString275()
		{
			return StringTable.CachedStrings[275] ?? StringTable.Decode(275, 4635, 18);
		}

		public static string GetString276()
		{
			return StringTable.CachedStrings[276] ?? StringTable.Decode(276, 4653, 4);
		}

		public static string GetString277()
		{
			return StringTable.CachedStrings[277] ?? StringTable.Decode(277, 4657, 4);
		}

		public static string GetString278()
		{
			return StringTable.CachedStrings[278] ?? StringTable.Decode(278, 4661, 14);
		}

		public static string GetString279()
		{
			return StringTable.CachedStrings[279] ?? StringTable.Decode(279, 4675, 11);
		}

		public static string GetString280()
		{
			return StringTable.CachedStrings[280] ?? StringTable.Decode(280, 4686, 5);
		}

		public static string GetString281()
		{
			return StringTable.CachedStrings[281] ?? StringTable.Decode(281, 4691, 19);
		}

		public static string GetString282()
		{
			return StringTable.CachedStrings[282] ?? StringTable.Decode(282, 4710, 13);
		}

		public static string GetString283()
		{
			return StringTable.CachedStrings[283] ?? StringTable.Decode(283, 4723, 13);
		}

		public static string GetString284()
		{
			return StringTable.CachedStrings[284] ?? StringTable.Decode(284, 4736, 5);
		}

		/// <summary>
		/// One byte at 4741. In UTF-8 it can only hold a character below code point 128.
		/// </summary>
		public static string GetString285()
		{
			return StringTable.CachedStrings[285] ?? StringTable.Decode(285, 4741, 1);
		}

		public static string GetString286()
		{
			return StringTable.CachedStrings[286] ?? StringTable.Decode(286, 4742, 9);
		}

		public static string GetString287()
		{
			return StringTable.CachedStrings[287] ?? StringTable.Decode(287, 4751, 10);
		}

		public static string GetString288()
		{
			return StringTable.CachedStrings[288] ?? StringTable.Decode(288, 4761, 12);
		}

		public static string GetString289()
		{
			return StringTable.CachedStrings[289] ?? StringTable.Decode(289, 4773, 11);
		}

		public static string GetString290()
		{
			return StringTable.CachedStrings[290] ?? StringTable.Decode(290, 4784, 16);
		}

		public static string GetString291()
		{
			return StringTable.CachedStrings[291] ?? StringTable.Decode(291, 4800, 17);
		}

		public static string GetString292()
		{
			return StringTable.CachedStrings[292] ?? StringTable.Decode(292, 4817, 13);
		}

		public static string GetString293()
		{
			return StringTable.CachedStrings[293] ?? StringTable.Decode(293, 4830, 12);
		}

		public static string GetString294()
		{
			return StringTable.CachedStrings[294] ?? StringTable.Decode(294, 4842, 15);
		}

		/// <summary>
		/// Covers bytes 4857 to 4868 and spans 4864 = 19 × 256.
		/// </summary>
		public static string GetString295()
		{
			return StringTable.CachedStrings[295] ?? StringTable.Decode(295, 4857, 12);
		}

		public static string GetString296()
		{
			return StringTable.CachedStrings[296] ?? StringTable.Decode(296, 4869, 7);
		}

		public static string GetString297()
		{
			return StringTable.CachedStrings[297] ?? StringTable.Decode(297, 4876, 6);
		}

		public static string GetString298()
		{
			return StringTable.CachedStrings[298] ?? StringTable.Decode(298, 4882, 5);
		}

		public static string GetString299()
		{
			return StringTable.CachedStrings[299] ?? StringTable.Decode(299, 4887, 7);
		}

		public static string GetString300()
		{
			return StringTable.CachedStrings[300] ?? StringTable.Decode(300, 4894, 10);
		}

		public static string GetString301()
		{
			return StringTable.CachedStrings[301] ?? StringTable.Decode(301, 4904, 14);
		}

		public static string GetString302()
		{
			return StringTable.CachedStrings[302] ?? StringTable.Decode(302, 4918, 10);
		}

		public static string GetString303()
		{
			return StringTable.CachedStrings[303] ?? StringTable.Decode(303, 4928, 10);
		}

		public static string GetString304()
		{
			return StringTable.CachedStrings[304] ?? StringTable.Decode(304, 4938, 9);
		}

		public static string GetString305()
		{
			return StringTable.CachedStrings[305] ?? StringTable.Decode(305, 4947, 14);
		}

		public static string GetString306()
		{
			return StringTable.CachedStrings[306] ?? StringTable.Decode(306, 4961, 18);
		}

		public static string GetString307()
		{
			return StringTable.CachedStrings[307] ?? StringTable.Decode(307, 4979, 14);
		}

		/// <summary>
		/// A 74-byte run over 4993 to 5066. 4993 - 4864 = 129, so the first byte's mask was 129 ^
		/// 170 = 43.
		/// </summary>
		public static string GetString308()
		{
			return StringTable.CachedStrings[308] ?? StringTable.Decode(308, 4993, 74);
		}

		/// <summary>
		/// Also 74 bytes, over 5067 to 5140, right after GetString308. It spans 5120 = 20 × 256.
		/// </summary>
		public static string GetString309()
		{
			return StringTable.CachedStrings[309] ?? StringTable.Decode(309, 5067, 74);
		}

		public static string GetString310()
		{
			return StringTable.CachedStrings[310] ?? StringTable.Decode(310, 5141, 11);
		}

		public static string GetString311()
		{
			return StringTable.CachedStrings[311] ?? StringTable.Decode(311, 5152, 18);
		}

		public static string GetString312()
		{
			return StringTable.CachedStrings[312] ?? StringTable.Decode(312, 5170, 17);
		}

		public static string GetString313()
		{
			return StringTable.CachedStrings[313] ?? StringTable.Decode(313, 5187, 10);
		}

		public static string GetString314()
		{
			return StringTable.CachedStrings[314] ?? StringTable.Decode(314, 5197, 3);
		}

		/// <summary>
		/// Two bytes at 5200 and 5201.
		/// </summary>
		public static string GetString315()
		{
			return StringTable.CachedStrings[315] ?? StringTable.Decode(315, 5200, 2);
		}

		public static string GetString316()
		{
			return StringTable.CachedStrings[316] ?? StringTable.Decode(316, 5202, 19);
		}

		public static string GetString317()
		{
			return StringTable.CachedStrings[317] ?? StringTable.Decode(317, 5221, 25);
		}

		public static string GetString318()
		{
			return StringTable.CachedStrings[318] ?? StringTable.Decode(318, 5246, 15);
		}

		/// <summary>
		/// One byte at 5261. GetString320 uses the next single byte, 5262.
		/// </summary>
		public static string GetString319()
		{
			return StringTable.CachedStrings[319] ?? StringTable.Decode(319, 5261, 1);
		}

		/// <summary>
		/// One byte at 5262, followed by a 4-byte run at 5263.
		/// </summary>
		public static string GetString320()
		{
			return StringTable.CachedStrings[320] ?? StringTable.Decode(320, 5262, 1);
		}

		public static string GetString321()
		{
			return StringTable.CachedStrings[321] ?? StringTable.Decode(321, 5263, 4);
		}

		public static string GetString322()
		{
			return StringTable.CachedStrings[322] ?? StringTable.Decode(322, 5267, 25);
		}

		/// <summary>
		/// A one-byte run at 5292, between two 25-byte runs.
		/// </summary>
		public static string GetString323()
		{
			return StringTable.CachedStrings[323] ?? StringTable.Decode(323, 5292, 1);
		}

		public static string GetString324()
		{
			return StringTable.CachedStrings[324] ?? StringTable.Decode(324, 5293, 25);
		}

		/// <summary>
		/// A one-byte run at 5318, before a 32-byte run at 5319.
		/// </summary>
		public static string GetString325()
		{
			return StringTable.CachedStrings[325] ?? StringTable.Decode(325, 5318, 1);
		}

		public static string GetString326()
		{
			return StringTable.CachedStrings[326] ?? StringTable.Decode(326, 5319, 32);
		}

		public static string GetString327()
		{
			return StringTable.CachedStrings[327] ?? StringTable.Decode(327, 5351, 17);
		}

		public static string GetString328()
		{
			return StringTable.CachedStrings[328] ?? StringTable.Decode(328, 5368, 4);
		}

		public static string GetString329()
		{
			return StringTable.CachedStrings[329] ?? StringTable.Decode(329, 5372, 3);
		}

		/// <summary>
		/// Four bytes at 5375 to 5378. Byte 5375 uses mask 85 and byte 5376 = 21 × 256 uses 170.
		/// </summary>
		public static string GetString330()
		{
			return StringTable.CachedStrings[330] ?? StringTable.Decode(330, 5375, 4);
		}

		public static string GetString331()
		{
			return StringTable.CachedStrings[331] ?? StringTable.Decode(331, 5379, 5);
		}

		public static string GetString332()
		{
			return StringTable.CachedStrings[332] ?? StringTable.Decode(332, 5384, 4);
		}

		/// <summary>
		/// The first of three 21-byte runs laid back to back. This one is 5388 to 5408,
		/// GetString334 is 5409 to 5429, and GetString335 is 5430 to 5450.
		/// </summary>
		public static string GetString333()
		{
			return StringTable.CachedStrings[333] ?? StringTable.Decode(333, 5388, 21);
		}

		public static string GetString334()
		{
			return StringTable.CachedStrings[334] ?? StringTable.Decode(334, 5409, 21);
		}

		public static string GetString335()
		{
			return StringTable.CachedStrings[335] ?? StringTable.Decode(335, 5430, 21);
		}

		public static string GetString336()
		{
			return StringTable.CachedStrings[336] ?? StringTable.Decode(336, 5451, 31);
		}

		public static string GetString337()
		{
			return StringTable.CachedStrings[337] ?? StringTable.Decode(337, 5482, 27);
		}

		public static string GetString338()
		{
			return StringTable.CachedStrings[338] ?? StringTable.Decode(338, 5509, 2);
		}

		/// <summary>
		/// One byte at 5511, after a 2-byte run at 5509.
		/// </summary>
		public static string GetString339()
		{
			return StringTable.CachedStrings[339] ?? StringTable.Decode(339, 5511, 1);
		}

		public static string GetString340()
		{
			return StringTable.CachedStrings[340] ?? StringTable.Decode(340, 5512, 16);
		}

		public static string GetString341()
		{
			return StringTable.CachedStrings[341] ?? StringTable.Decode(341, 5528, 8);
		}

		public static string GetString342()
		{
			return StringTable.CachedStrings[342] ?? StringTable.Decode(342, 5536, 10);
		}

		public static string GetString343()
		{
			return StringTable.CachedStrings[343] ?? StringTable.Decode(343, 5546, 11);
		}

		public static string GetString344()
		{
			return StringTable.CachedStrings[344] ?? StringTable.Decode(344, 5557, 5);
		}

		public static string GetString345()
		{
			return StringTable.CachedStrings[345] ?? StringTable.Decode(345, 5562, 13);
		}

		public static string GetString346()
		{
			return StringTable.CachedStrings[346] ?? StringTable.Decode(346, 5575, 9);
		}

		public static string GetString347()
		{
			return StringTable.CachedStrings[347] ?? StringTable.Decode(347, 5584, 9);
		}

		public static string GetString348()
		{
			return StringTable.CachedStrings[348] ?? StringTable.Decode(348, 5593, 21);
		}

		public static string GetString349()
		{
			return StringTable.CachedStrings[349] ?? StringTable.Decode(349, 5614, 6);
		}

		public static string GetString350()
		{
			return StringTable.CachedStrings[350] ?? StringTable.Decode(350, 5620, 8);
		}

		/// <summary>
		/// Covers bytes 5628 to 5636 and spans 5632 = 22 × 256.
		/// </summary>
		public static string GetString351()
		{
			return StringTable.CachedStrings[351] ?? StringTable.Decode(351, 5628, 9);
		}

		public static string GetString352()
		{
			return StringTable.CachedStrings[352] ?? StringTable.Decode(352, 5637, 7);
		}

		public static string GetString353()
		{
			return StringTable.CachedStrings[353] ?? StringTable.Decode(353, 5644, 5);
		}

		public static string GetString354()
		{
			return StringTable.CachedStrings[354] ?? StringTable.Decode(354, 5649, 12);
		}

		public static string GetString355()
		{
			return StringTable.CachedStrings[355] ?? StringTable.Decode(355, 5661, 16);
		}

		public static string GetString356()
		{
			return StringTable.CachedStrings[356] ?? StringTable.Decode(356, 5677, 5);
		}

		public static string GetString357()
		{
			return StringTable.CachedStrings[357] ?? StringTable.Decode(357, 5682, 15);
		}

		public static string GetString358()
		{
			return StringTable.CachedStrings[358] ?? StringTable.Decode(358, 5697, 20);
		}

		public static string GetString359()
		{
			return StringTable.CachedStrings[359] ?? StringTable.Decode(359, 5717, 20);
		}

		/// <summary>
		/// The first of three 24-byte runs, at 5737, 5761 and 5785. Each offset is the previous one
		/// plus 24.
		/// </summary>
		public static string GetString360()
		{
			return StringTable.CachedStrings[360] ?? StringTable.Decode(360, 5737, 24);
		}

		public static string GetString361()
		{
			return StringTable.CachedStrings[361] ?? StringTable.Decode(361, 5761, 24);
		}

		public static string GetString362()
		{
			return StringTable.CachedStrings[362] ?? StringTable.Decode(362, 5785, 24);
		}

		public static string GetString363()
		{
			return StringTable.CachedStrings[363] ?? StringTable.Decode(363, 5809, 27);
		}

		public static string GetString364()
		{
			return StringTable.CachedStrings[364] ?? StringTable.Decode(364, 5836, 34);
		}

		/// <summary>
		/// Covers bytes 5870 to 5892 and spans 5888 = 23 × 256.
		/// </summary>
		public static string GetString365()
		{
			return StringTable.CachedStrings[365] ?? StringTable.Decode(365, 5870, 23);
		}

		public static string GetString366()
		{
			return StringTable.CachedStrings[366] ?? StringTable.Decode(366, 5893, 18);
		}

		public static string GetString367()
		{
			return StringTable.CachedStrings[367] ?? StringTable.Decode(367, 5911, 24);
		}

		public static string GetString368()
		{
			return StringTable.CachedStrings[368] ?? StringTable.Decode(368, 5935, 18);
		}

		public static string GetString369()
		{
			return StringTable.CachedStrings[369] ?? StringTable.Decode(369, 5953, 19);
		}

		public static string GetString370()
		{
			return StringTable.CachedStrings[370] ?? StringTable.Decode(370, 5972, 20);
		}

		public static string GetString371()
		{
			return StringTable.CachedStrings[371] ?? StringTable.Decode(371, 5992, 20);
		}

		public static string GetString372()
		{
			return StringTable.CachedStrings[372] ?? StringTable.Decode(372, 6012, 12);
		}

		public static string GetString373()
		{
			return StringTable.CachedStrings[373] ?? StringTable.Decode(373, 6024, 10);
		}

		public static string GetString374()
		{
			return StringTable.CachedStrings[374] ?? StringTable.Decode(374, 6034, 29);
		}

		public static string GetString375()
		{
			return StringTable.CachedStrings[375] ?? StringTable.Decode(375, 6063, 11);
		}

		public static string GetString376()
		{
			return StringTable.CachedStrings[376] ?? StringTable.Decode(376, 6074, 15);
		}

		public static string GetString377()
		{
			return StringTable.CachedStrings[377] ?? StringTable.Decode(377, 6089, 17);
		}

		public static string GetString378()
		{
			return StringTable.CachedStrings[378] ?? StringTable.Decode(378, 6106, 18);
		}

		public static string GetString379()
		{
			return StringTable.CachedStrings[379] ?? StringTable.Decode(379, 6124, 19);
		}

		/// <summary>
		/// Covers bytes 6143 to 6166. Only its first byte precedes the 6144 = 24 × 256 boundary, so
		/// the byte at 6144 used mask 170.
		/// </summary>
		public static string GetString380()
		{
			return StringTable.CachedStrings[380] ?? StringTable.Decode(380, 6143, 24);
		}

		public static string GetString381()
		{
			return StringTable.CachedStrings[381] ?? StringTable.Decode(381, 6167, 19);
		}

		public static string GetString382()
		{
			return StringTable.CachedStrings[382] ?? StringTable.Decode(382, 6186, 20);
		}

		public static string GetString383()
		{
			return StringTable.CachedStrings[383] ?? StringTable.Decode(383, 6206, 17);
		}

		public static string GetString384()
		{
			return StringTable.CachedStrings[384] ?? StringTable.Decode(384, 6223, 19);
		}

		public static string GetString385()
		{
			return StringTable.CachedStrings[385] ?? StringTable.Decode(385, 6242, 20);
		}

		public static string GetString386()
		{
			return StringTable.CachedStrings[386] ?? StringTable.Decode(386, 6262, 18);
		}

		public static string GetString387()
		{
			return StringTable.CachedStrings[387] ?? StringTable.Decode(387, 6280, 17);
		}

		public static string GetString388()
		{
			return StringTable.CachedStrings[388] ?? StringTable.Decode(388, 6297, 19);
		}

		public static string GetString389()
		{
			return StringTable.CachedStrings[389] ?? StringTable.Decode(389, 6316, 20);
		}

		public static string GetString390()
		{
			return StringTable.CachedStrings[390] ?? StringTable.Decode(390, 6336, 21);
		}

		public static string GetString391()
		{
			return StringTable.CachedStrings[391] ?? StringTable.Decode(391, 6357, 22);
		}

		public static string GetString392()
		{
			return StringTable.CachedStrings[392] ?? StringTable.Decode(392, 6379, 11);
		}

		/// <summary>
		/// Covers bytes 6390 to 6407 and spans 6400 = 25 × 256.
		/// </summary>
		public static string GetString393()
		{
			return StringTable.CachedStrings[393] ?? StringTable.Decode(393, 6390, 18);
		}

		public static string GetString394()
		{
			return StringTable.CachedStrings[394] ?? StringTable.Decode(394, 6408, 14);
		}

		public static string GetString395()
		{
			return StringTable.CachedStrings[395] ?? StringTable.Decode(395, 6422, 14);
		}

		public static string GetString396()
		{
			return StringTable.CachedStrings[396] ?? StringTable.Decode(396, 6436, 15);
		}

		public static string GetString397()
		{
			return StringTable.CachedStrings[397] ?? StringTable.Decode(397, 6451, 15);
		}

		public static string GetString398()
		{
			return StringTable.CachedStrings[398] ?? StringTable.Decode(398, 6466, 22);
		}

		public static string GetString399()
		{
			return StringTable.CachedStrings[399] ?? StringTable.Decode(399, 6488, 10);
		}

		/// <summary>
		/// A 68-byte run over 6498 to 6565. 6498 - 6400 = 98, so the first byte's mask was 98 ^ 170
		/// = 200.
		/// </summary>
		public static string GetString400()
		{
			return StringTable.CachedStrings[400] ?? StringTable.Decode(400, 6498, 68);
		}

		public static string GetString401()
		{
			return StringTable.CachedStrings[401] ?? StringTable.Decode(401, 6566, 9);
		}

		public static string GetString402()
		{
			return StringTable.CachedStrings[402] ?? StringTable.Decode(402, 6575, 9);
		}

		public static string GetString403()
		{
			return StringTable.CachedStrings[403] ?? StringTable.Decode(403, 6584, 8);
		}

		public static string GetString404()
		{
			return StringTable.CachedStrings[404] ?? StringTable.Decode(404, 6592, 23);
		}

		public static string GetString405()
		{
			return StringTable.CachedStrings[405] ?? StringTable.Decode(405, 6615, 31);
		}

		/// <summary>
		/// Covers bytes 6646 to 6667 and spans 6656 = 26 × 256.
		/// </summary>
		public static string GetString406()
		{
			return StringTable.CachedStrings[406] ?? StringTable.Decode(406, 6646, 22);
		}

		/// <summary>
		/// A 57-byte run over 6668 to 6724. 6668 - 6656 = 12, so the first byte's mask was 12 ^ 170
		/// = 166.
		/// </summary>
		public static string GetString407()
		{
			return StringTable.CachedStrings[407] ?? StringTable.Decode(407, 6668, 57);
		}

		public static string GetString408()
		{
			return StringTable.CachedStrings[408] ?? StringTable.Decode(408, 6725, 24);
		}

		public static string GetString409()
		{
			return StringTable.CachedStrings[409] ?? StringTable.Decode(409, 6749, 11);
		}

		public static string GetString410()
		{
			return StringTable.CachedStrings[410] ?? StringTable.Decode(410, 6760, 28);
		}

		public static string GetString411()
		{
			return StringTable.CachedStrings[411] ?? StringTable.Decode(411, 6788, 15);
		}

		public static string GetString412()
		{
			return StringTable.CachedStrings[412] ?? StringTable.Decode(412, 6803, 4);
		}

		public static string GetString413()
		{
			return StringTable.CachedStrings[413] ?? StringTable.Decode(413, 6807, 10);
		}

		public static string GetString414()
		{
			return StringTable.CachedStrings[414] ?? StringTable.Decode(414, 6817, 17);
		}

		public static string GetString415()
		{
			return StringTable.CachedStrings[415] ?? StringTable.Decode(415, 6834, 10);
		}

		public static string GetString416()
		{
			return StringTable.CachedStrings[416] ?? StringTable.Decode(416, 6844, 19);
		}

		/// <summary>
		/// A 63-byte run over 6863 to 6925 that spans 6912 = 27 × 256.
		/// </summary>
		public static string GetString417()
		{
			return StringTable.CachedStrings[417] ?? StringTable.Decode(417, 6863, 63);
		}

		public static string GetString418()
		{
			return StringTable.CachedStrings[418] ?? StringTable.Decode(418, 6926, 14);
		}

		public static string GetString419()
		{
			return StringTable.CachedStrings[419] ?? StringTable.Decode(419, 6940, 29);
		}

		public static string GetString420()
		{
			return StringTable.CachedStrings[420] ?? StringTable.Decode(420, 6969, 16);
		}

		public static string GetString421()
		{
			return StringTable.CachedStrings[421] ?? StringTable.Decode(421, 6985, 10);
		}

		public static string GetString422()
		{
			return StringTable.CachedStrings[422] ?? StringTable.Decode(422, 6995, 5);
		}

		/// <summary>
		/// The first of five 10-byte runs at 7000, 7010, 7020, 7030 and 7040. Each offset steps by
		/// exactly 10.
		/// </summary>
		public static string GetString423()
		{
			return StringTable.CachedStrings[423] ?? StringTable.Decode(423, 7000, 10);
		}

		public static string GetString424()
		{
			return StringTable.CachedStrings[424] ?? StringTable.Decode(424, 7010, 10);
		}

		public static string GetString425()
		{
			return StringTable.CachedStrings[425] ?? StringTable.Decode(425, 7020, 10);
		}

		public static string GetString426()
		{
			return StringTable.CachedStrings[426] ?? StringTable.Decode(426, 7030, 10);
		}

		public static string GetString427()
		{
			return StringTable.CachedStrings[427] ?? StringTable.Decode(427, 7040, 10);
		}

		public static string GetString428()
		{
			return StringTable.CachedStrings[428] ?? StringTable.Decode(428, 7050, 3);
		}

		public static string GetString429()
		{
			return StringTable.CachedStrings[429] ?? StringTable.Decode(429, 7053, 6);
		}

		/// <summary>
		/// The first of seven 10-byte runs from 7059 to 7119. GetString437 then starts at 7129 with
		/// 17 bytes.
		/// </summary>
		public static string GetString430()
		{
			return StringTable.CachedStrings[430] ?? StringTable.Decode(430, 7059, 10);
		}

		public static string GetString431()
		{
			return StringTable.CachedStrings[431] ?? StringTable.Decode(431, 7069, 10);
		}

		public static string GetString432()
		{
			return StringTable.CachedStrings[432] ?? StringTable.Decode(432, 7079, 10);
		}

		public static string GetString433()
		{
			return StringTable.CachedStrings[433] ?? StringTable.Decode(433, 7089, 10);
		}

		public static string GetString434()
		{
			return StringTable.CachedStrings[434] ?? StringTable.Decode(434, 7099, 10);
		}

		public static string GetString435()
		{
			return StringTable.CachedStrings[435] ?? StringTable.Decode(435, 7109, 10);
		}

		public static string GetString436()
		{
			return StringTable.CachedStrings[436] ?? StringTable.Decode(436, 7119, 10);
		}

		public static string GetString437()
		{
			return StringTable.CachedStrings[437] ?? StringTable.Decode(437, 7129, 17);
		}

		public static string GetString438()
		{
			return StringTable.CachedStrings[438] ?? StringTable.Decode(438, 7146, 13);
		}

		public static string GetString439()
		{
			return StringTable.CachedStrings[439] ?? StringTable.Decode(439, 7159, 9);
		}

		/// <summary>
		/// Starts exactly on 7168 = 28 × 256, so its first byte's mask was 170. The run covers 7168
		/// to 7184.
		/// </summary>
		public static string GetString440()
		{
			return StringTable.CachedStrings[440] ?? StringTable.Decode(440, 7168, 17);
		}

		public static string GetString441()
		{
			return StringTable.CachedStrings[441] ?? StringTable.Decode(441, 7185, 30);
		}

		public static string GetString442()
		{
			return StringTable.CachedStrings[442] ?? StringTable.Decode(442, 7215, 32);
		}

		/// <summary>
		/// A 56-byte run over 7247 to 7302. 7247 - 7168 = 79, so the first byte's mask was 79 ^ 170
		/// = 229.
		/// </summary>
		public static string GetString443()
		{
			return StringTable.CachedStrings[443] ?? StringTable.Decode(443, 7247, 56);
		}

		/// <summary>
		/// Two bytes at 7303 and 7304, between a 56-byte run and a 55-byte run.
		/// </summary>
		public static string GetString444()
		{
			return StringTable.CachedStrings[444] ?? StringTable.Decode(444, 7303, 2);
		}

		public static string GetString445()
		{
			return StringTable.CachedStrings[445] ?? StringTable.Decode(445, 7305, 55);
		}

		public static string GetString446()
		{
			return StringTable.CachedStrings[446] ?? StringTable.Decode(446, 7360, 21);
		}

		public static string GetString447()
		{
			return StringTable.CachedStrings[447] ?? StringTable.Decode(447, 7381, 24);
		}

		/// <summary>
		/// Covers bytes 7405 to 7427 and spans 7424 = 29 × 256.
		/// </summary>
		public static string GetString448()
		{
			return StringTable.CachedStrings[448] ?? StringTable.Decode(448, 7405, 23);
		}

		public static string GetString449()
		{
			return StringTable.CachedStrings[449] ?? StringTable.Decode(449, 7428, 24);
		}

		public static string GetString450()
		{
			return StringTable.CachedStrings[450] ?? StringTable.Decode(450, 7452, 25);
		}

		public static string GetString451()
		{
			return StringTable.CachedStrings[451] ?? StringTable.Decode(451, 7477, 31);
		}

		public static string GetString452()
		{
			return StringTable.CachedStrings[452] ?? StringTable.Decode(452, 7508, 30);
		}

		public static string GetString453()
		{
			return StringTable.CachedStrings[453] ?? StringTable.Decode(453, 7538, 41);
		}

		public static string GetString454()
		{
			return StringTable.CachedStrings[454] ?? StringTable.Decode(454, 7579, 36);
		}

		public static string GetString455()
		{
			return StringTable.CachedStrings[455] ?? StringTable.Decode(455, 7615, 38);
		}

		/// <summary>
		/// A 42-byte run over 7653 to 7694 that spans 7680 = 30 × 256.
		/// </summary>
		public static string GetString456()
		{
			return StringTable.CachedStrings[456] ?? StringTable.Decode(456, 7653, 42);
		}

		/// <summary>
		/// A 59-byte run over 7695 to 7753. 7695 - 7680 = 15, so the first byte's mask was 15 ^ 170
		/// = 165.
		/// </summary>
		public static string GetString457()
		{
			return StringTable.CachedStrings[457] ?? StringTable.Decode(457, 7695, 59);
		}

		public static string GetString458()
		{
			return StringTable.CachedStrings[458] ?? StringTable.Decode(458, 7754, 28);
		}

		public static string GetString459()
		{
			return StringTable.CachedStrings[459] ?? StringTable.Decode(459, 7782, 34);
		}

		public static string GetString460()
		{
			return StringTable.CachedStrings[460] ?? StringTable.Decode(460, 7816, 26);
		}

		public static string GetString461()
		{
			return StringTable.CachedStrings[461] ?? StringTable.Decode(461, 7842, 49);
		}

		/// <summary>
		/// A 64-byte run over 7891 to 7954 that spans 7936 = 31 × 256. GetString463 is another
		/// 64-byte run, from 7955 to 8018.
		/// </summary>
		public static string GetString462()
		{
			return StringTable.CachedStrings[462] ?? StringTable.Decode(462, 7891, 64);
		}

		public static string GetString463()
		{
			return StringTable.CachedStrings[463] ?? StringTable.Decode(463, 7955, 64);
		}

		public static string GetString464()
		{
			return StringTable.CachedStrings[464] ?? StringTable.Decode(464, 8019, 15);
		}

		/// <summary>
		/// A 72-byte run over 8034 to 8105. 8034 - 7936 = 98, so the first byte's mask was 200, the
		/// same as GetString400's.
		/// </summary>
		public static string GetString465()
		{
			return StringTable.CachedStrings[465] ?? StringTable.Decode(465, 8034, 72);
		}

		public static string GetString466()
		{
			return StringTable.CachedStrings[466] ?? StringTable.Decode(466, 8106, 16);
		}

		public static string GetString467()
		{
			return StringTable.CachedStrings[467] ?? StringTable.Decode(467, 8122, 17);
		}

		public static string GetString468()
		{
			return StringTable.CachedStrings[468] ?? StringTable.Decode(468, 8139, 6);
		}

		public static string GetString469()
		{
			return StringTable.CachedStrings[469] ?? StringTable.Decode(469, 8145, 13);
		}

		public static string GetString470()
		{
			return StringTable.CachedStrings[470] ?? StringTable.Decode(470, 8158, 6);
		}

		/// <summary>
		/// A 59-byte run over 8164 to 8222 that spans 8192 = 32 × 256.
		/// </summary>
		public static string GetString471()
		{
			return StringTable.CachedStrings[471] ?? StringTable.Decode(471, 8164, 59);
		}

		public static string GetString472()
		{
			return StringTable.CachedStrings[472] ?? StringTable.Decode(472, 8223, 10);
		}

		public static string GetString473()
		{
			return StringTable.CachedStrings[473] ?? StringTable.Decode(473, 8233, 37);
		}

		public static string GetString474()
		{
			return StringTable.CachedStrings[474] ?? StringTable.Decode(474, 8270, 41);
		}

		public static string GetString475()
		{
			return StringTable.CachedStrings[475] ?? StringTable.Decode(475, 8311, 41);
		}

		public static string GetString476()
		{
			return StringTable.CachedStrings[476] ?? StringTable.Decode(476, 8352, 37);
		}

		public static string GetString477()
		{
			return StringTable.CachedStrings[477] ?? StringTable.Decode(477, 8389, 16);
		}

		public static string GetString478()
		{
			return StringTable.CachedStrings[478] ?? StringTable.Decode(478, 8405, 36);
		}

		/// <summary>
		/// A 68-byte run over 8441 to 8508 that spans 8448 = 33 × 256.
		/// </summary>
		public static string GetString479()
		{
			return StringTable.CachedStrings[479] ?? StringTable.Decode(479, 8441, 68);
		}

		public static string GetString480()
		{
			return StringTable.CachedStrings[480] ?? StringTable.Decode(480, 8509, 11);
		}

		/// <summary>
		/// The first of three 2-byte runs at 8520, 8522 and 8524.
		/// </summary>
		public static string GetString481()
		{
			return StringTable.CachedStrings[481] ?? StringTable.Decode(481, 8520, 2);
		}

		public static string GetString482()
		{
			return StringTable.CachedStrings[482] ?? StringTable.Decode(482, 8522, 2);
		}

		public static string GetString483()
		{
			return StringTable.CachedStrings[483] ?? StringTable.Decode(483, 8524, 2);
		}

		public static string GetString484()
		{
			return StringTable.CachedStrings[484] ?? StringTable.Decode(484, 8526, 6);
		}

		public static string GetString485()
		{
			return StringTable.CachedStrings[485] ?? StringTable.Decode(485, 8532, 6);
		}

		public static string GetString486()
		{
			return StringTable.CachedStrings[486] ?? StringTable.Decode(486, 8538, 12);
		}

		public static string GetString487()
		{
			return StringTable.CachedStrings[487] ?? StringTable.Decode(487, 8550, 12);
		}

		public static string GetString488()
		{
			return StringTable.CachedStrings[488] ?? StringTable.Decode(488, 8562, 10);
		}

		public static string GetString489()
		{
			return StringTable.CachedStrings[489] ?? StringTable.Decode(489, 8572, 11);
		}

		public static string GetString490()
		{
			return StringTable.CachedStrings[490] ?? StringTable.Decode(490, 8583, 10);
		}

		public static string GetString491()
		{
			return StringTable.CachedStrings[491] ?? StringTable.Decode(491, 8593, 9);
		}

		public static string GetString492()
		{
			return StringTable.CachedStrings[492] ?? StringTable.Decode(492, 8602, 11);
		}

		public static string GetString493()
		{
			return StringTable.CachedStrings[493] ?? StringTable.Decode(493, 8613, 13);
		}

		public static string GetString494()
		{
			return StringTable.CachedStrings[494] ?? StringTable.Decode(494, 8626, 14);
		}

		public static string GetString495()
		{
			return StringTable.CachedStrings[495] ?? StringTable.Decode(495, 8640, 13);
		}

		public static string GetString496()
		{
			return StringTable.CachedStrings[496] ?? StringTable.Decode(496, 8653, 11);
		}

		public static string GetString497()
		{
			return StringTable.CachedStrings[497] ?? StringTable.Decode(497, 8664, 12);
		}

		public static string GetString498()
		{
			return StringTable.CachedStrings[498] ?? StringTable.Decode(498, 8676, 14);
		}

		public static string GetString499()
		{
			return StringTable.CachedStrings[499] ?? StringTable.Decode(499, 8690, 12);
		}

		/// <summary>
		/// Covers bytes 8702 to 8712 and spans 8704 = 34 × 256.
		/// </summary>
		public static string GetString500()
		{
			return StringTable.CachedStrings[500] ?? StringTable.Decode(500, 8702, 11);
		}

		public static string GetString501()
		{
			return StringTable.CachedStrings[501] ?? StringTable.Decode(501, 8713, 11);
		}

		public static string GetString502()
		{
			return StringTable.CachedStrings[502] ?? StringTable.Decode(502, 8724, 15);
		}

		public static string GetString503()
		{
			return StringTable.CachedStrings[503] ?? StringTable.Decode(503, 8739, 6);
		}

		public static string GetString504()
		{
			return StringTable.CachedStrings[504] ?? StringTable.Decode(504, 8745, 11);
		}

		public static string GetString505()
		{
			return StringTable.CachedStrings[505] ?? StringTable.Decode(505, 8756, 18);
		}

		public static string GetString506()
		{
			return StringTable.CachedStrings[506] ?? StringTable.Decode(506, 8774, 36);
		}

		public static string GetString507()
		{
			return StringTable.CachedStrings[507] ?? StringTable.Decode(507, 8810, 7);
		}

		public static string GetString508()
		{
			return StringTable.CachedStrings[508] ?? StringTable.Decode(508, 8817, 15);
		}

		public static string GetString509()
		{
			return StringTable.CachedStrings[509] ?? StringTable.Decode(509, 8832, 16);
		}

		public static string GetString510()
		{
			return StringTable.CachedStrings[510] ?? StringTable.Decode(510, 8848, 5);
		}

		public static string GetString511()
		{
			return StringTable.CachedStrings[511] ?? StringTable.Decode(511, 8853, 11);
		}

		public static string GetString512()
		{
			return StringTable.CachedStrings[512] ?? StringTable.Decode(512, 8864, 29);
		}

		public static string GetString513()
		{
			return StringTable.CachedStrings[513] ?? StringTable.Decode(513, 8893, 13);
		}

		public static string GetString514()
		{
			return StringTable.CachedStrings[514] ?? StringTable.Decode(514, 8906, 17);
		}

		public static string GetString515()
		{
			return StringTable.CachedStrings[515] ?? StringTable.Decode(515, 8923, 6);
		}

		/// <summary>
		/// Covers bytes 8929 to 8965 and spans 8960 = 35 × 256.
		/// </summary>
		public static string GetString516()
		{
			return StringTable.CachedStrings[516] ?? StringTable.Decode(516, 8929, 37);
		}

		public static string GetString517()
		{
			return StringTable.CachedStrings[517] ?? StringTable.Decode(517, 8966, 16);
		}

		public static string GetString518()
		{
			return StringTable.CachedStrings[518] ?? StringTable.Decode(518, 8982, 4);
		}

		public static string GetString519()
		{
			return StringTable.CachedStrings[519] ?? StringTable.Decode(519, 8986, 8);
		}

		public static string GetString520()
		{
			return StringTable.CachedStrings[520] ?? StringTable.Decode(520, 8994, 9);
		}

		public static string GetString521()
		{
			return StringTable.CachedStrings[521] ?? StringTable.Decode(521, 9003, 8);
		}

		public static string GetString522()
		{
			return StringTable.CachedStrings[522] ?? StringTable.Decode(522, 9011, 33);
		}

		public static string GetString523()
		{
			return StringTable.CachedStrings[523] ?? StringTable.Decode(523, 9044, 22);
		}

		public static string GetString524()
		{
			return StringTable.CachedStrings[524] ?? StringTable.Decode(524, 9066, 10);
		}

		public static string GetString525()
		{
			return StringTable.CachedStrings[525] ?? StringTable.Decode(525, 9076, 32);
		}

		public static string GetString526()
		{
			return StringTable.CachedStrings[526] ?? StringTable.Decode(526, 9108, 8);
		}

		public static string GetString527()
		{
			return StringTable.CachedStrings[527] ?? StringTable.Decode(527, 9116, 10);
		}

		public static string GetString528()
		{
			return StringTable.CachedStrings[528] ?? StringTable.Decode(528, 9126, 8);
		}

		public static string GetString529()
		{
			return StringTable.CachedStrings[529] ?? StringTable.Decode(529, 9134, 7);
		}

		public static string GetString530()
		{
			return StringTable.CachedStrings[530] ?? StringTable.Decode(530, 9141, 27);
		}

		public static string GetString531()
		{
			return StringTable.CachedStrings[531] ?? StringTable.Decode(531, 9168, 13);
		}

		public static string GetString532()
		{
			return StringTable.CachedStrings[532] ?? StringTable.Decode(532, 9181, 21);
		}

		/// <summary>
		/// An 88-byte run over 9202 to 9289 that spans 9216 = 36 × 256.
		/// </summary>
		public static string GetString533()
		{
			return StringTable.CachedStrings[533] ?? StringTable.Decode(533, 9202, 88);
		}

		public static string GetString534()
		{
			return StringTable.CachedStrings[534] ?? StringTable.Decode(534, 9290, 10);
		}

		public static string GetString535()
		{
			return StringTable.CachedStrings[535] ?? StringTable.Decode(535, 9300, 3);
		}

		public static string GetString536()
		{
			return StringTable.CachedStrings[536] ?? StringTable.Decode(536, 9303, 8);
		}

		public static string GetString537()
		{
			return StringTable.CachedStrings[537] ?? StringTable.Decode(537, 9311, 7);
		}

		public static string GetString538()
		{
			return StringTable.CachedStrings[538] ?? StringTable.Decode(538, 9318, 3);
		}

		public static string GetString539()
		{
			return StringTable.CachedStrings[539] ?? StringTable.Decode(539, 9321, 6);
		}

		public static string GetString540()
		{
			return StringTable.CachedStrings[540] ?? StringTable.Decode(540, 9327, 12);
		}

		public static string GetString541()
		{
			return StringTable.CachedStrings[541] ?? StringTable.Decode(541, 9339, 14);
		}

		public static string GetString542()
		{
			return StringTable.CachedStrings[542] ?? StringTable.Decode(542, 9353, 3);
		}

		public static string GetString543()
		{
			return StringTable.CachedStrings[543] ?? StringTable.Decode(543, 9356, 4);
		}

		public static string GetString544()
		{
			return StringTable.CachedStrings[544] ?? StringTable.Decode(544, 9360, 21);
		}

		public static string GetString545()
		{
			return StringTable.CachedStrings[545] ?? StringTable.Decode(545, 9381, 14);
		}

		public static string GetString546()
		{
			return StringTable.CachedStrings[546] ?? StringTable.Decode(546, 9395, 18);
		}

		public static string GetString547()
		{
			return StringTable.CachedStrings[547] ?? StringTable.Decode(547, 9413, 15);
		}

		public static string GetString548()
		{
			return StringTable.CachedStrings[548] ?? StringTable.Decode(548, 9428, 7);
		}

		public static string GetString549()
		{
			return StringTable.CachedStrings[549] ?? StringTable.Decode(549, 9435, 14);
		}

		public static string GetString550()
		{
			return StringTable.CachedStrings[550] ?? StringTable.Decode(550, 9449, 9);
		}

		public static string GetString551()
		{
			return StringTable.CachedStrings[551] ?? StringTable.Decode(551, 9458, 10);
		}

		/// <summary>
		/// Covers bytes 9468 to 9480 and spans 9472 = 37 × 256.
		/// </summary>
		public static string GetString552()
		{
			return StringTable.CachedStrings[552] ?? StringTable.Decode(552, 9468, 13);
		}

		public static string GetString553()
		{
			return StringTable.CachedStrings[553] ?? StringTable.Decode(553, 9481, 9);
		}

		public static string GetString554()
		{
			return StringTable.CachedStrings[554] ?? StringTable.Decode(554, 9490, 8);
		}

		public static string GetString555()
		{
			return StringTable.CachedStrings[555] ?? StringTable.Decode(555, 9498, 14);
		}

		public static string GetString556()
		{
			return StringTable.CachedStrings[556] ?? StringTable.Decode(556, 9512, 12);
		}

		public static string GetString557()
		{
			return StringTable.CachedStrings[557] ?? StringTable.Decode(557, 9524, 5);
		}

		public static string GetString558()
		{
			return StringTable.CachedStrings[558] ?? StringTable.Decode(558, 9529, 12);
		}

		public static string GetString559()
		{
			return StringTable.CachedStrings[559] ?? StringTable.Decode(559, 9541, 19);
		}

		public static string GetString560()
		{
			return StringTable.CachedStrings[560] ?? StringTable.Decode(560, 9560, 11);
		}

		/// <summary>
		/// One byte at 9571. GetString562 takes the single byte at 9572.
		/// </summary>
		public static string GetString561()
		{
			return StringTable.CachedStrings[561] ?? StringTable.Decode(561, 9571, 1);
		}

		/// <summary>
		/// One byte at 9572, followed by a 4-byte run at 9573.
		/// </summary>
		public static string GetString562()
		{
			return StringTable.CachedStrings[562] ?? StringTable.Decode(562, 9572, 1);
		}

		public static string GetString563()
		{
			return StringTable.CachedStrings[563] ?? StringTable.Decode(563, 9573, 4);
		}

		public static string GetString564()
		{
			return StringTable.CachedStrings[564] ?? StringTable.Decode(564, 9577, 10);
		}

		public static string GetString565()
		{
			return StringTable.CachedStrings[565] ?? StringTable.Decode(565, 9587, 15);
		}

		public static string GetString566()
		{
			return StringTable.CachedStrings[566] ?? StringTable.Decode(566, 9602, 18);
		}

		public static string GetString567()
		{
			return StringTable.CachedStrings[567] ?? StringTable.Decode(567, 9620, 10);
		}

		public static string GetString568()
		{
			return StringTable.CachedStrings[568] ?? StringTable.Decode(568, 9630, 7);
		}

		public static string GetString569()
		{
			return StringTable.CachedStrings[569] ?? StringTable.Decode(569, 9637, 7);
		}

		public static string GetString570()
		{
			return StringTable.CachedStrings[570] ?? StringTable.Decode(570, 9644, 12);
		}

		public static string GetString571()
		{
			return StringTable.CachedStrings[571] ?? StringTable.Decode(571, 9656, 15);
		}

		public static string GetString572()
		{
			return StringTable.CachedStrings[572] ?? StringTable.Decode(572, 9671, 14);
		}

		public static string GetString573()
		{
			return StringTable.CachedStrings[573] ?? StringTable.Decode(573, 9685, 5);
		}

		public static string GetString574()
		{
			return StringTable.CachedStrings[574] ?? StringTable.Decode(574, 9690, 12);
		}

		public static string GetString575()
		{
			return StringTable.CachedStrings[575] ?? StringTable.Decode(575, 9702, 5);
		}

		public static string GetString576()
		{
			return StringTable.CachedStrings[576] ?? StringTable.Decode(576, 9707, 13);
		}

		/// <summary>
		/// Covers bytes 9720 to 9731 and spans 9728 = 38 × 256.
		/// </summary>
		public static string GetString577()
		{
			return StringTable.CachedStrings[577] ?? StringTable.Decode(577, 9720, 12);
		}

		public static string GetString578()
		{
			return StringTable.CachedStrings[578] ?? StringTable.Decode(578, 9732, 4);
		}

		public static string GetString579()
		{
			return StringTable.CachedStrings[579] ?? StringTable.Decode(579, 9736, 7);
		}

		public static string GetString580()
		{
			return StringTable.CachedStrings[580] ?? StringTable.Decode(580, 9743, 9);
		}

		public static string GetString581()
		{
			return StringTable.CachedStrings[581] ?? StringTable.Decode(581, 9752, 14);
		}

		public static string GetString582()
		{
			return StringTable.CachedStrings[582] ?? StringTable.Decode(582, 9766, 8);
		}

		public static string GetString583()
		{
			return StringTable.CachedStrings[583] ?? StringTable.Decode(583, 9774, 9);
		}

		public static string GetString584()
		{
			return StringTable.CachedStrings[584] ?? StringTable.Decode(584, 9783, 8);
		}

		public static string GetString585()
		{
			return StringTable.CachedStrings[585] ?? StringTable.Decode(585, 9791, 5);
		}

		public static string GetString586()
		{
			return StringTable.CachedStrings[586] ?? StringTable.Decode(586, 9796, 9);
		}

		public static string GetString587()
		{
			return StringTable.CachedStrings[587] ?? StringTable.Decode(587, 9805, 16);
		}

		public static string GetString588()
		{
			return StringTable.CachedStrings[588] ?? StringTable.Decode(588, 9821, 4);
		}

		/// <summary>
		/// The first of five 7-byte runs at 9825, 9832, 9839, 9846 and 9853.
		/// </summary>
		public static string GetString589()
		{
			return StringTable.CachedStrings[589] ?? StringTable.Decode(589, 9825, 7);
		}

		public static string GetString590()
		{
			return StringTable.CachedStrings[590] ?? StringTable.Decode(590, 9832, 7);
		}

		public static string GetString591()
		{
			return StringTable.CachedStrings[591] ?? StringTable.Decode(591, 9839, 7);
		}

		public static string GetString592()
		{
			return StringTable.CachedStrings[592] ?? StringTable.Decode(592, 9846, 7);
		}

		public static string GetString593()
		{
			return StringTable.CachedStrings[593] ?? StringTable.Decode(593, 9853, 7);
		}

		public static string GetString594()
		{
			return StringTable.CachedStrings[594] ?? StringTable.Decode(594, 9860, 5);
		}

		public static string GetString595()
		{
			return StringTable.CachedStrings[595] ?? StringTable.Decode(595, 9865, 4);
		}

		public static string GetString596()
		{
			return StringTable.CachedStrings[596] ?? StringTable.Decode(596, 9869, 8);
		}

		public static string GetString597()
		{
			return StringTable.CachedStrings[597] ?? StringTable.Decode(597, 9877, 8);
		}

		public static string GetString598()
		{
			return StringTable.CachedStrings[598] ?? StringTable.Decode(598, 9885, 7);
		}

		public static string GetString599()
		{
			return StringTable.CachedStrings[599] ?? StringTable.Decode(599, 9892, 15);
		}

		public static string GetString600()
		{
			return StringTable.CachedStrings[600] ?? StringTable.Decode(600, 9907, 12);
		}

		public static string GetString601()
		{
			return StringTable.CachedStrings[601] ?? StringTable.Decode(601, 9919, 13);
		}

		public static string GetString602()
		{
			return StringTable.CachedStrings[602] ?? StringTable.Decode(602, 9932, 4);
		}

		public static string GetString603()
		{
			return StringTable.CachedStrings[603] ?? StringTable.Decode(603, 9936, 14);
		}

		/// <summary>
		/// The first of seventeen 7-byte runs, GetString604 to GetString620, spanning 9950 to
		/// 10068. 9950 + 16 × 7 gives the last offset, 10062.
		/// </summary>
		public static string GetString604()
		{
			return StringTable.CachedStrings[604] ?? StringTable.Decode(604, 9950, 7);
		}

		public static string GetString605()
		{
			return StringTable.CachedStrings[605] ?? StringTable.Decode(605, 9957, 7);
		}

		public static string GetString606()
		{
			return StringTable.CachedStrings[606] ?? StringTable.Decode(606, 9964, 7);
		}

		public static string GetString607()
		{
			return StringTable.CachedStrings[607] ?? StringTable.Decode(607, 9971, 7);
		}

		/// <summary>
		/// Covers bytes 9978 to 9984. Its last byte sits on 9984 = 39 × 256, where the mask is 170.
		/// </summary>
		public static string GetString608()
		{
			return StringTable.CachedStrings[608] ?? StringTable.Decode(608, 9978, 7);
		}

		public static string GetString609()
		{
			return StringTable.CachedStrings[609] ?? StringTable.Decode(609, 9985, 7);
		}

		public static string GetString610()
		{
			return StringTable.CachedStrings[610] ?? StringTable.Decode(610, 9992, 7);
		}

		public static string GetString611()
		{
			return StringTable.CachedStrings[611] ?? StringTable.Decode(611, 9999, 7);
		}

		public static string GetString612()
		{
			return StringTable.CachedStrings[612] ?? StringTable.Decode(612, 10006, 7);
		}

		public static string GetString613()
		{
			return StringTable.CachedStrings[613] ?? StringTable.Decode(613, 10013, 7);
		}

		public static string GetString614()
		{
			return StringTable.CachedStrings[614] ?? StringTable.Decode(614, 10020, 7);
		}

		public static string GetString615()
		{
			return StringTable.CachedStrings[615] ?? StringTable.Decode(615, 10027, 7);
		}

		public static string GetString616()
		{
			return StringTable.CachedStrings[616] ?? StringTable.Decode(616, 10034, 7);
		}

		public static string GetString617()
		{
			return StringTable.CachedStrings[617] ?? StringTable.Decode(617, 10041, 7);
		}

		public static string GetString618()
		{
			return StringTable.CachedStrings[618] ?? StringTable.Decode(618, 10048, 7);
		}

		public static string GetString619()
		{
			return StringTable.CachedStrings[619] ?? StringTable.Decode(619, 10055, 7);
		}

		public static string GetString620()
		{
			return StringTable.CachedStrings[620] ?? StringTable.Decode(620, 10062, 7);
		}

		/// <summary>
		/// The first of two 20-byte runs, 10069 to 10088 and 10089 to 10108.
		/// </summary>
		public static string GetString621()
		{
			return StringTable.CachedStrings[621] ?? StringTable.Decode(621, 10069, 20);
		}

		public static string GetString622()
		{
			return StringTable.CachedStrings[622] ?? StringTable.Decode(622, 10089, 20);
		}

		public static string GetString623()
		{
			return StringTable.CachedStrings[623] ?? StringTable.Decode(623, 10109, 38);
		}

		public static string GetString624()
		{
			return StringTable.CachedStrings[624] ?? StringTable.Decode(624, 10147, 9);
		}

		public static string GetString625()
		{
			return StringTable.CachedStrings[625] ?? StringTable.Decode(625, 10156, 36);
		}

		/// <summary>
		/// A 50-byte run over 10192 to 10241 that spans 10240 = 40 × 256.
		/// </summary>
		public static string GetString626()
		{
			return StringTable.CachedStrings[626] ?? StringTable.Decode(626, 10192, 50);
		}

		public static string GetString627()
		{
			return StringTable.CachedStrings[627] ?? StringTable.Decode(627, 10242, 26);
		}

		public static string GetString628()
		{
			return StringTable.CachedStrings[628] ?? StringTable.Decode(628, 10268, 57);
		}

		public static string GetString629()
		{
			return StringTable.CachedStrings[629] ?? StringTable.Decode(629, 10325, 11);
		}

		public static string GetString630()
		{
			return StringTable.CachedStrings[630] ?? StringTable.Decode(630, 10336, 3);
		}

		/// <summary>
		/// A 107-byte run over 10339 to 10445. 10339 - 10240 = 99, so the first byte's mask was
		/// 201.
		/// </summary>
		public static string GetString631()
		{
			return StringTable.CachedStrings[631] ?? StringTable.Decode(631, 10339, 107);
		}

		/// <summary>
		/// A 69-byte run over 10446 to 10514 that spans 10496 = 41 × 256.
		/// </summary>
		public static string GetString632()
		{
			return StringTable.CachedStrings[632] ?? StringTable.Decode(632, 10446, 69);
		}

		public static string GetString633()
		{
			return StringTable.CachedStrings[633] ?? StringTable.Decode(633, 10515, 99);
		}

		public static string GetString634()
		{
			return StringTable.CachedStrings[634] ?? StringTable.Decode(634, 10614, 41);
		}

		public static string GetString635()
		{
			return StringTable.CachedStrings[635] ?? StringTable.Decode(635, 10655, 29);
		}

		public static string GetString636()
		{
			return StringTable.CachedStrings[636] ?? StringTable.Decode(636, 10684, 58);
		}

		/// <summary>
		/// A 48-byte run over 10742 to 10789 that spans 10752 = 42 × 256.
		/// </summary>
		public static string GetString637()
		{
			return StringTable.CachedStrings[637] ?? StringTable.Decode(637, 10742, 48);
		}

		public static string GetString638()
		{
			return StringTable.CachedStrings[638] ?? StringTable.Decode(638, 10790, 69);
		}

		public static string GetString639()
		{
			return StringTable.CachedStrings[639] ?? StringTable.Decode(639, 10859, 70);
		}

		public static string GetString640()
		{
			return StringTable.CachedStrings[640] ?? StringTable.Decode(640, 10929, 11);
		}

		public static string GetString641()
		{
			return StringTable.CachedStrings[641] ?? StringTable.Decode(641, 10940, 52);
		}

		/// <summary>
		/// Covers bytes 10992 to 11017 and spans 11008 = 43 × 256.
		/// </summary>
		public static string GetString642()
		{
			return StringTable.CachedStrings[642] ?? StringTable.Decode(642, 10992, 26);
		}

		public static string GetString643()
		{
			return StringTable.CachedStrings[643] ?? StringTable.Decode(643, 11018, 56);
		}

		public static string GetString644()
		{
			return StringTable.CachedStrings[644] ?? StringTable.Decode(644, 11074, 54);
		}

		public static string GetString645()
		{
			return StringTable.CachedStrings[645] ?? StringTable.Decode(645, 11128, 69);
		}

		public static string GetString646()
		{
			return StringTable.CachedStrings[646] ?? StringTable.Decode(646, 11197, 57);
		}

		/// <summary>
		/// A 140-byte run over 11254 to 11393 that spans 11264 = 44 × 256.
		/// </summary>
		public static string GetString647()
		{
			return StringTable.CachedStrings[647] ?? StringTable.Decode(647, 11254, 140);
		}

		public static string GetString648()
		{
			return StringTable.CachedStrings[648] ?? StringTable.Decode(648, 11394, 108);
		}

		/// <summary>
		/// A 74-byte run over 11502 to 11575 that spans 11520 = 45 × 256.
		/// </summary>
		public static string GetString649()
		{
			return StringTable.CachedStrings[649] ?? StringTable.Decode(649, 11502, 74);
		}

		public static string GetString650()
		{
			return StringTable.CachedStrings[650] ?? StringTable.Decode(650, 11576, 64);
		}

		public static string GetString651()
		{
			return StringTable.CachedStrings[651] ?? StringTable.Decode(651, 11640, 105);
		}

		/// <summary>
		/// Four bytes at 11745 to 11748. GetString653 follows with another 4 bytes at 11749.
		/// </summary>
		public static string GetString652()
		{
			return StringTable.CachedStrings[652] ?? StringTable.Decode(652, 11745, 4);
		}

		public static string GetString653()
		{
			return StringTable.CachedStrings[653] ?? StringTable.Decode(653, 11749, 4);
		}

		/// <summary>
		/// A 128-byte run over 11753 to 11880 that spans 11776 = 46 × 256.
		/// </summary>
		public static string GetString654()
		{
			return StringTable.CachedStrings[654] ?? StringTable.Decode(654, 11753, 128);
		}

		/// <summary>
		/// A 127-byte run over 11881 to 12007. 11881 - 11776 = 105, so the first byte's mask was
		/// 105 ^ 170 = 195.
		/// </summary>
		public static string GetString655()
		{
			return StringTable.CachedStrings[655] ?? StringTable.Decode(655, 11881, 127);
		}

		/// <summary>
		/// A 126-byte run over 12008 to 12133 that spans 12032 = 47 × 256.
		/// </summary>
		public static string GetString656()
		{
			return StringTable.CachedStrings[656] ?? StringTable.Decode(656, 12008, 126);
		}

		public static string GetString657()
		{
			return StringTable.CachedStrings[657] ?? StringTable.Decode(657, 12134, 71);
		}

		public static string GetString658()
		{
			return StringTable.CachedStrings[658] ?? StringTable.Decode(658, 12205, 17);
		}

		public static string GetString659()
		{
			return StringTable.CachedStrings[659] ?? StringTable.Decode(659, 12222, 13);
		}

		public static string GetString660()
		{
			return StringTable.CachedStrings[660] ?? StringTable.Decode(660, 12235, 18);
		}

		/// <summary>
		/// A 70-byte run over 12253 to 12322 that spans 12288 = 48 × 256.
		/// </summary>
		public static string GetString661()
		{
			return StringTable.CachedStrings[661] ?? StringTable.Decode(661, 12253, 70);
		}

		public static string GetString662()
		{
			return StringTable.CachedStrings[662] ?? StringTable.Decode(662, 12323, 50);
		}

		public static string GetString663()
		{
			return StringTable.CachedStrings[663] ?? StringTable.Decode(663, 12373, 29);
		}

		public static string GetString664()
		{
			return StringTable.CachedStrings[664] ?? StringTable.Decode(664, 12402, 49);
		}

		public static string GetString665()
		{
			return StringTable.CachedStrings[665] ?? StringTable.Decode(665, 12451, 68);
		}

		/// <summary>
		/// A 48-byte run over 12519 to 12566 that spans 12544 = 49 × 256.
		/// </summary>
		public static string GetString666()
		{
			return StringTable.CachedStrings[666] ?? StringTable.Decode(666, 12519, 48);
		}

		public static string GetString667()
		{
			return StringTable.CachedStrings[667] ?? StringTable.Decode(667, 12567, 38);
		}

		public static string GetString668()
		{
			return StringTable.CachedStrings[668] ?? StringTable.Decode(668, 12605, 56);
		}

		public static string GetString669()
		{
			return StringTable.CachedStrings[669] ?? StringTable.Decode(669, 12661, 24);
		}

		public static string GetString670()
		{
			return StringTable.CachedStrings[670] ?? StringTable.Decode(670, 12685, 13);
		}

		public static string GetString671()
		{
			return StringTable.CachedStrings[671] ?? StringTable.Decode(671, 12698, 59);
		}

		public static string GetString672()
		{
			return StringTable.CachedStrings[672] ?? StringTable.Decode(672, 12757, 11);
		}

		/// <summary>
		/// A 47-byte run over 12768 to 12814 that spans 12800 = 50 × 256.
		/// </summary>
		public static string GetString673()
		{
			return StringTable.CachedStrings[673] ?? StringTable.Decode(673, 12768, 47);
		}

		public static string GetString674()
		{
			return StringTable.CachedStrings[674] ?? StringTable.Decode(674, 12815, 24);
		}

		/// <summary>
		/// Starts a group of short runs at 12839: 4, 5, 4, 4, 4 and 5 bytes through GetString680.
		/// </summary>
		public static string GetString675()
		{
			return StringTable.CachedStrings[675] ?? StringTable.Decode(675, 12839, 4);
		}

		public static string GetString676()
		{
			return StringTable.CachedStrings[676] ?? StringTable.Decode(676, 12843, 5);
		}

		public static string GetString677()
		{
			return StringTable.CachedStrings[677] ?? StringTable.Decode(677, 12848, 4);
		}

		public static string GetString678()
		{
			return StringTable.CachedStrings[678] ?? StringTable.Decode(678, 12852, 4);
		}

		public static string GetString679()
		{
			return StringTable.CachedStrings[679] ?? StringTable.Decode(679, 12856, 4);
		}

		public static string GetString680()
		{
			return StringTable.CachedStrings[680] ?? StringTable.Decode(680, 12860, 5);
		}

		public static string GetString681()
		{
			return StringTable.CachedStrings[681] ?? StringTable.Decode(681, 12865, 37);
		}

		public static string GetString682()
		{
			return StringTable.CachedStrings[682] ?? StringTable.Decode(682, 12902, 38);
		}

		public static string GetString683()
		{
			return StringTable.CachedStrings[683] ?? StringTable.Decode(683, 12940, 6);
		}

		public static string GetString684()
		{
			return StringTable.CachedStrings[684] ?? StringTable.Decode(684, 12946, 30);
		}

		public static string GetString685()
		{
			return StringTable.CachedStrings[685] ?? StringTable.Decode(685, 12976, 13);
		}

		public static string GetString686()
		{
			return StringTable.CachedStrings[686] ?? StringTable.Decode(686, 12989, 33);
		}

		public static string GetString687()
		{
			return StringTable.CachedStrings[687] ?? StringTable.Decode(687, 13022, 21);
		}

		/// <summary>
		/// Covers bytes 13043 to 13059 and spans 13056 = 51 × 256.
		/// </summary>
		public static string GetString688()
		{
			return StringTable.CachedStrings[688] ?? StringTable.Decode(688, 13043, 17);
		}

		public static string GetString689()
		{
			return StringTable.CachedStrings[689] ?? StringTable.Decode(689, 13060, 10);
		}

		public static string GetString690()
		{
			return StringTable.CachedStrings[690] ?? StringTable.Decode(690, 13070, 11);
		}

		public static string GetString691()
		{
			return StringTable.CachedStrings[691] ?? StringTable.Decode(691, 13081, 10);
		}

		public static string GetString692()
		{
			return StringTable.CachedStrings[692] ?? StringTable.Decode(692, 13091, 6);
		}

		public static string GetString693()
		{
			return StringTable.CachedStrings[693] ?? StringTable.Decode(693, 13097, 16);
		}

		public static string GetString694()
		{
			return StringTable.CachedStrings[694] ?? StringTable.Decode(694, 13113, 13);
		}

		public static string GetString695()
		{
			return StringTable.CachedStrings[695] ?? StringTable.Decode(695, 13126, 14);
		}

		public static string GetString696()
		{
			return StringTable.CachedStrings[696] ?? StringTable.Decode(696, 13140, 5);
		}

		public static string GetString697()
		{
			return StringTable.CachedStrings[697] ?? StringTable.Decode(697, 13145, 20);
		}

		public static string GetString698()
		{
			return StringTable.CachedStrings[698] ?? StringTable.Decode(698, 13165, 13);
		}

		public static string GetString699()
		{
			return StringTable.CachedStrings[699] ?? StringTable.Decode(699, 13178, 16);
		}

		public static string GetString700()
		{
			return StringTable.CachedStrings[700] ?? StringTable.Decode(700, 13194, 14);
		}

		public static string GetString701()
		{
			return StringTable.CachedStrings[701] ?? StringTable.Decode(701, 13208, 14);
		}

		public static string GetString702()
		{
			return StringTable.CachedStrings[702] ?? StringTable.Decode(702, 13222, 17);
		}

		/// <summary>
		/// Two bytes at 13239 and 13240, just before the final one-byte run.
		/// </summary>
		public static string GetString703()
		{
			return StringTable.CachedStrings[703] ?? StringTable.Decode(703, 13239, 2);
		}

		/// <summary>
		/// The last getter. It reads the single byte at 13241, the highest index any getter here
		/// reads, and uses the last cache slot, 704.
		/// </summary>
		public static string GetString704()
		{
			return StringTable.CachedStrings[704] ?? StringTable.Decode(704, 13241, 1);
		}

		/// <summary>
		/// The runtime runs this once, before the first access to any static member. The cache and
		/// the plain bytes are therefore in place before a getter's first read, and the in-place
		/// rewrite below never runs twice.
		/// </summary>
		static StringTable()
		{
			// 705 slots, one for each getter from GetString0 to GetString704. A getter whose index
			// reached 705 would throw IndexOutOfRangeException on its first null check.
			StringTable.CachedStrings = new string[705];
			// These bytes are not usable text until the loop below rewrites them. Getters find
			// their runs only by the offsets and lengths written into their Decode calls.
			StringTable.EncodedData = new byte[]
			{
				216, 206, 220, 200, 199, 195, 252, 223, 205, 197, 
				201, 205, 195, 212, 138, 221, 215, 215, 202, 220, 
				205, 203, 221, 200, 192, 210, 222, 197, 230, 197, 
				219, 211, 227, 231, 237, 250, 225, 253, 232, 232, 
				240, 226, 243, 242, 239, 244, 240, 228, 244, 239, 
				232, 235, 241, 249, 245, 241, 247, 224, 227, 229, 
				219, 248, 240, 252, 140, 130, 141, 155, 157, 188, 
				141, 129, 135, 144, 192, 181, 137, 146, 135, 141, 
				174, 148, 141, 154, 150, 223, 181, 147, 134, 150, 
				130, 151, 151, 148, 145, 213, 172, 164, 186, 233, 
				188, 170, 191, 185, 163, 182, 178, 160, 168, 179, 
				228, 164, 180, 191, 248, 170, 182, 176, 172, 174, 
				252, 128, 181, 189, 179, 180, 160, 245, 69, 69, 
				77, 9, 71, 91, 73, 64, 108, 76, 0, 72, 82, 66, 
				73, 86, 26, 93, 87, 76, 80, 91, 29, 70, 2, 78, 
				16, 73, 22, 76, 5, 72, 42, 38, 40, 114, 60, 114, 
				44, 32, 34, 65, 97, 114, 99, 39, 116, 119, 115, 120, 
				125, 35, 62, 76, 115, 113, 118, 51, 127, 100, 98, 90, 
				123, 113, 3, 13, 1, 12, 28, 28, 34, 2, 22, 6, 
				64, 7, 9, 21, 68, 17, 18, 30, 88, 18, 23, 11, 
				31, 21, 23, 29, 146, 249, 228, 92, 23, 26, 39, 41, 
				39, 26, 38, 42, 41, 57, 3, 39, 36, 2, 39, 41, 
				39, 32, 54, 103, 43, 41, 63, 49, 124, 59, 61, 33, 
				53, 54, 36, 56, 33, 59, 206, 150, 138, 138, 235, 157, 
				153, 238, 151, 224, 130, 159, 154, 136, 215, 213, 219, 213, 
				134, 237, 209, 203, 221, 209, 136, 208, 216, 222, 217, 196, 
				209, 149, 229, 229, 237, 252, 254, 175, 248, 226, 162, 248, 
				176, 252, 229, 239, 235, 234, 233, 254, 184, 226, 174, 226, 
				250, 239, 253, 254, 176, 234, 166, 234, 180, 225, 133, 203, 
				147, 216, 147, 142, 152, 205, 142, 134, 129, 146, 146, 199, 
				159, 213, 135, 219, 58, 78, 222, 223, 63, 106, 210, 211, 
				208, 218, 214, 215, 220, 220, 142, 170, 188, 172, 154, 166, 
				161, 168, 141, 179, 165, 175, 147, 180, 161, 183, 143, 168, 
				189, 171, 144, 190, 177, 184, 158, 188, 179, 176, 162, 190, 
				187, 187, 102, 68, 75, 72, 90, 70, 67, 67, 108, 66, 
				77, 68, 96, 85, 75, 72, 126, 90, 76, 92, 106, 86, 
				81, 88, 113, 95, 95, 66, 83, 99, 91, 97, 101, 127, 
				105, 101, 65, 127, 105, 99, 75, 109, 105, 117, 111, 102, 
				104, 81, 117, 111, 121, 117, 88, 118, 114, 124, 126, 85, 
				121, 127, 119, 123, 64, 122, 30, 10, 4, 62, 7, 27, 
				4, 9, 16, 2, 23, 0, 10, 48, 13, 17, 18, 31, 
				10, 24, 9, 30, 16, 62, 26, 28, 31, 2, 19, 87, 
				7, 29, 35, 45, 60, 11, 47, 33, 39, 35, 45, 55, 
				37, 111, 54, 41, 35, 40, 52, 46, 27, 49, 49, 48, 
				47, 56, 1, 59, 57, 55, 34, 58, 58, 32, 239, 207, 
				193, 221, 254, 221, 197, 195, 214, 226, 199, 192, 207, 201, 
				243, 196, 200, 213, 209, 215, 217, 158, 253, 209, 222, 147, 
				196, 208, 212, 196, 148, 221, 235, 253, 237, 169, 250, 224, 
				172, 239, 231, 163, 227, 237, 233, 244, 225, 225, 180, 187, 
				220, 246, 190, 230, 243, 232, 178, 228, 241, 255, 226, 183, 
				224, 250, 202, 136, 132, 134, 157, 138, 204, 140, 142, 143, 
				192, 142, 150, 130, 138, 197, 142, 154, 154, 138, 193, 174, 
				137, 152, 129, 135, 153, 158, 152, 217, 132, 155, 173, 228, 
				159, 168, 188, 170, 164, 162, 183, 176, 165, 238, 132, 178, 
				183, 172, 180, 190, 171, 170, 241, 141, 185, 190, 183, 186, 
				160, 165, 132, 178, 164, 186, 88, 95, 127, 72, 92, 74, 
				68, 66, 87, 80, 69, 15, 96, 85, 75, 75, 78, 116, 
				94, 95, 87, 92, 89, 19, 113, 92, 93, 92, 89, 89, 
				26, 102, 94, 72, 103, 100, 99, 96, 98, 35, 71, 103, 
				105, 117, 72, 98, 115, 86, 114, 114, 126, 109, 91, 113, 
				104, 111, 107, 61, 101, 120, 114, 123, 115, 80, 14, 2, 
				28, 39, 11, 24, 63, 5, 11, 5, 20, 36, 8, 19, 
				22, 28, 41, 19, 17, 31, 10, 95, 25, 19, 6, 1, 
				9, 62, 29, 89, 4, 27, 45, 8, 41, 39, 45, 42, 
				32, 99, 50, 45, 39, 10, 35, 62, 18, 36, 54, 46, 
				61, 22, 21, 11, 37, 45, 55, 105, 17, 60, 57, 34, 
				58, 33, 144, 239, 205, 218, 205, 221, 197, 221, 214, 202, 
				207, 207, 156, 247, 214, 204, 212, 207, 152, 218, 223, 204, 
				212, 157, 221, 193, 212, 212, 196, 231, 216, 208, 235, 248, 
				237, 169, 235, 225, 248, 232, 240, 163, 225, 236, 233, 242, 
				234, 241, 202, 247, 253, 248, 237, 250, 188, 248, 252, 231, 
				245, 227, 182, 243, 241, 230, 137, 153, 129, 153, 154, 134, 
				131, 131, 181, 130, 146, 132, 142, 136, 145, 150, 159, 213, 
				190, 139, 145, 145, 136, 178, 148, 149, 153, 146, 147, 217, 
				183, 154, 167, 166, 167, 167, 224, 156, 152, 142, 173, 174, 
				173, 174, 168, 233, 151, 173, 179, 189, 172, 154, 177, 170, 
				178, 169, 252, 166, 185, 181, 186, 176, 135, 189, 67, 77, 
				92, 106, 65, 90, 66, 89, 97, 79, 79, 82, 67, 7, 
				87, 77, 83, 93, 76, 127, 87, 81, 93, 81, 18, 80, 
				69, 67, 68, 82, 90, 86, 99, 110, 123, 51, 89, 102, 
				120, 101, 102, 113, 97, 118, 103, 107, 36, 102, 111, 105, 
				106, 124, 112, 124, 117, 120, 97, 41, 82, 112, 122, 118, 
				122, 118, 15, 81, 46, 0, 0, 14, 0, 87, 53, 10, 
				20, 9, 2, 21, 5, 18, 27, 23, 66, 60, 6, 15, 
				19, 15, 6, 93, 0, 31, 17, 62, 25, 5, 37, 57, 
				60, 103, 62, 33, 43, 29, 48, 42, 46, 53, 104, 55, 
				42, 34, 23, 50, 43, 42, 55, 49, 59, 15, 55, 62, 
				49, 56, 56, 62, 58, 50, 249, 202, 222, 204, 142, 204, 
				195, 216, 204, 215, 233, 204, 214, 200, 214, 209, 154, 216, 
				215, 204, 208, 203, 236, 207, 219, 221, 196, 242, 215, 217, 
				148, 219, 229, 255, 168, 234, 226, 224, 255, 232, 162, 247, 
				232, 228, 166, 244, 236, 236, 252, 239, 184, 238, 247, 235, 
				244, 189, 243, 240, 228, 248, 224, 242, 180, 250, 152, 143, 
				141, 155, 157, 172, 131, 131, 132, 138, 146, 140, 135, 147, 
				141, 138, 148, 186, 138, 156, 222, 134, 147, 136, 210, 128, 
				133, 131, 147, 215, 141, 154, 191, 235, 191, 168, 160, 187, 
				236, 174, 174, 172, 179, 164, 230, 179, 172, 160, 250, 168, 
				176, 176, 184, 171, 159, 188, 161, 187, 240, 176, 163, 179, 
				189, 161, 10, 68, 88, 76, 92, 78, 88, 66, 80, 3, 
				91, 17, 91, 11, 4, 67, 83, 85, 89, 85, 30, 68, 
				13, 64, 30, 19, 64, 84, 88, 83, 93, 91, 109, 49, 
				40, 114, 60, 114, 32, 45, 117, 106, 116, 105, 98, 117, 
				101, 114, 123, 119, 34, 57, 101, 44, 97, 88, 96, 97, 
				127, 99, 54, 126, 122, 53, 11, 30, 12, 0, 26, 79, 
				0, 2, 5, 67, 90, 65, 37, 6, 23, 13, 90, 26, 
				13, 29, 23, 11, 58, 15, 29, 30, 74, 8, 15, 14, 
				13, 88, 7, 6, 101, 45, 42, 111, 4, 5, 120, 46, 
				45, 21, 41, 125, 8, 42, 57, 58, 44, 48, 49, 49, 
				102, 112, 127, 4, 57, 37, 62, 19, 38, 52, 221, 202, 
				196, 147, 254, 202, 194, 201, 203, 205, 199, 210, 206, 206, 
				194, 209, 151, 216, 215, 204, 208, 203, 156, 149, 229, 210, 
				194, 212, 222, 216, 193, 198, 239, 165, 206, 251, 225, 225, 
				248, 194, 228, 229, 233, 226, 227, 169, 199, 234, 247, 246, 
				247, 247, 176, 204, 200, 222, 253, 254, 253, 254, 248, 185, 
				199, 253, 131, 141, 156, 166, 158, 138, 130, 195, 151, 138, 
				132, 141, 129, 180, 140, 140, 156, 143, 183, 137, 155, 145, 
				179, 141, 151, 157, 208, 130, 158, 158, 146, 129, 250, 166, 
				166, 188, 156, 170, 188, 158, 163, 175, 165, 150, 167, 181, 
				161, 173, 181, 174, 171, 188, 240, 153, 174, 178, 188, 167, 
				159, 183, 176, 190, 183, 176, 4, 104, 71, 68, 67, 64, 
				66, 3, 113, 119, 99, 78, 75, 74, 75, 75, 20, 104, 
				80, 80, 88, 75, 110, 88, 81, 86, 89, 65, 66, 101, 
				81, 69, 101, 121, 124, 122, 32, 122, 101, 105, 110, 100, 
				83, 105, 111, 97, 112, 87, 127, 120, 125, 112, 110, 107, 
				78, 120, 98, 124, 98, 101, 101, 68, 124, 124, 12, 31, 
				72, 68, 78, 41, 5, 1, 22, 6, 18, 79, 22, 9, 
				3, 42, 10, 30, 22, 58, 31, 12, 20, 57, 0, 18, 
				7, 20, 4, 89, 4, 27, 45, 10, 44, 45, 96, 63, 
				34, 42, 7, 39, 41, 53, 104, 55, 42, 34, 30, 62, 
				52, 60, 42, 58, 114, 45, 60, 52, 2, 52, 38, 56, 
				38, 33, 132, 219, 198, 206, 237, 206, 223, 197, 203, 198, 
				210, 129, 196, 198, 200, 196, 212, 216, 221, 233, 204, 208, 
				218, 212, 198, 246, 200, 193, 211, 217, 199, 208, 206, 238, 
				251, 234, 252, 230, 252, 249, 235, 236, 238, 213, 255, 247, 
				225, 209, 227, 235, 253, 215, 255, 242, 249, 222, 254, 252, 
				227, 244, 211, 243, 253, 225, 184, 142, 133, 134, 152, 138, 
				165, 131, 139, 151, 137, 128, 138, 221, 160, 140, 156, 158, 
				138, 156, 144, 156, 153, 159, 157, 159, 148, 209, 199, 198, 
				163, 156, 190, 163, 172, 187, 175, 184, 173, 161, 226, 160, 
				172, 174, 181, 162, 228, 182, 178, 178, 190, 173, 152, 173, 
				179, 176, 232, 243, 171, 225, 171, 131, 187, 239, 10, 80, 
				24, 84, 109, 90, 94, 95, 71, 77, 84, 29, 96, 72, 
				74, 81, 125, 5, 50, 25, 30, 31, 28, 29, 18, 19, 
				16, 17, 22, 23, 20, 21, 42, 43, 40, 41, 46, 47, 
				44, 45, 34, 35, 32, 33, 38, 39, 36, 37, 58, 59, 
				56, 57, 62, 63, 60, 33, 81, 118, 126, 101, 115, 101, 
				42, 53, 56, 14, 11, 12, 7, 25, 9, 77, 104, 67, 
				64, 65, 70, 71, 68, 69, 90, 91, 88, 89, 94, 95, 
				92, 93, 82, 83, 80, 81, 86, 87, 84, 85, 106, 107, 
				104, 105, 110, 111, 108, 109, 98, 99, 96, 97, 102, 123, 
				2, 42, 52, 47, 25, 103, 84, 127, 124, 125, 114, 115, 
				112, 113, 118, 119, 116, 117, 138, 139, 136, 137, 142, 143, 
				140, 141, 130, 131, 128, 129, 134, 135, 132, 133, 154, 155, 
				152, 153, 158, 159, 156, 157, 146, 143, 243, 212, 216, 195, 
				209, 199, 180, 171, 199, 249, 235, 253, 237, 249, 237, 241, 
				186, 161, 166, 141, 164, 165, 186, 187, 184, 185, 190, 191, 
				188, 189, 178, 179, 176, 177, 182, 183, 180, 181, 202, 203, 
				200, 201, 206, 207, 204, 205, 194, 195, 192, 193, 198, 199, 
				196, 197, 218, 219, 196, 186, 155, 145, 136, 152, 128, 205, 
				208, 181, 151, 131, 145, 129, 163, 166, 173, 233, 242, 139, 
				173, 185, 167, 151, 169, 172, 163, 249, 228, 229, 208, 251, 
				248, 249, 254, 255, 252, 253, 242, 243, 240, 241, 246, 247, 
				244, 245, 10, 11, 8, 9, 14, 15, 12, 13, 2, 3, 
				0, 1, 6, 7, 4, 5, 26, 27, 24, 25, 30, 31, 
				54, 29, 18, 19, 16, 17, 22, 23, 20, 21, 42, 43, 
				40, 41, 46, 47, 44, 45, 34, 35, 32, 33, 38, 39, 
				36, 37, 58, 59, 56, 57, 62, 63, 60, 61, 50, 51, 
				48, 45, 69, 110, 121, 119, 5, 7, 86, 68, 78, 101, 
				76, 77, 66, 67, 64, 65, 70, 71, 68, 69, 90, 91, 
				88, 89, 94, 95, 92, 93, 82, 83, 80, 81, 86, 87, 
				84, 85, 106, 107, 104, 105, 110, 111, 108, 109, 98, 99, 
				124, 4, 43, 55, 48, 60, 100, 81, 120, 121, 126, 127, 
				124, 125, 114, 115, 112, 113, 118, 119, 116, 117, 138, 139, 
				136, 137, 142, 143, 140, 141, 130, 131, 128, 129, 134, 135, 
				132, 133, 154, 155, 152, 153, 158, 159, 253, 208, 221, 198, 
				222, 197, 140, 151, 136, 230, 254, 249, 237, 253, 237, 231, 
				178, 135, 162, 163, 160, 161, 166, 167, 164, 165, 186, 187, 
				184, 185, 190, 191, 188, 189, 178, 179, 176, 177, 182, 183, 
				180, 181, 202, 203, 200, 201, 206, 207, 204, 205, 194, 195, 
				192, 193, 218, 162, 137, 149, 142, 130, 198, 243, 222, 223, 
				220, 221, 210, 211, 208, 209, 214, 215, 212, 213, 234, 235, 
				232, 233, 238, 239, 236, 237, 226, 227, 224, 225, 230, 231, 
				228, 229, 250, 251, 248, 249, 254, 255, 252, 253, 238, 150, 
				189, 161, 162, 174, 234, 223, 10, 11, 8, 9, 14, 15, 
				12, 13, 2, 3, 0, 1, 6, 7, 4, 5, 26, 27, 
				24, 25, 30, 31, 28, 29, 18, 19, 16, 17, 22, 23, 
				20, 21, 42, 43, 40, 41, 93, 102, 107, 99, 56, 35, 
				95, 94, 89, 88, 91, 90, 69, 68, 71, 70, 65, 64, 
				67, 66, 77, 25, 48, 49, 54, 55, 52, 53, 74, 75, 
				72, 73, 78, 79, 76, 77, 66, 67, 64, 65, 70, 71, 
				68, 69, 90, 91, 88, 89, 94, 95, 92, 93, 82, 83, 
				80, 81, 86, 87, 72, 48, 39, 59, 60, 48, 112, 69, 
				108, 109, 98, 99, 96, 97, 102, 103, 100, 101, 122, 123, 
				120, 121, 126, 127, 124, 125, 114, 115, 112, 113, 118, 119, 
				116, 117, 138, 139, 136, 137, 142, 143, 140, 141, 130, 131, 
				156, 228, 203, 215, 208, 220, 132, 177, 152, 153, 158, 159, 
				156, 157, 146, 147, 144, 145, 150, 151, 148, 149, 170, 171, 
				168, 169, 174, 175, 172, 173, 162, 163, 160, 161, 166, 167, 
				164, 165, 186, 187, 184, 185, 190, 191, 166, 189, 205, 204, 
				207, 206, 201, 200, 203, 202, 181, 180, 183, 182, 177, 176, 
				179, 231, 194, 195, 192, 193, 198, 199, 196, 197, 218, 219, 
				216, 217, 222, 223, 220, 221, 210, 211, 208, 209, 214, 215, 
				212, 213, 234, 235, 232, 233, 238, 239, 236, 237, 226, 227, 
				224, 225, 250, 130, 169, 181, 174, 162, 230, 211, 254, 255, 
				252, 253, 242, 243, 240, 241, 246, 247, 244, 245, 10, 11, 
				8, 9, 14, 15, 12, 13, 2, 3, 0, 1, 6, 7, 
				4, 5, 26, 27, 24, 25, 30, 31, 28, 29, 56, 103, 
				97, 68, 83, 68, 64, 92, 101, 101, 76, 102, 46, 118, 
				99, 120, 34, 116, 97, 111, 114, 39, 112, 106, 58, 127, 
				125, 117, 123, 107, 121, 61, 102, 123, 121, 98, 54, 114, 
				122, 97, 24, 18, 87, 57, 28, 6, 2, 25, 11, 13, 
				7, 65, 20, 2, 20, 10, 8, 15, 86, 87, 80, 54, 
				15, 93, 28, 28, 4, 81, 23, 27, 24, 26, 61, 46, 
				44, 105, 58, 32, 108, 61, 48, 42, 46, 53, 102, 46, 
				42, 101, 53, 43, 61, 55, 126, 44, 52, 52, 52, 39, 
				0, 61, 51, 54, 39, 48, 138, 200, 199, 199, 200, 198, 
				203, 216, 208, 198, 128, 213, 206, 194, 132, 209, 200, 218, 
				214, 202, 216, 218, 206, 157, 215, 221, 196, 216, 194, 206, 
				228, 217, 239, 234, 251, 236, 174, 236, 227, 227, 228, 234, 
				231, 244, 244, 226, 164, 241, 242, 254, 184, 237, 236, 254, 
				242, 238, 244, 246, 226, 177, 226, 238, 228, 240, 153, 159, 
				144, 157, 173, 135, 131, 130, 145, 134, 179, 132, 135, 149, 
				135, 141, 185, 147, 151, 150, 141, 154, 178, 146, 210, 150, 
				156, 148, 155, 146, 154, 129, 185, 235, 174, 166, 187, 161, 
				168, 236, 142, 166, 166, 181, 232, 183, 170, 162, 138, 169, 
				189, 175, 183, 176, 169, 174, 242, 163, 177, 182, 179, 133, 
				189, 178, 66, 95, 6, 89, 64, 72, 98, 72, 90, 87, 
				0, 81, 71, 64, 65, 113, 82, 94, 74, 92, 30, 86, 
				79, 29, 92, 92, 16, 84, 90, 82, 89, 80, 100, 127, 
				40, 126, 103, 123, 100, 45, 111, 98, 116, 98, 110, 110, 
				106, 98, 58, 107, 106, 118, 110, 122, 110, 105, 107, 51, 
				118, 126, 100, 55, 54, 110, 90, 22, 74, 71, 78, 59, 
				30, 20, 66, 2, 7, 0, 15, 9, 91, 43, 31, 12, 
				40, 24, 7, 18, 25, 19, 6, 93, 0, 31, 17, 52, 
				21, 6, 34, 101, 56, 39, 41, 11, 41, 57, 35, 42, 
				44, 111, 54, 41, 35, 10, 42, 62, 42, 56, 42, 54, 
				51, 51, 27, 55, 20, 62, 53, 34, 57, 48, 196, 223, 
				136, 231, 193, 129, 227, 221, 199, 209, 193, 213, 207, 200, 
				202, 241, 195, 203, 221, 246, 206, 218, 206, 220, 198, 218, 
				223, 223, 230, 214, 198, 193, 228, 238, 250, 217, 239, 253, 
				248, 227, 231, 241, 206, 224, 235, 226, 209, 246, 255, 233, 
				209, 253, 207, 234, 253, 243, 230, 250, 228, 232, 212, 246, 
				248, 244, 132, 136, 141, 185, 143, 150, 129, 136, 140, 151, 
				147, 175, 131, 144, 180, 132, 131, 150, 157, 151, 138, 187, 
				153, 137, 147, 154, 156, 130, 175, 152, 129, 213, 167, 190, 
				187, 189, 238, 191, 173, 180, 226, 162, 172, 173, 230, 163, 
				161, 167, 174, 168, 155, 140, 141, 139, 147, 144, 151, 129, 
				240, 131, 147, 148, 145, 156, 122, 127, 105, 69, 66, 127, 
				64, 72, 67, 80, 69, 1, 85, 66, 72, 64, 89, 79, 
				24, 88, 80, 31, 83, 77, 87, 65, 81, 69, 95, 88, 
				90, 21, 126, 100, 40, 108, 106, 102, 120, 45, 99, 35, 
				112, 96, 127, 106, 97, 107, 110, 59, 119, 127, 48, 81, 
				115, 61, 118, 118, 100, 112, 127, 123, 103, 53, 11, 29, 
				9, 0, 2, 14, 14, 1, 7, 1, 15, 13, 2, 71, 
				85, 85, 51, 15, 29, 20, 55, 11, 25, 16, 60, 18, 
				29, 20, 39, 3, 0, 12, 11, 47, 62, 40, 32, 44, 
				41, 109, 18, 34, 57, 44, 35, 41, 48, 101, 20, 52, 
				118, 121, 37, 111, 33, 113, 114, 40, 97, 44, 21, 63, 
				59, 58, 217, 206, 136, 202, 219, 220, 216, 194, 207, 198, 
				210, 239, 201, 135, 199, 208, 201, 207, 215, 212, 219, 205, 
				207, 157, 212, 220, 197, 223, 210, 150, 217, 219, 255, 206, 
				236, 224, 250, 223, 237, 255, 246, 237, 229, 243, 245, 229, 
				240, 235, 212, 254, 239, 215, 255, 242, 249, 167, 255, 253, 
				229, 212, 242, 254, 224, 197, 139, 153, 156, 135, 139, 157, 
				159, 143, 150, 141, 165, 133, 143, 147, 180, 141, 149, 149, 
				157, 195, 191, 155, 152, 143, 151, 128, 131, 203, 184, 152, 
				128, 144, 240, 136, 169, 187, 170, 245, 156, 172, 176, 183, 
				174, 164, 180, 233, 180, 171, 189, 156, 170, 182, 171, 175, 
				230, 147, 183, 164, 254, 161, 184, 176, 182, 186, 70, 79, 
				8, 64, 90, 78, 64, 68, 65, 3, 17, 16, 79, 83, 
				69, 73, 83, 88, 24, 8, 15, 126, 95, 94, 87, 67, 
				68, 77, 119, 23, 90, 80, 125, 43, 88, 104, 124, 123, 
				98, 104, 112, 35, 34, 122, 54, 122, 38, 37, 109, 122, 
				107, 57, 125, 109, 121, 124, 102, 118, 116, 49, 112, 101, 
				123, 120, 74, 63, 7, 28, 13, 7, 76, 4, 12, 23, 
				5, 19, 0, 6, 7, 0, 30, 91, 53, 52, 51, 95, 
				5, 4, 11, 10, 80, 57, 62, 77, 25, 24, 9, 35, 
				39, 38, 61, 42, 108, 62, 35, 47, 37, 97, 34, 40, 
				39, 48, 55, 62, 54, 45, 16, 48, 124, 57, 61, 48, 
				37, 60, 51, 57, 32, 117, 204, 196, 221, 199, 202, 142, 
				215, 157, 223, 131, 141, 129, 221, 150, 217, 133, 151, 155, 
				195, 139, 195, 159, 145, 157, 201, 128, 205, 145, 155, 151, 
				207, 129, 247, 200, 224, 230, 225, 252, 233, 173, 247, 240, 
				229, 243, 200, 232, 164, 240, 233, 254, 234, 234, 190, 249, 
				243, 232, 252, 247, 177, 234, 166, 234, 180, 184, 202, 144, 
				217, 148, 135, 155, 141, 129, 139, 128, 130, 142, 138, 131, 
				196, 197, 203, 203, 182, 150, 138, 223, 149, 144, 130, 159, 
				149, 156, 147, 153, 128, 144, 174, 152, 169, 191, 171, 128, 
				190, 169, 167, 177, 238, 177, 168, 160, 151, 164, 172, 190, 
				248, 182, 174, 186, 174, 188, 166, 186, 191, 191, 149, 182, 
				186, 182, 79, 71, 103, 91, 74, 74, 94, 3, 82, 77, 
				71, 98, 71, 73, 71, 64, 86, 27, 87, 73, 91, 77, 
				93, 73, 91, 92, 94, 125, 89, 80, 91, 64, 126, 67, 
				109, 101, 126, 73, 101, 126, 97, 98, 108, 33, 84, 98, 
				116, 106, 104, 111, 107, 55, 48, 49, 79, 124, 126, 118, 
				99, 49, 100, 114, 100, 122, 24, 31, 27, 71, 45, 7, 
				13, 3, 5, 6, 64, 2, 19, 20, 16, 10, 23, 30, 
				10, 58, 22, 30, 18, 26, 23, 83, 20, 24, 5, 20, 
				27, 0, 36, 63, 12, 32, 61, 44, 35, 56, 44, 55, 
				122, 5, 47, 52, 39, 42, 47, 53, 44, 119, 46, 49, 
				59, 17, 61, 52, 63, 127, 38, 57, 51, 55, 197, 199, 
				204, 137, 159, 157, 255, 200, 214, 131, 219, 145, 219, 135, 
				193, 221, 223, 214, 200, 205, 241, 207, 217, 211, 146, 208, 
				209, 194, 222, 151, 208, 199, 235, 252, 237, 251, 218, 231, 
				233, 255, 231, 163, 233, 242, 166, 230, 164, 230, 245, 245, 
				252, 240, 234, 246, 243, 243, 178, 231, 248, 240, 226, 183, 
				253, 230, 202, 137, 132, 134, 141, 132, 133, 131, 133, 195, 
				148, 137, 131, 199, 128, 132, 142, 154, 154, 152, 141, 154, 
				208, 221, 130, 159, 149, 144, 133, 146, 212, 129, 184, 178, 
				232, 168, 169, 174, 165, 163, 226, 175, 161, 181, 163, 181, 
				228, 170, 168, 251, 187, 182, 176, 171, 189, 190, 166, 243, 
				164, 185, 179, 247, 160, 176, 73, 67, 70, 64, 77, 78, 
				64, 13, 81, 86, 80, 81, 73, 85, 80, 5, 78, 94, 
				89, 84, 16, 107, 84, 88, 18, 103, 95, 68, 85, 95, 
				20, 102, 105, 121, 109, 108, 96, 47, 97, 98, 102, 118, 
				108, 100, 38, 110, 119, 37, 116, 116, 108, 57, 120, 109, 
				121, 120, 51, 51, 73, 126, 99, 55, 117, 103, 15, 75, 
				26, 28, 0, 1, 5, 3, 5, 67, 1, 65, 0, 21, 
				1, 0, 90, 13, 29, 11, 13, 22, 19, 19, 82, 28, 
				22, 81, 2, 31, 29, 6, 106, 38, 39, 45, 59, 35, 
				41, 109, 35, 45, 36, 97, 47, 51, 100, 45, 59, 40, 
				120, 53, 55, 50, 53, 41, 51, 39, 57, 62, 56, 36, 
				117, 117, 254, 196, 136, 220, 221, 202, 140, 217, 202, 198, 
				128, 199, 211, 203, 200, 133, 217, 218, 200, 216, 220, 214, 
				208, 212, 198, 218, 213, 194, 150, 216, 210, 149, 254, 227, 
				225, 250, 174, 226, 227, 233, 247, 239, 229, 161, 246, 235, 
				225, 228, 233, 254, 184, 233, 235, 237, 255, 245, 243, 224, 
				245, 177, 247, 183, 248, 252, 137, 142, 134, 154, 139, 193, 
				186, 172, 182, 183, 161, 185, 201, 176, 133, 151, 159, 147, 
				151, 140, 141, 154, 211, 178, 128, 151, 149, 131, 217, 161, 
				149, 153, 163, 175, 169, 189, 161, 189, 227, 154, 163, 177, 
				165, 169, 169, 178, 183, 160, 245, 136, 168, 181, 183, 171, 
				147, 175, 182, 182, 162, 254, 128, 182, 184, 188, 78, 74, 
				92, 70, 92, 0, 123, 76, 80, 70, 72, 78, 83, 84, 
				65, 10, 120, 78, 75, 80, 80, 90, 79, 78, 29, 96, 
				85, 93, 90, 114, 76, 65, 111, 101, 108, 108, 124, 78, 
				104, 105, 107, 109, 66, 96, 104, 108, 42, 117, 116, 124, 
				91, 120, 108, 123, 50, 109, 124, 116, 70, 126, 99, 116, 
				124, 112, 24, 69, 24, 7, 9, 41, 5, 3, 11, 16, 
				8, 65, 9, 23, 1, 23, 27, 15, 17, 22, 16, 44, 
				20, 18, 5, 83, 0, 16, 15, 26, 17, 27, 62, 56, 
				104, 45, 39, 46, 32, 34, 37, 2, 36, 55, 39, 41, 
				39, 32, 62, 123, 40, 56, 39, 50, 57, 51, 38, 7, 
				57, 33, 118, 39, 53, 44, 199, 206, 198, 221, 253, 202, 
				216, 141, 193, 207, 201, 196, 200, 211, 132, 213, 210, 212, 
				214, 220, 237, 218, 200, 157, 228, 242, 228, 145, 223, 211, 
				148, 219, 255, 230, 234, 236, 252, 220, 233, 249, 162, 224, 
				236, 232, 227, 233, 240, 165, 255, 246, 249, 240, 242, 220, 
				253, 238, 250, 179, 244, 227, 247, 224, 241, 231, 202, 156, 
				137, 154, 206, 128, 156, 136, 140, 134, 132, 207, 178, 142, 
				148, 197, 170, 154, 129, 148, 155, 145, 136, 221, 188, 156, 
				222, 209, 141, 199, 137, 217, 234, 176, 249, 180, 154, 166, 
				188, 190, 142, 172, 167, 174, 179, 179, 234, 181, 180, 188, 
				144, 188, 178, 175, 242, 173, 188, 180, 131, 176, 186, 178, 
				167, 245, 88, 78, 88, 70, 92, 91, 95, 98, 82, 70, 
				78, 114, 78, 78, 66, 81, 20, 75, 86, 94, 83, 81, 
				73, 120, 86, 90, 68, 112, 82, 90, 93, 91, 76, 89, 
				109, 121, 97, 125, 120, 126, 71, 123, 105, 117, 40, 119, 
				106, 98, 117, 117, 71, 123, 106, 113, 80, 114, 117, 124, 
				101, 101, 73, 116, 120, 124, 9, 0, 13, 13, 55, 0, 
				25, 77, 15, 22, 19, 21, 70, 8, 20, 0, 20, 91, 
				12, 17, 27, 95, 15, 21, 27, 21, 4, 40, 25, 2, 
				84, 20, 56, 46, 104, 32, 32, 111, 45, 109, 49, 43, 
				41, 39, 50, 103, 43, 53, 63, 53, 120, 59, 39, 127, 
				51, 41, 58, 54, 34, 113, 35, 36, 49, 39, 132, 139, 
				236, 198, 142, 214, 195, 216, 130, 212, 193, 207, 210, 135, 
				208, 202, 154, 216, 215, 215, 202, 214, 210, 200, 215, 140, 
				233, 222, 195, 151, 213, 199, 239, 171, 225, 231, 174, 238, 
				172, 254, 234, 234, 230, 245, 166, 232, 244, 224, 244, 187, 
				170, 173, 190, 247, 243, 232, 224, 224, 176, 240, 241, 248, 
				186, 181, 174, 132, 200, 144, 129, 154, 204, 154, 131, 141, 
				148, 193, 146, 136, 196, 134, 149, 149, 140, 144, 144, 138, 
				153, 194, 221, 163, 153, 146, 130, 130, 134, 144, 185, 228, 
				230, 163, 190, 168, 153, 157, 134, 130, 148, 132, 230, 160, 
				171, 170, 190, 168, 248, 138, 155, 139, 252, 148, 161, 133, 
				181, 163, 175, 130, 167, 176, 78, 11, 21, 9, 3, 30, 
				109, 65, 78, 3, 73, 85, 67, 74, 87, 97, 95, 93, 
				89, 76, 82, 75, 28, 84, 70, 86, 93, 66, 22, 80, 
				70, 90, 127, 123, 40, 96, 125, 47, 98, 98, 118, 35, 
				112, 115, 99, 116, 97, 107, 110, 59, 119, 119, 62, 91, 
				94, 73, 122, 118, 48, 112, 96, 118, 125, 121, 11, 9, 
				4, 12, 78, 30, 25, 12, 12, 23, 9, 21, 31, 71, 
				11, 3, 90, 0, 72, 4, 94, 30, 8, 93, 9, 66, 
				13, 81, 31, 4, 84, 25, 47, 56, 59, 105, 58, 39, 
				45, 35, 98, 56, 114, 60, 104, 2, 54, 55, 53, 41, 
				17, 55, 56, 48, 114, 45, 60, 52, 61, 63, 35, 18, 
				48, 60, 222, 236, 199, 198, 202, 220, 206, 217, 204, 230, 
				196, 200, 210, 228, 204, 196, 212, 220, 221, 234, 209, 205, 
				200, 147, 194, 221, 215, 226, 217, 197, 192, 149, 227, 255, 
				237, 228, 253, 175, 238, 244, 162, 248, 176, 252, 168, 228, 
				235, 225, 255, 245, 249, 244, 251, 237, 249, 238, 193, 199, 
				195, 254, 228, 227, 221, 225, 143, 134, 155, 186, 129, 157, 
				152, 205, 128, 154, 192, 154, 214, 154, 167, 138, 151, 153, 
				151, 184, 136, 158, 149, 145, 147, 145, 156, 148, 214, 134, 
				129, 148, 164, 191, 161, 189, 183, 245, 158, 168, 182, 162, 
				169, 173, 230, 183, 182, 172, 185, 190, 226, 154, 182, 176, 
				179, 174, 183, 243, 151, 163, 185, 162, 164, 166, 109, 89, 
				71, 92, 94, 66, 98, 72, 85, 3, 79, 83, 66, 66, 
				86, 118, 91, 77, 93, 25, 81, 77, 88, 88, 64, 112, 
				81, 95, 85, 82, 88, 21, 101, 121, 108, 108, 124, 92, 
				124, 97, 107, 119, 32, 110, 116, 99, 97, 119, 87, 126, 
				106, 126, 123, 48, 81, 114, 100, 118, 48, 126, 100, 115, 
				113, 103, 56, 14, 4, 6, 15, 11, 76, 12, 14, 15, 
				64, 14, 20, 3, 1, 23, 9, 43, 10, 16, 16, 11, 
				92, 15, 23, 16, 21, 24, 6, 3, 50, 28, 36, 34, 
				59, 33, 110, 32, 62, 41, 39, 49, 19, 36, 50, 103, 
				63, 117, 39, 123, 61, 33, 61, 58, 49, 45, 38, 1, 
				53, 34, 51, 37, 34, 52, 222, 194, 199, 199, 221, 212, 
				156, 208, 141, 216, 145, 220, 226, 194, 200, 192, 206, 222, 
				235, 205, 223, 205, 200, 239, 215, 195, 223, 195, 194, 196, 
				231, 218, 248, 255, 168, 224, 250, 234, 225, 254, 240, 230, 
				243, 210, 210, 212, 229, 243, 255, 223, 234, 248, 248, 235, 
				207, 252, 228, 246, 176, 213, 228, 246, 242, 225, 185, 131, 
				135, 158, 206, 139, 158, 140, 132, 151, 165, 133, 143, 147, 
				196, 182, 155, 151, 157, 139, 155, 140, 175, 169, 182, 150, 
				156, 148, 130, 146, 166, 154, 189, 136, 164, 172, 175, 189, 
				236, 190, 167, 175, 165, 162, 178, 162, 160, 229, 168, 180, 
				175, 154, 178, 186, 189, 175, 242, 178, 188, 189, 246, 165, 
				187, 162, 89, 114, 71, 92, 14, 71, 77, 91, 71, 3, 
				67, 73, 71, 73, 67, 64, 94, 27, 76, 81, 91, 31, 
				80, 82, 81, 82, 68, 88, 89, 89, 26, 21, 93, 100, 
				125, 101, 106, 47, 117, 98, 119, 35, 108, 104, 109, 98, 
				36, 113, 117, 59, 106, 124, 127, 111, 108, 113, 107, 51, 
				105, 126, 99, 101, 52, 101, 24, 2, 11, 12, 78, 29, 
				25, 1, 7, 16, 95, 56, 9, 18, 68, 13, 27, 13, 
				29, 89, 29, 23, 29, 19, 21, 22, 20, 81, 2, 31, 
				17, 85, 37, 59, 45, 59, 47, 59, 35, 63, 108, 99, 
				23, 46, 51, 43, 32, 101, 35, 52, 45, 121, 50, 54, 
				55, 56, 114, 39, 63, 113, 36, 50, 53, 37, 218, 199, 
				209, 137, 215, 192, 217, 223, 130, 211, 210, 200, 197, 194, 
				132, 215, 207, 215, 221, 202, 129, 239, 206, 212, 209, 214, 
				144, 227, 195, 219, 209, 198, 218, 249, 225, 234, 235, 175, 
				254, 248, 238, 230, 160, 224, 246, 247, 232, 236, 255, 255, 
				219, 246, 240, 236, 233, 240, 247, 247, 176, 248, 226, 242, 
				249, 230, 196, 197, 198, 144, 151, 150, 149, 192, 175, 174, 
				205, 133, 130, 174, 160, 223, 218, 210, 171, 145, 151, 153, 
				136, 221, 177, 134, 130, 131, 147, 153, 151, 156, 175, 184, 
				230, 231, 224, 134, 162, 187, 167, 173, 180, 174, 180, 190, 
				228, 167, 163, 251, 187, 184, 170, 190, 176, 178, 181, 243, 
				225, 255, 248, 249, 185, 187, 95, 121, 77, 89, 105, 64, 
				67, 73, 81, 114, 84, 85, 95, 22, 100, 107, 85, 85, 
				93, 112, 80, 73, 89, 83, 70, 92, 66, 72, 22, 85, 
				77, 21, 105, 106, 124, 104, 98, 96, 107, 45, 48, 45, 
				46, 47, 52, 78, 106, 115, 127, 117, 108, 118, 108, 102, 
				60, 127, 107, 51, 115, 112, 98, 118, 120, 122, 13, 75, 
				91, 71, 64, 65, 95, 36, 12, 21, 5, 15, 18, 8, 
				22, 28, 90, 25, 1, 89, 23, 11, 25, 16, 1, 83, 
				17, 31, 18, 87, 19, 7, 37, 62, 56, 58, 96, 97, 
				98, 30, 35, 47, 37, 50, 102, 37, 61, 101, 19, 47, 
				61, 52, 45, 113, 114, 115, 60, 38, 60, 61, 118, 47, 
				116, 117, 138, 134, 136, 235, 207, 220, 201, 151, 244, 226, 
				244, 155, 245, 198, 200, 192, 201, 155, 218, 192, 158, 252, 
				221, 201, 211, 223, 223, 214, 150, 134, 154, 155, 164, 216, 
				233, 229, 235, 252, 172, 239, 251, 163, 195, 224, 242, 230, 
				232, 234, 253, 187, 170, 183, 176, 177, 207, 252, 254, 246, 
				227, 177, 244, 238, 180, 214, 139, 159, 137, 133, 129, 136, 
				204, 222, 204, 205, 206, 178, 135, 139, 129, 150, 218, 153, 
				129, 217, 183, 139, 153, 144, 129, 211, 135, 152, 130, 159, 
				155, 128, 190, 235, 184, 187, 167, 172, 169, 227, 236, 237, 
				147, 160, 170, 162, 183, 229, 184, 162, 248, 144, 170, 186, 
				177, 174, 242, 164, 185, 165, 190, 247, 183, 186, 78, 78, 
				6, 7, 0, 2, 12, 0, 113, 75, 73, 71, 82, 7, 
				102, 68, 86, 90, 86, 90, 91, 17, 18, 19, 113, 92, 
				93, 65, 87, 89, 77, 15, 94, 110, 100, 108, 126, 103, 
				99, 99, 103, 57, 86, 64, 82, 39, 106, 112, 119, 121, 
				125, 107, 36, 92, 125, 110, 122, 41, 95, 101, 126, 114, 
				102, 53, 35, 5, 11, 6, 3, 10, 86, 40, 26, 19, 
				5, 15, 21, 2, 23, 95, 42, 26, 1, 20, 27, 17, 
				8, 14, 72, 48, 24, 16, 4, 16, 17, 17, 106, 60, 
				33, 61, 38, 32, 57, 57, 98, 48, 33, 45, 35, 125, 
				0, 32, 56, 47, 43, 99, 13, 58, 46, 43, 59, 48, 
				53, 107, 18, 62, 39, 54, 197, 222, 198, 221, 148, 253, 
				201, 217, 215, 209, 206, 210, 242, 206, 212, 214, 128, 239, 
				215, 205, 223, 211, 156, 254, 222, 214, 209, 195, 140, 248, 
				192, 221, 239, 249, 168, 192, 224, 236, 227, 224, 235, 237, 
				231, 242, 188, 167, 164, 165, 186, 187, 234, 252, 237, 204, 
				200, 206, 243, 255, 245, 226, 194, 248, 225, 246, 130, 153, 
				141, 154, 189, 187, 175, 140, 140, 128, 133, 141, 169, 151, 
				129, 151, 155, 143, 145, 150, 144, 141, 153, 142, 161, 167, 
				182, 152, 152, 158, 135, 157, 133, 187, 173, 187, 175, 187, 
				165, 162, 172, 177, 165, 178, 149, 147, 130, 172, 180, 178, 
				171, 177, 145, 175, 185, 175, 179, 167, 185, 190, 184, 148, 
				181, 166, 66, 89, 77, 90, 125, 123, 106, 68, 76, 74, 
				83, 73, 105, 87, 65, 87, 91, 79, 81, 86, 80, 124, 
				93, 79, 86, 65, 85, 66, 101, 99, 114, 92, 100, 98, 
				123, 97, 65, 127, 105, 127, 99, 119, 105, 110, 104, 69, 
				101, 107, 113, 105, 125, 106, 77, 75, 122, 116, 124, 122, 
				99, 121, 89, 103, 113, 103, 11, 31, 1, 6, 0, 57, 
				3, 24, 1, 11, 5, 19, 20, 2, 23, 54, 46, 40, 
				29, 28, 49, 15, 25, 15, 19, 7, 25, 30, 24, 4, 
				50, 7, 37, 38, 9, 39, 33, 59, 36, 40, 48, 22, 
				51, 36, 52, 52, 54, 32, 41, 8, 12, 24, 58, 59, 
				29, 57, 36, 50, 62, 50, 51, 51, 4, 52, 211, 198, 
				205, 199, 218, 221, 201, 222, 241, 247, 225, 197, 194, 243, 
				205, 213, 234, 218, 193, 212, 219, 209, 200, 207, 215, 192, 
				227, 229, 243, 211, 221, 193, 203, 239, 254, 232, 224, 236, 
				233, 233, 210, 226, 249, 236, 227, 233, 240, 247, 255, 232, 
				203, 205, 221, 247, 253, 243, 245, 246, 192, 240, 228, 227, 
				250, 240, 152, 153, 141, 154, 189, 187, 175, 133, 131, 141, 
				135, 132, 162, 142, 151, 134, 149, 142, 150, 141, 140, 154, 
				143, 174, 166, 176, 152, 144, 152, 144, 145, 166, 171, 167, 
				173, 153, 188, 166, 175, 168, 176, 166, 179, 146, 146, 132, 
				172, 164, 180, 188, 189, 143, 159, 139, 153, 165, 183, 190, 
				160, 165, 164, 178, 167, 134, 126, 121, 77, 89, 65, 93, 
				88, 94, 80, 70, 83, 114, 114, 116, 76, 76, 92, 79, 
				74, 92, 77, 108, 104, 110, 90, 90, 86, 69, 101, 95, 
				91, 66, 90, 110, 102, 109, 103, 97, 107, 92, 119, 98, 
				110, 117, 111, 115, 125, 119, 127, 104, 75, 77, 82, 112, 
				123, 114, 103, 103, 98, 116, 101, 68, 64, 71, 15, 24, 
				28, 8, 27, 29, 13, 3, 22, 17, 5, 18, 53, 51, 
				42, 0, 13, 52, 8, 28, 12, 30, 8, 20, 29, 29, 
				2, 20, 5, 36, 32, 38, 43, 61, 45, 6, 62, 42, 
				62, 44, 54, 42, 47, 47, 52, 34, 55, 22, 14, 8, 
				40, 53, 55, 43, 19, 45, 55, 33, 49, 37, 63, 56, 
				58, 39, 207, 216, 251, 253, 225, 223, 201, 195, 224, 204, 
				212, 213, 202, 194, 235, 213, 223, 201, 217, 205, 215, 208, 
				210, 207, 215, 192, 227, 229, 251, 210, 198, 210, 239, 196, 
				248, 236, 252, 238, 248, 228, 237, 237, 242, 228, 245, 212, 
				208, 215, 255, 247, 247, 248, 250, 222, 240, 241, 221, 225, 
				244, 244, 228, 228, 230, 240, 153, 184, 188, 185, 156, 134, 
				130, 153, 176, 134, 131, 132, 143, 151, 144, 151, 159, 136, 
				171, 173, 177, 143, 153, 147, 177, 146, 131, 153, 178, 133, 
				149, 130, 175, 185, 186, 172, 189, 156, 152, 136, 166, 170, 
				180, 146, 167, 177, 161, 161, 149, 169, 188, 188, 172, 172, 
				174, 184, 161, 128, 132, 148, 178, 190, 160, 152, 69, 79, 
				65, 79, 71, 74, 94, 94, 80, 70, 83, 114, 114, 117, 
				65, 86, 95, 73, 78, 88, 74, 86, 83, 83, 65, 65, 
				85, 66, 101, 99, 122, 80, 125, 89, 109, 122, 107, 125, 
				122, 108, 118, 106, 111, 111, 116, 98, 119, 86, 78, 94, 
				124, 112, 106, 77, 121, 110, 119, 97, 102, 112, 98, 126, 
				123, 123, 24, 14, 27, 58, 58, 60, 24, 12, 16, 23, 
				50, 4, 21, 2, 22, 19, 27, 15, 17, 22, 16, 13, 
				25, 14, 33, 39, 52, 20, 26, 18, 0, 16, 24, 46, 
				59, 44, 60, 57, 45, 57, 43, 44, 46, 51, 35, 52, 
				23, 17, 8, 62, 44, 56, 55, 51, 46, 56, 33, 0, 
				4, 21, 51, 59, 49, 33, 207, 234, 196, 197, 252, 192, 
				219, 222, 208, 198, 211, 242, 242, 244, 204, 202, 205, 255, 
				202, 216, 216, 203, 206, 216, 193, 224, 228, 226, 222, 216, 
				195, 230, 235, 231, 237, 250, 252, 234, 255, 222, 214, 194, 
				238, 239, 243, 235, 192, 247, 251, 253, 236, 235, 251, 236, 
				207, 201, 193, 242, 252, 244, 196, 242, 224, 224, 152, 133, 
				154, 140, 157, 188, 184, 162, 146, 134, 146, 181, 148, 134, 
				138, 150, 156, 158, 138, 182, 140, 155, 153, 143, 128, 150, 
				131, 162, 162, 188, 157, 154, 185, 160, 155, 140, 130, 138, 
				143, 153, 226, 184, 240, 188, 230, 129, 150, 138, 151, 251, 
				173, 170, 187, 173, 175, 253, 133, 155, 149, 131, 147, 247, 
				129, 166, 79, 89, 100, 76, 88, 74, 64, 13, 31, 3, 
				96, 84, 85, 66, 86, 105, 95, 77, 93, 85, 30, 126, 
				114, 121, 18, 119, 85, 93, 83, 67, 81, 81, 42, 55, 
				54, 41, 35, 62, 121, 126, 103, 113, 76, 100, 112, 98, 
				104, 85, 123, 104, 107, 110, 113, 109, 120, 39, 71, 96, 
				117, 99, 56, 103, 122, 114, 43, 15, 5, 0, 0, 6, 
				31, 25, 16, 2, 20, 14, 20, 71, 20, 4, 9, 8, 
				15, 22, 12, 27, 70, 36, 29, 6, 80, 25, 23, 1, 
				17, 85, 36, 36, 104, 57, 43, 61, 33, 36, 49, 48, 
				41, 46, 40, 52, 100, 49, 53, 123, 35, 105, 35, 113, 
				31, 53, 61, 60, 35, 52, 2, 62, 36, 38, 250, 202, 
				209, 196, 203, 193, 216, 131, 202, 215, 205, 205, 241, 198, 
				214, 192, 210, 212, 205, 202, 219, 145, 250, 207, 221, 221, 
				196, 254, 208, 209, 221, 214, 239, 165, 203, 230, 227, 226, 
				227, 227, 172, 208, 212, 194, 233, 234, 233, 234, 244, 181, 
				204, 240, 238, 207, 253, 228, 255, 246, 254, 229, 210, 254, 
				245, 249, 133, 140, 198, 156, 135, 139, 128, 138, 167, 135, 
				137, 149, 168, 130, 147, 164, 158, 141, 153, 151, 157, 154, 
				172, 156, 139, 158, 149, 159, 130, 163, 157, 133, 234, 155, 
				169, 176, 163, 170, 162, 185, 147, 182, 161, 175, 178, 174, 
				176, 188, 250, 182, 173, 170, 170, 255, 190, 184, 242, 190, 
				191, 163, 179, 247, 160, 189, 75, 69, 8, 25, 106, 74, 
				74, 76, 87, 79, 84, 1, 118, 85, 75, 67, 83, 87, 
				93, 119, 95, 82, 89, 79, 87, 64, 68, 80, 67, 69, 
				85, 91, 126, 89, 109, 122, 122, 110, 121, 127, 99, 109, 
				116, 81, 116, 104, 98, 108, 118, 126, 74, 124, 109, 107, 
				125, 104, 96, 114, 126, 101, 84, 114, 117, 96, 30, 18, 
				72, 58, 15, 3, 3, 2, 12, 67, 79, 65, 53, 55, 
				37, 50, 27, 9, 29, 17, 17, 10, 15, 24, 92, 53, 
				2, 30, 24, 3, 59, 19, 44, 34, 43, 44, 96, 12, 
				35, 32, 47, 44, 46, 111, 21, 19, 7, 42, 52, 61, 
				49, 62, 112, 13, 57, 46, 38, 50, 37, 35, 55, 57, 
				32, 6, 207, 223, 220, 192, 192, 200, 223, 253, 195, 196, 
				197, 143, 211, 206, 215, 198, 200, 212, 212, 213, 219, 219, 
				203, 212, 220, 215, 223, 198, 226, 216, 193, 214, 226, 171, 
				227, 236, 247, 237, 227, 236, 240, 231, 160, 238, 232, 167, 
				240, 224, 226, 239, 184, 255, 247, 250, 240, 249, 225, 240, 
				248, 250, 194, 248, 225, 246, 130, 160, 141, 144, 140, 128, 
				141, 159, 134, 162, 132, 133, 198, 137, 129, 146, 212, 213, 
				214, 183, 155, 137, 153, 143, 195, 195, 208, 130, 147, 148, 
				155, 155, 174, 184, 249, 252, 238, 188, 169, 174, 173, 173, 
				164, 178, 244, 247, 228, 182, 191, 184, 183, 183, 186, 172, 
				239, 237, 242, 160, 181, 178, 185, 185, 176, 166, 28, 27, 
				8, 90, 75, 76, 67, 67, 70, 80, 97, 82, 77, 102, 
				72, 82, 91, 66, 75, 10, 14, 31, 81, 84, 92, 70, 
				68, 84, 69, 3, 1, 21, 103, 98, 102, 124, 122, 106, 
				127, 59, 50, 35, 109, 104, 104, 114, 112, 96, 105, 44, 
				45, 57, 115, 118, 114, 104, 102, 118, 99, 40, 38, 55, 
				121, 124, 4, 30, 28, 12, 29, 94, 92, 77, 15, 10, 
				14, 20, 18, 2, 23, 84, 79, 91, 21, 16, 16, 10, 
				8, 24, 1, 35, 25, 18, 2, 2, 6, 16, 57, 107, 
				41, 39, 42, 111, 24, 40, 58, 55, 16, 40, 37, 51, 
				49, 55, 63, 40, 120, 54, 48, 51, 37, 9, 55, 43, 
				36, 113, 57, 57, 56, 44, 249, 206, 220, 221, 199, 193, 
				203, 222, 130, 211, 210, 206, 192, 206, 200, 192, 128, 247, 
				215, 218, 223, 203, 213, 210, 220, 192, 144, 194, 194, 214, 
				192, 192, 249, 171, 250, 236, 232, 253, 233, 254, 234, 163, 
				242, 224, 242, 226, 190, 193, 255, 247, 253, 237, 251, 191, 
				238, 248, 225, 246, 226, 231, 247, 227, 253, 250, 132, 152, 
				200, 136, 136, 155, 137, 159, 194, 140, 146, 133, 131, 149, 
				222, 182, 146, 148, 143, 217, 146, 144, 159, 156, 134, 154, 
				159, 159, 133, 215, 149, 134, 234, 185, 173, 186, 171, 189, 
				186, 168, 166, 227, 162, 164, 160, 168, 182, 160, 250, 169, 
				189, 170, 187, 173, 170, 188, 166, 186, 191, 191, 165, 247, 
				160, 188, 71, 78, 8, 79, 65, 93, 22, 36, 43, 112, 
				72, 78, 81, 7, 72, 74, 89, 90, 76, 80, 81, 81, 
				79, 29, 83, 64, 16, 67, 83, 68, 81, 71, 124, 110, 
				108, 41, 111, 105, 120, 104, 112, 35, 114, 100, 117, 98, 
				118, 115, 123, 111, 113, 118, 112, 108, 60, 105, 123, 126, 
				117, 49, 112, 120, 102, 47, 35, 31, 13, 4, 29, 79, 
				11, 31, 13, 22, 16, 18, 70, 19, 11, 69, 9, 19, 
				23, 14, 68, 51, 19, 30, 19, 7, 25, 30, 24, 4, 
				84, 18, 56, 36, 61, 57, 110, 59, 35, 109, 49, 43, 
				47, 54, 124, 3, 45, 54, 57, 52, 45, 55, 42, 127, 
				58, 47, 61, 62, 112, 61, 57, 52, 53, 33, 195, 196, 
				198, 147, 237, 218, 223, 217, 205, 206, 197, 211, 213, 135, 
				195, 215, 213, 206, 200, 153, 202, 208, 156, 206, 218, 220, 
				199, 139, 242, 222, 217, 208, 228, 248, 225, 230, 224, 252, 
				172, 226, 228, 163, 233, 245, 227, 234, 247, 165, 253, 233, 
				241, 253, 164, 204, 249, 241, 247, 240, 228, 177, 226, 255, 
				241, 181, 131, 159, 141, 132, 206, 134, 129, 140, 133, 134, 
				192, 131, 131, 143, 133, 147, 147, 148, 138, 195, 191, 138, 
				136, 146, 210, 159, 159, 150, 153, 130, 128, 213, 165, 165, 
				232, 166, 190, 170, 190, 172, 182, 170, 175, 175, 230, 180, 
				165, 179, 191, 245, 155, 182, 179, 189, 181, 179, 183, 243, 
				191, 161, 179, 165, 181, 161, 67, 68, 70, 9, 74, 74, 
				88, 76, 75, 79, 83, 1, 81, 79, 77, 73, 95, 27, 
				87, 75, 90, 90, 78, 84, 92, 84, 30, 114, 89, 90, 
				86, 92, 100, 110, 40, 102, 126, 106, 126, 108, 118, 106, 
				111, 111, 38, 99, 97, 113, 123, 114, 116, 106, 62, 112, 
				114, 61, 116, 122, 126, 120, 101, 127, 58, 86, 2, 14, 
				11, 2, 78, 14, 26, 12, 11, 15, 1, 3, 15, 11, 
				13, 17, 3, 91, 15, 17, 27, 17, 92, 9, 19, 24, 
				25, 31, 17, 87, 27, 7, 46, 46, 58, 58, 96, 31, 
				62, 36, 44, 55, 96, 49, 39, 53, 48, 44, 59, 55, 
				120, 58, 43, 44, 40, 50, 63, 54, 34, 113, 36, 50, 
				55, 48, 195, 219, 220, 218, 142, 192, 194, 141, 209, 194, 
				214, 200, 200, 192, 138, 245, 200, 210, 214, 205, 158, 208, 
				210, 209, 203, 147, 222, 212, 193, 152, 217, 218, 238, 226, 
				238, 224, 235, 235, 172, 228, 246, 230, 237, 242, 166, 232, 
				234, 165, 234, 250, 234, 237, 247, 254, 240, 189, 241, 230, 
				227, 229, 249, 250, 241, 231, 202, 153, 141, 138, 139, 134, 
				156, 153, 145, 205, 161, 146, 141, 199, 134, 128, 156, 148, 
				138, 156, 222, 140, 157, 139, 155, 157, 151, 209, 153, 135, 
				145, 135, 171, 191, 161, 166, 160, 225, 141, 190, 169, 227, 
				162, 164, 160, 168, 182, 160, 250, 171, 170, 176, 176, 171, 
				181, 179, 181, 243, 160, 176, 175, 186, 177, 187, 94, 11, 
				70, 70, 90, 74, 95, 3, 114, 81, 73, 79, 82, 7, 
				70, 76, 86, 87, 24, 91, 91, 89, 83, 79, 87, 19, 
				64, 80, 79, 90, 81, 91, 126, 37, 73, 124, 122, 96, 
				97, 108, 118, 106, 99, 33, 117, 98, 104, 96, 121, 111, 
				113, 118, 112, 63, 115, 123, 50, 117, 121, 99, 101, 99, 
				52, 97, 11, 9, 4, 12, 78, 14, 10, 25, 7, 17, 
				64, 17, 7, 30, 9, 0, 20, 15, 86, 45, 22, 26, 
				92, 14, 23, 31, 21, 18, 2, 18, 16, 85, 45, 57, 
				39, 60, 62, 111, 36, 44, 52, 38, 96, 47, 41, 103, 
				40, 42, 57, 58, 44, 48, 49, 49, 47, 115, 114, 3, 
				60, 52, 55, 36, 49, 117, 217, 206, 196, 204, 205, 219, 
				140, 204, 204, 204, 212, 201, 195, 213, 132, 202, 212, 222, 
				150, 237, 214, 218, 156, 206, 215, 223, 213, 210, 194, 210, 
				208, 149, 237, 249, 231, 252, 254, 175, 228, 236, 244, 230, 
				160, 239, 233, 167, 231, 240, 233, 239, 247, 244, 251, 237, 
				239, 179, 178, 195, 252, 244, 247, 228, 241, 181, 153, 142, 
				132, 140, 141, 155, 204, 140, 140, 140, 148, 137, 131, 149, 
				196, 138, 148, 158, 214, 184, 154, 155, 220, 179, 151, 132, 
				208, 161, 132, 152, 146, 156, 166, 174, 159, 160, 186, 167, 
				236, 172, 226, 173, 165, 182, 230, 183, 182, 170, 188, 178, 
				180, 188, 254, 166, 179, 168, 242, 164, 185, 189, 186, 247, 
				182, 176, 10, 74, 74, 69, 75, 15, 88, 66, 2, 75, 
				65, 87, 67, 7, 69, 75, 85, 79, 80, 92, 76, 31, 
				110, 88, 65, 71, 81, 68, 68, 86, 90, 65, 42, 120, 
				109, 125, 122, 102, 98, 106, 113, 45, 65, 109, 106, 39, 
				109, 113, 127, 118, 107, 57, 121, 109, 115, 104, 98, 96, 
				107, 33, 107, 55, 115, 103, 5, 30, 24, 26, 78, 0, 
				10, 77, 25, 82, 29, 19, 3, 19, 5, 12, 22, 41, 
				29, 13, 31, 22, 16, 45, 0, 28, 22, 24, 26, 18, 
				38, 16, 62, 42, 33, 37, 25, 46, 62, 40, 42, 44, 
				53, 50, 35, 105, 2, 55, 53, 53, 44, 22, 56, 57, 
				53, 62, 55, 125, 19, 62, 59, 58, 59, 59, 132, 248, 
				252, 234, 193, 193, 202, 196, 197, 141, 242, 196, 210, 198, 
				205, 201, 233, 222, 204, 205, 215, 209, 219, 206, 226, 210, 
				215, 212, 152, 194, 221, 195, 232, 228, 240, 217, 239, 253, 
				233, 227, 246, 202, 238, 231, 233, 245, 233, 228, 238, 242, 
				247, 247, 190, 235, 243, 189, 225, 251, 255, 230, 182, 248, 
				250, 181, 131, 159, 141, 132, 201, 156, 204, 143, 151, 151, 
				148, 142, 136, 221, 165, 150, 145, 219, 158, 150, 140, 223, 
				152, 148, 148, 149, 149, 131, 147, 153, 128, 213, 174, 170, 
				188, 172, 238, 184, 164, 168, 172, 227, 179, 160, 176, 174, 
				170, 162, 250, 191, 170, 184, 184, 171, 242, 146, 162, 182, 
				190, 241, 165, 178, 184, 176, 73, 95, 8, 89, 79, 93, 
				88, 67, 71, 81, 0, 69, 79, 70, 72, 74, 93, 27, 
				89, 95, 74, 90, 78, 29, 66, 82, 73, 92, 83, 89, 
				64, 27, 89, 99, 103, 126, 46, 108, 100, 98, 109, 112, 
				101, 33, 111, 115, 97, 104, 58, 127, 113, 120, 114, 112, 
				123, 61, 125, 125, 48, 102, 100, 120, 122, 114, 74, 8, 
				7, 13, 11, 39, 5, 9, 7, 67, 9, 21, 3, 10, 
				23, 69, 10, 26, 22, 28, 18, 59, 21, 14, 19, 17, 
				28, 20, 86, 22, 1, 1, 37, 40, 39, 36, 62, 35, 
				41, 57, 43, 44, 46, 97, 41, 33, 100, 44, 46, 62, 
				53, 121, 48, 62, 49, 56, 33, 4, 57, 37, 62, 119, 
				53, 117, 196, 206, 223, 137, 222, 221, 195, 203, 203, 207, 
				197, 129, 223, 200, 209, 133, 205, 210, 212, 213, 158, 221, 
				217, 157, 211, 209, 220, 212, 150, 195, 219, 149, 226, 234, 
				254, 236, 174, 238, 226, 226, 246, 235, 229, 243, 166, 213, 
				225, 241, 251, 242, 244, 185, 237, 250, 232, 233, 251, 253, 
				247, 226, 184, 196, 245, 248, 154, 135, 141, 201, 135, 155, 
				137, 128, 194, 210, 192, 211, 198, 212, 170, 138, 218, 146, 
				155, 156, 173, 158, 145, 141, 158, 150, 167, 148, 154, 148, 
				155, 152, 175, 231, 232, 178, 254, 178, 175, 175, 173, 128, 
				179, 140, 169, 169, 173, 177, 181, 169, 187, 187, 177, 156, 
				175, 137, 186, 182, 189, 180, 162, 175, 160, 150, 89, 98, 
				69, 72, 73, 74, 95, 94, 82, 77, 99, 82, 117, 75, 
				77, 65, 95, 79, 64, 77, 125, 76, 112, 82, 85, 92, 
				83, 89, 93, 116, 71, 115, 101, 100, 124, 108, 124, 123, 
				116, 121, 65, 112, 70, 96, 101, 98, 102, 106, 117, 112, 
				108, 97, 106, 92, 111, 84, 124, 96, 100, 112, 113, 101, 
				117, 120, 30, 19, 28, 42, 29, 56, 4, 12, 22, 16, 
				33, 17, 22, 19, 28, 17, 57, 8, 41, 11, 42, 26, 
				4, 9, 6, 11, 4, 50, 5, 38, 6, 60, 39, 42, 
				47, 44, 58, 55, 56, 14, 49, 18, 50, 2, 39, 55, 
				48, 44, 53, 53, 44, 33, 42, 28, 47, 10, 55, 63, 
				51, 62, 59, 50, 32, 45, 222, 232, 219, 253, 198, 206, 
				194, 198, 209, 208, 208, 207, 229, 212, 240, 205, 219, 213, 
				211, 202, 253, 202, 207, 201, 221, 222, 213, 195, 150, 196, 
				215, 199, 239, 238, 230, 218, 237, 253, 233, 232, 236, 199, 
				239, 161, 232, 232, 240, 165, 233, 243, 247, 238, 215, 241, 
				188, 252, 178, 228, 249, 255, 242, 248, 227, 181, 194, 159, 
				141, 154, 154, 198, 170, 152, 142, 143, 192, 146, 133, 149, 
				129, 128, 148, 219, 151, 151, 222, 146, 147, 147, 155, 135, 
				159, 131, 214, 140, 196, 136, 234, 227, 179, 248, 179, 183, 
				183, 255, 191, 234, 147, 169, 169, 176, 228, 170, 180, 159, 
				185, 171, 181, 255, 190, 188, 177, 184, 183, 163, 185, 162, 
				186, 177, 102, 66, 79, 65, 90, 15, 78, 76, 65, 72, 
				71, 83, 73, 82, 74, 65, 110, 83, 93, 84, 91, 126, 
				88, 75, 87, 65, 68, 88, 69, 94, 90, 82, 79, 102, 
				120, 125, 119, 53, 44, 121, 106, 102, 32, 113, 116, 104, 
				96, 112, 121, 111, 56, 105, 108, 112, 113, 114, 102, 122, 
				127, 127, 101, 94, 121, 116, 13, 14, 27, 73, 8, 0, 
				0, 9, 7, 17, 51, 4, 5, 8, 10, 1, 9, 91, 
				8, 28, 12, 95, 21, 16, 19, 20, 21, 55, 25, 24, 
				0, 16, 56, 24, 32, 38, 57, 111, 56, 37, 39, 99, 
				44, 46, 33, 40, 100, 36, 52, 63, 120, 45, 54, 58, 
				124, 46, 61, 48, 57, 48, 58, 119, 58, 48, 222, 220, 
				199, 219, 197, 220, 248, 197, 199, 131, 208, 211, 201, 195, 
				209, 198, 206, 155, 212, 214, 217, 208, 240, 210, 213, 220, 
				246, 208, 213, 210, 214, 218, 229, 224, 193, 231, 253, 251, 
				237, 234, 240, 226, 237, 214, 238, 230, 240, 246, 219, 235, 
				232, 201, 255, 230, 241, 248, 252, 231, 176, 192, 196, 183, 
				188, 230, 130, 132, 159, 135, 206, 152, 133, 153, 138, 195, 
				148, 137, 131, 199, 144, 138, 142, 154, 148, 208, 170, 154, 
				132, 137, 210, 156, 130, 209, 154, 158, 154, 158, 234, 191, 
				167, 233, 171, 161, 175, 162, 166, 166, 145, 147, 230, 164, 
				171, 171, 174, 190, 182, 173, 145, 173, 252, 188, 188, 243, 
				185, 188, 183, 176, 177, 245, 93, 66, 92, 65, 14, 78, 
				12, 95, 71, 66, 68, 88, 11, 74, 69, 65, 95, 27, 
				105, 107, 111, 109, 28, 84, 95, 82, 87, 84, 103, 101, 
				20, 86, 107, 123, 124, 96, 97, 97, 65, 104, 113, 112, 
				97, 102, 99, 116, 83, 96, 118, 120, 119, 116, 123, 75, 
				116, 124, 124, 120, 48, 104, 121, 98, 52, 115, 5, 25, 
				72, 16, 1, 26, 30, 77, 18, 22, 18, 2, 14, 6, 
				23, 0, 59, 29, 12, 28, 12, 95, 12, 28, 11, 30, 
				21, 31, 2, 36, 17, 22, 37, 37, 44, 58, 110, 46, 
				42, 57, 39, 49, 96, 49, 39, 62, 41, 32, 52, 47, 
				12, 49, 59, 127, 47, 62, 32, 54, 53, 63, 118, 56, 
				36, 48, 196, 216, 136, 222, 199, 219, 196, 141, 214, 203, 
				197, 129, 244, 194, 208, 196, 211, 215, 152, 214, 204, 159, 
				238, 216, 193, 199, 209, 196, 196, 214, 218, 193, 170, 251, 
				231, 224, 224, 251, 172, 226, 228, 163, 243, 224, 234, 226, 
				164, 228, 244, 255, 184, 234, 246, 240, 235, 238, 178, 231, 
				248, 244, 182, 244, 225, 231, 152, 142, 134, 157, 206, 141, 
				133, 129, 142, 205, 129, 153, 143, 148, 201, 136, 143, 143, 
				157, 157, 170, 141, 133, 159, 134, 157, 179, 130, 162, 133, 
				141, 151, 190, 165, 139, 186, 129, 132, 226, 227, 236, 138, 
				173, 160, 161, 162, 183, 150, 191, 183, 189, 186, 170, 255, 
				149, 176, 179, 180, 181, 146, 163, 164, 160, 186, 71, 78, 
				90, 122, 77, 93, 73, 72, 76, 31, 66, 31, 26, 8, 
				70, 27, 87, 85, 77, 124, 90, 86, 72, 126, 71, 64, 
				68, 94, 91, 82, 70, 102, 105, 121, 109, 108, 96, 98, 
				98, 120, 71, 103, 105, 117, 66, 98, 114, 108, 121, 126, 
				107, 90, 107, 108, 104, 114, 127, 118, 98, 49, 101, 116, 
				102, 112, 15, 5, 70, 71, 64, 12, 25, 30, 22, 12, 
				13, 4, 20, 74, 23, 6, 8, 30, 29, 23, 29, 12, 
				81, 31, 27, 31, 28, 18, 5, 90, 22, 28, 38, 39, 
				101, 33, 43, 46, 40, 40, 48, 26, 47, 52, 52, 103, 
				38, 44, 54, 55, 59, 42, 115, 55, 57, 60, 54, 58, 
				62, 54, 53, 36, 121, 38, 223, 201, 192, 204, 207, 203, 
				197, 195, 197, 192, 211, 140, 210, 200, 208, 196, 214, 200, 
				235, 204, 220, 203, 211, 201, 211, 223, 211, 194, 155, 195, 
				219, 193, 235, 231, 165, 250, 227, 238, 224, 225, 212, 194, 
				212, 161, 239, 233, 231, 233, 239, 255, 253, 253, 202, 240, 
				232, 252, 254, 240, 227, 188, 226, 248, 224, 244, 134, 198, 
				138, 128, 137, 140, 159, 192, 132, 130, 140, 141, 132, 134, 
				135, 142, 215, 152, 151, 148, 142, 158, 146, 132, 145, 128, 
				221, 151, 151, 155, 152, 151, 171, 168, 163, 168, 172, 161, 
				163, 163, 167, 160, 179, 236, 177, 162, 168, 166, 181, 182, 
				189, 186, 173, 242, 171, 184, 190, 176, 191, 188, 179, 250, 
				160, 176, 82, 95, 75, 90, 3, 88, 73, 65, 65, 76, 
				77, 68, 11, 68, 75, 72, 74, 90, 86, 64, 93, 76, 
				17, 80, 87, 64, 67, 80, 81, 82, 67, 80, 102, 104, 
				103, 100, 107, 98, 105, 126, 113, 98, 103, 100, 82, 104, 
				112, 100, 118, 59, 108, 118, 62, 111, 125, 100, 113, 96, 
				61, 114, 119, 101, 112, 56, 9, 10, 24, 29, 7, 0, 
				2, 14, 17, 78, 3, 0, 20, 3, 73, 4, 23, 20, 
				13, 23, 10, 28, 15, 80, 3, 1, 19, 2, 91, 20, 
				21, 7, 46, 102, 38, 38, 58, 42, 56, 34, 54, 34, 
				44, 34, 53, 106, 39, 36, 40, 63, 117, 45, 55, 43, 
				48, 56, 49, 32, 125, 50, 55, 37, 48, 120, 198, 194, 
				198, 204, 222, 206, 197, 201, 193, 208, 141, 194, 199, 213, 
				192, 198, 201, 150, 222, 214, 209, 203, 217, 207, 209, 192, 
				157, 215, 217, 216, 192, 208, 248, 166, 228, 230, 233, 224, 
				234, 236, 225, 230, 226, 238, 233, 236, 237, 235, 233, 239, 
				249, 254, 236, 254, 241, 234, 250, 242, 228, 226, 247, 231, 
				228, 225, 133, 133, 141, 196, 141, 156, 193, 158, 141, 128, 
				137, 128, 138, 164, 145, 150, 142, 148, 149, 156, 140, 187, 
				149, 142, 130, 159, 145, 136, 216, 217, 135, 131, 173, 232, 
				142, 143, 136, 137, 138, 139, 225, 242, 130, 240, 128, 245, 
				240, 230, 159, 158, 158, 232, 152, 234, 255, 237, 226, 227, 
				224, 225, 230, 244, 230, 231, 24, 29, 26, 109, 126, 93, 
				67, 64, 77, 81, 69, 82, 28, 68, 87, 8, 78, 84, 
				86, 92, 19, 109, 89, 94, 87, 90, 70, 84, 82, 84, 
				71, 24, 102, 98, 102, 108, 109, 124, 33, 97, 107, 109, 
				101, 44, 101, 111, 101, 107, 125, 126, 124, 122, 109, 50, 
				112, 116, 124, 118, 61, 127, 119, 122, 113, 118, 25, 70, 
				4, 0, 0, 10, 65, 25, 13, 23, 1, 13, 70, 71, 
				68, 72, 25, 8, 85, 21, 23, 17, 25, 80, 22, 22, 
				4, 16, 31, 27, 87, 70, 12, 9, 14, 127, 15, 108, 
				121, 11, 1, 1, 120, 115, 101, 1, 113, 7, 98, 105, 
				29, 122, 24, 111, 31, 110, 103, 18, 115, 23, 16, 97, 
				22, 98, 146, 136, 238, 239, 150, 238, 149, 153, 129, 150, 
				225, 224, 150, 225, 145, 134, 141, 255, 250, 140, 248, 249, 
				159, 140, 135, 130, 136, 128, 242, 148, 133, 240, 184, 185, 
				186, 177, 173, 201, 185, 203, 181, 197, 193, 162, 180, 177, 
				182, 199, 169, 168, 187, 172, 216, 169, 222, 170, 170, 176, 
				169, 208, 215, 164, 213, 208, 201, 174, 219, 172, 217, 170, 
				175, 206, 208, 160, 211, 211, 213, 165, 199, 215, 187, 205, 
				202, 186, 202, 141, 155, 159, 147, 219, 196, 195, 218, 206, 
				204, 217, 251, 242, 254, 229, 254, 225, 253, 255, 235, 177, 
				167, 163, 167, 239, 240, 247, 246, 226, 224, 245, 239, 230, 
				234, 241, 226, 253, 226, 227, 255, 221, 250, 182, 95, 88, 
				92, 70, 67, 74, 94, 0, 81, 64, 82, 68, 67, 73, 
				4, 94, 26, 89, 89, 90, 85, 88, 78, 82, 71, 93, 
				84, 28, 85, 88, 88, 90, 120, 49, 40, 50, 46, 108, 
				99, 97, 109, 113, 58, 33, 61, 39, 121, 15, 52, 120, 
				109, 106, 106, 112, 113, 120, 96, 62, 99, 114, 100, 114, 
				113, 123, 74, 7, 9, 11, 11, 3, 76, 22, 66, 0, 
				15, 13, 9, 21, 94, 69, 65, 91, 5, 115, 80, 28, 
				9, 14, 6, 28, 29, 20, 4, 90, 7, 22, 56, 46, 
				45, 39, 110, 97, 47, 62, 111, 33, 41, 45, 42, 103, 
				63, 101, 56, 58, 59, 50, 57, 45, 51, 40, 60, 55, 
				125, 50, 57, 59, 59, 39, 144, 139, 147, 137, 204, 192, 
				222, 201, 199, 209, 141, 211, 207, 192, 204, 209, 128, 155, 
				137, 201, 198, 159, 207, 210, 222, 218, 212, 145, 141, 151, 
				201, 191, 164, 232, 253, 250, 250, 224, 225, 232, 240, 174, 
				243, 226, 244, 226, 225, 235, 186, 181, 251, 234, 179, 253, 
				245, 241, 254, 190, 248, 244, 247, 243, 241, 231, 202, 144, 
				200, 139, 143, 140, 135, 138, 144, 140, 149, 143, 130, 202, 
				135, 138, 150, 148, 138, 195, 222, 196, 220, 141, 147, 151, 
				148, 152, 152, 144, 206, 213, 186, 179, 232, 185, 182, 244, 
				236, 176, 200, 237, 163, 180, 181, 179, 171, 168, 191, 169, 
				245, 170, 189, 173, 185, 184, 188, 243, 254, 178, 165, 250, 
				182, 188, 70, 71, 5, 65, 75, 78, 72, 72, 80, 3, 
				76, 64, 68, 66, 72, 5, 65, 27, 91, 86, 82, 80, 
				78, 7, 18, 16, 118, 119, 112, 113, 114, 115, 49, 43, 
				117, 3, 32, 108, 121, 126, 118, 108, 109, 100, 116, 42, 
				119, 102, 104, 126, 125, 119, 62, 49, 127, 110, 63, 123, 
				117, 112, 114, 126, 122, 114, 74, 16, 72, 15, 1, 1, 
				24, 64, 17, 10, 26, 4, 92, 71, 20, 29, 65, 91, 
				30, 22, 16, 11, 81, 10, 23, 26, 23, 25, 2, 77, 
				84, 66, 122, 123, 115, 105, 51, 69, 98, 46, 55, 48, 
				52, 46, 43, 34, 54, 104, 41, 56, 42, 60, 59, 49, 
				124, 115, 49, 32, 125, 34, 35, 53, 60, 48, 203, 207, 
				193, 199, 201, 143, 215, 141, 196, 204, 206, 213, 139, 212, 
				205, 223, 223, 129, 152, 201, 198, 132, 156, 210, 194, 210, 
				211, 216, 194, 206, 142, 149, 186, 165, 177, 178, 174, 242, 
				134, 163, 225, 246, 243, 245, 233, 234, 225, 247, 183, 232, 
				251, 235, 251, 250, 242, 189, 225, 240, 226, 254, 250, 251, 
				241, 241, 157, 130, 134, 141, 129, 152, 192, 205, 204, 128, 
				149, 146, 146, 136, 137, 128, 136, 214, 139, 154, 140, 154, 
				153, 147, 210, 133, 153, 148, 129, 135, 155, 135, 190, 235, 
				179, 233, 172, 174, 175, 166, 165, 177, 175, 180, 168, 163, 
				233, 166, 181, 183, 183, 171, 228, 255, 231, 253, 175, 217, 
				254, 178, 163, 164, 160, 186, 71, 78, 90, 4, 93, 76, 
				94, 72, 71, 77, 0, 15, 69, 84, 9, 73, 83, 85, 
				93, 25, 69, 31, 76, 92, 86, 87, 89, 95, 81, 13, 
				20, 69, 114, 48, 40, 107, 97, 125, 104, 104, 112, 46, 
				98, 110, 114, 115, 107, 104, 32, 59, 41, 105, 102, 63, 
				111, 114, 126, 122, 116, 49, 45, 55, 105, 31, 68, 8, 
				29, 26, 26, 0, 1, 8, 16, 78, 19, 2, 20, 2, 
				1, 11, 90, 85, 27, 10, 83, 19, 21, 19, 23, 94, 
				19, 25, 23, 25, 19, 16, 46, 107, 51, 105, 44, 46, 
				47, 38, 37, 49, 47, 52, 40, 35, 105, 38, 53, 55, 
				55, 43, 100, 127, 103, 125, 47, 89, 126, 50, 35, 36, 
				32, 58, 199, 206, 218, 132, 221, 204, 222, 200, 199, 205, 
				128, 143, 197, 212, 137, 201, 211, 213, 221, 148, 208, 222, 
				209, 216, 146, 200, 144, 215, 217, 217, 192, 152, 249, 226, 
				242, 236, 180, 175, 252, 245, 185, 163, 230, 238, 232, 243, 
				169, 242, 255, 242, 255, 241, 234, 165, 188, 171, 162, 163, 
				171, 177, 235, 157, 186, 246, 159, 152, 156, 134, 131, 138, 
				158, 192, 145, 128, 146, 132, 131, 137, 196, 203, 153, 136, 
				213, 149, 151, 145, 153, 208, 134, 156, 132, 144, 154, 215, 
				143, 213, 172, 164, 166, 189, 227, 188, 165, 183, 167, 249, 
				224, 177, 190, 252, 228, 163, 181, 181, 172, 244, 169, 186, 
				181, 186, 186, 167, 234, 241, 225, 231, 228, 238, 10, 86, 
				34, 7, 77, 90, 95, 89, 77, 78, 69, 83, 11, 84, 
				71, 87, 95, 94, 86, 25, 16, 92, 79, 16, 94, 90, 
				94, 84, 27, 83, 81, 65, 107, 98, 100, 41, 117, 47, 
				106, 98, 108, 119, 45, 114, 111, 125, 97, 63, 58, 107, 
				96, 34, 62, 124, 115, 113, 125, 97, 42, 49, 45, 55, 
				105, 31, 68, 8, 29, 26, 26, 0, 1, 8, 16, 78, 
				19, 2, 20, 2, 1, 11, 90, 85, 27, 10, 83, 11, 
				19, 9, 19, 31, 3, 81, 13, 87, 22, 20, 41, 32, 
				47, 59, 33, 58, 34, 41, 111, 32, 47, 45, 41, 53, 
				126, 101, 42, 35, 99, 121, 60, 48, 46, 57, 55, 33, 
				125, 37, 57, 39, 110, 117, 152, 219, 208, 137, 221, 192, 
				192, 196, 198, 131, 155, 129, 219, 173, 138, 198, 207, 200, 
				204, 214, 211, 218, 206, 144, 193, 208, 194, 212, 211, 217, 
				148, 155, 233, 248, 165, 253, 225, 251, 237, 225, 175, 240, 
				237, 224, 234, 235, 164, 233, 251, 249, 253, 245, 190, 228, 
				188, 251, 253, 253, 228, 188, 229, 254, 238, 240, 208, 203, 
				211, 201, 147, 229, 194, 142, 151, 144, 148, 142, 139, 130, 
				150, 200, 137, 152, 138, 156, 155, 145, 220, 211, 145, 128, 
				221, 133, 153, 131, 149, 153, 231, 169, 161, 174, 238, 163, 
				173, 175, 167, 175, 224, 186, 230, 161, 171, 171, 174, 246, 
				171, 176, 164, 186, 230, 253, 162, 171, 235, 241, 176, 184, 
				186, 161, 7, 92, 77, 64, 73, 71, 88, 23, 2, 27, 
				16, 17, 29, 7, 89, 47, 20, 88, 77, 74, 74, 80, 
				81, 88, 64, 30, 67, 82, 68, 82, 81, 91, 42, 37, 
				107, 122, 35, 123, 99, 121, 99, 111, 45, 99, 111, 96, 
				36, 126, 58, 118, 121, 107, 121, 118, 114, 48, 102, 124, 
				96, 43, 54, 103, 108, 46, 74, 22, 98, 71, 13, 26, 
				31, 25, 13, 14, 5, 19, 75, 20, 7, 23, 31, 30, 
				22, 89, 80, 28, 15, 80, 20, 18, 28, 29, 20, 22, 
				23, 30, 103, 40, 39, 36, 62, 46, 34, 52, 98, 56, 
				96, 39, 41, 41, 48, 104, 41, 50, 34, 60, 100, 127, 
				44, 37, 105, 115, 54, 62, 56, 35, 121, 34, 207, 194, 
				207, 193, 218, 149, 140, 154, 146, 147, 155, 129, 219, 173, 
				138, 198, 207, 200, 204, 214, 211, 218, 206, 144, 193, 208, 
				194, 212, 211, 217, 148, 155, 233, 248, 165, 254, 235, 227, 
				239, 226, 239, 230, 160, 250, 166, 229, 229, 230, 241, 252, 
				234, 246, 235, 241, 248, 176, 251, 254, 241, 246, 243, 173, 
				180, 249, 131, 133, 141, 136, 156, 194, 139, 159, 131, 135, 
				137, 132, 136, 147, 204, 145, 149, 219, 140, 150, 142, 211, 
				220, 143, 149, 145, 145, 217, 198, 219, 196, 217, 250, 231, 
				248, 231, 249, 253, 229, 225, 226, 177, 167, 163, 167, 239, 
				244, 233, 234, 247, 232, 245, 238, 246, 245, 230, 242, 163, 
				177, 181, 178, 190, 186, 178, 16, 11, 88, 81, 21, 15, 
				81, 39, 12, 64, 85, 82, 82, 72, 73, 64, 72, 22, 
				75, 90, 76, 90, 89, 83, 18, 29, 83, 66, 27, 64, 
				81, 89, 105, 100, 101, 108, 46, 99, 109, 111, 103, 111, 
				32, 122, 38, 100, 107, 105, 117, 105, 34, 57, 61, 89, 
				90, 91, 84, 85, 86, 42, 54, 106, 30, 59, 9, 30, 
				27, 29, 1, 2, 9, 31, 79, 16, 3, 19, 3, 2, 
				10, 69, 84, 24, 11, 84, 9, 26, 16, 30, 29, 30, 
				21, 92, 2, 18, 12, 1, 106, 48, 104, 47, 33, 33, 
				56, 96, 49, 42, 58, 36, 124, 103, 52, 61, 97, 123, 
				62, 54, 48, 43, 113, 42, 55, 58, 55, 57, 34, 109, 
				116, 109, 154, 155, 147, 137, 211, 165, 130, 206, 215, 208, 
				212, 206, 203, 194, 214, 136, 201, 216, 202, 220, 219, 209, 
				156, 147, 209, 192, 157, 198, 211, 219, 215, 218, 231, 238, 
				165, 234, 225, 226, 252, 236, 236, 250, 160, 250, 166, 225, 
				235, 235, 238, 182, 235, 240, 228, 250, 166, 189, 226, 235, 
				171, 177, 249, 231, 245, 246, 131, 159, 145, 211, 206, 223, 
				194, 212, 217, 195, 157, 235, 200, 132, 145, 150, 142, 148, 
				149, 156, 140, 210, 143, 158, 128, 150, 149, 159, 214, 217, 
				151, 134, 231, 166, 173, 186, 189, 174, 171, 168, 226, 184, 
				224, 177, 167, 163, 160, 172, 180, 188, 245, 173, 177, 175, 
				230, 253, 162, 171, 235, 241, 171, 221, 250, 182, 95, 88, 
				92, 70, 67, 74, 94, 0, 81, 64, 82, 68, 67, 73, 
				4, 11, 89, 72, 21, 84, 91, 76, 79, 92, 85, 86, 
				30, 82, 69, 26, 64, 90, 100, 110, 37, 102, 101, 47, 
				119, 45, 96, 98, 99, 106, 97, 117, 107, 112, 116, 127, 
				53, 112, 115, 126, 123, 120, 40, 51, 124, 120, 120, 114, 
				117, 103, 71, 12, 26, 8, 10, 6, 9, 3, 22, 75, 
				20, 14, 70, 19, 11, 21, 86, 91, 10, 30, 28, 30, 
				84, 79, 65, 95, 65, 67, 78, 91, 66, 68, 102, 123, 
				102, 113, 120, 127, 98, 122, 122, 106, 108, 97, 52, 32, 
				38, 36, 114, 105, 107, 117, 111, 109, 100, 113, 100, 98, 
				124, 97, 127, 126, 111, 117, 215, 161, 134, 202, 219, 220, 
				216, 194, 207, 198, 210, 140, 213, 196, 214, 192, 223, 213, 
				152, 151, 221, 204, 145, 208, 215, 192, 195, 208, 209, 210, 
				154, 214, 249, 166, 252, 230, 224, 234, 161, 250, 227, 241, 
				238, 232, 232, 224, 164, 254, 186, 249, 249, 250, 245, 248, 
				238, 242, 231, 253, 244, 188, 255, 250, 245, 242, 143, 209, 
				200, 133, 135, 129, 137, 140, 144, 206, 135, 147, 135, 131, 
				141, 128, 148, 143, 208, 141, 145, 223, 136, 146, 130, 223, 
				208, 131, 145, 149, 149, 221, 251, 253, 249, 229, 247, 247, 
				224, 250, 238, 234, 236, 225, 180, 160, 166, 164, 242, 234, 
				238, 232, 242, 230, 228, 241, 229, 255, 224, 248, 255, 236, 
				244, 168, 32, 5, 75, 92, 93, 91, 67, 64, 71, 81, 
				13, 82, 69, 85, 65, 64, 84, 27, 22, 90, 77, 18, 
				81, 88, 65, 64, 81, 86, 83, 25, 87, 70, 39, 127, 
				103, 103, 107, 34, 104, 108, 108, 100, 101, 115, 38, 124, 
				36, 103, 123, 120, 115, 126, 108, 112, 105, 115, 118, 62, 
				121, 124, 119, 112, 113, 47, 74, 7, 1, 7, 11, 14, 
				30, 64, 5, 17, 1, 5, 15, 2, 10, 17, 82, 15, 
				23, 89, 10, 16, 12, 81, 82, 1, 23, 19, 23, 95, 
				69, 76, 126, 103, 124, 122, 98, 122, 120, 97, 107, 111, 
				96, 51, 33, 37, 37, 109, 107, 98, 108, 117, 106, 108, 
				112, 104, 102, 127, 96, 120, 127, 108, 116, 40, 160, 133, 
				203, 220, 221, 219, 195, 192, 199, 209, 141, 210, 197, 213, 
				193, 192, 212, 155, 150, 218, 205, 146, 209, 216, 193, 192, 
				209, 214, 211, 153, 215, 198, 167, 255, 231, 231, 235, 162, 
				229, 227, 228, 236, 160, 250, 166, 229, 229, 230, 241, 252, 
				234, 246, 235, 241, 248, 176, 251, 254, 241, 246, 243, 173, 
				180, 249, 131, 133, 141, 136, 156, 194, 139, 159, 131, 135, 
				137, 132, 136, 147, 204, 145, 149, 219, 140, 150, 142, 211, 
				220, 143, 149, 145, 145, 217, 194, 197, 216, 204, 242, 231, 
				249, 240, 248, 227, 229, 225, 226, 177, 167, 163, 167, 239, 
				240, 247, 246, 226, 224, 245, 239, 230, 234, 241, 226, 250, 
				249, 234, 246, 170, 222, 251, 73, 94, 91, 93, 65, 66, 
				73, 95, 15, 80, 67, 83, 67, 66, 74, 5, 20, 88, 
				75, 20, 93, 94, 78, 89, 18, 72, 16, 83, 87, 84, 
				95, 82, 120, 100, 125, 103, 106, 34, 111, 98, 110, 108, 
				114, 59, 38, 60, 36, 103, 117, 105, 124, 124, 108, 50, 
				110, 124, 118, 122, 101, 98, 44, 55, 100, 109, 81, 75, 
				24, 8, 10, 11, 5, 3, 5, 89, 64, 17, 30, 92, 
				68, 7, 21, 3, 85, 10, 22, 30, 24, 18, 5, 73, 
				80, 65, 86, 7, 12, 85, 56, 44, 42, 40, 102, 127, 
				96, 125, 110, 115, 108, 113, 104, 116, 113, 108, 97, 123, 
				37, 83, 112, 60, 41, 46, 38, 60, 61, 52, 36, 122, 
				39, 54, 216, 206, 205, 199, 142, 129, 207, 222, 143, 192, 
				193, 211, 194, 138, 199, 196, 202, 207, 209, 214, 208, 159, 
				199, 157, 212, 220, 222, 197, 155, 196, 221, 207, 239, 177, 
				168, 178, 174, 242, 134, 163, 225, 246, 243, 245, 233, 234, 
				225, 247, 183, 232, 251, 235, 251, 250, 242, 189, 188, 240, 
				227, 188, 245, 246, 230, 241, 199, 138, 133, 134, 155, 129, 
				152, 205, 153, 195, 134, 142, 136, 147, 201, 150, 147, 129, 
				157, 195, 222, 143, 132, 198, 210, 149, 159, 159, 130, 218, 
				131, 144, 163, 172, 160, 189, 244, 239, 244, 253, 242, 248, 
				224, 162, 169, 171, 171, 183, 224, 251, 227, 249, 163, 213, 
				242, 190, 167, 160, 164, 190, 187, 178, 166, 248, 89, 72, 
				90, 76, 75, 65, 12, 3, 65, 80, 13, 66, 71, 85, 
				64, 8, 78, 82, 76, 85, 91, 31, 71, 29, 84, 92, 
				94, 69, 27, 68, 93, 79, 111, 49, 40, 121, 118, 52, 
				44, 107, 109, 109, 116, 44, 113, 98, 109, 98, 114, 111, 
				34, 57, 38, 47, 44, 38, 50, 110, 26, 63, 117, 98, 
				103, 97, 5, 6, 13, 27, 67, 28, 15, 31, 7, 6, 
				14, 65, 72, 4, 23, 72, 25, 26, 10, 29, 83, 19, 
				21, 19, 23, 83, 11, 81, 16, 24, 26, 1, 103, 56, 
				33, 51, 43, 117, 108, 118, 98, 62, 74, 111, 37, 50, 
				55, 49, 53, 54, 61, 43, 115, 44, 63, 47, 55, 54, 
				62, 113, 120, 52, 39, 120, 201, 202, 218, 205, 131, 193, 
				195, 217, 199, 131, 219, 129, 192, 200, 202, 209, 151, 200, 
				209, 195, 219, 133, 156, 134, 146, 206, 186, 159, 213, 194, 
				199, 193, 229, 230, 237, 251, 163, 252, 239, 255, 231, 230, 
				238, 161, 168, 228, 247, 168, 235, 233, 184, 226, 190, 242, 
				253, 239, 245, 250, 254, 171, 182, 231, 236, 181, 218, 208, 
				200, 148, 228, 193, 143, 152, 145, 151, 143, 140, 131, 149, 
				201, 150, 153, 137, 157, 156, 144, 223, 210, 158, 129, 222, 
				150, 158, 153, 131, 145, 135, 234, 176, 232, 171, 175, 172, 
				167, 170, 176, 172, 181, 175, 162, 234, 167, 170, 182, 180, 
				170, 227, 254, 228, 252, 191, 189, 161, 180, 180, 164, 250, 
				160, 186, 90, 17, 8, 24, 94, 87, 12, 94, 77, 79, 
				73, 69, 6, 28, 4, 85, 91, 95, 92, 80, 80, 88, 
				6, 29, 2, 19, 64, 73, 13, 23, 73, 63, 36, 104, 
				125, 122, 122, 96, 97, 104, 112, 46, 115, 98, 116, 98, 
				97, 107, 58, 53, 123, 106, 51, 121, 115, 114, 102, 118, 
				98, 60, 122, 120, 115, 122, 74, 16, 72, 11, 15, 12, 
				7, 10, 16, 12, 21, 15, 2, 74, 7, 10, 22, 20, 
				10, 67, 94, 11, 14, 28, 28, 0, 0, 16, 4, 18, 
				26, 1, 58, 51, 115, 105, 51, 69, 98, 46, 55, 48, 
				52, 46, 43, 34, 54, 104, 41, 56, 42, 60, 59, 49, 
				124, 115, 49, 32, 125, 34, 57, 52, 61, 52, 198, 139, 
				211, 137, 200, 192, 194, 217, 143, 208, 201, 219, 195, 157, 
				132, 213, 194, 128, 152, 223, 209, 209, 200, 144, 197, 214, 
				217, 214, 222, 195, 142, 149, 188, 187, 184, 178, 174, 242, 
				134, 163, 242, 237, 231, 175, 236, 247, 225, 226, 180, 252, 
				241, 255, 176, 253, 241, 237, 188, 231, 249, 247, 184, 227, 
				253, 243, 140, 187, 132, 140, 143, 156, 137, 205, 135, 141, 
				148, 132, 148, 199, 144, 141, 159, 219, 155, 149, 151, 154, 
				146, 137, 210, 131, 152, 158, 152, 146, 212, 155, 191, 166, 
				170, 172, 188, 245, 156, 161, 167, 162, 179, 164, 230, 162, 
				170, 177, 191, 169, 248, 173, 182, 186, 252, 190, 190, 186, 
				181, 191, 162, 247, 130, 148, 126, 11, 65, 77, 14, 65, 
				89, 64, 64, 70, 82, 27, 99, 74, 69, 76, 86, 1, 
				104, 85, 91, 94, 79, 88, 18, 86, 94, 69, 83, 69, 
				20, 65, 98, 110, 40, 106, 98, 102, 105, 99, 118, 35, 
				101, 108, 103, 110, 104, 63, 89, 115, 121, 119, 121, 122, 
				60, 109, 96, 122, 115, 116, 101, 68, 113, 112, 74, 4, 
				24, 12, 28, 14, 24, 4, 13, 13, 19, 65, 0, 21, 
				11, 8, 90, 26, 22, 22, 10, 23, 25, 15, 82, 6, 
				3, 20, 4, 4, 49, 17, 35, 63, 104, 40, 42, 57, 
				45, 35, 33, 38, 36, 97, 54, 38, 61, 40, 63, 53, 
				44, 28, 58, 54, 40, 125, 33, 50, 38, 52, 50, 119, 
				59, 39, 206, 206, 218, 218, 253, 206, 218, 200, 130, 199, 
				210, 192, 192, 211, 229, 203, 212, 206, 212, 153, 218, 205, 
				221, 219, 198, 224, 216, 222, 193, 151, 240, 199, 235, 237, 
				252, 219, 235, 251, 249, 255, 236, 197, 233, 239, 239, 244, 
				236, 165, 213, 235, 253, 235, 255, 235, 245, 242, 252, 209, 
				241, 253, 247, 249, 247, 240, 202, 157, 137, 133, 155, 138, 
				184, 159, 131, 141, 147, 135, 131, 149, 196, 170, 136, 159, 
				157, 139, 140, 154, 143, 174, 166, 178, 148, 149, 214, 150, 
				144, 131, 171, 165, 171, 172, 170, 239, 188, 172, 187, 174, 
				165, 175, 178, 148, 172, 172, 188, 175, 248, 187, 191, 179, 
				189, 179, 177, 182, 0, 67, 7, 86, 4, 111, 251, 171, 
				249, 162, 255, 173, 252, 149, 242, 150, 112, 83, 79, 73, 
				80, 5, 72, 94, 91, 92, 87, 79, 72, 78, 119, 87, 
				89, 69, 22, 90, 91, 81, 99, 109, 97, 108, 124, 124, 
				79, 101, 99, 109, 103, 100, 38, 124, 52, 120, 58, 126, 
				96, 124, 115, 111, 104, 55, 60, 61
			};
			// Visits every byte exactly once, from index 0 upward. XOR undoes itself, so a second
			// pass would restore the masked form and every getter would then decode the wrong
			// bytes.
			for (int index = 0; index < StringTable.EncodedData.Length; index++)
			{
				// The byte is widened to int and XOR-ed with the full index and 170. The cast
				// keeps the low 8 bits, so the effective mask is (index mod 256) ^ 170. Example:
				// index 300 has low byte 44, and 44 ^ 170 = 134. The mask repeats every 256 bytes
				// and equals 170 at each multiple of 256.
				StringTable.EncodedData[index] = (byte)(StringTable.EncodedData[index] ^ index ^ 170);
			}
		}
	}
}
