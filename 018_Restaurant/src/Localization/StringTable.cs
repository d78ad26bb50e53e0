/*
 * Holds 440 strings packed end to end as UTF-8 in one byte array and hands each one out through
 * its own numbered getter. The static constructor allocates a 440-slot cache and fills the byte
 * array. It then XORs every byte in place with its position and 170, so the bytes only become
 * UTF-8 after that loop. The runtime runs the constructor before any getter can touch the fields.
 * Each getter passes its slot index, start offset and byte length to Decode, which converts that
 * slice and stores the string in the cache, so repeat calls skip the conversion.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Localization
{
	/// <summary>
	/// The class declares no instance fields, only static ones, so the layout and character-set
	/// settings have no instance fields to arrange.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	internal class StringTable
	{
		/// <summary>
		/// Converts bytes offset to offset+length-1 of the already XORed array into a string,
		/// stores it in cache slot index, and returns it. Length counts bytes, not characters, so a
		/// span holding multi-byte UTF-8 sequences yields fewer chars than its length. The span
		/// must lie inside the array, or GetString throws ArgumentOutOfRangeException and the slot
		/// stays null.
		/// </summary>
		private static string Decode(int index, int offset, int length)
		{
			// Encoding.UTF8 substitutes the replacement character for malformed sequences instead
			// of throwing, so a span that starts or ends inside a multi-byte sequence still
			// returns a string.
			string value = Encoding.UTF8.GetString(StringTable.EncodedBytes, offset, length);
			// This store is what later getter calls test against null. Two threads making the
			// first call at once can both reach this line, and each writes a string with the same
			// content into the same slot.
			StringTable.StringCache[index] = value;
			// Returns the new string itself rather than re-reading the slot, so the caller gets
			// the value that was just stored.
			return value;
		}

		/// <summary>
		/// Index 0 covers bytes 0 to 36, the first 37 bytes of the table. Every later offset
		/// continues from where the previous span ends.
		/// </summary>
		public static string GetString0()
		{
			// The ?? operator only calls Decode while slot 0 is still null, so the conversion
			// happens once per slot per process unless two threads race.
			return StringTable.StringCache[0] ?? StringTable.Decode(0, 0, 37);
		}

		/// <summary>
		/// Bytes 37 to 46; 37 is the end of index 0's 37 bytes, and 37 + 10 = 47 starts index 2.
		/// </summary>
		public static string GetString1()
		{
			return StringTable.StringCache[1] ?? StringTable.Decode(1, 37, 10);
		}

		/// <summary>
		/// Seven bytes, 47 to 53, handing off to index 3 at 54.
		/// </summary>
		public static string GetString2()
		{
			return StringTable.StringCache[2] ?? StringTable.Decode(2, 47, 7);
		}

		/// <summary>
		/// Bytes 54 to 61, eight in all, so index 4 opens at 62.
		/// </summary>
		public static string GetString3()
		{
			return StringTable.StringCache[3] ?? StringTable.Decode(3, 54, 8);
		}

		/// <summary>
		/// Eight bytes again, 62 to 69; index 5 begins at 70.
		/// </summary>
		public static string GetString4()
		{
			return StringTable.StringCache[4] ?? StringTable.Decode(4, 62, 8);
		}

		/// <summary>
		/// Bytes 70 to 76; 70 + 7 = 77 is index 6's start.
		/// </summary>
		public static string GetString5()
		{
			return StringTable.StringCache[5] ?? StringTable.Decode(5, 70, 7);
		}

		/// <summary>
		/// Nine bytes, 77 to 85, and index 7 picks up at 86.
		/// </summary>
		public static string GetString6()
		{
			return StringTable.StringCache[6] ?? StringTable.Decode(6, 77, 9);
		}

		/// <summary>
		/// A four-byte span, 86 to 89, ending just before index 8's 90.
		/// </summary>
		public static string GetString7()
		{
			return StringTable.StringCache[7] ?? StringTable.Decode(7, 86, 4);
		}

		/// <summary>
		/// Bytes 90 to 98; 90 + 9 = 99 for index 9.
		/// </summary>
		public static string GetString8()
		{
			return StringTable.StringCache[8] ?? StringTable.Decode(8, 90, 9);
		}

		/// <summary>
		/// Seven bytes, 99 to 105, then index 10 at 106.
		/// </summary>
		public static string GetString9()
		{
			return StringTable.StringCache[9] ?? StringTable.Decode(9, 99, 7);
		}

		/// <summary>
		/// Only two bytes, 106 and 107; index 11 starts at 108.
		/// </summary>
		public static string GetString10()
		{
			return StringTable.StringCache[10] ?? StringTable.Decode(10, 106, 2);
		}

		/// <summary>
		/// Eleven bytes, 108 to 118, so index 12 opens at 119.
		/// </summary>
		public static string GetString11()
		{
			return StringTable.StringCache[11] ?? StringTable.Decode(11, 108, 11);
		}

		/// <summary>
		/// Bytes 119 to 127, nine in all; 128 starts index 13.
		/// </summary>
		public static string GetString12()
		{
			return StringTable.StringCache[12] ?? StringTable.Decode(12, 119, 9);
		}

		/// <summary>
		/// Twelve bytes, 128 to 139, leading to index 14 at 140.
		/// </summary>
		public static string GetString13()
		{
			return StringTable.StringCache[13] ?? StringTable.Decode(13, 128, 12);
		}

		/// <summary>
		/// Four bytes, 140 to 143; 144 opens index 15.
		/// </summary>
		public static string GetString14()
		{
			return StringTable.StringCache[14] ?? StringTable.Decode(14, 140, 4);
		}

		/// <summary>
		/// Bytes 144 to 150; 144 + 7 = 151 for index 16.
		/// </summary>
		public static string GetString15()
		{
			return StringTable.StringCache[15] ?? StringTable.Decode(15, 144, 7);
		}

		/// <summary>
		/// Fourteen bytes, 151 to 164, handing off at 165.
		/// </summary>
		public static string GetString16()
		{
			return StringTable.StringCache[16] ?? StringTable.Decode(16, 151, 14);
		}

		/// <summary>
		/// Twenty-five bytes, 165 to 189; index 18 follows at 190.
		/// </summary>
		public static string GetString17()
		{
			return StringTable.StringCache[17] ?? StringTable.Decode(17, 165, 25);
		}

		/// <summary>
		/// Bytes 190 to 211, twenty-two in all, then 212.
		/// </summary>
		public static string GetString18()
		{
			return StringTable.StringCache[18] ?? StringTable.Decode(18, 190, 22);
		}

		/// <summary>
		/// Six bytes, 212 to 217; index 20 begins at 218.
		/// </summary>
		public static string GetString19()
		{
			return StringTable.StringCache[19] ?? StringTable.Decode(19, 212, 6);
		}

		/// <summary>
		/// Nine bytes, 218 to 226, with index 21 at 227.
		/// </summary>
		public static string GetString20()
		{
			return StringTable.StringCache[20] ?? StringTable.Decode(20, 218, 9);
		}

		/// <summary>
		/// Bytes 227 to 235; 227 + 9 = 236 starts index 22.
		/// </summary>
		public static string GetString21()
		{
			return StringTable.StringCache[21] ?? StringTable.Decode(21, 227, 9);
		}

		/// <summary>
		/// Eight bytes, 236 to 243, then index 23 at 244.
		/// </summary>
		public static string GetString22()
		{
			return StringTable.StringCache[22] ?? StringTable.Decode(22, 236, 8);
		}

		/// <summary>
		/// Nine bytes, 244 to 252; 253 opens index 24.
		/// </summary>
		public static string GetString23()
		{
			return StringTable.StringCache[23] ?? StringTable.Decode(23, 244, 9);
		}

		/// <summary>
		/// Bytes 253 to 257 straddle position 256, where the byte cast in the constructor makes the
		/// XOR key's position part start again at zero; the span still reads as one unbroken run.
		/// </summary>
		public static string GetString24()
		{
			return StringTable.StringCache[24] ?? StringTable.Decode(24, 253, 5);
		}

		/// <summary>
		/// Twelve bytes, 258 to 269; index 26 starts at 270.
		/// </summary>
		public static string GetString25()
		{
			return StringTable.StringCache[25] ?? StringTable.Decode(25, 258, 12);
		}

		/// <summary>
		/// Seven bytes, 270 to 276, then 277.
		/// </summary>
		public static string GetString26()
		{
			return StringTable.StringCache[26] ?? StringTable.Decode(26, 270, 7);
		}

		/// <summary>
		/// Bytes 277 to 288, twelve long; 289 begins index 28.
		/// </summary>
		public static string GetString27()
		{
			return StringTable.StringCache[27] ?? StringTable.Decode(27, 277, 12);
		}

		/// <summary>
		/// Eleven bytes, 289 to 299; 289 + 11 = 300.
		/// </summary>
		public static string GetString28()
		{
			return StringTable.StringCache[28] ?? StringTable.Decode(28, 289, 11);
		}

		/// <summary>
		/// Ten bytes, 300 to 309, with index 30 at 310.
		/// </summary>
		public static string GetString29()
		{
			return StringTable.StringCache[29] ?? StringTable.Decode(29, 300, 10);
		}

		/// <summary>
		/// Bytes 310 to 316; index 31 starts at 317.
		/// </summary>
		public static string GetString30()
		{
			return StringTable.StringCache[30] ?? StringTable.Decode(30, 310, 7);
		}

		/// <summary>
		/// Two bytes, 317 and 318; 319 opens index 32.
		/// </summary>
		public static string GetString31()
		{
			return StringTable.StringCache[31] ?? StringTable.Decode(31, 317, 2);
		}

		/// <summary>
		/// Seven bytes, 319 to 325, then 326.
		/// </summary>
		public static string GetString32()
		{
			return StringTable.StringCache[32] ?? StringTable.Decode(32, 319, 7);
		}

		/// <summary>
		/// Eight bytes, 326 to 333; index 34 at 334.
		/// </summary>
		public static string GetString33()
		{
			return StringTable.StringCache[33] ?? StringTable.Decode(33, 326, 8);
		}

		/// <summary>
		/// Bytes 334 to 342, nine in all, ending before 343.
		/// </summary>
		public static string GetString34()
		{
			return StringTable.StringCache[34] ?? StringTable.Decode(34, 334, 9);
		}

		/// <summary>
		/// Six bytes, 343 to 348; 349 starts index 36.
		/// </summary>
		public static string GetString35()
		{
			return StringTable.StringCache[35] ?? StringTable.Decode(35, 343, 6);
		}

		/// <summary>
		/// Four bytes, 349 to 352, then index 37 at 353.
		/// </summary>
		public static string GetString36()
		{
			return StringTable.StringCache[36] ?? StringTable.Decode(36, 349, 4);
		}

		/// <summary>
		/// Three bytes, 353 to 355; 356 comes next.
		/// </summary>
		public static string GetString37()
		{
			return StringTable.StringCache[37] ?? StringTable.Decode(37, 353, 3);
		}

		/// <summary>
		/// A single byte at position 356; index 39 starts at 357.
		/// </summary>
		public static string GetString38()
		{
			return StringTable.StringCache[38] ?? StringTable.Decode(38, 356, 1);
		}

		/// <summary>
		/// Seven bytes, 357 to 363, handing off at 364.
		/// </summary>
		public static string GetString39()
		{
			return StringTable.StringCache[39] ?? StringTable.Decode(39, 357, 7);
		}

		/// <summary>
		/// Two bytes, 364 and 365; 366 opens index 41.
		/// </summary>
		public static string GetString40()
		{
			return StringTable.StringCache[40] ?? StringTable.Decode(40, 364, 2);
		}

		/// <summary>
		/// Bytes 366 to 372; 366 + 7 = 373.
		/// </summary>
		public static string GetString41()
		{
			return StringTable.StringCache[41] ?? StringTable.Decode(41, 366, 7);
		}

		/// <summary>
		/// Seven bytes, 373 to 379, then index 43 at 380.
		/// </summary>
		public static string GetString42()
		{
			return StringTable.StringCache[42] ?? StringTable.Decode(42, 373, 7);
		}

		/// <summary>
		/// Five bytes, 380 to 384; 385 follows.
		/// </summary>
		public static string GetString43()
		{
			return StringTable.StringCache[43] ?? StringTable.Decode(43, 380, 5);
		}

		/// <summary>
		/// Four bytes, 385 to 388, with index 45 at 389.
		/// </summary>
		public static string GetString44()
		{
			return StringTable.StringCache[44] ?? StringTable.Decode(44, 385, 4);
		}

		/// <summary>
		/// Six bytes, 389 to 394; 395 begins index 46.
		/// </summary>
		public static string GetString45()
		{
			return StringTable.StringCache[45] ?? StringTable.Decode(45, 389, 6);
		}

		/// <summary>
		/// Bytes 395 to 398; index 47 at 399.
		/// </summary>
		public static string GetString46()
		{
			return StringTable.StringCache[46] ?? StringTable.Decode(46, 395, 4);
		}

		/// <summary>
		/// Three bytes, 399 to 401, then 402.
		/// </summary>
		public static string GetString47()
		{
			return StringTable.StringCache[47] ?? StringTable.Decode(47, 399, 3);
		}

		/// <summary>
		/// Four bytes, 402 to 405; 406 opens index 49.
		/// </summary>
		public static string GetString48()
		{
			return StringTable.StringCache[48] ?? StringTable.Decode(48, 402, 4);
		}

		/// <summary>
		/// Seven bytes, 406 to 412; 413 is next.
		/// </summary>
		public static string GetString49()
		{
			return StringTable.StringCache[49] ?? StringTable.Decode(49, 406, 7);
		}

		/// <summary>
		/// Bytes 413 to 419, handing off at 420.
		/// </summary>
		public static string GetString50()
		{
			return StringTable.StringCache[50] ?? StringTable.Decode(50, 413, 7);
		}

		/// <summary>
		/// Three bytes, 420 to 422; index 52 starts at 423.
		/// </summary>
		public static string GetString51()
		{
			return StringTable.StringCache[51] ?? StringTable.Decode(51, 420, 3);
		}

		/// <summary>
		/// Twelve bytes, 423 to 434, then 435.
		/// </summary>
		public static string GetString52()
		{
			return StringTable.StringCache[52] ?? StringTable.Decode(52, 423, 12);
		}

		/// <summary>
		/// Six bytes, 435 to 440; index 54 at 441.
		/// </summary>
		public static string GetString53()
		{
			return StringTable.StringCache[53] ?? StringTable.Decode(53, 435, 6);
		}

		/// <summary>
		/// Eleven bytes, 441 to 451; 441 + 11 = 452.
		/// </summary>
		public static string GetString54()
		{
			return StringTable.StringCache[54] ?? StringTable.Decode(54, 441, 11);
		}

		/// <summary>
		/// Four bytes, 452 to 455; 456 begins index 56.
		/// </summary>
		public static string GetString55()
		{
			return StringTable.StringCache[55] ?? StringTable.Decode(55, 452, 4);
		}

		/// <summary>
		/// Twelve bytes, 456 to 467, then index 57 at 468.
		/// </summary>
		public static string GetString56()
		{
			return StringTable.StringCache[56] ?? StringTable.Decode(56, 456, 12);
		}

		/// <summary>
		/// Bytes 468 to 478, eleven long; 479 follows.
		/// </summary>
		public static string GetString57()
		{
			return StringTable.StringCache[57] ?? StringTable.Decode(57, 468, 11);
		}

		/// <summary>
		/// Eleven bytes, 479 to 489; index 59 at 490.
		/// </summary>
		public static string GetString58()
		{
			return StringTable.StringCache[58] ?? StringTable.Decode(58, 479, 11);
		}

		/// <summary>
		/// Six bytes, 490 to 495, then 496.
		/// </summary>
		public static string GetString59()
		{
			return StringTable.StringCache[59] ?? StringTable.Decode(59, 490, 6);
		}

		/// <summary>
		/// Seven bytes, 496 to 502; 503 opens index 61.
		/// </summary>
		public static string GetString60()
		{
			return StringTable.StringCache[60] ?? StringTable.Decode(60, 496, 7);
		}

		/// <summary>
		/// Bytes 503 to 509; index 62 at 510.
		/// </summary>
		public static string GetString61()
		{
			return StringTable.StringCache[61] ?? StringTable.Decode(61, 503, 7);
		}

		/// <summary>
		/// Four bytes, 510 to 513, crossing position 512 where the cast-truncated position key
		/// wraps to zero a second time.
		/// </summary>
		public static string GetString62()
		{
			return StringTable.StringCache[62] ?? StringTable.Decode(62, 510, 4);
		}

		/// <summary>
		/// Six bytes, 514 to 519; 520 starts index 64.
		/// </summary>
		public static string GetString63()
		{
			return StringTable.StringCache[63] ?? StringTable.Decode(63, 514, 6);
		}

		/// <summary>
		/// One byte at 520; index 65 at 521.
		/// </summary>
		public static string GetString64()
		{
			return StringTable.StringCache[64] ?? StringTable.Decode(64, 520, 1);
		}

		/// <summary>
		/// Two bytes, 521 and 522; 523 follows.
		/// </summary>
		public static string GetString65()
		{
			return StringTable.StringCache[65] ?? StringTable.Decode(65, 521, 2);
		}

		/// <summary>
		/// Five bytes, 523 to 527, then index 67 at 528.
		/// </summary>
		public static string GetString66()
		{
			return StringTable.StringCache[66] ?? StringTable.Decode(66, 523, 5);
		}

		/// <summary>
		/// Three bytes, 528 to 530; 531 comes next.
		/// </summary>
		public static string GetString67()
		{
			return StringTable.StringCache[67] ?? StringTable.Decode(67, 528, 3);
		}

		/// <summary>
		/// Four bytes, 531 to 534; index 69 begins at 535.
		/// </summary>
		public static string GetString68()
		{
			return StringTable.StringCache[68] ?? StringTable.Decode(68, 531, 4);
		}

		/// <summary>
		/// By far the longest span: 2620 bytes from 535 to 3154, so index 70 starts at 3155. It is
		/// decoded in full on the first call and then held in its cache slot.
		/// </summary>
		public static string GetString69()
		{
			return StringTable.StringCache[69] ?? StringTable.Decode(69, 535, 2620);
		}

		/// <summary>
		/// Seven bytes, 3155 to 3161; 3162 opens index 71.
		/// </summary>
		public static string GetString70()
		{
			return StringTable.StringCache[70] ?? StringTable.Decode(70, 3155, 7);
		}

		/// <summary>
		/// Bytes 3162 to 3168; 3169 follows.
		/// </summary>
		public static string GetString71()
		{
			return StringTable.StringCache[71] ?? StringTable.Decode(71, 3162, 7);
		}

		/// <summary>
		/// Thirty-two bytes, 3169 to 3200, then index 73 at 3201.
		/// </summary>
		public static string GetString72()
		{
			return StringTable.StringCache[72] ?? StringTable.Decode(72, 3169, 32);
		}

		/// <summary>
		/// Thirty-six bytes, 3201 to 3236; 3237 is next.
		/// </summary>
		public static string GetString73()
		{
			return StringTable.StringCache[73] ?? StringTable.Decode(73, 3201, 36);
		}

		/// <summary>
		/// Forty-five bytes, 3237 to 3281; index 75 at 3282.
		/// </summary>
		public static string GetString74()
		{
			return StringTable.StringCache[74] ?? StringTable.Decode(74, 3237, 45);
		}

		/// <summary>
		/// Fourteen bytes, 3282 to 3295, then 3296.
		/// </summary>
		public static string GetString75()
		{
			return StringTable.StringCache[75] ?? StringTable.Decode(75, 3282, 14);
		}

		/// <summary>
		/// Twelve bytes, 3296 to 3307; 3308 starts index 77.
		/// </summary>
		public static string GetString76()
		{
			return StringTable.StringCache[76] ?? StringTable.Decode(76, 3296, 12);
		}

		/// <summary>
		/// Sixteen bytes, 3308 to 3323; 3324 follows.
		/// </summary>
		public static string GetString77()
		{
			return StringTable.StringCache[77] ?? StringTable.Decode(77, 3308, 16);
		}

		/// <summary>
		/// Bytes 3324 to 3330, seven long; index 79 at 3331.
		/// </summary>
		public static string GetString78()
		{
			return StringTable.StringCache[78] ?? StringTable.Decode(78, 3324, 7);
		}

		/// <summary>
		/// Three bytes, 3331 to 3333, then 3334.
		/// </summary>
		public static string GetString79()
		{
			return StringTable.StringCache[79] ?? StringTable.Decode(79, 3331, 3);
		}

		/// <summary>
		/// Eight bytes, 3334 to 3341; index 81 at 3342.
		/// </summary>
		public static string GetString80()
		{
			return StringTable.StringCache[80] ?? StringTable.Decode(80, 3334, 8);
		}

		/// <summary>
		/// Fourteen bytes, 3342 to 3355; 3356 comes next.
		/// </summary>
		public static string GetString81()
		{
			return StringTable.StringCache[81] ?? StringTable.Decode(81, 3342, 14);
		}

		/// <summary>
		/// Five bytes, 3356 to 3360, then index 83 at 3361.
		/// </summary>
		public static string GetString82()
		{
			return StringTable.StringCache[82] ?? StringTable.Decode(82, 3356, 5);
		}

		/// <summary>
		/// Twelve bytes, 3361 to 3372; 3373 follows.
		/// </summary>
		public static string GetString83()
		{
			return StringTable.StringCache[83] ?? StringTable.Decode(83, 3361, 12);
		}

		/// <summary>
		/// Eight bytes, 3373 to 3380; index 85 at 3381.
		/// </summary>
		public static string GetString84()
		{
			return StringTable.StringCache[84] ?? StringTable.Decode(84, 3373, 8);
		}

		/// <summary>
		/// Bytes 3381 to 3388, then 3389.
		/// </summary>
		public static string GetString85()
		{
			return StringTable.StringCache[85] ?? StringTable.Decode(85, 3381, 8);
		}

		/// <summary>
		/// Eight bytes, 3389 to 3396; index 87 at 3397.
		/// </summary>
		public static string GetString86()
		{
			return StringTable.StringCache[86] ?? StringTable.Decode(86, 3389, 8);
		}

		/// <summary>
		/// Eleven bytes, 3397 to 3407; 3408 is next.
		/// </summary>
		public static string GetString87()
		{
			return StringTable.StringCache[87] ?? StringTable.Decode(87, 3397, 11);
		}

		/// <summary>
		/// Five bytes, 3408 to 3412, then index 89 at 3413.
		/// </summary>
		public static string GetString88()
		{
			return StringTable.StringCache[88] ?? StringTable.Decode(88, 3408, 5);
		}

		/// <summary>
		/// Twelve bytes, 3413 to 3424; 3425 follows.
		/// </summary>
		public static string GetString89()
		{
			return StringTable.StringCache[89] ?? StringTable.Decode(89, 3413, 12);
		}

		/// <summary>
		/// Nine bytes, 3425 to 3433; index 91 at 3434.
		/// </summary>
		public static string GetString90()
		{
			return StringTable.StringCache[90] ?? StringTable.Decode(90, 3425, 9);
		}

		/// <summary>
		/// Seven bytes, 3434 to 3440, then 3441.
		/// </summary>
		public static string GetString91()
		{
			return StringTable.StringCache[91] ?? StringTable.Decode(91, 3434, 7);
		}

		/// <summary>
		/// Bytes 3441 to 3448; index 93 at 3449.
		/// </summary>
		public static string GetString92()
		{
			return StringTable.StringCache[92] ?? StringTable.Decode(92, 3441, 8);
		}

		/// <summary>
		/// Four bytes, 3449 to 3452; 3453 comes next.
		/// </summary>
		public static string GetString93()
		{
			return StringTable.StringCache[93] ?? StringTable.Decode(93, 3449, 4);
		}

		/// <summary>
		/// Eleven bytes, 3453 to 3463, then index 95 at 3464.
		/// </summary>
		public static string GetString94()
		{
			return StringTable.StringCache[94] ?? StringTable.Decode(94, 3453, 11);
		}

		/// <summary>
		/// Four bytes, 3464 to 3467; 3468 follows.
		/// </summary>
		public static string GetString95()
		{
			return StringTable.StringCache[95] ?? StringTable.Decode(95, 3464, 4);
		}

		/// <summary>
		/// Two bytes, 3468 and 3469; index 97 at 3470.
		/// </summary>
		public static string GetString96()
		{
			return StringTable.StringCache[96] ?? StringTable.Decode(96, 3468, 2);
		}

		/// <summary>
		/// Three bytes, 3470 to 3472, then 3473.
		/// </summary>
		public static string GetString97()
		{
			return StringTable.StringCache[97] ?? StringTable.Decode(97, 3470, 3);
		}

		/// <summary>
		/// Five bytes, 3473 to 3477; index 99 at 3478.
		/// </summary>
		public static string GetString98()
		{
			return StringTable.StringCache[98] ?? StringTable.Decode(98, 3473, 5);
		}

		/// <summary>
		/// Seven bytes, 3478 to 3484; 3485 is next.
		/// </summary>
		public static string GetString99()
		{
			return StringTable.StringCache[99] ?? StringTable.Decode(99, 3478, 7);
		}

		/// <summary>
		/// Seventeen bytes, 3485 to 3501, then index 101 at 3502.
		/// </summary>
		public static string GetString100()
		{
			return StringTable.StringCache[100] ?? StringTable.Decode(100, 3485, 17);
		}

		/// <summary>
		/// Forty-eight bytes, 3502 to 3549; 3550 follows.
		/// </summary>
		public static string GetString101()
		{
			return StringTable.StringCache[101] ?? StringTable.Decode(101, 3502, 48);
		}

		/// <summary>
		/// Fifteen bytes, 3550 to 3564; index 103 at 3565.
		/// </summary>
		public static string GetString102()
		{
			return StringTable.StringCache[102] ?? StringTable.Decode(102, 3550, 15);
		}

		/// <summary>
		/// Three bytes, 3565 to 3567, then 3568.
		/// </summary>
		public static string GetString103()
		{
			return StringTable.StringCache[103] ?? StringTable.Decode(103, 3565, 3);
		}

		/// <summary>
		/// Twelve bytes, 3568 to 3579; index 105 at 3580.
		/// </summary>
		public static string GetString104()
		{
			return StringTable.StringCache[104] ?? StringTable.Decode(104, 3568, 12);
		}

		/// <summary>
		/// Sixteen bytes, 3580 to 3595; 3596 comes next.
		/// </summary>
		public static string GetString105()
		{
			return StringTable.StringCache[105] ?? StringTable.Decode(105, 3580, 16);
		}

		/// <summary>
		/// Eight bytes, 3596 to 3603, then index 107 at 3604.
		/// </summary>
		public static string GetString106()
		{
			return StringTable.StringCache[106] ?? StringTable.Decode(106, 3596, 8);
		}

		/// <summary>
		/// A single byte at 3604; 3605 follows.
		/// </summary>
		public static string GetString107()
		{
			return StringTable.StringCache[107] ?? StringTable.Decode(107, 3604, 1);
		}

		/// <summary>
		/// Three bytes, 3605 to 3607; index 109 at 3608.
		/// </summary>
		public static string GetString108()
		{
			return StringTable.StringCache[108] ?? StringTable.Decode(108, 3605, 3);
		}

		/// <summary>
		/// Nineteen bytes, 3608 to 3626, then 3627.
		/// </summary>
		public static string GetString109()
		{
			return StringTable.StringCache[109] ?? StringTable.Decode(109, 3608, 19);
		}

		/// <summary>
		/// Four bytes, 3627 to 3630; index 111 at 3631.
		/// </summary>
		public static string GetString110()
		{
			return StringTable.StringCache[110] ?? StringTable.Decode(110, 3627, 4);
		}

		/// <summary>
		/// Twenty bytes, 3631 to 3650; 3651 is next.
		/// </summary>
		public static string GetString111()
		{
			return StringTable.StringCache[111] ?? StringTable.Decode(111, 3631, 20);
		}

		/// <summary>
		/// Six bytes, 3651 to 3656, then index 113 at 3657.
		/// </summary>
		public static string GetString112()
		{
			return StringTable.StringCache[112] ?? StringTable.Decode(112, 3651, 6);
		}

		/// <summary>
		/// Three bytes, 3657 to 3659; 3660 follows.
		/// </summary>
		public static string GetString113()
		{
			return StringTable.StringCache[113] ?? StringTable.Decode(113, 3657, 3);
		}

		/// <summary>
		/// Thirteen bytes, 3660 to 3672; index 115 at 3673.
		/// </summary>
		public static string GetString114()
		{
			return StringTable.StringCache[114] ?? StringTable.Decode(114, 3660, 13);
		}

		/// <summary>
		/// Twenty-four bytes, 3673 to 3696, then 3697.
		/// </summary>
		public static string GetString115()
		{
			return StringTable.StringCache[115] ?? StringTable.Decode(115, 3673, 24);
		}

		/// <summary>
		/// Thirty-three bytes, 3697 to 3729; index 117 at 3730.
		/// </summary>
		public static string GetString116()
		{
			return StringTable.StringCache[116] ?? StringTable.Decode(116, 3697, 33);
		}

		/// <summary>
		/// Five bytes, 3730 to 3734; 3735 comes next.
		/// </summary>
		public static string GetString117()
		{
			return StringTable.StringCache[117] ?? StringTable.Decode(117, 3730, 5);
		}

		/// <summary>
		/// Seven bytes, 3735 to 3741, then index 119 at 3742.
		/// </summary>
		public static string GetString118()
		{
			return StringTable.StringCache[118] ?? StringTable.Decode(118, 3735, 7);
		}

		/// <summary>
		/// Thirty-two bytes, 3742 to 3773; 3774 follows.
		/// </summary>
		public static string GetString119()
		{
			return StringTable.StringCache[119] ?? StringTable.Decode(119, 3742, 32);
		}

		/// <summary>
		/// Eight bytes, 3774 to 3781; index 121 at 3782.
		/// </summary>
		public static string GetString120()
		{
			return StringTable.StringCache[120] ?? StringTable.Decode(120, 3774, 8);
		}

		/// <summary>
		/// Twenty bytes, 3782 to 3801, then 3802.
		/// </summary>
		public static string GetString121()
		{
			return StringTable.StringCache[121] ?? StringTable.Decode(121, 3782, 20);
		}

		/// <summary>
		/// Seventeen bytes, 3802 to 3818; index 123 at 3819.
		/// </summary>
		public static string GetString122()
		{
			return StringTable.StringCache[122] ?? StringTable.Decode(122, 3802, 17);
		}

		/// <summary>
		/// Sixteen bytes, 3819 to 3834; 3835 is next.
		/// </summary>
		public static string GetString123()
		{
			return StringTable.StringCache[123] ?? StringTable.Decode(123, 3819, 16);
		}

		/// <summary>
		/// Eight bytes, 3835 to 3842, then index 125 at 3843.
		/// </summary>
		public static string GetString124()
		{
			return StringTable.StringCache[124] ?? StringTable.Decode(124, 3835, 8);
		}

		/// <summary>
		/// Five bytes, 3843 to 3847; 3848 follows.
		/// </summary>
		public static string GetString125()
		{
			return StringTable.StringCache[125] ?? StringTable.Decode(125, 3843, 5);
		}

		/// <summary>
		/// Six bytes, 3848 to 3853; index 127 at 3854.
		/// </summary>
		public static string GetString126()
		{
			return StringTable.StringCache[126] ?? StringTable.Decode(126, 3848, 6);
		}

		/// <summary>
		/// Fourteen bytes, 3854 to 3867, then 3868.
		/// </summary>
		public static string GetString127()
		{
			return StringTable.StringCache[127] ?? StringTable.Decode(127, 3854, 14);
		}

		/// <summary>
		/// Sixteen bytes, 3868 to 3883; index 129 at 3884.
		/// </summary>
		public static string GetString128()
		{
			return StringTable.StringCache[128] ?? StringTable.Decode(128, 3868, 16);
		}

		/// <summary>
		/// Fourteen bytes, 3884 to 3897; 3898 comes next.
		/// </summary>
		public static string GetString129()
		{
			return StringTable.StringCache[129] ?? StringTable.Decode(129, 3884, 14);
		}

		/// <summary>
		/// Sixteen bytes, 3898 to 3913, then index 131 at 3914.
		/// </summary>
		public static string GetString130()
		{
			return StringTable.StringCache[130] ?? StringTable.Decode(130, 3898, 16);
		}

		/// <summary>
		/// Fourteen bytes, 3914 to 3927; 3928 follows.
		/// </summary>
		public static string GetString131()
		{
			return StringTable.StringCache[131] ?? StringTable.Decode(131, 3914, 14);
		}

		/// <summary>
		/// Twenty-two bytes, 3928 to 3949; index 133 at 3950.
		/// </summary>
		public static string GetString132()
		{
			return StringTable.StringCache[132] ?? StringTable.Decode(132, 3928, 22);
		}

		/// <summary>
		/// Twelve bytes, 3950 to 3961, then 3962.
		/// </summary>
		public static string GetString133()
		{
			return StringTable.StringCache[133] ?? StringTable.Decode(133, 3950, 12);
		}

		/// <summary>
		/// Fourteen bytes, 3962 to 3975; index 135 at 3976.
		/// </summary>
		public static string GetString134()
		{
			return StringTable.StringCache[134] ?? StringTable.Decode(134, 3962, 14);
		}

		/// <summary>
		/// Nine bytes, 3976 to 3984; 3985 is next.
		/// </summary>
		public static string GetString135()
		{
			return StringTable.StringCache[135] ?? StringTable.Decode(135, 3976, 9);
		}

		/// <summary>
		/// Twelve bytes, 3985 to 3996, then index 137 at 3997.
		/// </summary>
		public static string GetString136()
		{
			return StringTable.StringCache[136] ?? StringTable.Decode(136, 3985, 12);
		}

		/// <summary>
		/// Four bytes, 3997 to 4000; 4001 follows.
		/// </summary>
		public static string GetString137()
		{
			return StringTable.StringCache[137] ?? StringTable.Decode(137, 3997, 4);
		}

		/// <summary>
		/// Two bytes, 4001 and 4002; index 139 at 4003.
		/// </summary>
		public static string GetString138()
		{
			return StringTable.StringCache[138] ?? StringTable.Decode(138, 4001, 2);
		}

		/// <summary>
		/// Thirteen bytes, 4003 to 4015, then 4016.
		/// </summary>
		public static string GetString139()
		{
			return StringTable.StringCache[139] ?? StringTable.Decode(139, 4003, 13);
		}

		/// <summary>
		/// Five bytes, 4016 to 4020; index 141 at 4021.
		/// </summary>
		public static string GetString140()
		{
			return StringTable.StringCache[140] ?? StringTable.Decode(140, 4016, 5);
		}

		/// <summary>
		/// Fifteen bytes, 4021 to 4035; 4036 comes next.
		/// </summary>
		public static string GetString141()
		{
			return StringTable.StringCache[141] ?? StringTable.Decode(141, 4021, 15);
		}

		/// <summary>
		/// Sixteen bytes, 4036 to 4051, then index 143 at 4052.
		/// </summary>
		public static string GetString142()
		{
			return StringTable.StringCache[142] ?? StringTable.Decode(142, 4036, 16);
		}

		/// <summary>
		/// Fifteen bytes, 4052 to 4066; 4067 follows.
		/// </summary>
		public static string GetString143()
		{
			return StringTable.StringCache[143] ?? StringTable.Decode(143, 4052, 15);
		}

		/// <summary>
		/// Ten bytes, 4067 to 4076; index 145 at 4077.
		/// </summary>
		public static string GetString144()
		{
			return StringTable.StringCache[144] ?? StringTable.Decode(144, 4067, 10);
		}

		/// <summary>
		/// Forty-four bytes, 4077 to 4120, then 4121.
		/// </summary>
		public static string GetString145()
		{
			return StringTable.StringCache[145] ?? StringTable.Decode(145, 4077, 44);
		}

		/// <summary>
		/// Twenty-seven bytes, 4121 to 4147; index 147 at 4148.
		/// </summary>
		public static string GetString146()
		{
			return StringTable.StringCache[146] ?? StringTable.Decode(146, 4121, 27);
		}

		/// <summary>
		/// Eleven bytes, 4148 to 4158; 4159 is next.
		/// </summary>
		public static string GetString147()
		{
			return StringTable.StringCache[147] ?? StringTable.Decode(147, 4148, 11);
		}

		/// <summary>
		/// Sixteen bytes, 4159 to 4174, then index 149 at 4175.
		/// </summary>
		public static string GetString148()
		{
			return StringTable.StringCache[148] ?? StringTable.Decode(148, 4159, 16);
		}

		/// <summary>
		/// Forty bytes, 4175 to 4214; 4215 follows.
		/// </summary>
		public static string GetString149()
		{
			return StringTable.StringCache[149] ?? StringTable.Decode(149, 4175, 40);
		}

		/// <summary>
		/// Thirty bytes, 4215 to 4244; index 151 at 4245.
		/// </summary>
		public static string GetString150()
		{
			return StringTable.StringCache[150] ?? StringTable.Decode(150, 4215, 30);
		}

		/// <summary>
		/// Thirty-eight bytes, 4245 to 4282, then 4283.
		/// </summary>
		public static string GetString151()
		{
			return StringTable.StringCache[151] ?? StringTable.Decode(151, 4245, 38);
		}

		/// <summary>
		/// Forty-four bytes, 4283 to 4326; index 153 at 4327.
		/// </summary>
		public static string GetString152()
		{
			return StringTable.StringCache[152] ?? StringTable.Decode(152, 4283, 44);
		}

		/// <summary>
		/// Fifty-nine bytes, 4327 to 4385; 4386 comes next.
		/// </summary>
		public static string GetString153()
		{
			return StringTable.StringCache[153] ?? StringTable.Decode(153, 4327, 59);
		}

		/// <summary>
		/// Forty-five bytes, 4386 to 4430, then index 155 at 4431.
		/// </summary>
		public static string GetString154()
		{
			return StringTable.StringCache[154] ?? StringTable.Decode(154, 4386, 45);
		}

		/// <summary>
		/// Thirty-four bytes, 4431 to 4464; 4465 follows.
		/// </summary>
		public static string GetString155()
		{
			return StringTable.StringCache[155] ?? StringTable.Decode(155, 4431, 34);
		}

		/// <summary>
		/// Fifty-eight bytes, 4465 to 4522; index 157 at 4523.
		/// </summary>
		public static string GetString156()
		{
			return StringTable.StringCache[156] ?? StringTable.Decode(156, 4465, 58);
		}

		/// <summary>
		/// Four bytes, 4523 to 4526, then 4527.
		/// </summary>
		public static string GetString157()
		{
			return StringTable.StringCache[157] ?? StringTable.Decode(157, 4523, 4);
		}

		/// <summary>
		/// Seven bytes, 4527 to 4533; both index 159 and index 160 name 4534 as their start.
		/// </summary>
		public static string GetString158()
		{
			return StringTable.StringCache[158] ?? StringTable.Decode(158, 4527, 7);
		}

		/// <summary>
		/// Length 0 makes GetString return an empty string without reading any byte; being
		/// non-null, it is cached like any other, so Decode runs for this slot at most once except
		/// in a first-call race. Offset 4534 is consumed by nobody here.
		/// </summary>
		public static string GetString159()
		{
			return StringTable.StringCache[159] ?? StringTable.Decode(159, 4534, 0);
		}

		/// <summary>
		/// Seventeen bytes, 4534 to 4550, starting at the same offset as the zero-length index 159;
		/// 4551 opens index 161.
		/// </summary>
		public static string GetString160()
		{
			return StringTable.StringCache[160] ?? StringTable.Decode(160, 4534, 17);
		}

		/// <summary>
		/// Four bytes, 4551 to 4554; 4555 follows.
		/// </summary>
		public static string GetString161()
		{
			return StringTable.StringCache[161] ?? StringTable.Decode(161, 4551, 4);
		}

		/// <summary>
		/// Eleven bytes, 4555 to 4565; index 163 at 4566.
		/// </summary>
		public static string GetString162()
		{
			return StringTable.StringCache[162] ?? StringTable.Decode(162, 4555, 11);
		}

		/// <summary>
		/// Twelve bytes, 4566 to 4577, then 4578.
		/// </summary>
		public static string GetString163()
		{
			return StringTable.StringCache[163] ?? StringTable.Decode(163, 4566, 12);
		}

		/// <summary>
		/// Fifteen bytes, 4578 to 4592; index 165 at 4593.
		/// </summary>
		public static string GetString164()
		{
			return StringTable.StringCache[164] ?? StringTable.Decode(164, 4578, 15);
		}

		/// <summary>
		/// Twelve bytes, 4593 to 4604; 4605 comes next.
		/// </summary>
		public static string GetString165()
		{
			return StringTable.StringCache[165] ?? StringTable.Decode(165, 4593, 12);
		}

		/// <summary>
		/// One hundred eleven bytes, 4605 to 4715, one of the longer spans; index 167 starts at
		/// 4716.
		/// </summary>
		public static string GetString166()
		{
			return StringTable.StringCache[166] ?? StringTable.Decode(166, 4605, 111);
		}

		/// <summary>
		/// Two bytes, 4716 and 4717; 4718 follows.
		/// </summary>
		public static string GetString167()
		{
			return StringTable.StringCache[167] ?? StringTable.Decode(167, 4716, 2);
		}

		/// <summary>
		/// Eleven bytes, 4718 to 4728; index 169 at 4729.
		/// </summary>
		public static string GetString168()
		{
			return StringTable.StringCache[168] ?? StringTable.Decode(168, 4718, 11);
		}

		/// <summary>
		/// Four bytes, 4729 to 4732, then 4733.
		/// </summary>
		public static string GetString169()
		{
			return StringTable.StringCache[169] ?? StringTable.Decode(169, 4729, 4);
		}

		/// <summary>
		/// Four bytes, 4733 to 4736; index 171 at 4737.
		/// </summary>
		public static string GetString170()
		{
			return StringTable.StringCache[170] ?? StringTable.Decode(170, 4733, 4);
		}

		/// <summary>
		/// Two bytes, 4737 and 4738; 4739 is next.
		/// </summary>
		public static string GetString171()
		{
			return StringTable.StringCache[171] ?? StringTable.Decode(171, 4737, 2);
		}

		/// <summary>
		/// Two bytes, 4739 and 4740, then index 173 at 4741.
		/// </summary>
		public static string GetString172()
		{
			return StringTable.StringCache[172] ?? StringTable.Decode(172, 4739, 2);
		}

		/// <summary>
		/// Nine bytes, 4741 to 4749; 4750 follows.
		/// </summary>
		public static string GetString173()
		{
			return StringTable.StringCache[173] ?? StringTable.Decode(173, 4741, 9);
		}

		/// <summary>
		/// Seventeen bytes, 4750 to 4766; index 175 at 4767.
		/// </summary>
		public static string GetString174()
		{
			return StringTable.StringCache[174] ?? StringTable.Decode(174, 4750, 17);
		}

		/// <summary>
		/// Ten bytes, 4767 to 4776, then 4777.
		/// </summary>
		public static string GetString175()
		{
			return StringTable.StringCache[175] ?? StringTable.Decode(175, 4767, 10);
		}

		/// <summary>
		/// Eleven bytes, 4777 to 4787; index 177 at 4788.
		/// </summary>
		public static string GetString176()
		{
			return StringTable.StringCache[176] ?? StringTable.Decode(176, 4777, 11);
		}

		/// <summary>
		/// Three bytes, 4788 to 4790; 4791 comes next.
		/// </summary>
		public static string GetString177()
		{
			return StringTable.StringCache[177] ?? StringTable.Decode(177, 4788, 3);
		}

		/// <summary>
		/// Five bytes, 4791 to 4795, then index 179 at 4796.
		/// </summary>
		public static string GetString178()
		{
			return StringTable.StringCache[178] ?? StringTable.Decode(178, 4791, 5);
		}

		/// <summary>
		/// Eight bytes, 4796 to 4803; 4804 follows.
		/// </summary>
		public static string GetString179()
		{
			return StringTable.StringCache[179] ?? StringTable.Decode(179, 4796, 8);
		}

		/// <summary>
		/// Seven bytes, 4804 to 4810; index 181 at 4811.
		/// </summary>
		public static string GetString180()
		{
			return StringTable.StringCache[180] ?? StringTable.Decode(180, 4804, 7);
		}

		/// <summary>
		/// One byte at 4811; 4812 is next.
		/// </summary>
		public static string GetString181()
		{
			return StringTable.StringCache[181] ?? StringTable.Decode(181, 4811, 1);
		}

		/// <summary>
		/// Sixteen bytes, 4812 to 4827, then index 183 at 4828.
		/// </summary>
		public static string GetString182()
		{
			return StringTable.StringCache[182] ?? StringTable.Decode(182, 4812, 16);
		}

		/// <summary>
		/// Fourteen bytes, 4828 to 4841; 4842 follows.
		/// </summary>
		public static string GetString183()
		{
			return StringTable.StringCache[183] ?? StringTable.Decode(183, 4828, 14);
		}

		/// <summary>
		/// Eight bytes, 4842 to 4849; index 185 at 4850.
		/// </summary>
		public static string GetString184()
		{
			return StringTable.StringCache[184] ?? StringTable.Decode(184, 4842, 8);
		}

		/// <summary>
		/// Nine bytes, 4850 to 4858, then 4859.
		/// </summary>
		public static string GetString185()
		{
			return StringTable.StringCache[185] ?? StringTable.Decode(185, 4850, 9);
		}

		/// <summary>
		/// Six bytes, 4859 to 4864; index 187 at 4865.
		/// </summary>
		public static string GetString186()
		{
			return StringTable.StringCache[186] ?? StringTable.Decode(186, 4859, 6);
		}

		/// <summary>
		/// Six bytes, 4865 to 4870; 4871 comes next.
		/// </summary>
		public static string GetString187()
		{
			return StringTable.StringCache[187] ?? StringTable.Decode(187, 4865, 6);
		}

		/// <summary>
		/// Eleven bytes, 4871 to 4881, then index 189 at 4882.
		/// </summary>
		public static string GetString188()
		{
			return StringTable.StringCache[188] ?? StringTable.Decode(188, 4871, 11);
		}

		/// <summary>
		/// Three bytes, 4882 to 4884; 4885 follows.
		/// </summary>
		public static string GetString189()
		{
			return StringTable.StringCache[189] ?? StringTable.Decode(189, 4882, 3);
		}

		/// <summary>
		/// Fourteen bytes, 4885 to 4898; index 191 at 4899.
		/// </summary>
		public static string GetString190()
		{
			return StringTable.StringCache[190] ?? StringTable.Decode(190, 4885, 14);
		}

		/// <summary>
		/// One byte at 4899; 4900 is next.
		/// </summary>
		public static string GetString191()
		{
			return StringTable.StringCache[191] ?? StringTable.Decode(191, 4899, 1);
		}

		/// <summary>
		/// Eight bytes, 4900 to 4907, then index 193 at 4908.
		/// </summary>
		public static string GetString192()
		{
			return StringTable.StringCache[192] ?? StringTable.Decode(192, 4900, 8);
		}

		/// <summary>
		/// Five bytes, 4908 to 4912; 4913 follows.
		/// </summary>
		public static string GetString193()
		{
			return StringTable.StringCache[193] ?? StringTable.Decode(193, 4908, 5);
		}

		/// <summary>
		/// Eleven bytes, 4913 to 4923; index 195 at 4924.
		/// </summary>
		public static string GetString194()
		{
			return StringTable.StringCache[194] ?? StringTable.Decode(194, 4913, 11);
		}

		/// <summary>
		/// Eight bytes, 4924 to 4931, then 4932.
		/// </summary>
		public static string GetString195()
		{
			return StringTable.StringCache[195] ?? StringTable.Decode(195, 4924, 8);
		}

		/// <summary>
		/// Nine bytes, 4932 to 4940; index 197 at 4941.
		/// </summary>
		public static string GetString196()
		{
			return StringTable.StringCache[196] ?? StringTable.Decode(196, 4932, 9);
		}

		/// <summary>
		/// Twelve bytes, 4941 to 4952; 4953 comes next.
		/// </summary>
		public static string GetString197()
		{
			return StringTable.StringCache[197] ?? StringTable.Decode(197, 4941, 12);
		}

		/// <summary>
		/// Seven bytes, 4953 to 4959, then index 199 at 4960.
		/// </summary>
		public static string GetString198()
		{
			return StringTable.StringCache[198] ?? StringTable.Decode(198, 4953, 7);
		}

		/// <summary>
		/// Ten bytes, 4960 to 4969; 4970 follows.
		/// </summary>
		public static string GetString199()
		{
			return StringTable.StringCache[199] ?? StringTable.Decode(199, 4960, 10);
		}

		/// <summary>
		/// Nine bytes, 4970 to 4978; index 201 at 4979.
		/// </summary>
		public static string GetString200()
		{
			return StringTable.StringCache[200] ?? StringTable.Decode(200, 4970, 9);
		}

		/// <summary>
		/// Six bytes, 4979 to 4984, then 4985.
		/// </summary>
		public static string GetString201()
		{
			return StringTable.StringCache[201] ?? StringTable.Decode(201, 4979, 6);
		}

		/// <summary>
		/// Nine bytes, 4985 to 4993; index 203 at 4994.
		/// </summary>
		public static string GetString202()
		{
			return StringTable.StringCache[202] ?? StringTable.Decode(202, 4985, 9);
		}

		/// <summary>
		/// Six bytes, 4994 to 4999; 5000 is next.
		/// </summary>
		public static string GetString203()
		{
			return StringTable.StringCache[203] ?? StringTable.Decode(203, 4994, 6);
		}

		/// <summary>
		/// Eight bytes, 5000 to 5007, then index 205 at 5008.
		/// </summary>
		public static string GetString204()
		{
			return StringTable.StringCache[204] ?? StringTable.Decode(204, 5000, 8);
		}

		/// <summary>
		/// Four bytes, 5008 to 5011; 5012 follows.
		/// </summary>
		public static string GetString205()
		{
			return StringTable.StringCache[205] ?? StringTable.Decode(205, 5008, 4);
		}

		/// <summary>
		/// Three bytes, 5012 to 5014; index 207 at 5015.
		/// </summary>
		public static string GetString206()
		{
			return StringTable.StringCache[206] ?? StringTable.Decode(206, 5012, 3);
		}

		/// <summary>
		/// Six bytes, 5015 to 5020, then 5021.
		/// </summary>
		public static string GetString207()
		{
			return StringTable.StringCache[207] ?? StringTable.Decode(207, 5015, 6);
		}

		/// <summary>
		/// Ten bytes, 5021 to 5030; index 209 at 5031.
		/// </summary>
		public static string GetString208()
		{
			return StringTable.StringCache[208] ?? StringTable.Decode(208, 5021, 10);
		}

		/// <summary>
		/// Nine bytes, 5031 to 5039; 5040 comes next.
		/// </summary>
		public static string GetString209()
		{
			return StringTable.StringCache[209] ?? StringTable.Decode(209, 5031, 9);
		}

		/// <summary>
		/// Three bytes, 5040 to 5042, then index 211 at 5043.
		/// </summary>
		public static string GetString210()
		{
			return StringTable.StringCache[210] ?? StringTable.Decode(210, 5040, 3);
		}

		/// <summary>
		/// Twelve bytes, 5043 to 5054; 5055 follows.
		/// </summary>
		public static string GetString211()
		{
			return StringTable.StringCache[211] ?? StringTable.Decode(211, 5043, 12);
		}

		/// <summary>
		/// Fifty-four bytes, 5055 to 5108; index 213 at 5109.
		/// </summary>
		public static string GetString212()
		{
			return StringTable.StringCache[212] ?? StringTable.Decode(212, 5055, 54);
		}

		/// <summary>
		/// Seven bytes, 5109 to 5115, then 5116.
		/// </summary>
		public static string GetString213()
		{
			return StringTable.StringCache[213] ?? StringTable.Decode(213, 5109, 7);
		}

		/// <summary>
		/// One byte at 5116; index 215 at 5117.
		/// </summary>
		public static string GetString214()
		{
			return StringTable.StringCache[214] ?? StringTable.Decode(214, 5116, 1);
		}

		/// <summary>
		/// Fifteen bytes, 5117 to 5131; 5132 is next.
		/// </summary>
		public static string GetString215()
		{
			return StringTable.StringCache[215] ?? StringTable.Decode(215, 5117, 15);
		}

		/// <summary>
		/// Two bytes, 5132 and 5133, then index 217 at 5134.
		/// </summary>
		public static string GetString216()
		{
			return StringTable.StringCache[216] ?? StringTable.Decode(216, 5132, 2);
		}

		/// <summary>
		/// Three bytes, 5134 to 5136; 5137 follows.
		/// </summary>
		public static string GetString217()
		{
			return StringTable.StringCache[217] ?? StringTable.Decode(217, 5134, 3);
		}

		/// <summary>
		/// Three bytes, 5137 to 5139; index 219 at 5140.
		/// </summary>
		public static string GetString218()
		{
			return StringTable.StringCache[218] ?? StringTable.Decode(218, 5137, 3);
		}

		/// <summary>
		/// One byte at 5140, then 5141.
		/// </summary>
		public static string GetString219()
		{
			return StringTable.StringCache[219] ?? StringTable.Decode(219, 5140, 1);
		}

		/// <summary>
		/// Eighty-four bytes, 5141 to 5224; index 221 at 5225.
		/// </summary>
		public static string GetString220()
		{
			return StringTable.StringCache[220] ?? StringTable.Decode(220, 5141, 84);
		}

		/// <summary>
		/// Eighty-nine bytes, 5225 to 5313; 5314 comes next.
		/// </summary>
		public static string GetString221()
		{
			return StringTable.StringCache[221] ?? StringTable.Decode(221, 5225, 89);
		}

		/// <summary>
		/// Eighty-six bytes, 5314 to 5399, then index 223 at 5400.
		/// </summary>
		public static string GetString222()
		{
			return StringTable.StringCache[222] ?? StringTable.Decode(222, 5314, 86);
		}

		/// <summary>
		/// Ninety-two bytes, 5400 to 5491; 5492 follows.
		/// </summary>
		public static string GetString223()
		{
			return StringTable.StringCache[223] ?? StringTable.Decode(223, 5400, 92);
		}

		/// <summary>
		/// Thirteen bytes, 5492 to 5504; index 225 at 5505.
		/// </summary>
		public static string GetString224()
		{
			return StringTable.StringCache[224] ?? StringTable.Decode(224, 5492, 13);
		}

		/// <summary>
		/// Sixty-three bytes, 5505 to 5567, then 5568.
		/// </summary>
		public static string GetString225()
		{
			return StringTable.StringCache[225] ?? StringTable.Decode(225, 5505, 63);
		}

		/// <summary>
		/// Eighteen bytes, 5568 to 5585; index 227 at 5586.
		/// </summary>
		public static string GetString226()
		{
			return StringTable.StringCache[226] ?? StringTable.Decode(226, 5568, 18);
		}

		/// <summary>
		/// Thirty-one bytes, 5586 to 5616; 5617 is next.
		/// </summary>
		public static string GetString227()
		{
			return StringTable.StringCache[227] ?? StringTable.Decode(227, 5586, 31);
		}

		/// <summary>
		/// Seven bytes, 5617 to 5623, then index 229 at 5624.
		/// </summary>
		public static string GetString228()
		{
			return StringTable.StringCache[228] ?? StringTable.Decode(228, 5617, 7);
		}

		/// <summary>
		/// Four bytes, 5624 to 5627; 5628 follows.
		/// </summary>
		public static string GetString229()
		{
			return StringTable.StringCache[229] ?? StringTable.Decode(229, 5624, 4);
		}

		/// <summary>
		/// Ten bytes, 5628 to 5637; index 231 at 5638.
		/// </summary>
		public static string GetString230()
		{
			return StringTable.StringCache[230] ?? StringTable.Decode(230, 5628, 10);
		}

		/// <summary>
		/// Ten bytes, 5638 to 5647, then 5648.
		/// </summary>
		public static string GetString231()
		{
			return StringTable.StringCache[231] ?? StringTable.Decode(231, 5638, 10);
		}

		/// <summary>
		/// Thirteen bytes, 5648 to 5660; index 233 at 5661.
		/// </summary>
		public static string GetString232()
		{
			return StringTable.StringCache[232] ?? StringTable.Decode(232, 5648, 13);
		}

		/// <summary>
		/// Fourteen bytes, 5661 to 5674; 5675 comes next.
		/// </summary>
		public static string GetString233()
		{
			return StringTable.StringCache[233] ?? StringTable.Decode(233, 5661, 14);
		}

		/// <summary>
		/// Eight bytes, 5675 to 5682, then index 235 at 5683.
		/// </summary>
		public static string GetString234()
		{
			return StringTable.StringCache[234] ?? StringTable.Decode(234, 5675, 8);
		}

		/// <summary>
		/// Fifteen bytes, 5683 to 5697; 5698 follows.
		/// </summary>
		public static string GetString235()
		{
			return StringTable.StringCache[235] ?? StringTable.Decode(235, 5683, 15);
		}

		/// <summary>
		/// Sixteen bytes, 5698 to 5713; index 237 at 5714.
		/// </summary>
		public static string GetString236()
		{
			return StringTable.StringCache[236] ?? StringTable.Decode(236, 5698, 16);
		}

		/// <summary>
		/// Seventeen bytes, 5714 to 5730, then 5731.
		/// </summary>
		public static string GetString237()
		{
			return StringTable.StringCache[237] ?? StringTable.Decode(237, 5714, 17);
		}

		/// <summary>
		/// Twelve bytes, 5731 to 5742; index 239 at 5743.
		/// </summary>
		public static string GetString238()
		{
			return StringTable.StringCache[238] ?? StringTable.Decode(238, 5731, 12);
		}

		/// <summary>
		/// Two bytes, 5743 and 5744; 5745 is next.
		/// </summary>
		public static string GetString239()
		{
			return StringTable.StringCache[239] ?? StringTable.Decode(239, 5743, 2);
		}

		/// <summary>
		/// Twenty bytes, 5745 to 5764, then index 241 at 5765.
		/// </summary>
		public static string GetString240()
		{
			return StringTable.StringCache[240] ?? StringTable.Decode(240, 5745, 20);
		}

		/// <summary>
		/// Four bytes, 5765 to 5768; 5769 follows.
		/// </summary>
		public static string GetString241()
		{
			return StringTable.StringCache[241] ?? StringTable.Decode(241, 5765, 4);
		}

		/// <summary>
		/// Nine bytes, 5769 to 5777; index 243 at 5778.
		/// </summary>
		public static string GetString242()
		{
			return StringTable.StringCache[242] ?? StringTable.Decode(242, 5769, 9);
		}

		/// <summary>
		/// Four bytes, 5778 to 5781, then 5782.
		/// </summary>
		public static string GetString243()
		{
			return StringTable.StringCache[243] ?? StringTable.Decode(243, 5778, 4);
		}

		/// <summary>
		/// One byte at 5782; index 245 at 5783.
		/// </summary>
		public static string GetString244()
		{
			return StringTable.StringCache[244] ?? StringTable.Decode(244, 5782, 1);
		}

		/// <summary>
		/// Five bytes, 5783 to 5787; 5788 comes next.
		/// </summary>
		public static string GetString245()
		{
			return StringTable.StringCache[245] ?? StringTable.Decode(245, 5783, 5);
		}

		/// <summary>
		/// Four bytes, 5788 to 5791, then index 247 at 5792.
		/// </summary>
		public static string GetString246()
		{
			return StringTable.StringCache[246] ?? StringTable.Decode(246, 5788, 4);
		}

		/// <summary>
		/// Four bytes, 5792 to 5795; 5796 follows.
		/// </summary>
		public static string GetString247()
		{
			return StringTable.StringCache[247] ?? StringTable.Decode(247, 5792, 4);
		}

		/// <summary>
		/// Seven bytes, 5796 to 5802; index 249 at 5803.
		/// </summary>
		public static string GetString248()
		{
			return StringTable.StringCache[248] ?? StringTable.Decode(248, 5796, 7);
		}

		/// <summary>
		/// One hundred three bytes, 5803 to 5905, then 5906.
		/// </summary>
		public static string GetString249()
		{
			return StringTable.StringCache[249] ?? StringTable.Decode(249, 5803, 103);
		}

		/// <summary>
		/// Ninety-three bytes, 5906 to 5998; index 251 at 5999.
		/// </summary>
		public static string GetString250()
		{
			return StringTable.StringCache[250] ?? StringTable.Decode(250, 5906, 93);
		}

		/// <summary>
		/// Sixty-one bytes, 5999 to 6059; 6060 is next.
		/// </summary>
		public static string GetString251()
		{
			return StringTable.StringCache[251] ?? StringTable.Decode(251, 5999, 61);
		}

		/// <summary>
		/// Fifty-five bytes, 6060 to 6114, then index 253 at 6115.
		/// </summary>
		public static string GetString252()
		{
			return StringTable.StringCache[252] ?? StringTable.Decode(252, 6060, 55);
		}

		/// <summary>
		/// Thirty-one bytes, 6115 to 6145; 6146 follows.
		/// </summary>
		public static string GetString253()
		{
			return StringTable.StringCache[253] ?? StringTable.Decode(253, 6115, 31);
		}

		/// <summary>
		/// Seventeen bytes, 6146 to 6162; index 255 at 6163.
		/// </summary>
		public static string GetString254()
		{
			return StringTable.StringCache[254] ?? StringTable.Decode(254, 6146, 17);
		}

		/// <summary>
		/// Sixty-one bytes, 6163 to 6223, then 6224.
		/// </summary>
		public static string GetString255()
		{
			return StringTable.StringCache[255] ?? StringTable.Decode(255, 6163, 61);
		}

		/// <summary>
		/// Seventeen bytes, 6224 to 6240; index 257 at 6241.
		/// </summary>
		public static string GetString256()
		{
			return StringTable.StringCache[256] ?? StringTable.Decode(256, 6224, 17);
		}

		/// <summary>
		/// Nineteen bytes, 6241 to 6259; 6260 comes next.
		/// </summary>
		public static string GetString257()
		{
			return StringTable.StringCache[257] ?? StringTable.Decode(257, 6241, 19);
		}

		/// <summary>
		/// Thirteen bytes, 6260 to 6272, then index 259 at 6273.
		/// </summary>
		public static string GetString258()
		{
			return StringTable.StringCache[258] ?? StringTable.Decode(258, 6260, 13);
		}

		/// <summary>
		/// Fifteen bytes, 6273 to 6287; 6288 follows.
		/// </summary>
		public static string GetString259()
		{
			return StringTable.StringCache[259] ?? StringTable.Decode(259, 6273, 15);
		}

		/// <summary>
		/// Nine bytes, 6288 to 6296; index 261 at 6297.
		/// </summary>
		public static string GetString260()
		{
			return StringTable.StringCache[260] ?? StringTable.Decode(260, 6288, 9);
		}

		/// <summary>
		/// Twenty-seven bytes, 6297 to 6323, then 6324.
		/// </summary>
		public static string GetString261()
		{
			return StringTable.StringCache[261] ?? StringTable.Decode(261, 6297, 27);
		}

		/// <summary>
		/// Six bytes, 6324 to 6329; index 263 at 6330.
		/// </summary>
		public static string GetString262()
		{
			return StringTable.StringCache[262] ?? StringTable.Decode(262, 6324, 6);
		}

		/// <summary>
		/// Fifty-one bytes, 6330 to 6380; 6381 is next.
		/// </summary>
		public static string GetString263()
		{
			return StringTable.StringCache[263] ?? StringTable.Decode(263, 6330, 51);
		}

		/// <summary>
		/// Seven bytes, 6381 to 6387, then index 265 at 6388.
		/// </summary>
		public static string GetString264()
		{
			return StringTable.StringCache[264] ?? StringTable.Decode(264, 6381, 7);
		}

		/// <summary>
		/// One byte at 6388; 6389 follows.
		/// </summary>
		public static string GetString265()
		{
			return StringTable.StringCache[265] ?? StringTable.Decode(265, 6388, 1);
		}

		/// <summary>
		/// One byte at 6389; index 267 at 6390.
		/// </summary>
		public static string GetString266()
		{
			return StringTable.StringCache[266] ?? StringTable.Decode(266, 6389, 1);
		}

		/// <summary>
		/// Thirteen bytes, 6390 to 6402, then 6403.
		/// </summary>
		public static string GetString267()
		{
			return StringTable.StringCache[267] ?? StringTable.Decode(267, 6390, 13);
		}

		/// <summary>
		/// Twenty-six bytes, 6403 to 6428; index 269 at 6429.
		/// </summary>
		public static string GetString268()
		{
			return StringTable.StringCache[268] ?? StringTable.Decode(268, 6403, 26);
		}

		/// <summary>
		/// Five bytes, 6429 to 6433; 6434 comes next.
		/// </summary>
		public static string GetString269()
		{
			return StringTable.StringCache[269] ?? StringTable.Decode(269, 6429, 5);
		}

		/// <summary>
		/// Fifty-three bytes, 6434 to 6486, then index 271 at 6487.
		/// </summary>
		public static string GetString270()
		{
			return StringTable.StringCache[270] ?? StringTable.Decode(270, 6434, 53);
		}

		/// <summary>
		/// Ten bytes, 6487 to 6496; 6497 follows.
		/// </summary>
		public static string GetString271()
		{
			return StringTable.StringCache[271] ?? StringTable.Decode(271, 6487, 10);
		}

		/// <summary>
		/// Four bytes, 6497 to 6500; index 273 at 6501.
		/// </summary>
		public static string GetString272()
		{
			return StringTable.StringCache[272] ?? StringTable.Decode(272, 6497, 4);
		}

		/// <summary>
		/// Eight bytes, 6501 to 6508, then 6509.
		/// </summary>
		public static string GetString273()
		{
			return StringTable.StringCache[273] ?? StringTable.Decode(273, 6501, 8);
		}

		/// <summary>
		/// Fifteen bytes, 6509 to 6523; index 275 at 6524.
		/// </summary>
		public static string GetString274()
		{
			return StringTable.StringCache[274] ?? StringTable.Decode(274, 6509, 15);
		}

		/// <summary>
		/// Fifteen bytes, 6524 to 6538; 6539 is next.
		/// </summary>
		public static string GetString275()
		{
			return StringTable.StringCache[275] ?? StringTable.Decode(275, 6524, 15);
		}

		/// <summary>
		/// Eleven bytes, 6539 to 6549, then index 277 at 6550.
		/// </summary>
		public static string GetString276()
		{
			return StringTable.StringCache[276] ?? StringTable.Decode(276, 6539, 11);
		}

		/// <summary>
		/// Nine bytes, 6550 to 6558; 6559 follows.
		/// </summary>
		public static string GetString277()
		{
			return StringTable.StringCache[277] ?? StringTable.Decode(277, 6550, 9);
		}

		/// <summary>
		/// Eight bytes, 6559 to 6566; index 279 at 6567.
		/// </summary>
		public static string GetString278()
		{
			return StringTable.StringCache[278] ?? StringTable.Decode(278, 6559, 8);
		}

		/// <summary>
		/// Nine bytes, 6567 to 6575, then 6576.
		/// </summary>
		public static string GetString279()
		{
			return StringTable.StringCache[279] ?? StringTable.Decode(279, 6567, 9);
		}

		/// <summary>
		/// Twelve bytes, 6576 to 6587; index 281 at 6588.
		/// </summary>
		public static string GetString280()
		{
			return StringTable.StringCache[280] ?? StringTable.Decode(280, 6576, 12);
		}

		/// <summary>
		/// Fourteen bytes, 6588 to 6601; 6602 comes next.
		/// </summary>
		public static string GetString281()
		{
			return StringTable.StringCache[281] ?? StringTable.Decode(281, 6588, 14);
		}

		/// <summary>
		/// Twenty-two bytes, 6602 to 6623, then index 283 at 6624.
		/// </summary>
		public static string GetString282()
		{
			return StringTable.StringCache[282] ?? StringTable.Decode(282, 6602, 22);
		}

		/// <summary>
		/// Nineteen bytes, 6624 to 6642; 6643 follows.
		/// </summary>
		public static string GetString283()
		{
			return StringTable.StringCache[283] ?? StringTable.Decode(283, 6624, 19);
		}

		/// <summary>
		/// Thirteen bytes, 6643 to 6655; index 285 at 6656.
		/// </summary>
		public static string GetString284()
		{
			return StringTable.StringCache[284] ?? StringTable.Decode(284, 6643, 13);
		}

		/// <summary>
		/// Eight bytes, 6656 to 6663, then 6664.
		/// </summary>
		public static string GetString285()
		{
			return StringTable.StringCache[285] ?? StringTable.Decode(285, 6656, 8);
		}

		/// <summary>
		/// Fifteen bytes, 6664 to 6678; index 287 at 6679.
		/// </summary>
		public static string GetString286()
		{
			return StringTable.StringCache[286] ?? StringTable.Decode(286, 6664, 15);
		}

		/// <summary>
		/// Twelve bytes, 6679 to 6690; 6691 is next.
		/// </summary>
		public static string GetString287()
		{
			return StringTable.StringCache[287] ?? StringTable.Decode(287, 6679, 12);
		}

		/// <summary>
		/// Twenty-five bytes, 6691 to 6715, then index 289 at 6716.
		/// </summary>
		public static string GetString288()
		{
			return StringTable.StringCache[288] ?? StringTable.Decode(288, 6691, 25);
		}

		/// <summary>
		/// Sixteen bytes, 6716 to 6731; 6732 follows.
		/// </summary>
		public static string GetString289()
		{
			return StringTable.StringCache[289] ?? StringTable.Decode(289, 6716, 16);
		}

		/// <summary>
		/// Twenty-two bytes, 6732 to 6753; index 291 at 6754.
		/// </summary>
		public static string GetString290()
		{
			return StringTable.StringCache[290] ?? StringTable.Decode(290, 6732, 22);
		}

		/// <summary>
		/// Sixteen bytes, 6754 to 6769, then 6770.
		/// </summary>
		public static string GetString291()
		{
			return StringTable.StringCache[291] ?? StringTable.Decode(291, 6754, 16);
		}

		/// <summary>
		/// Eleven bytes, 6770 to 6780; index 293 at 6781.
		/// </summary>
		public static string GetString292()
		{
			return StringTable.StringCache[292] ?? StringTable.Decode(292, 6770, 11);
		}

		/// <summary>
		/// Twelve bytes, 6781 to 6792; 6793 comes next.
		/// </summary>
		public static string GetString293()
		{
			return StringTable.StringCache[293] ?? StringTable.Decode(293, 6781, 12);
		}

		/// <summary>
		/// Seventy bytes, 6793 to 6862, then index 295 at 6863.
		/// </summary>
		public static string GetString294()
		{
			return StringTable.StringCache[294] ?? StringTable.Decode(294, 6793, 70);
		}

		/// <summary>
		/// Sixty-four bytes, 6863 to 6926; 6927 follows.
		/// </summary>
		public static string GetString295()
		{
			return StringTable.StringCache[295] ?? StringTable.Decode(295, 6863, 64);
		}

		/// <summary>
		/// Fifty-seven bytes, 6927 to 6983; index 297 at 6984.
		/// </summary>
		public static string GetString296()
		{
			return StringTable.StringCache[296] ?? StringTable.Decode(296, 6927, 57);
		}

		/// <summary>
		/// Thirty-one bytes, 6984 to 7014, then 7015.
		/// </summary>
		public static string GetString297()
		{
			return StringTable.StringCache[297] ?? StringTable.Decode(297, 6984, 31);
		}

		/// <summary>
		/// Twenty-two bytes, 7015 to 7036; index 299 at 7037.
		/// </summary>
		public static string GetString298()
		{
			return StringTable.StringCache[298] ?? StringTable.Decode(298, 7015, 22);
		}

		/// <summary>
		/// Ten bytes, 7037 to 7046; 7047 is next.
		/// </summary>
		public static string GetString299()
		{
			return StringTable.StringCache[299] ?? StringTable.Decode(299, 7037, 10);
		}

		/// <summary>
		/// Three bytes, 7047 to 7049, then index 301 at 7050.
		/// </summary>
		public static string GetString300()
		{
			return StringTable.StringCache[300] ?? StringTable.Decode(300, 7047, 3);
		}

		/// <summary>
		/// Three bytes, 7050 to 7052; 7053 follows.
		/// </summary>
		public static string GetString301()
		{
			return StringTable.StringCache[301] ?? StringTable.Decode(301, 7050, 3);
		}

		/// <summary>
		/// Eighteen bytes, 7053 to 7070; index 303 at 7071.
		/// </summary>
		public static string GetString302()
		{
			return StringTable.StringCache[302] ?? StringTable.Decode(302, 7053, 18);
		}

		/// <summary>
		/// Eighteen bytes, 7071 to 7088, then 7089.
		/// </summary>
		public static string GetString303()
		{
			return StringTable.StringCache[303] ?? StringTable.Decode(303, 7071, 18);
		}

		/// <summary>
		/// Nineteen bytes, 7089 to 7107; index 305 at 7108.
		/// </summary>
		public static string GetString304()
		{
			return StringTable.StringCache[304] ?? StringTable.Decode(304, 7089, 19);
		}

		/// <summary>
		/// Twenty-one bytes, 7108 to 7128; 7129 comes next.
		/// </summary>
		public static string GetString305()
		{
			return StringTable.StringCache[305] ?? StringTable.Decode(305, 7108, 21);
		}

		/// <summary>
		/// Twenty-one bytes, 7129 to 7149, then index 307 at 7150.
		/// </summary>
		public static string GetString306()
		{
			return StringTable.StringCache[306] ?? StringTable.Decode(306, 7129, 21);
		}

		/// <summary>
		/// Ten bytes, 7150 to 7159; 7160 follows.
		/// </summary>
		public static string GetString307()
		{
			return StringTable.StringCache[307] ?? StringTable.Decode(307, 7150, 10);
		}

		/// <summary>
		/// Twelve bytes, 7160 to 7171; index 309 at 7172.
		/// </summary>
		public static string GetString308()
		{
			return StringTable.StringCache[308] ?? StringTable.Decode(308, 7160, 12);
		}

		/// <summary>
		/// Eighteen bytes, 7172 to 7189, then 7190.
		/// </summary>
		public static string GetString309()
		{
			return StringTable.StringCache[309] ?? StringTable.Decode(309, 7172, 18);
		}

		/// <summary>
		/// Twenty-two bytes, 7190 to 7211; index 311 at 7212.
		/// </summary>
		public static string GetString310()
		{
			return StringTable.StringCache[310] ?? StringTable.Decode(310, 7190, 22);
		}

		/// <summary>
		/// Twenty-four bytes, 7212 to 7235; 7236 is next.
		/// </summary>
		public static string GetString311()
		{
			return StringTable.StringCache[311] ?? StringTable.Decode(311, 7212, 24);
		}

		/// <summary>
		/// Thirty-nine bytes, 7236 to 7274, then index 313 at 7275.
		/// </summary>
		public static string GetString312()
		{
			return StringTable.StringCache[312] ?? StringTable.Decode(312, 7236, 39);
		}

		/// <summary>
		/// Ten bytes, 7275 to 7284; 7285 follows.
		/// </summary>
		public static string GetString313()
		{
			return StringTable.StringCache[313] ?? StringTable.Decode(313, 7275, 10);
		}

		/// <summary>
		/// Fifteen bytes, 7285 to 7299; index 315 at 7300.
		/// </summary>
		public static string GetString314()
		{
			return StringTable.StringCache[314] ?? StringTable.Decode(314, 7285, 15);
		}

		/// <summary>
		/// Ten bytes, 7300 to 7309, then 7310.
		/// </summary>
		public static string GetString315()
		{
			return StringTable.StringCache[315] ?? StringTable.Decode(315, 7300, 10);
		}

		/// <summary>
		/// Fourteen bytes, 7310 to 7323; index 317 at 7324.
		/// </summary>
		public static string GetString316()
		{
			return StringTable.StringCache[316] ?? StringTable.Decode(316, 7310, 14);
		}

		/// <summary>
		/// Thirteen bytes, 7324 to 7336; 7337 comes next.
		/// </summary>
		public static string GetString317()
		{
			return StringTable.StringCache[317] ?? StringTable.Decode(317, 7324, 13);
		}

		/// <summary>
		/// Twenty bytes, 7337 to 7356, then index 319 at 7357.
		/// </summary>
		public static string GetString318()
		{
			return StringTable.StringCache[318] ?? StringTable.Decode(318, 7337, 20);
		}

		/// <summary>
		/// Fifteen bytes, 7357 to 7371; 7372 follows.
		/// </summary>
		public static string GetString319()
		{
			return StringTable.StringCache[319] ?? StringTable.Decode(319, 7357, 15);
		}

		/// <summary>
		/// Ten bytes, 7372 to 7381; index 321 at 7382.
		/// </summary>
		public static string GetString320()
		{
			return StringTable.StringCache[320] ?? StringTable.Decode(320, 7372, 10);
		}

		/// <summary>
		/// Forty-six bytes, 7382 to 7427, then 7428.
		/// </summary>
		public static string GetString321()
		{
			return StringTable.StringCache[321] ?? StringTable.Decode(321, 7382, 46);
		}

		/// <summary>
		/// Twelve bytes, 7428 to 7439; index 323 at 7440.
		/// </summary>
		public static string GetString322()
		{
			return StringTable.StringCache[322] ?? StringTable.Decode(322, 7428, 12);
		}

		/// <summary>
		/// Nine bytes, 7440 to 7448; 7449 is next.
		/// </summary>
		public static string GetString323()
		{
			return StringTable.StringCache[323] ?? StringTable.Decode(323, 7440, 9);
		}

		/// <summary>
		/// Twenty bytes, 7449 to 7468, then index 325 at 7469.
		/// </summary>
		public static string GetString324()
		{
			return StringTable.StringCache[324] ?? StringTable.Decode(324, 7449, 20);
		}

		/// <summary>
		/// Twenty-seven bytes, 7469 to 7495; 7496 follows.
		/// </summary>
		public static string GetString325()
		{
			return StringTable.StringCache[325] ?? StringTable.Decode(325, 7469, 27);
		}

		/// <summary>
		/// Fourteen bytes, 7496 to 7509; index 327 at 7510.
		/// </summary>
		public static string GetString326()
		{
			return StringTable.StringCache[326] ?? StringTable.Decode(326, 7496, 14);
		}

		/// <summary>
		/// Thirty bytes, 7510 to 7539, then 7540.
		/// </summary>
		public static string GetString327()
		{
			return StringTable.StringCache[327] ?? StringTable.Decode(327, 7510, 30);
		}

		/// <summary>
		/// Nine bytes, 7540 to 7548; index 329 at 7549.
		/// </summary>
		public static string GetString328()
		{
			return StringTable.StringCache[328] ?? StringTable.Decode(328, 7540, 9);
		}

		/// <summary>
		/// Thirteen bytes, 7549 to 7561; 7562 comes next.
		/// </summary>
		public static string GetString329()
		{
			return StringTable.StringCache[329] ?? StringTable.Decode(329, 7549, 13);
		}

		/// <summary>
		/// Six bytes, 7562 to 7567, then index 331 at 7568.
		/// </summary>
		public static string GetString330()
		{
			return StringTable.StringCache[330] ?? StringTable.Decode(330, 7562, 6);
		}

		/// <summary>
		/// Ten bytes, 7568 to 7577; 7578 follows.
		/// </summary>
		public static string GetString331()
		{
			return StringTable.StringCache[331] ?? StringTable.Decode(331, 7568, 10);
		}

		/// <summary>
		/// Eight bytes, 7578 to 7585; index 333 at 7586.
		/// </summary>
		public static string GetString332()
		{
			return StringTable.StringCache[332] ?? StringTable.Decode(332, 7578, 8);
		}

		/// <summary>
		/// Twelve bytes, 7586 to 7597, then 7598.
		/// </summary>
		public static string GetString333()
		{
			return StringTable.StringCache[333] ?? StringTable.Decode(333, 7586, 12);
		}

		/// <summary>
		/// Fourteen bytes, 7598 to 7611; index 335 at 7612.
		/// </summary>
		public static string GetString334()
		{
			return StringTable.StringCache[334] ?? StringTable.Decode(334, 7598, 14);
		}

		/// <summary>
		/// Seventeen bytes, 7612 to 7628; 7629 is next.
		/// </summary>
		public static string GetString335()
		{
			return StringTable.StringCache[335] ?? StringTable.Decode(335, 7612, 17);
		}

		/// <summary>
		/// Seven bytes, 7629 to 7635, then index 337 at 7636.
		/// </summary>
		public static string GetString336()
		{
			return StringTable.StringCache[336] ?? StringTable.Decode(336, 7629, 7);
		}

		/// <summary>
		/// Eleven bytes, 7636 to 7646; 7647 follows.
		/// </summary>
		public static string GetString337()
		{
			return StringTable.StringCache[337] ?? StringTable.Decode(337, 7636, 11);
		}

		/// <summary>
		/// Eight bytes, 7647 to 7654; index 339 at 7655.
		/// </summary>
		public static string GetString338()
		{
			return StringTable.StringCache[338] ?? StringTable.Decode(338, 7647, 8);
		}

		/// <summary>
		/// Seventeen bytes, 7655 to 7671, then 7672.
		/// </summary>
		public static string GetString339()
		{
			return StringTable.StringCache[339] ?? StringTable.Decode(339, 7655, 17);
		}

		/// <summary>
		/// Thirteen bytes, 7672 to 7684; index 341 at 7685.
		/// </summary>
		public static string GetString340()
		{
			return StringTable.StringCache[340] ?? StringTable.Decode(340, 7672, 13);
		}

		/// <summary>
		/// Fourteen bytes, 7685 to 7698; 7699 comes next.
		/// </summary>
		public static string GetString341()
		{
			return StringTable.StringCache[341] ?? StringTable.Decode(341, 7685, 14);
		}

		/// <summary>
		/// Twelve bytes, 7699 to 7710, then index 343 at 7711.
		/// </summary>
		public static string GetString342()
		{
			return StringTable.StringCache[342] ?? StringTable.Decode(342, 7699, 12);
		}

		/// <summary>
		/// Fourteen bytes, 7711 to 7724; 7725 follows.
		/// </summary>
		public static string GetString343()
		{
			return StringTable.StringCache[343] ?? StringTable.Decode(343, 7711, 14);
		}

		/// <summary>
		/// Fifteen bytes, 7725 to 7739; index 345 at 7740.
		/// </summary>
		public static string GetString344()
		{
			return StringTable.StringCache[344] ?? StringTable.Decode(344, 7725, 15);
		}

		/// <summary>
		/// Eleven bytes, 7740 to 7750, then 7751.
		/// </summary>
		public static string GetString345()
		{
			return StringTable.StringCache[345] ?? StringTable.Decode(345, 7740, 11);
		}

		/// <summary>
		/// Seventeen bytes, 7751 to 7767; index 347 at 7768.
		/// </summary>
		public static string GetString346()
		{
			return StringTable.StringCache[346] ?? StringTable.Decode(346, 7751, 17);
		}

		/// <summary>
		/// Sixteen bytes, 7768 to 7783; 7784 is next.
		/// </summary>
		public static string GetString347()
		{
			return StringTable.StringCache[347] ?? StringTable.Decode(347, 7768, 16);
		}

		/// <summary>
		/// Fourteen bytes, 7784 to 7797, then index 349 at 7798.
		/// </summary>
		public static string GetString348()
		{
			return StringTable.StringCache[348] ?? StringTable.Decode(348, 7784, 14);
		}

		/// <summary>
		/// Five bytes, 7798 to 7802; 7803 follows.
		/// </summary>
		public static string GetString349()
		{
			return StringTable.StringCache[349] ?? StringTable.Decode(349, 7798, 5);
		}

		/// <summary>
		/// Eleven bytes, 7803 to 7813; index 351 at 7814.
		/// </summary>
		public static string GetString350()
		{
			return StringTable.StringCache[350] ?? StringTable.Decode(350, 7803, 11);
		}

		/// <summary>
		/// Fourteen bytes, 7814 to 7827, then 7828.
		/// </summary>
		public static string GetString351()
		{
			return StringTable.StringCache[351] ?? StringTable.Decode(351, 7814, 14);
		}

		/// <summary>
		/// Ten bytes, 7828 to 7837; index 353 at 7838.
		/// </summary>
		public static string GetString352()
		{
			return StringTable.StringCache[352] ?? StringTable.Decode(352, 7828, 10);
		}

		/// <summary>
		/// Sixteen bytes, 7838 to 7853; 7854 comes next.
		/// </summary>
		public static string GetString353()
		{
			return StringTable.StringCache[353] ?? StringTable.Decode(353, 7838, 16);
		}

		/// <summary>
		/// Eighteen bytes, 7854 to 7871, then index 355 at 7872.
		/// </summary>
		public static string GetString354()
		{
			return StringTable.StringCache[354] ?? StringTable.Decode(354, 7854, 18);
		}

		/// <summary>
		/// Sixteen bytes, 7872 to 7887; 7888 follows.
		/// </summary>
		public static string GetString355()
		{
			return StringTable.StringCache[355] ?? StringTable.Decode(355, 7872, 16);
		}

		/// <summary>
		/// Nineteen bytes, 7888 to 7906; index 357 at 7907.
		/// </summary>
		public static string GetString356()
		{
			return StringTable.StringCache[356] ?? StringTable.Decode(356, 7888, 19);
		}

		/// <summary>
		/// Fifty bytes, 7907 to 7956, then 7957.
		/// </summary>
		public static string GetString357()
		{
			return StringTable.StringCache[357] ?? StringTable.Decode(357, 7907, 50);
		}

		/// <summary>
		/// Twelve bytes, 7957 to 7968; index 359 at 7969.
		/// </summary>
		public static string GetString358()
		{
			return StringTable.StringCache[358] ?? StringTable.Decode(358, 7957, 12);
		}

		/// <summary>
		/// Fourteen bytes, 7969 to 7982; 7983 is next.
		/// </summary>
		public static string GetString359()
		{
			return StringTable.StringCache[359] ?? StringTable.Decode(359, 7969, 14);
		}

		/// <summary>
		/// Nineteen bytes, 7983 to 8001, then index 361 at 8002.
		/// </summary>
		public static string GetString360()
		{
			return StringTable.StringCache[360] ?? StringTable.Decode(360, 7983, 19);
		}

		/// <summary>
		/// Twenty-three bytes, 8002 to 8024; 8025 follows.
		/// </summary>
		public static string GetString361()
		{
			return StringTable.StringCache[361] ?? StringTable.Decode(361, 8002, 23);
		}

		/// <summary>
		/// Sixteen bytes, 8025 to 8040; index 363 at 8041.
		/// </summary>
		public static string GetString362()
		{
			return StringTable.StringCache[362] ?? StringTable.Decode(362, 8025, 16);
		}

		/// <summary>
		/// Six bytes, 8041 to 8046, then 8047.
		/// </summary>
		public static string GetString363()
		{
			return StringTable.StringCache[363] ?? StringTable.Decode(363, 8041, 6);
		}

		/// <summary>
		/// Four bytes, 8047 to 8050; index 365 at 8051.
		/// </summary>
		public static string GetString364()
		{
			return StringTable.StringCache[364] ?? StringTable.Decode(364, 8047, 4);
		}

		/// <summary>
		/// Sixty-three bytes, 8051 to 8113; 8114 comes next.
		/// </summary>
		public static string GetString365()
		{
			return StringTable.StringCache[365] ?? StringTable.Decode(365, 8051, 63);
		}

		/// <summary>
		/// Six bytes, 8114 to 8119, then index 367 at 8120.
		/// </summary>
		public static string GetString366()
		{
			return StringTable.StringCache[366] ?? StringTable.Decode(366, 8114, 6);
		}

		/// <summary>
		/// Twenty-one bytes, 8120 to 8140; 8141 follows.
		/// </summary>
		public static string GetString367()
		{
			return StringTable.StringCache[367] ?? StringTable.Decode(367, 8120, 21);
		}

		/// <summary>
		/// Thirty-four bytes, 8141 to 8174; index 369 at 8175.
		/// </summary>
		public static string GetString368()
		{
			return StringTable.StringCache[368] ?? StringTable.Decode(368, 8141, 34);
		}

		/// <summary>
		/// Fifteen bytes, 8175 to 8189, then 8190.
		/// </summary>
		public static string GetString369()
		{
			return StringTable.StringCache[369] ?? StringTable.Decode(369, 8175, 15);
		}

		/// <summary>
		/// Seven bytes, 8190 to 8196; index 371 at 8197.
		/// </summary>
		public static string GetString370()
		{
			return StringTable.StringCache[370] ?? StringTable.Decode(370, 8190, 7);
		}

		/// <summary>
		/// Six bytes, 8197 to 8202; 8203 is next.
		/// </summary>
		public static string GetString371()
		{
			return StringTable.StringCache[371] ?? StringTable.Decode(371, 8197, 6);
		}

		/// <summary>
		/// Seven bytes, 8203 to 8209, then index 373 at 8210.
		/// </summary>
		public static string GetString372()
		{
			return StringTable.StringCache[372] ?? StringTable.Decode(372, 8203, 7);
		}

		/// <summary>
		/// Twelve bytes, 8210 to 8221; 8222 follows.
		/// </summary>
		public static string GetString373()
		{
			return StringTable.StringCache[373] ?? StringTable.Decode(373, 8210, 12);
		}

		/// <summary>
		/// Six bytes, 8222 to 8227; index 375 at 8228.
		/// </summary>
		public static string GetString374()
		{
			return StringTable.StringCache[374] ?? StringTable.Decode(374, 8222, 6);
		}

		/// <summary>
		/// Two bytes, 8228 and 8229, then 8230.
		/// </summary>
		public static string GetString375()
		{
			return StringTable.StringCache[375] ?? StringTable.Decode(375, 8228, 2);
		}

		/// <summary>
		/// Twenty-seven bytes, 8230 to 8256; index 377 at 8257.
		/// </summary>
		public static string GetString376()
		{
			return StringTable.StringCache[376] ?? StringTable.Decode(376, 8230, 27);
		}

		/// <summary>
		/// Seventy-eight bytes, 8257 to 8334; 8335 comes next.
		/// </summary>
		public static string GetString377()
		{
			return StringTable.StringCache[377] ?? StringTable.Decode(377, 8257, 78);
		}

		/// <summary>
		/// Fourteen bytes, 8335 to 8348, then index 379 at 8349.
		/// </summary>
		public static string GetString378()
		{
			return StringTable.StringCache[378] ?? StringTable.Decode(378, 8335, 14);
		}

		/// <summary>
		/// Sixteen bytes, 8349 to 8364; 8365 follows.
		/// </summary>
		public static string GetString379()
		{
			return StringTable.StringCache[379] ?? StringTable.Decode(379, 8349, 16);
		}

		/// <summary>
		/// Thirty-nine bytes, 8365 to 8403; index 381 at 8404.
		/// </summary>
		public static string GetString380()
		{
			return StringTable.StringCache[380] ?? StringTable.Decode(380, 8365, 39);
		}

		/// <summary>
		/// Fifteen bytes, 8404 to 8418, then 8419.
		/// </summary>
		public static string GetString381()
		{
			return StringTable.StringCache[381] ?? StringTable.Decode(381, 8404, 15);
		}

		/// <summary>
		/// Thirteen bytes, 8419 to 8431; index 383 at 8432.
		/// </summary>
		public static string GetString382()
		{
			return StringTable.StringCache[382] ?? StringTable.Decode(382, 8419, 13);
		}

		/// <summary>
		/// Seventy-two bytes, 8432 to 8503; 8504 is next.
		/// </summary>
		public static string GetString383()
		{
			return StringTable.StringCache[383] ?? StringTable.Decode(383, 8432, 72);
		}

		/// <summary>
		/// One hundred eighteen bytes, 8504 to 8621, then index 385 at 8622.
		/// </summary>
		public static string GetString384()
		{
			return StringTable.StringCache[384] ?? StringTable.Decode(384, 8504, 118);
		}

		/// <summary>
		/// Twelve bytes, 8622 to 8633; 8634 follows.
		/// </summary>
		public static string GetString385()
		{
			return StringTable.StringCache[385] ?? StringTable.Decode(385, 8622, 12);
		}

		/// <summary>
		/// Sixty-four bytes, 8634 to 8697; index 387 at 8698.
		/// </summary>
		public static string GetString386()
		{
			return StringTable.StringCache[386] ?? StringTable.Decode(386, 8634, 64);
		}

		/// <summary>
		/// Seventy-three bytes, 8698 to 8770, then 8771.
		/// </summary>
		public static string GetString387()
		{
			return StringTable.StringCache[387] ?? StringTable.Decode(387, 8698, 73);
		}

		/// <summary>
		/// Forty-three bytes, 8771 to 8813; index 389 at 8814.
		/// </summary>
		public static string GetString388()
		{
			return StringTable.StringCache[388] ?? StringTable.Decode(388, 8771, 43);
		}

		/// <summary>
		/// One hundred twenty-seven bytes, 8814 to 8940, the longest span after indexes 69 and 413;
		/// 8941 comes next.
		/// </summary>
		public static string GetString389()
		{
			return StringTable.StringCache[389] ?? StringTable.Decode(389, 8814, 127);
		}

		/// <summary>
		/// Sixty bytes, 8941 to 9000, then index 391 at 9001.
		/// </summary>
		public static string GetString390()
		{
			return StringTable.StringCache[390] ?? StringTable.Decode(390, 8941, 60);
		}

		/// <summary>
		/// Forty-six bytes, 9001 to 9046; 9047 follows.
		/// </summary>
		public static string GetString391()
		{
			return StringTable.StringCache[391] ?? StringTable.Decode(391, 9001, 46);
		}

		/// <summary>
		/// Twelve bytes, 9047 to 9058; index 393 at 9059.
		/// </summary>
		public static string GetString392()
		{
			return StringTable.StringCache[392] ?? StringTable.Decode(392, 9047, 12);
		}

		/// <summary>
		/// Twenty-one bytes, 9059 to 9079, then 9080.
		/// </summary>
		public static string GetString393()
		{
			return StringTable.StringCache[393] ?? StringTable.Decode(393, 9059, 21);
		}

		/// <summary>
		/// Forty-six bytes, 9080 to 9125; index 395 at 9126.
		/// </summary>
		public static string GetString394()
		{
			return StringTable.StringCache[394] ?? StringTable.Decode(394, 9080, 46);
		}

		/// <summary>
		/// Sixteen bytes, 9126 to 9141; 9142 is next.
		/// </summary>
		public static string GetString395()
		{
			return StringTable.StringCache[395] ?? StringTable.Decode(395, 9126, 16);
		}

		/// <summary>
		/// Five bytes, 9142 to 9146, then index 397 at 9147.
		/// </summary>
		public static string GetString396()
		{
			return StringTable.StringCache[396] ?? StringTable.Decode(396, 9142, 5);
		}

		/// <summary>
		/// Four bytes, 9147 to 9150; 9151 follows.
		/// </summary>
		public static string GetString397()
		{
			return StringTable.StringCache[397] ?? StringTable.Decode(397, 9147, 4);
		}

		/// <summary>
		/// Fifty-seven bytes, 9151 to 9207; index 399 at 9208.
		/// </summary>
		public static string GetString398()
		{
			return StringTable.StringCache[398] ?? StringTable.Decode(398, 9151, 57);
		}

		/// <summary>
		/// Sixteen bytes, 9208 to 9223, then 9224.
		/// </summary>
		public static string GetString399()
		{
			return StringTable.StringCache[399] ?? StringTable.Decode(399, 9208, 16);
		}

		/// <summary>
		/// Twenty-six bytes, 9224 to 9249; index 401 at 9250.
		/// </summary>
		public static string GetString400()
		{
			return StringTable.StringCache[400] ?? StringTable.Decode(400, 9224, 26);
		}

		/// <summary>
		/// Thirteen bytes, 9250 to 9262; 9263 comes next.
		/// </summary>
		public static string GetString401()
		{
			return StringTable.StringCache[401] ?? StringTable.Decode(401, 9250, 13);
		}

		/// <summary>
		/// Nineteen bytes, 9263 to 9281, then index 403 at 9282.
		/// </summary>
		public static string GetString402()
		{
			return StringTable.StringCache[402] ?? StringTable.Decode(402, 9263, 19);
		}

		/// <summary>
		/// Eight bytes, 9282 to 9289; 9290 follows.
		/// </summary>
		public static string GetString403()
		{
			return StringTable.StringCache[403] ?? StringTable.Decode(403, 9282, 8);
		}

		/// <summary>
		/// Six bytes, 9290 to 9295; index 405 at 9296.
		/// </summary>
		public static string GetString404()
		{
			return StringTable.StringCache[404] ?? StringTable.Decode(404, 9290, 6);
		}

		/// <summary>
		/// Ten bytes, 9296 to 9305, then 9306.
		/// </summary>
		public static string GetString405()
		{
			return StringTable.StringCache[405] ?? StringTable.Decode(405, 9296, 10);
		}

		/// <summary>
		/// Eight bytes, 9306 to 9313; index 407 at 9314.
		/// </summary>
		public static string GetString406()
		{
			return StringTable.StringCache[406] ?? StringTable.Decode(406, 9306, 8);
		}

		/// <summary>
		/// Sixty-two bytes, 9314 to 9375; 9376 is next.
		/// </summary>
		public static string GetString407()
		{
			return StringTable.StringCache[407] ?? StringTable.Decode(407, 9314, 62);
		}

		/// <summary>
		/// Five bytes, 9376 to 9380, then index 409 at 9381.
		/// </summary>
		public static string GetString408()
		{
			return StringTable.StringCache[408] ?? StringTable.Decode(408, 9376, 5);
		}

		/// <summary>
		/// Twenty-four bytes, 9381 to 9404; 9405 follows.
		/// </summary>
		public static string GetString409()
		{
			return StringTable.StringCache[409] ?? StringTable.Decode(409, 9381, 24);
		}

		/// <summary>
		/// Eighteen bytes, 9405 to 9422; index 411 at 9423.
		/// </summary>
		public static string GetString410()
		{
			return StringTable.StringCache[410] ?? StringTable.Decode(410, 9405, 18);
		}

		/// <summary>
		/// Six bytes, 9423 to 9428, then 9429.
		/// </summary>
		public static string GetString411()
		{
			return StringTable.StringCache[411] ?? StringTable.Decode(411, 9423, 6);
		}

		/// <summary>
		/// Fifty bytes, 9429 to 9478; index 413 at 9479.
		/// </summary>
		public static string GetString412()
		{
			return StringTable.StringCache[412] ?? StringTable.Decode(412, 9429, 50);
		}

		/// <summary>
		/// One hundred thirty-nine bytes, 9479 to 9617, second only to index 69; 9618 comes next.
		/// </summary>
		public static string GetString413()
		{
			return StringTable.StringCache[413] ?? StringTable.Decode(413, 9479, 139);
		}

		/// <summary>
		/// Fifty-nine bytes, 9618 to 9676, then index 415 at 9677.
		/// </summary>
		public static string GetString414()
		{
			return StringTable.StringCache[414] ?? StringTable.Decode(414, 9618, 59);
		}

		/// <summary>
		/// Four bytes, 9677 to 9680; 9681 follows.
		/// </summary>
		public static string GetString415()
		{
			return StringTable.StringCache[415] ?? StringTable.Decode(415, 9677, 4);
		}

		/// <summary>
		/// Seven bytes, 9681 to 9687; index 417 at 9688.
		/// </summary>
		public static string GetString416()
		{
			return StringTable.StringCache[416] ?? StringTable.Decode(416, 9681, 7);
		}

		/// <summary>
		/// Forty-one bytes, 9688 to 9728, then 9729.
		/// </summary>
		public static string GetString417()
		{
			return StringTable.StringCache[417] ?? StringTable.Decode(417, 9688, 41);
		}

		/// <summary>
		/// Eight bytes, 9729 to 9736; index 419 at 9737.
		/// </summary>
		public static string GetString418()
		{
			return StringTable.StringCache[418] ?? StringTable.Decode(418, 9729, 8);
		}

		/// <summary>
		/// Thirty-five bytes, 9737 to 9771; 9772 is next.
		/// </summary>
		public static string GetString419()
		{
			return StringTable.StringCache[419] ?? StringTable.Decode(419, 9737, 35);
		}

		/// <summary>
		/// Seventy-six bytes, 9772 to 9847, then index 421 at 9848.
		/// </summary>
		public static string GetString420()
		{
			return StringTable.StringCache[420] ?? StringTable.Decode(420, 9772, 76);
		}

		/// <summary>
		/// Six bytes, 9848 to 9853; 9854 follows.
		/// </summary>
		public static string GetString421()
		{
			return StringTable.StringCache[421] ?? StringTable.Decode(421, 9848, 6);
		}

		/// <summary>
		/// Thirty-four bytes, 9854 to 9887; index 423 at 9888.
		/// </summary>
		public static string GetString422()
		{
			return StringTable.StringCache[422] ?? StringTable.Decode(422, 9854, 34);
		}

		/// <summary>
		/// One byte at 9888, then 9889.
		/// </summary>
		public static string GetString423()
		{
			return StringTable.StringCache[423] ?? StringTable.Decode(423, 9888, 1);
		}

		/// <summary>
		/// Thirty-four bytes, 9889 to 9922; index 425 at 9923.
		/// </summary>
		public static string GetString424()
		{
			return StringTable.StringCache[424] ?? StringTable.Decode(424, 9889, 34);
		}

		/// <summary>
		/// Fifty-three bytes, 9923 to 9975; 9976 comes next.
		/// </summary>
		public static string GetString425()
		{
			return StringTable.StringCache[425] ?? StringTable.Decode(425, 9923, 53);
		}

		/// <summary>
		/// Eighteen bytes, 9976 to 9993, then index 427 at 9994.
		/// </summary>
		public static string GetString426()
		{
			return StringTable.StringCache[426] ?? StringTable.Decode(426, 9976, 18);
		}

		/// <summary>
		/// Seventy-eight bytes, 9994 to 10071; 10072 follows.
		/// </summary>
		public static string GetString427()
		{
			return StringTable.StringCache[427] ?? StringTable.Decode(427, 9994, 78);
		}

		/// <summary>
		/// Fourteen bytes, 10072 to 10085; index 429 at 10086.
		/// </summary>
		public static string GetString428()
		{
			return StringTable.StringCache[428] ?? StringTable.Decode(428, 10072, 14);
		}

		/// <summary>
		/// Thirty-eight bytes, 10086 to 10123, then 10124.
		/// </summary>
		public static string GetString429()
		{
			return StringTable.StringCache[429] ?? StringTable.Decode(429, 10086, 38);
		}

		/// <summary>
		/// Nineteen bytes, 10124 to 10142; index 431 at 10143.
		/// </summary>
		public static string GetString430()
		{
			return StringTable.StringCache[430] ?? StringTable.Decode(430, 10124, 19);
		}

		/// <summary>
		/// Thirty-two bytes, 10143 to 10174; 10175 is next.
		/// </summary>
		public static string GetString431()
		{
			return StringTable.StringCache[431] ?? StringTable.Decode(431, 10143, 32);
		}

		/// <summary>
		/// Eleven bytes, 10175 to 10185, then index 433 at 10186.
		/// </summary>
		public static string GetString432()
		{
			return StringTable.StringCache[432] ?? StringTable.Decode(432, 10175, 11);
		}

		/// <summary>
		/// Sixteen bytes, 10186 to 10201; 10202 follows.
		/// </summary>
		public static string GetString433()
		{
			return StringTable.StringCache[433] ?? StringTable.Decode(433, 10186, 16);
		}

		/// <summary>
		/// Fifteen bytes, 10202 to 10216; index 435 at 10217.
		/// </summary>
		public static string GetString434()
		{
			return StringTable.StringCache[434] ?? StringTable.Decode(434, 10202, 15);
		}

		/// <summary>
		/// Twenty-three bytes, 10217 to 10239, then 10240.
		/// </summary>
		public static string GetString435()
		{
			return StringTable.StringCache[435] ?? StringTable.Decode(435, 10217, 23);
		}

		/// <summary>
		/// Fifteen bytes, 10240 to 10254; index 437 at 10255.
		/// </summary>
		public static string GetString436()
		{
			return StringTable.StringCache[436] ?? StringTable.Decode(436, 10240, 15);
		}

		/// <summary>
		/// Thirteen bytes, 10255 to 10267; 10268 comes next.
		/// </summary>
		public static string GetString437()
		{
			return StringTable.StringCache[437] ?? StringTable.Decode(437, 10255, 13);
		}

		/// <summary>
		/// Seven bytes, 10268 to 10274, then the last getter at 10275.
		/// </summary>
		public static string GetString438()
		{
			return StringTable.StringCache[438] ?? StringTable.Decode(438, 10268, 7);
		}

		/// <summary>
		/// The final span, 10275 to 10287, so the table must hold at least 10288 bytes. A getter
		/// added after this one would start at 10288, and its cache slot would need StringCache to
		/// grow past 440.
		/// </summary>
		public static string GetString439()
		{
			return StringTable.StringCache[439] ?? StringTable.Decode(439, 10275, 13);
		}

		/// <summary>
		/// Runs once, before the first access to EncodedBytes or StringCache, so no getter can see
		/// the bytes before the XOR loop below has finished. An exception here would leave the type
		/// unusable for the rest of the process.
		/// </summary>
		static StringTable()
		{
			// 440 slots, one for each index 0 through 439 that the getters pass. All start null,
			// which is what tells a getter that its slot has not been decoded yet.
			StringTable.StringCache = new string[440];
			// Getter offsets assume the order and count of these bytes exactly. Inserting or
			// removing a byte shifts every later span and also changes the position each following
			// byte is XORed with.
			StringTable.EncodedBytes = new byte[]
			{
				209, 208, 136, 222, 193, 232, 222, 194, 215, 211,
				128, 156, 134, 220, 148, 216, 150, 155, 219, 204,
				205, 203, 211, 208, 246, 210, 196, 208, 150, 138,
				148, 206, 187, 246, 168, 244, 243, 224, 254, 233,
				231, 241, 173, 226, 231, 245, 224, 247, 249, 182,
				240, 252, 255, 251, 238, 254, 191, 231, 249, 229,
				250, 242, 230, 246, 199, 152, 133, 136, 130, 131,
				207, 175, 219, 160, 211, 165, 212, 149, 135, 200,
				155, 150, 151, 140, 144, 139, 220, 63, 69, 211,
				139, 193, 139, 215, 134, 144, 171, 175, 177, 248,
				238, 189, 169, 172, 166, 186, 175, 170, 189, 247,
				185, 229, 170, 190, 182, 189, 183, 177, 187, 236,
				242, 163, 181, 191, 178, 190, 186, 178, 81, 27,
				85, 9, 64, 64, 88, 13, 81, 70, 78, 85,
				81, 70, 86, 75, 121, 90, 84, 85, 87, 81,
				91, 106, 83, 93, 68, 66, 22, 67, 92, 80,
				42, 105, 97, 101, 98, 116, 60, 112, 34, 108,
				114, 101, 99, 117, 119, 37, 124, 105, 119, 116,
				62, 107, 116, 120, 50, 103, 113, 115, 122, 114,
				37, 53, 5, 25, 12, 12, 28, 79, 10, 31,
				13, 14, 64, 21, 14, 2, 68, 17, 27, 25,
				20, 28, 31, 28, 31, 24, 28, 7, 24, 16,
				5, 90, 6, 16, 43, 47, 49, 32, 61, 98,
				35, 57, 42, 38, 50, 50, 52, 36, 105, 41,
				51, 53, 61, 42, 12, 48, 41, 51, 54, 115,
				43, 97, 43, 31, 28, 111, 199, 198, 230, 198,
				218, 143, 223, 200, 204, 215, 128, 216, 195, 211,
				223, 149, 199, 155, 213, 208, 208, 196, 140, 192,
				146, 219, 144, 202, 135, 141, 132, 133, 247, 240,
				184, 244, 174, 235, 172, 246, 179, 254, 160, 233,
				244, 228, 169, 230, 251, 235, 236, 240, 241, 241,
				238, 254, 191, 255, 249, 255, 243, 186, 165, 252,
				153, 198, 155, 140, 128, 155, 133, 158, 207, 145,
				133, 128, 130, 158, 141, 150, 215, 152, 144, 150,
				141, 154, 146, 143, 145, 222, 131, 132, 148, 21,
				96, 97, 234, 8, 95, 233, 229, 189, 175, 224,
				172, 162, 173, 164, 5, 80, 135, 173, 187, 181,
				191, 188, 186, 141, 185, 176, 189, 165, 181, 181,
				132, 178, 181, 177, 83, 120, 77, 71, 90, 93,
				79, 0, 81, 86, 77, 1, 229, 176, 4, 25,
				83, 5, 4, 22, 87, 1, 78, 94, 31, 86,
				84, 88, 66, 69, 87, 24, 121, 127, 109, 121,
				236, 135, 158, 111, 118, 109, 76, 104, 104, 98,
				73, 108, 116, 110, 107, 107, 125, 50, 109, 105,
				107, 113, 100, 127, 90, 126, 122, 112, 58, 7,
				29, 26, 140, 243, 226, 77, 41, 10, 20, 2,
				14, 2, 10, 69, 20, 20, 12, 28, 28, 11,
				18, 49, 27, 29, 21, 52, 18, 30, 0, 23,
				62, 37, 4, 32, 32, 42, 8, 63, 45, 51,
				18, 36, 43, 40, 50, 32, 40, 56, 117, 61,
				44, 48, 44, 126, 20, 21, 99, 105, 101, 20,
				17, 49, 195, 223, 218, 202, 131, 196, 201, 212,
				146, 143, 128, 129, 68, 39, 48, 133, 134, 200,
				134, 133, 145, 204, 130, 183, 212, 193, 209, 220,
				211, 153, 213, 205, 227, 248, 165, 238, 252, 224,
				249, 253, 172, 236, 242, 229, 227, 245, 169, 230,
				251, 233, 252, 185, 229, 191, 254, 242, 224, 247,
				245, 227, 187, 229, 245, 241, 131, 158, 155, 211,
				206, 222, 220, 157, 154, 216, 192, 131, 137, 149,
				128, 128, 136, 193, 216, 203, 142, 135, 220, 142,
				157, 159, 153, 149, 214, 212, 199, 176, 255, 138,
				240, 138, 245, 239, 188, 172, 166, 167, 169, 175,
				161, 253, 228, 245, 225, 251, 186, 184, 189, 180,
				187, 175, 189, 166, 190, 181, 251, 190, 185, 180,
				77, 78, 18, 9, 64, 64, 66, 72, 25, 3,
				66, 64, 69, 76, 67, 87, 85, 78, 86, 93,
				19, 92, 83, 81, 93, 65, 10, 17, 21, 7,
				114, 7, 75, 62, 61, 50, 46, 114, 6, 107,
				112, 98, 109, 100, 40, 102, 124, 108, 105, 54,
				127, 107, 113, 106, 108, 51, 125, 97, 116, 116,
				100, 58, 119, 116, 24, 15, 70, 0, 29, 66,
				3, 25, 10, 6, 18, 18, 70, 28, 68, 7,
				27, 24, 19, 30, 12, 16, 9, 19, 22, 94,
				19, 30, 26, 24, 6, 79, 106, 104, 122, 12,
				125, 124, 127, 15, 121, 99, 34, 46, 52, 35,
				33, 55, 119, 56, 55, 53, 49, 45, 102, 125,
				113, 96, 20, 101, 101, 99, 16, 110, 138, 214,
				162, 207, 220, 206, 193, 200, 140, 194, 216, 200,
				213, 138, 195, 215, 213, 206, 200, 151, 209, 205,
				216, 216, 192, 158, 211, 208, 196, 211, 154, 221,
				235, 248, 165, 251, 235, 238, 232, 244, 162, 248,
				160, 227, 233, 245, 224, 224, 232, 182, 251, 246,
				242, 240, 238, 167, 178, 176, 163, 210, 161, 163,
				208, 173, 209, 203, 149, 227, 136, 157, 141, 128,
				135, 205, 129, 153, 143, 148, 201, 130, 136, 148,
				141, 137, 208, 144, 142, 153, 151, 129, 221, 146,
				151, 133, 144, 219, 163, 184, 229, 170, 187, 189,
				190, 168, 172, 183, 224, 186, 230, 165, 171, 183,
				190, 190, 170, 244, 189, 176, 176, 178, 160, 233,
				240, 242, 225, 228, 151, 231, 26, 27, 19, 9,
				83, 37, 78, 66, 90, 13, 82, 66, 11, 79,
				65, 68, 94, 27, 67, 25, 78, 94, 88, 89,
				91, 93, 87, 11, 22, 6, 4, 69, 114, 43,
				57, 59, 126, 119, 55, 45, 127, 9, 108, 96,
				100, 98, 104, 43, 104, 120, 53, 109, 119, 107,
				112, 120, 50, 104, 48, 119, 121, 121, 96, 56,
				25, 2, 18, 12, 84, 79, 93, 90, 18, 27,
				91, 65, 0, 8, 10, 17, 87, 12, 29, 16,
				25, 23, 8, 71, 82, 69, 64, 65, 77, 87,
				9, 127, 38, 42, 42, 44, 34, 97, 62, 46,
				111, 48, 45, 32, 42, 43, 100, 62, 122, 61,
				55, 55, 42, 114, 47, 52, 40, 54, 106, 113,
				103, 100, 36, 45, 145, 139, 213, 163, 194, 206,
				206, 200, 206, 141, 210, 194, 139, 198, 201, 202,
				207, 213, 204, 153, 197, 159, 218, 210, 220, 199,
				157, 194, 223, 205, 209, 143, 170, 186, 191, 249,
				246, 180, 172, 235, 237, 237, 244, 172, 241, 226,
				237, 226, 242, 239, 162, 185, 168, 175, 172, 166,
				178, 238, 154, 253, 247, 245, 241, 249, 196, 153,
				139, 196, 158, 134, 128, 129, 194, 152, 192, 145,
				135, 131, 128, 140, 148, 156, 194, 217, 207, 143,
				132, 221, 202, 131, 136, 202, 214, 149, 155, 135,
				174, 174, 186, 228, 188, 174, 168, 164, 183, 176,
				250, 225, 255, 254, 253, 181, 162, 224, 248, 187,
				191, 188, 183, 186, 160, 188, 165, 191, 178, 250,
				183, 186, 70, 68, 90, 19, 14, 93, 75, 79,
				67, 11, 18, 20, 19, 11, 22, 16, 15, 23,
				10, 12, 11, 19, 12, 19, 3, 7, 25, 10,
				22, 81, 91, 91, 126, 38, 123, 96, 116, 106,
				54, 45, 51, 49, 112, 121, 61, 39, 98, 106,
				116, 111, 53, 110, 123, 118, 123, 117, 102, 41,
				48, 39, 38, 39, 47, 53, 23, 97, 4, 8,
				12, 10, 0, 67, 16, 0, 77, 17, 15, 11,
				8, 75, 21, 16, 88, 2, 94, 29, 29, 30,
				25, 20, 2, 30, 3, 25, 16, 88, 41, 36,
				36, 38, 60, 117, 108, 110, 117, 112, 3, 115,
				118, 119, 127, 101, 39, 81, 52, 56, 60, 58,
				48, 115, 32, 48, 125, 33, 63, 59, 56, 123,
				221, 202, 218, 199, 142, 212, 140, 207, 195, 192,
				203, 198, 212, 200, 209, 203, 222, 150, 219, 214,
				210, 208, 206, 135, 146, 144, 246, 247, 142, 243,
				134, 141, 177, 171, 245, 131, 226, 238, 238, 232,
				238, 173, 242, 226, 171, 247, 237, 233, 246, 181,
				249, 250, 253, 250, 242, 233, 178, 232, 176, 243,
				247, 244, 255, 242, 152, 132, 157, 135, 138, 194,
				143, 130, 142, 140, 146, 219, 198, 196, 214, 164,
				204, 201, 187, 205, 197, 223, 129, 247, 144, 134,
				132, 133, 153, 153, 218, 135, 169, 230, 175, 188,
				171, 188, 184, 237, 185, 227, 162, 174, 180, 163,
				161, 183, 224, 251, 182, 182, 176, 186, 231, 253,
				176, 188, 162, 181, 179, 165, 249, 167, 75, 79,
				65, 92, 93, 21, 12, 28, 18, 83, 88, 26,
				6, 69, 75, 93, 23, 72, 80, 88, 90, 80,
				75, 7, 18, 93, 95, 95, 83, 12, 20, 87,
				107, 104, 99, 110, 124, 96, 121, 99, 102, 46,
				105, 108, 103, 96, 97, 63, 58, 117, 119, 119,
				123, 36, 60, 127, 115, 112, 123, 118, 100, 120,
				97, 123, 14, 70, 11, 6, 2, 0, 30, 87,
				66, 64, 38, 39, 94, 35, 86, 93, 65, 91,
				8, 24, 26, 27, 21, 19, 21, 73, 80, 64,
				70, 7, 12, 85, 123, 127, 56, 49, 117, 111,
				49, 71, 32, 54, 52, 53, 41, 41, 106, 55,
				57, 118, 63, 44, 59, 44, 40, 103, 58, 60,
				38, 52, 36, 119, 47, 117, 200, 202, 203, 194,
				201, 221, 195, 216, 204, 199, 141, 194, 201, 203,
				203, 215, 128, 155, 155, 255, 248, 254, 140, 137,
				246, 136, 144, 204, 188, 213, 193, 193, 254, 228,
				230, 167, 252, 236, 161, 230, 231, 250, 174, 243,
				229, 170, 244, 247, 243, 246, 249, 235, 231, 191,
				231, 189, 240, 242, 243, 250, 241, 229, 251, 224,
				132, 143, 197, 138, 129, 131, 131, 159, 216, 195,
				195, 211, 167, 209, 214, 166, 206, 192, 216, 132,
				244, 157, 137, 137, 134, 156, 158, 223, 132, 148,
				217, 158, 175, 178, 230, 187, 173, 226, 188, 191,
				171, 174, 161, 179, 191, 253, 172, 170, 172, 190,
				170, 249, 165, 255, 190, 188, 177, 184, 183, 163,
				185, 162, 186, 177, 7, 72, 71, 69, 65, 93,
				22, 13, 1, 16, 99, 22, 18, 99, 28, 30,
				26, 70, 50, 91, 81, 71, 18, 79, 81, 30,
				92, 88, 88, 82, 71, 21, 113, 43, 120, 104,
				106, 107, 101, 99, 101, 57, 32, 49, 38, 63,
				116, 125, 58, 35, 104, 97, 62, 39, 108, 101,
				41, 51, 109, 27, 116, 120, 108, 59, 24, 8,
				69, 10, 15, 31, 24, 4, 13, 13, 64, 26,
				70, 10, 5, 23, 29, 18, 22, 67, 94, 71,
				12, 5, 82, 65, 0, 9, 86, 67, 4, 13,
				106, 121, 56, 49, 117, 111, 49, 71, 46, 34,
				34, 36, 42, 105, 54, 38, 119, 56, 57, 41,
				42, 54, 51, 51, 114, 40, 112, 55, 57, 57,
				32, 120, 217, 194, 210, 204, 148, 143, 157, 159,
				210, 219, 155, 129, 192, 200, 202, 209, 151, 204,
				221, 208, 217, 215, 200, 135, 146, 133, 128, 129,
				141, 151, 216, 208, 254, 255, 237, 251, 163, 252,
				252, 236, 225, 234, 238, 230, 188, 167, 180, 171,
				170, 175, 253, 244, 165, 191, 225, 151, 240, 252,
				232, 191, 228, 244, 185, 249, 131, 133, 141, 201,
				149, 207, 142, 130, 144, 135, 133, 147, 220, 199,
				213, 149, 130, 219, 139, 150, 146, 150, 152, 221,
				134, 129, 145, 159, 133, 135, 149, 135, 175, 165,
				188, 242, 238, 173, 163, 191, 166, 166, 178, 236,
				180, 166, 160, 172, 175, 168, 226, 249, 230, 175,
				164, 230, 242, 177, 177, 178, 189, 176, 166, 186,
				95, 69, 76, 4, 77, 64, 64, 66, 80, 25,
				0, 2, 23, 17, 23, 100, 13, 14, 3, 25,
				78, 94, 88, 89, 91, 93, 87, 11, 22, 15,
				68, 77, 42, 58, 58, 121, 118, 52, 44, 96,
				99, 113, 103, 104, 104, 42, 102, 106, 110, 111,
				119, 116, 36, 63, 40, 109, 106, 40, 48, 108,
				28, 117, 123, 109, 68, 25, 11, 68, 2, 6,
				2, 8, 76, 10, 19, 76, 21, 2, 10, 17,
				90, 0, 88, 9, 31, 27, 24, 20, 28, 20,
				74, 81, 64, 7, 12, 85, 123, 123, 56, 49,
				117, 111, 49, 71, 32, 44, 56, 111, 52, 36,
				105, 41, 51, 53, 61, 119, 55, 44, 113, 47,
				55, 50, 52, 40, 118, 44, 116, 55, 197, 211,
				133, 218, 198, 206, 200, 194, 213, 153, 128, 200,
				200, 212, 193, 209, 154, 136, 200, 193, 158, 143,
				156, 141, 146, 144, 135, 130, 245, 133, 132, 133,
				177, 171, 245, 131, 236, 224, 244, 163, 240, 224,
				173, 237, 239, 233, 225, 171, 243, 232, 181, 250,
				246, 240, 239, 248, 252, 179, 235, 177, 244, 248,
				230, 241, 143, 153, 197, 138, 129, 131, 131, 159,
				216, 195, 195, 210, 165, 208, 208, 161, 194, 192,
				216, 155, 159, 156, 151, 154, 128, 156, 133, 159,
				146, 218, 151, 154, 166, 164, 186, 243, 238, 236,
				253, 136, 246, 129, 248, 135, 253, 231, 185, 207,
				182, 186, 186, 188, 178, 241, 174, 190, 255, 189,
				177, 188, 179, 247, 175, 245, 76, 68, 70, 93,
				3, 92, 69, 87, 71, 25, 0, 16, 19, 87,
				92, 30, 26, 93, 87, 87, 74, 18, 75, 88,
				91, 84, 88, 69, 12, 23, 2, 5, 58, 48,
				40, 116, 4, 99, 109, 111, 103, 111, 46, 115,
				101, 42, 119, 112, 119, 59, 99, 57, 120, 112,
				114, 105, 63, 96, 121, 107, 115, 45, 52, 36,
				95, 27, 16, 82, 78, 9, 3, 3, 22, 78,
				23, 4, 15, 0, 12, 17, 64, 91, 78, 73,
				78, 68, 92, 0, 120, 31, 17, 19, 19, 27,
				90, 7, 41, 102, 59, 60, 44, 111, 55, 109,
				36, 44, 46, 53, 107, 52, 45, 63, 63, 97,
				120, 104, 108, 47, 36, 102, 114, 46, 90, 51,
				57, 47, 122, 39, 201, 134, 205, 205, 199, 219,
				140, 214, 130, 206, 193, 211, 193, 206, 202, 136,
				206, 212, 200, 131, 158, 135, 204, 197, 137, 147,
				205, 187, 212, 216, 204, 155, 248, 232, 165, 250,
				250, 234, 252, 173, 249, 163, 226, 238, 244, 227,
				225, 247, 183, 233, 249, 253, 247, 234, 239, 167,
				178, 171, 224, 233, 173, 183, 233, 159, 136, 158,
				156, 157, 129, 129, 194, 159, 129, 206, 139, 132,
				159, 199, 159, 197, 151, 146, 150, 212, 137, 150,
				152, 137, 154, 201, 208, 197, 198, 135, 140, 206,
				234, 166, 161, 167, 227, 167, 169, 164, 165, 171,
				180, 251, 230, 243, 244, 181, 162, 224, 248, 169,
				191, 187, 184, 180, 188, 180, 234, 241, 230, 247,
				229, 229, 90, 83, 19, 9, 76, 64, 94, 73,
				71, 81, 26, 1, 72, 72, 74, 64, 1, 27,
				90, 86, 76, 91, 89, 79, 31, 65, 81, 85,
				95, 66, 71, 15, 42, 51, 120, 113, 53, 47,
				110, 98, 122, 46, 115, 105, 103, 99, 107, 114,
				32, 59, 118, 118, 112, 122, 39, 61, 112, 114,
				115, 122, 113, 101, 123, 96, 4, 15, 69, 0,
				3, 14, 11, 8, 88, 67, 14, 14, 8, 2,
				95, 69, 24, 26, 27, 18, 25, 13, 19, 8,
				28, 23, 93, 18, 25, 27, 27, 7, 112, 107,
				107, 123, 11, 124, 127, 126, 0, 120, 96, 39,
				41, 41, 48, 104, 41, 50, 34, 60, 100, 127,
				109, 107, 34, 43, 107, 113, 43, 93, 54, 32,
				222, 223, 199, 199, 128, 221, 207, 128, 201, 198,
				217, 155, 206, 200, 210, 192, 200, 155, 195, 153,
				220, 222, 223, 214, 213, 193, 223, 196, 216, 211,
				153, 214, 229, 231, 231, 251, 180, 175, 175, 191,
				195, 181, 178, 194, 178, 188, 164, 248, 144, 249,
				247, 225, 176, 237, 255, 176, 225, 231, 245, 225,
				182, 169, 180, 247, 159, 159, 156, 134, 128, 193,
				158, 142, 207, 136, 133, 152, 198, 156, 196, 135,
				149, 137, 156, 156, 140, 210, 142, 156, 150, 154,
				133, 130, 204, 215, 196, 206, 234, 182, 194, 171,
				161, 183, 226, 191, 161, 238, 179, 181, 163, 183,
				228, 251, 250, 185, 173, 173, 170, 176, 178, 243,
				160, 176, 253, 186, 179, 174, 238, 179, 67, 89,
				91, 93, 3, 76, 68, 68, 78, 71, 0, 90,
				6, 69, 75, 87, 94, 94, 74, 20, 76, 94,
				88, 84, 71, 64, 10, 17, 14, 71, 76, 21,
				58, 43, 56, 41, 54, 127, 116, 54, 34, 126,
				10, 99, 105, 127, 42, 119, 121, 54, 107, 109,
				123, 111, 60, 35, 50, 113, 101, 101, 98, 120,
				122, 59, 24, 8, 69, 2, 11, 22, 86, 1,
				3, 16, 20, 76, 5, 15, 13, 9, 30, 91,
				3, 89, 28, 16, 14, 25, 23, 1, 93, 3,
				23, 19, 29, 0, 57, 113, 104, 121, 110, 119,
				60, 53, 98, 123, 48, 57, 102, 119, 127, 101,
				39, 81, 52, 56, 60, 58, 48, 115, 32, 48,
				125, 32, 34, 46, 116, 46, 138, 198, 193, 199,
				131, 216, 197, 201, 214, 203, 154, 129, 144, 147,
				212, 221, 129, 155, 218, 216, 221, 212, 219, 207,
				221, 198, 222, 213, 155, 212, 219, 217, 229, 249,
				178, 169, 173, 191, 205, 191, 177, 183, 183, 186,
				166, 225, 235, 235, 238, 182, 235, 240, 228, 250,
				166, 189, 163, 166, 224, 233, 173, 183, 242, 250,
				132, 159, 197, 158, 139, 134, 139, 133, 150, 217,
				192, 215, 214, 215, 223, 197, 135, 241, 154, 140,
				138, 139, 147, 147, 220, 129, 147, 220, 146, 133,
				155, 133, 234, 176, 232, 164, 167, 161, 225, 186,
				171, 167, 180, 169, 252, 231, 240, 245, 170, 163,
				227, 249, 179, 182, 178, 240, 186, 182, 185, 182,
				190, 163, 238, 245, 30, 27, 88, 81, 21, 15,
				92, 76, 70, 71, 73, 79, 65, 29, 4, 21,
				1, 27, 90, 86, 76, 91, 89, 79, 8, 19,
				2, 65, 78, 23, 71, 90, 102, 98, 108, 41,
				45, 73, 74, 62, 58, 48, 67, 58, 38, 101,
				107, 119, 126, 126, 106, 52, 108, 126, 120, 116,
				103, 96, 42, 49, 47, 46, 45, 101, 18, 80,
				72, 11, 1, 23, 65, 30, 10, 2, 4, 14,
				17, 93, 68, 11, 21, 21, 29, 66, 94, 29,
				29, 30, 25, 20, 2, 30, 3, 25, 16, 88,
				35, 38, 41, 46, 43, 117, 108, 35, 45, 45,
				37, 122, 102, 37, 37, 38, 49, 60, 42, 54,
				43, 49, 56, 112, 49, 60, 60, 62, 36, 109,
				116, 33, 216, 202, 198, 218, 222, 206, 222, 200,
				204, 215, 155, 129, 192, 200, 202, 209, 151, 200,
				209, 195, 219, 133, 156, 140, 138, 195, 200, 138,
				150, 202, 190, 215, 255, 255, 252, 230, 224, 161,
				254, 238, 175, 231, 242, 238, 246, 189, 236, 234,
				236, 254, 234, 185, 229, 191, 254, 252, 241, 248,
				247, 227, 249, 226, 250, 241, 199, 136, 135, 133,
				129, 157, 214, 205, 193, 165, 166, 210, 222, 212,
				167, 222, 218, 134, 242, 139, 157, 210, 140, 148,
				158, 159, 211, 193, 183, 197, 199, 193, 253, 156,
				169, 187, 171, 167, 163, 184, 177, 166, 238, 135,
				180, 168, 170, 177, 149, 189, 190, 176, 189, 186,
				242, 143, 183, 160, 164, 176, 163, 165, 181, 187,
				94, 124, 73, 91, 75, 71, 67, 88, 81, 70,
				14, 103, 84, 72, 74, 81, 117, 93, 94, 80,
				93, 90, 18, 114, 64, 87, 85, 67, 119, 68,
				71, 92, 121, 127, 105, 103, 122, 73, 126, 98,
				108, 119, 32, 78, 96, 97, 109, 102, 127, 59,
				53, 57, 74, 112, 105, 126, 122, 51, 89, 127,
				98, 114, 102, 115, 11, 8, 13, 73, 8, 0,
				30, 77, 48, 6, 19, 21, 7, 18, 22, 4,
				20, 15, 42, 28, 13, 11, 29, 8, 0, 18,
				30, 5, 88, 7, 26, 18, 9, 35, 39, 38,
				61, 42, 108, 34, 48, 39, 37, 51, 8, 40,
				100, 42, 40, 63, 61, 43, 45, 127, 58, 50,
				39, 61, 52, 112, 24, 50, 35, 123, 218, 197,
				207, 231, 203, 216, 233, 201, 203, 215, 142, 209,
				200, 192, 247, 209, 219, 207, 221, 254, 204, 218,
				217, 211, 156, 195, 222, 214, 229, 195, 213, 199,
				254, 217, 237, 250, 235, 253, 250, 236, 246, 234,
				239, 239, 245, 215, 246, 224, 236, 242, 253, 238,
				164, 211, 243, 254, 243, 231, 249, 254, 248, 212,
				225, 230, 158, 132, 133, 140, 156, 191, 141, 159,
				150, 141, 133, 147, 168, 134, 137, 128, 170, 147,
				151, 151, 155, 175, 157, 143, 134, 157, 149, 131,
				166, 159, 155, 155, 175, 155, 173, 187, 189, 160,
				162, 229, 177, 234, 144, 164, 180, 180, 171, 171,
				169, 159, 185, 173, 187, 139, 181, 176, 183, 151,
				177, 165, 179, 147, 177, 166, 73, 89, 65, 89,
				90, 70, 67, 67, 108, 76, 84, 68, 104, 72,
				125, 64, 73, 119, 87, 77, 119, 91, 111, 73,
				83, 65, 68, 84, 82, 118, 90, 91, 127, 103,
				40, 91, 107, 124, 105, 127, 116, 98, 116, 104,
				105, 105, 69, 119, 127, 59, 97, 118, 107, 63,
				111, 104, 96, 118, 48, 104, 121, 98, 52, 98,
				11, 5, 28, 73, 26, 0, 76, 12, 12, 13,
				21, 13, 70, 19, 12, 12, 9, 91, 10, 28,
				13, 26, 14, 11, 19, 7, 25, 30, 24, 72,
				38, 16, 57, 46, 58, 63, 47, 59, 37, 34,
				44, 109, 48, 47, 33, 123, 121, 123, 11, 46,
				61, 42, 42, 54, 51, 51, 124, 35, 62, 54,
				52, 35, 58, 18, 223, 206, 219, 221, 252, 202,
				221, 216, 199, 208, 212, 210, 212, 196, 137, 194,
				207, 222, 203, 205, 157, 131, 222, 131, 253, 221,
				220, 216, 216, 210, 148, 218, 248, 239, 237, 251,
				253, 175, 164, 246, 178, 254, 169, 189, 169, 229,
				186, 209, 251, 249, 244, 252, 190, 237, 249, 236,
				231, 246, 227, 229, 229, 183, 188, 238, 218, 150,
				193, 213, 193, 141, 210, 205, 194, 195, 192, 193,
				161, 146, 129, 150, 142, 169, 157, 136, 139, 154,
				143, 137, 129, 161, 149, 128, 131, 146, 135, 129,
				185, 235, 174, 187, 161, 162, 236, 185, 170, 166,
				224, 181, 167, 165, 168, 160, 169, 231, 171, 169,
				191, 177, 252, 174, 187, 169, 181, 236, 244, 187,
				181, 167, 77, 78, 10, 9, 89, 74, 69, 74,
				74, 87, 29, 3, 68, 72, 72, 65, 24, 5,
				123, 85, 81, 76, 89, 1, 29, 64, 64, 80,
				88, 9, 122, 90, 42, 127, 105, 107, 98, 106,
				44, 100, 113, 35, 97, 114, 109, 110, 106, 98,
				58, 125, 119, 107, 62, 126, 114, 100, 102, 123,
				121, 127, 113, 57, 87, 122, 14, 14, 72, 18,
				94, 18, 35, 31, 6, 6, 18, 65, 0, 21,
				11, 8, 90, 15, 16, 28, 94, 11, 29, 31,
				30, 22, 49, 2, 29, 4, 84, 19, 37, 57,
				104, 61, 38, 42, 108, 47, 43, 47, 44, 2,
				51, 52, 48, 42, 55, 62, 42, 121, 61, 62,
				48, 49, 59, 61, 55, 146, 193, 107, 123, 55,
				148, 139, 136, 137, 142, 147, 197, 147, 240, 198,
				202, 196, 197, 211, 198, 209, 212, 252, 205, 220,
				205, 203, 238, 216, 216, 214, 211, 197, 247, 211,
				208, 149, 254, 228, 168, 253, 230, 234, 172, 226,
				240, 231, 229, 243, 228, 243, 234, 194, 239, 254,
				235, 237, 223, 252, 255, 248, 226, 231, 221, 240,
				228, 252, 180, 244, 153, 203, 137, 157, 154, 138,
				130, 137, 135, 135, 130, 149, 136, 160, 145, 128,
				137, 143, 185, 141, 138, 154, 146, 153, 189, 157,
				156, 152, 152, 146, 212, 154, 184, 175, 173, 187,
				238, 180, 252, 176, 226, 235, 187, 240, 187, 238,
				139, 171, 182, 178, 182, 188, 254, 176, 174, 185,
				183, 161, 159, 163, 178, 178, 166, 176, 78, 11,
				74, 80, 14, 84, 28, 80, 117, 75, 65, 85,
				85, 102, 84, 85, 26, 117, 87, 77, 30, 79,
				93, 84, 86, 19, 73, 84, 66, 103, 85, 92,
				110, 43, 40, 65, 97, 98, 105, 45, 102, 102,
				108, 104, 112, 98, 118, 124, 78, 116, 108, 120,
				114, 125, 104, 115, 93, 125, 124, 120, 120, 114,
				70, 112, 0, 14, 11, 29, 47, 12, 15, 8,
				18, 23, 64, 21, 14, 2, 68, 10, 8, 31,
				29, 11, 28, 11, 18, 50, 28, 31, 25, 31,
				19, 54, 23, 22, 47, 59, 60, 59, 45, 98,
				60, 63, 43, 46, 33, 51, 63, 6, 42, 42,
				46, 51, 61, 43, 126, 40, 61, 52, 38, 54,
				34, 113, 55, 59, 38, 48, 203, 207, 209, 137,
				198, 206, 194, 201, 206, 198, 196, 129, 210, 207,
				205, 214, 154, 201, 221, 200, 203, 218, 207, 201,
				156, 228, 216, 200, 137, 151, 224, 221, 239, 171,
				235, 252, 253, 251, 227, 224, 231, 241, 160, 243,
				227, 230, 224, 246, 186, 242, 236, 183, 217, 234,
				249, 238, 230, 193, 245, 251, 243, 244, 224, 199,
				143, 129, 141, 138, 154, 207, 152, 133, 135, 195,
				143, 147, 130, 130, 150, 178, 136, 146, 140, 156,
				222, 139, 148, 152, 210, 129, 149, 144, 133, 152,
				154, 207, 234, 191, 160, 172, 238, 172, 185, 190,
				182, 172, 173, 164, 180, 231, 182, 160, 187, 191,
				171, 249, 183, 171, 242, 146, 188, 191, 185, 191,
				179, 247, 187, 167, 78, 78, 90, 9, 85, 31,
				81, 13, 80, 70, 74, 68, 69, 83, 65, 65,
				0, 27, 67, 8, 67, 112, 78, 89, 87, 65,
				16, 87, 68, 88, 89, 21, 126, 99, 109, 41,
				95, 93, 44, 98, 100, 35, 123, 49, 123, 39,
				118, 96, 112, 126, 123, 109, 123, 123, 38, 61,
				105, 34, 109, 94, 100, 115, 113, 103, 74, 13,
				26, 6, 3, 79, 24, 5, 7, 67, 49, 51,
				70, 8, 2, 69, 1, 75, 5, 89, 31, 27,
				24, 24, 22, 83, 4, 30, 86, 3, 28, 16,
				106, 36, 58, 45, 43, 61, 98, 25, 42, 38,
				51, 36, 102, 46, 48, 32, 55, 40, 120, 56,
				44, 58, 124, 51, 61, 115, 60, 62, 56, 48,
				49, 39, 138, 202, 222, 200, 199, 195, 205, 207,
				206, 198, 128, 192, 200, 195, 132, 210, 223, 201,
				221, 153, 208, 208, 200, 157, 211, 215, 212, 212,
				210, 141, 148, 206, 186, 246, 220, 225, 235, 175,
				239, 248, 241, 247, 239, 236, 227, 245, 164, 234,
				252, 187, 236, 241, 251, 191, 243, 239, 246, 246,
				226, 177, 245, 248, 225, 249, 142, 203, 134, 134,
				154, 207, 142, 136, 194, 144, 129, 151, 131, 131,
				202, 170, 148, 151, 145, 151, 155, 223, 147, 143,
				150, 150, 130, 209, 141, 199, 137, 213, 171, 168,
				171, 172, 190, 187, 169, 169, 226, 165, 175, 179,
				230, 188, 245, 184, 244, 152, 173, 171, 172, 186,
				178, 169, 242, 160, 181, 165, 162, 190, 186, 178,
				89, 11, 88, 91, 65, 73, 69, 65, 71, 3,
				72, 64, 85, 7, 69, 5, 91, 85, 24, 80,
				80, 73, 93, 81, 91, 87, 16, 93, 89, 84,
				85, 65, 99, 100, 102, 122, 46, 104, 126, 98,
				119, 115, 46, 66, 105, 99, 97, 103, 117, 119,
				124, 57, 47, 45, 95, 117, 125, 124, 99, 116,
				54, 118, 52, 121, 5, 8, 9, 29, 7, 0,
				2, 37, 11, 7, 5, 49, 7, 21, 16, 11,
				31, 9, 86, 9, 16, 24, 47, 9, 19, 7,
				21, 35, 19, 19, 90, 5, 36, 44, 27, 61,
				47, 59, 41, 20, 39, 47, 44, 46, 49, 105,
				52, 43, 61, 81, 81, 80, 87, 86, 15, 24,
				30, 22, 19, 5, 118, 119, 18, 7, 229, 230,
				136, 198, 204, 197, 201, 206, 214, 208, 128, 237,
				227, 225, 240, 133, 240, 244, 241, 247, 158, 208,
				222, 215, 215, 208, 196, 194, 209, 197, 219, 192,
				250, 248, 168, 198, 192, 175, 227, 239, 232, 230,
				227, 245, 245, 169, 195, 247, 245, 238, 232, 208,
				218, 191, 161, 189, 253, 241, 250, 244, 245, 227,
				231, 242, 152, 132, 157, 153, 157, 193, 165, 169,
				232, 234, 233, 232, 239, 176, 172, 160, 168, 190,
				216, 150, 156, 149, 153, 158, 134, 128, 151, 131,
				153, 130, 132, 134, 228, 136, 167, 173, 171, 239,
				128, 132, 137, 134, 224, 230, 227, 224, 183, 177,
				151, 180, 188, 176, 184, 182, 185, 175, 161, 253,
				168, 188, 186, 153, 181, 184, 79, 26, 26, 24,
				26, 124, 77, 65, 71, 3, 78, 78, 82, 66,
				105, 74, 94, 82, 94, 80, 93, 94, 72, 84,
				93, 93, 16, 95, 89, 67, 81, 102, 107, 103,
				109, 41, 126, 125, 101, 110, 103, 80, 97, 109,
				99, 39, 116, 119, 115, 120, 125, 35, 85, 122,
				101, 75, 115, 127, 101, 116, 71, 98, 117, 123,
				30, 2, 28, 16, 62, 10, 30, 14, 7, 13,
				20, 91, 54, 2, 22, 6, 31, 21, 12, 89,
				26, 22, 15, 30, 29, 6, 30, 5, 50, 30,
				7, 22, 37, 62, 38, 61, 110, 57, 45, 33,
				55, 38, 4, 40, 53, 36, 43, 48, 52, 47,
				21, 54, 58, 54, 58, 52, 55, 33, 35, 16,
				53, 52, 49, 37, 222, 232, 201, 199, 205, 202,
				192, 236, 198, 199, 233, 207, 193, 213, 138, 213,
				212, 220, 249, 221, 218, 237, 217, 208, 221, 197,
				213, 248, 216, 208, 198, 155, 250, 229, 239, 165,
				192, 224, 172, 254, 247, 228, 225, 243, 195, 255,
				240, 247, 251, 213, 247, 185, 218, 237, 249, 238,
				225, 250, 254, 246, 216, 248, 180, 218, 132, 130,
				135, 135, 160, 128, 204, 170, 131, 145, 140, 136,
				133, 169, 139, 197, 183, 142, 139, 145, 140, 144,
				147, 144, 129, 189, 159, 209, 178, 158, 152, 153,
				132, 164, 232, 153, 175, 189, 191, 161, 167, 186,
				142, 174, 230, 132, 172, 160, 191, 168, 189, 151,
				177, 255, 149, 190, 183, 157, 191, 241, 153, 187,
				189, 163, 79, 88, 102, 70, 14, 105, 77, 89,
				108, 76, 0, 98, 84, 66, 69, 72, 121, 84,
				84, 93, 118, 80, 72, 121, 93, 70, 82, 93,
				83, 114, 76, 65, 120, 106, 40, 68, 103, 99,
				103, 90, 103, 111, 108, 33, 66, 104, 106, 96,
				72, 122, 111, 74, 114, 118, 123, 117, 102, 127,
				105, 49, 68, 118, 99, 76, 5, 30, 72, 10,
				15, 1, 76, 3, 13, 23, 64, 4, 8, 19,
				1, 23, 90, 22, 23, 29, 23, 25, 21, 24,
				0, 0, 80, 29, 23, 5, 19, 16, 56, 107,
				60, 33, 47, 33, 108, 127, 114, 99, 35, 41,
				39, 53, 37, 38, 46, 62, 42, 42, 112, 36,
				108, 32, 126, 40, 97, 44, 9, 5, 49, 38,
				207, 217, 222, 200, 218, 198, 195, 195, 130, 197,
				207, 211, 156, 135, 132, 136, 154, 155, 196, 153,
				194, 235, 212, 212, 193, 147, 217, 194, 150, 217,
				219, 193, 170, 234, 168, 229, 231, 236, 233, 227,
				241, 230, 228, 161, 240, 226, 246, 246, 243, 244,
				246, 185, 241, 249, 188, 230, 162, 238, 177, 177,
				217, 249, 248, 236, 202, 135, 141, 154, 157, 207,
				152, 133, 131, 141, 192, 212, 198, 139, 141, 139,
				159, 136, 216, 152, 140, 154, 220, 156, 158, 159,
				159, 134, 147, 147, 212, 156, 164, 235, 169, 233,
				189, 174, 160, 168, 236, 151, 168, 168, 181, 231,
				173, 182, 250, 181, 183, 173, 254, 190, 252, 177,
				187, 176, 181, 191, 165, 178, 176, 245, 92, 78,
				90, 90, 71, 64, 66, 13, 77, 69, 0, 90,
				22, 90, 5, 5, 117, 85, 84, 64, 30, 78,
				73, 92, 92, 71, 89, 69, 95, 82, 71, 21,
				102, 110, 123, 122, 46, 123, 100, 108, 108, 35,
				51, 33, 103, 117, 97, 37, 123, 119, 116, 118,
				105, 122, 120, 61, 123, 125, 48, 112, 54, 100,
				117, 121, 15, 69, 60, 1, 7, 28, 76, 4,
				17, 67, 14, 14, 18, 71, 5, 69, 22, 18,
				27, 28, 16, 12, 25, 25, 82, 5, 21, 3,
				5, 30, 27, 27, 106, 36, 46, 105, 53, 127,
				49, 108, 98, 12, 46, 45, 63, 103, 52, 55,
				51, 56, 61, 42, 126, 51, 57, 46, 33, 115,
				36, 57, 55, 57, 116, 100, 154, 139, 201, 219,
				203, 143, 205, 193, 206, 204, 215, 196, 194, 135,
				205, 203, 154, 218, 152, 202, 223, 211, 217, 147,
				230, 219, 213, 145, 197, 210, 216, 208, 233, 255,
				237, 237, 174, 227, 227, 238, 227, 247, 233, 238,
				232, 167, 237, 246, 186, 249, 237, 234, 231, 177,
				188, 196, 253, 230, 176, 249, 247, 225, 241, 181,
				158, 132, 200, 138, 134, 128, 131, 158, 135, 195,
				129, 193, 130, 142, 130, 131, 159, 137, 157, 151,
				138, 223, 144, 146, 145, 146, 132, 152, 153, 153,
				212, 147, 165, 185, 232, 189, 166, 166, 191, 237,
				176, 166, 179, 164, 180, 177, 165, 177, 179, 180,
				182, 247, 146, 176, 191, 188, 166, 186, 191, 191,
				246, 181, 161, 166, 83, 121, 77, 90, 75, 93,
				90, 76, 86, 74, 79, 79, 6, 92, 20, 88,
				26, 71, 24, 66, 15, 66, 28, 65, 18, 72,
				2, 76, 22, 86, 64, 21, 113, 56, 117, 41,
				104, 96, 126, 45, 121, 55, 125, 33, 118, 98,
				118, 118, 117, 117, 107, 57, 105, 126, 111, 61,
				97, 103, 113, 99, 98, 114, 112, 59, 46, 14,
				4, 12, 26, 10, 76, 63, 7, 16, 5, 19,
				16, 6, 16, 12, 21, 21, 60, 28, 18, 26,
				8, 24, 82, 1, 21, 2, 19, 5, 2, 20,
				62, 34, 39, 39, 110, 46, 42, 57, 39, 49,
				96, 46, 52, 35, 33, 55, 101, 43, 61, 43,
				45, 48, 50, 46, 60, 60, 36, 52, 53, 63,
				59, 38, 207, 197, 236, 200, 218, 202, 207, 197,
				205, 208, 197, 207, 242, 206, 201, 192, 217, 211,
				215, 202, 219, 209, 236, 220, 192, 199, 222, 212,
				196, 212, 220, 218, 249, 238, 230, 197, 225, 236,
				237, 249, 235, 236, 238, 241, 244, 226, 203, 247,
				254, 254, 234, 215, 251, 232, 188, 239, 247, 224,
				245, 227, 224, 246, 224, 252, 133, 133, 173, 141,
				135, 155, 204, 159, 135, 144, 133, 147, 144, 134,
				144, 140, 149, 149, 189, 143, 155, 145, 136, 136,
				147, 159, 208, 178, 131, 132, 128, 154, 167, 174,
				186, 134, 172, 188, 169, 191, 180, 162, 180, 168,
				169, 169, 183, 247, 234, 136, 140, 139, 187, 172,
				185, 175, 164, 178, 164, 184, 185, 185, 167, 130,
				67, 79, 79, 76, 90, 124, 77, 91, 71, 115,
				82, 68, 11, 104, 86, 65, 95, 73, 118, 86,
				80, 90, 28, 84, 70, 86, 93, 66, 98, 94,
				89, 80, 66, 100, 125, 123, 67, 102, 98, 120,
				118, 102, 115, 85, 110, 98, 36, 118, 127, 119,
				125, 122, 106, 122, 120, 61, 118, 114, 100, 116,
				54, 126, 103, 53, 3, 5, 72, 29, 6, 10,
				76, 29, 3, 16, 20, 79, 70, 51, 12, 12,
				9, 91, 15, 16, 18, 19, 92, 9, 19, 20,
				80, 5, 30, 18, 84, 7, 47, 56, 45, 59,
				56, 46, 56, 36, 45, 45, 96, 32, 53, 103,
				102, 22, 46, 58, 42, 45, 59, 59, 126, 115,
				114, 23, 63, 113, 47, 56, 33, 117, 221, 202,
				198, 221, 142, 219, 195, 141, 193, 204, 206, 213,
				207, 201, 209, 192, 154, 132, 236, 209, 215, 204,
				156, 207, 215, 192, 213, 195, 192, 214, 192, 220,
				229, 229, 168, 224, 253, 175, 248, 228, 239, 230,
				160, 238, 240, 226, 246, 233, 251, 235, 232, 252,
				250, 191, 235, 244, 230, 251, 176, 240, 248, 248,
				224, 253, 143, 153, 200, 134, 128, 138, 194, 205,
				178, 143, 133, 128, 149, 130, 196, 134, 146, 154,
				150, 158, 155, 223, 136, 149, 151, 211, 132, 152,
				155, 146, 212, 154, 184, 235, 188, 161, 171, 239,
				160, 162, 161, 162, 180, 168, 169, 169, 234, 151,
				191, 168, 189, 171, 168, 190, 168, 180, 189, 189,
				240, 170, 230, 170, 244, 169, 10, 80, 25, 84,
				14, 83, 12, 86, 16, 94, 0, 64, 82, 7,
				95, 22, 71, 27, 94, 86, 76, 31, 71, 9,
				79, 19, 64, 84, 68, 68, 91, 91, 121, 43,
				127, 104, 125, 47, 127, 108, 116, 102, 100, 47,
				86, 117, 97, 40, 117, 105, 124, 124, 108, 63,
				122, 114, 96, 51, 98, 116, 101, 114, 102, 99,
				11, 31, 1, 6, 0, 79, 4, 12, 17, 67,
				41, 21, 3, 10, 94, 69, 1, 75, 5, 89,
				83, 95, 45, 8, 19, 29, 4, 24, 2, 14,
				78, 85, 49, 122, 53, 10, 47, 33, 47, 40,
				46, 99, 52, 41, 35, 103, 54, 32, 41, 62,
				42, 47, 63, 43, 53, 50, 60, 115, 51, 57,
				55, 57, 51, 48, 217, 148, 228, 198, 205, 206,
				216, 196, 205, 205, 128, 211, 195, 212, 193, 215,
				204, 222, 220, 237, 214, 218, 156, 206, 215, 223,
				213, 210, 194, 210, 208, 149, 230, 228, 235, 232,
				250, 230, 227, 227, 162, 234, 243, 161, 244, 226,
				247, 224, 232, 237, 253, 253, 176, 191, 204, 241,
				247, 242, 227, 244, 182, 228, 241, 249, 143, 136,
				156, 201, 143, 129, 131, 153, 138, 134, 146, 193,
				137, 137, 129, 203, 168, 158, 139, 156, 140, 137,
				157, 137, 155, 156, 158, 166, 159, 153, 144, 154,
				189, 142, 166, 189, 171, 189, 236, 142, 183, 176,
				180, 174, 171, 162, 182, 229, 148, 186, 181, 188,
				157, 170, 175, 169, 189, 190, 181, 163, 246, 185,
				181, 184, 79, 95, 80, 93, 125, 74, 77, 95,
				65, 75, 102, 72, 74, 83, 65, 87, 121, 87,
				93, 88, 76, 17, 76, 83, 85, 112, 92, 84,
				87, 69, 20, 65, 111, 115, 124, 41, 97, 97,
				44, 107, 107, 111, 116, 100, 116, 39, 109, 107,
				106, 110, 108, 55, 81, 116, 50, 109, 124, 116,
				81, 117, 114, 100, 52, 124, 30, 14, 5, 26,
				78, 27, 3, 77, 1, 22, 18, 19, 3, 9,
				16, 69, 21, 9, 28, 28, 12, 95, 30, 4,
				82, 26, 4, 2, 86, 21, 21, 7, 41, 36,
				44, 44, 110, 32, 62, 109, 33, 44, 36, 36,
				104, 37, 43, 41, 62, 123, 106, 109, 112, 117,
				19, 45, 55, 61, 3, 57, 63, 49, 32, 123,
				218, 197, 207, 232, 236, 236, 232, 232, 228, 228,
				232, 232, 236, 236, 232, 232, 244, 244, 232, 232,
				236, 236, 232, 232, 228, 228, 232, 232, 236, 134,
				158, 206, 186, 246, 220, 225, 235, 253, 233, 173,
				235, 240, 160, 239, 233, 167, 237, 241, 255, 246,
				184, 238, 247, 235, 244, 189, 240, 242, 226, 242,
				249, 243, 241, 181, 133, 153, 200, 138, 129, 139,
				137, 205, 135, 146, 149, 128, 138, 148, 196, 145,
				149, 219, 218, 130, 206, 130, 222, 205, 195, 193,
				195, 197, 195, 193, 195, 205, 243, 158, 187, 172,
				188, 154, 191, 168, 176, 141, 161, 172, 163, 132,
				172, 170, 181, 168, 189, 249, 178, 176, 191, 188,
				166, 186, 191, 191, 149, 191, 187, 186, 89, 78,
				8, 74, 91, 92, 88, 66, 79, 70, 82, 98,
				78, 72, 75, 86, 95, 27, 77, 74, 91, 77,
				117, 73, 87, 94, 16, 95, 87, 90, 81, 124,
				126, 110, 101, 71, 111, 98, 105, 95, 107, 100,
				104, 117, 40, 119, 106, 98, 91, 127, 124, 57,
				113, 113, 121, 61, 123, 103, 117, 124, 68, 126,
				115, 125, 30, 57, 1, 14, 6, 27, 66, 29,
				12, 4, 33, 5, 2, 71, 5, 9, 22, 91,
				11, 28, 18, 26, 31, 9, 23, 23, 80, 24,
				2, 18, 25, 6, 24, 34, 47, 33, 58, 29,
				37, 42, 42, 55, 18, 40, 33, 47, 48, 107,
				42, 53, 63, 24, 58, 59, 124, 60, 62, 63,
				112, 56, 34, 50, 57, 38, 230, 206, 206, 221,
				128, 223, 194, 202, 240, 198, 205, 206, 208, 194,
				132, 202, 212, 222, 152, 208, 202, 218, 209, 241,
				215, 213, 196, 253, 211, 209, 192, 155, 250, 229,
				239, 219, 235, 226, 227, 251, 231, 163, 225, 237,
				234, 167, 247, 224, 246, 254, 251, 237, 251, 251,
				188, 244, 230, 246, 253, 226, 218, 242, 242, 225,
				166, 142, 142, 157, 162, 138, 138, 153, 204, 147,
				142, 134, 180, 130, 137, 138, 140, 158, 216, 152,
				146, 147, 220, 156, 150, 151, 149, 149, 214, 158,
				128, 144, 167, 184, 155, 185, 162, 166, 184, 130,
				176, 167, 165, 179, 145, 174, 170, 161, 181, 172,
				139, 169, 178, 182, 168, 253, 157, 161, 180, 180,
				164, 154, 177, 167, 77, 78, 8, 102, 92, 75,
				73, 95, 81, 122, 79, 84, 6, 68, 69, 75,
				26, 85, 87, 77, 30, 76, 76, 81, 91, 71,
				16, 80, 88, 23, 91, 71, 110, 110, 122, 41,
				123, 124, 101, 99, 101, 35, 116, 105, 99, 39,
				119, 100, 119, 126, 56, 117, 113, 124, 125, 105,
				123, 124, 126, 61, 54, 116, 97, 102, 30, 4,
				5, 12, 28, 79, 13, 3, 6, 67, 21, 18,
				3, 21, 74, 32, 8, 9, 23, 11, 94, 22,
				18, 93, 4, 18, 28, 24, 18, 22, 0, 28,
				37, 37, 59, 101, 110, 44, 36, 40, 33, 40,
				96, 32, 42, 43, 100, 54, 63, 47, 44, 48,
				48, 56, 124, 50, 32, 115, 52, 56, 37, 54,
				54, 57, 207, 139, 221, 199, 219, 220, 201, 201,
				130, 194, 196, 197, 207, 201, 215, 246, 202, 215,
				209, 205, 158, 205, 217, 206, 198, 210, 197, 195,
				215, 217, 192, 149, 229, 249, 236, 236, 252, 175,
				247, 189, 255, 163, 252, 161, 253, 182, 249, 165,
				230, 187, 227, 171, 227, 191, 232, 242, 178, 232,
				163, 236, 182, 235, 180, 238, 222, 150, 200, 149,
				206, 148, 217, 144, 171, 151, 133, 140, 198, 138,
				139, 147, 159, 159, 194, 217, 133, 207, 129, 221,
				223, 211, 161, 132, 151, 153, 128, 156, 190, 178,
				242, 233, 181, 254, 177, 137, 173, 227, 185, 174,
				179, 231, 179, 164, 180, 175, 248, 173, 177, 255,
				191, 188, 188, 176, 181, 189, 233, 133, 177, 166,
				94, 74, 93, 91, 79, 65, 88, 123, 99, 119,
				116, 96, 126, 74, 74, 80, 117, 75, 93, 75,
				106, 77, 93, 89, 87, 124, 82, 91, 83, 84,
				64, 88, 100, 126, 90, 108, 125, 123, 109, 120,
				112, 98, 110, 117, 65, 114, 97, 118, 110, 118,
				118, 108, 76, 122, 111, 105, 115, 102, 98, 112,
				120, 99, 67, 116, 3, 31, 13, 27, 3, 1,
				25, 34, 16, 7, 5, 19, 39, 20, 23, 12,
				9, 15, 25, 23, 10, 51, 21, 14, 6, 30,
				30, 4, 51, 19, 29, 1, 9, 62, 59, 61,
				33, 34, 41, 63, 17, 32, 50, 36, 35, 41,
				41, 43, 47, 28, 57, 45, 59, 40, 61, 36,
				63, 61, 37, 20, 50, 62, 32, 18, 197, 196,
				204, 218, 195, 193, 217, 249, 205, 204, 204, 210,
				247, 210, 205, 198, 209, 242, 204, 220, 211, 204,
				209, 211, 199, 246, 212, 216, 194, 246, 208, 216,
				227, 229, 216, 251, 231, 236, 233, 223, 247, 239,
				229, 242, 235, 233, 241, 192, 254, 242, 236, 216,
				250, 242, 245, 243, 192, 246, 247, 248, 229, 227,
				241, 231, 169, 138, 155, 129, 131, 129, 153, 168,
				134, 138, 148, 160, 130, 138, 141, 139, 170, 137,
				145, 151, 138, 187, 137, 141, 158, 154, 147, 144,
				130, 146, 187, 147, 134, 170, 187, 189, 156, 170,
				175, 168, 171, 179, 180, 172, 168, 178, 150, 160,
				170, 136, 185, 181, 187, 178, 178, 168, 128, 182,
				160, 150, 185, 184, 176, 166, 121, 74, 68, 76,
				67, 65, 89, 127, 71, 83, 116, 72, 86, 84,
				73, 75, 79, 126, 92, 80, 74, 123, 89, 75,
				91, 80, 85, 66, 91, 89, 65, 97, 101, 100,
				100, 122, 93, 106, 120, 120, 114, 110, 110, 116,
				82, 104, 107, 105, 105, 80, 125, 96, 77, 119,
				115, 111, 102, 112, 101, 101, 101, 69, 113, 102,
				30, 10, 29, 27, 15, 1, 24, 67, 10, 23,
				13, 13, 20, 2, 23, 17, 27, 14, 10, 24,
				16, 11, 83, 42, 19, 1, 21, 25, 25, 2,
				7, 16, 101, 9, 61, 58, 39, 33, 41, 62,
				49, 108, 2, 46, 50, 51, 40, 32, 21, 43,
				61, 55, 55, 49, 59, 24, 42, 39, 53, 63,
				50, 50, 38, 20, 206, 207, 193, 199, 224, 202,
				219, 226, 208, 199, 197, 211, 136, 215, 202, 194,
				244, 222, 207, 153, 209, 205, 216, 216, 192, 227,
				194, 216, 216, 195, 242, 220, 228, 226, 251, 225,
				193, 253, 232, 232, 240, 173, 240, 239, 225, 193,
				237, 235, 243, 232, 240, 185, 255, 241, 248, 189,
				226, 225, 249, 255, 226, 183, 242, 252, 132, 138,
				132, 201, 140, 134, 128, 129, 178, 145, 137, 143,
				146, 168, 150, 129, 159, 137, 214, 137, 144, 152,
				172, 143, 155, 157, 132, 209, 134, 150, 134, 129,
				163, 170, 164, 233, 173, 186, 191, 185, 173, 174,
				165, 179, 230, 181, 161, 166, 191, 178, 168, 173,
				140, 186, 170, 178, 190, 166, 128, 176, 175, 165,
				177, 163, 69, 71, 93, 89, 79, 86, 2, 93,
				76, 68, 69, 99, 79, 72, 86, 74, 74, 90,
				65, 92, 91, 77, 18, 77, 92, 84, 100, 67,
				89, 71, 93, 69, 107, 114, 124, 123, 97, 127,
				101, 125, 99, 122, 46, 113, 104, 96, 80, 119,
				123, 117, 107, 127, 123, 109, 113, 222, 161, 101,
				121, 125, 98, 101, 117, 123, 25, 13, 13, 27,
				3, 0, 26, 4, 14, 77, 16, 15, 1, 37,
				13, 17, 25, 20, 17, 23, 60, 22, 8, 30,
				29, 26, 30, 95, 6, 25, 19, 16, 58, 42,
				49, 36, 43, 33, 56, 29, 55, 49, 35, 41,
				39, 52, 33, 10, 40, 63, 61, 43, 112, 47,
				50, 58, 6, 33, 49, 63, 37, 49, 49, 39,
				229, 217, 204, 204, 220, 251, 222, 204, 204, 208,
				198, 196, 212, 135, 235, 215, 222, 222, 202, 250,
				214, 222, 206, 218, 215, 231, 223, 227, 217, 216,
				217, 246, 226, 234, 250, 238, 235, 175, 248, 226,
				162, 241, 239, 238, 235, 229, 240, 235, 217, 243,
				249, 235, 249, 250, 200, 242, 192, 252, 255, 252,
				196, 242, 242, 231, 143, 152, 128, 199, 158, 129,
				139, 191, 135, 143, 143, 128, 130, 199, 133, 137,
				150, 219, 151, 139, 154, 154, 142, 142, 177, 146,
				158, 146, 147, 155, 212, 154, 186, 174, 186, 168,
				186, 166, 163, 163, 145, 179, 172, 168, 178, 136,
				182, 161, 191, 169, 246, 169, 176, 184, 143, 173,
				190, 186, 164, 130, 166, 187, 189, 161, 10, 68,
				90, 77, 75, 93, 97, 72, 80, 68, 69, 110,
				84, 67, 65, 87, 20, 75, 86, 94, 115, 90,
				78, 90, 87, 28, 125, 94, 64, 82, 121, 80,
				120, 108, 109, 38, 99, 96, 122, 104, 34, 108,
				114, 101, 99, 117, 70, 106, 110, 111, 116, 124,
				81, 111, 121, 115, 124, 122, 126, 118, 56, 103,
				122, 114, 186, 249, 185, 232, 190, 213, 189, 237,
				179, 232, 177, 227, 182, 223, 180, 208, 46, 19,
				29, 89, 17, 13, 24, 24, 0, 83, 25, 2,
				86, 18, 25, 5, 62, 50, 102, 29, 38, 42,
				62, 40, 98, 42, 51, 97, 40, 40, 100, 34,
				47, 62, 43, 45, 126, 54, 50, 125, 58, 60,
				37, 34, 51, 119, 32, 58, 138, 200, 192, 200,
				220, 200, 201, 141, 214, 203, 197, 129, 201, 213,
				192, 192, 200, 155, 204, 214, 144, 237, 211, 210,
				223, 147, 159, 145, 209, 194, 209, 198, 254, 224,
				251, 164, 253, 231, 233, 232, 246, 174, 236, 224,
				228, 226, 232, 230, 247, 249, 219, 241, 255, 237,
				251, 248, 198, 252, 194, 254, 249, 250, 199, 225,
				139, 146, 188, 134, 154, 142, 128, 205, 141, 133,
				192, 149, 142, 130, 196, 138, 136, 159, 157, 139,
				196, 223, 135, 205, 143, 129, 149, 130, 130, 180,
				156, 148, 184, 172, 173, 157, 161, 157, 163, 162,
				175, 128, 168, 160, 180, 160, 161, 135, 187, 184,
				179, 139, 187, 172, 168, 188, 167, 161, 177, 191,
				162, 247, 187, 167, 78, 78, 90, 9, 85, 31,
				81, 13, 94, 3, 91, 16, 91, 7, 88, 5,
				65, 9, 69, 25, 73, 94, 79, 29, 81, 91,
				81, 67, 81, 82, 80, 21, 126, 100, 40, 123,
				97, 96, 97, 45, 121, 48, 125, 33, 46, 124,
				48, 120, 51, 53, 123, 113, 127, 113, 123, 120,
				65, 114, 102, 120, 120, 112, 52, 65, 24, 10,
				6, 26, 8, 10, 30, 77, 45, 17, 4, 4,
				20, 35, 11, 69, 3, 20, 13, 89, 9, 30,
				18, 9, 82, 7, 31, 81, 5, 22, 2, 16,
				106, 63, 32, 44, 110, 32, 60, 40, 48, 34,
				52, 40, 41, 41, 123, 6, 50, 58, 54, 62,
				59, 127, 63, 40, 33, 39, 63, 60, 51, 37,
				21, 56, 197, 222, 198, 221, 148, 251, 195, 217,
				195, 207, 154, 195, 201, 203, 192, 133, 139, 143,
				238, 248, 234, 248, 206, 210, 199, 195, 158, 193,
				216, 208, 245, 216, 229, 254, 230, 253, 164, 175,
				223, 236, 244, 230, 160, 245, 238, 226, 164, 230,
				239, 233, 234, 252, 240, 235, 188, 242, 226, 246,
				226, 240, 226, 254, 251, 251, 213, 184, 137, 159,
				139, 207, 152, 133, 135, 195, 131, 148, 148, 149,
				129, 139, 142, 219, 151, 137, 155, 141, 157, 137,
				155, 156, 158, 209, 151, 153, 144, 213, 186, 185,
				161, 167, 186, 239, 173, 237, 161, 182, 179, 181,
				169, 170, 161, 183, 250, 169, 189, 186, 187, 182,
				172, 169, 242, 176, 191, 191, 162, 182, 189, 187,
				67, 76, 8, 93, 70, 74, 12, 78, 74, 66,
				78, 70, 67, 84, 27, 118, 91, 77, 93, 25,
				113, 79, 89, 79, 83, 71, 89, 94, 88, 113,
				93, 91, 99, 120, 96, 41, 65, 127, 105, 127,
				99, 119, 105, 110, 104, 67, 107, 37, 99, 116,
				109, 57, 105, 126, 114, 105, 50, 103, 127, 49,
				102, 101, 125, 123, 30, 75, 9, 73, 30, 14,
				21, 0, 7, 13, 20, 65, 20, 2, 7, 0,
				19, 11, 12, 70, 46, 62, 46, 41, 59, 50,
				60, 81, 36, 50, 55, 48, 3, 27, 28, 2,
				7, 27, 15, 5, 7, 13, 96, 14, 20, 3,
				1, 23, 14, 51, 61, 121, 45, 62, 48, 56,
				114, 48, 49, 63, 56, 56, 32, 117, 200, 206,
				136, 218, 207, 217, 201, 201, 130, 199, 213, 196,
				134, 211, 203, 133, 211, 213, 203, 204, 216, 217,
				213, 222, 219, 214, 222, 197, 150, 214, 194, 212,
				227, 231, 233, 235, 231, 227, 229, 249, 251, 163,
				239, 231, 166, 238, 240, 224, 247, 187, 186, 226,
				174, 226, 190, 179, 198, 251, 245, 227, 243, 183,
				245, 231, 143, 203, 133, 134, 156, 138, 204, 153,
				138, 130, 142, 193, 137, 137, 129, 197, 149, 137,
				156, 156, 140, 223, 147, 147, 210, 135, 152, 152,
				133, 215, 152, 154, 169, 170, 188, 160, 161, 161,
				236, 186, 171, 183, 168, 225, 178, 175, 161, 229,
				169, 186, 181, 188, 254, 188, 169, 174, 166, 188,
				189, 180, 164, 249, 244, 145, 69, 11, 81, 70,
				91, 15, 91, 76, 76, 87, 0, 85, 73, 7,
				73, 64, 72, 92, 93, 25, 74, 87, 89, 78,
				87, 19, 95, 67, 82, 82, 70, 70, 42, 106,
				102, 109, 46, 108, 99, 99, 118, 106, 110, 116,
				99, 56, 71, 106, 116, 125, 113, 107, 115, 126,
				104, 116, 125, 125, 95, 99, 114, 114, 102, 53,
				17, 91, 21, 73, 18, 79, 23, 92, 31, 67,
				28, 65, 29, 85, 25, 69, 13, 26, 11, 89,
				19, 26, 14, 26, 23, 23, 80, 6, 31, 3,
				28, 85, 49, 120, 53, 105, 50, 111, 55, 121,
				63, 99, 60, 97, 61, 114, 57, 101, 53, 53,
				120, 63, 55, 49, 53, 46, 58, 125, 31, 35,
				50, 50, 38, 117, 209, 155, 213, 137, 210, 143,
				215, 156, 223, 131, 220, 129, 221, 149, 217, 133,
				205, 218, 203, 153, 211, 218, 206, 218, 215, 215,
				144, 198, 223, 195, 220, 149, 241, 184, 245, 169,
				242, 175, 247, 185, 255, 163, 252, 161, 253, 178,
				249, 165, 245, 245, 184, 233, 255, 237, 232, 243,
				247, 225, 176, 242, 254, 246, 250, 242, 143, 143,
				198, 187, 139, 156, 152, 140, 151, 145, 129, 143,
				146, 199, 139, 151, 158, 158, 138, 217, 133, 207,
				129, 221, 142, 211, 139, 192, 139, 215, 136, 213,
				177, 249, 181, 233, 185, 174, 191, 237, 177, 162,
				182, 164, 162, 233, 144, 173, 191, 169, 189, 249,
				183, 172, 252, 188, 188, 188, 164, 185, 179, 165,
				244, 186, 88, 79, 77, 91, 14, 88, 69, 89,
				74, 3, 84, 73, 67, 7, 87, 68, 87, 94,
				24, 85, 81, 92, 93, 73, 91, 92, 94, 29,
				22, 84, 65, 70, 126, 100, 101, 108, 124, 47,
				109, 99, 102, 35, 117, 114, 99, 117, 40, 37,
				110, 115, 113, 106, 62, 112, 108, 120, 96, 114,
				100, 120, 121, 121, 52, 98, 3, 7, 4, 73,
				4, 0, 5, 3, 66, 23, 8, 4, 70, 8,
				22, 1, 31, 9, 11, 87, 116, 59, 19, 93,
				11, 28, 5, 81, 1, 22, 26, 1, 106, 63,
				39, 105, 45, 32, 34, 57, 43, 45, 53, 36,
				121, 23, 37, 55, 46, 53, 61, 43, 126, 60,
				52, 60, 60, 52, 53, 53, 118, 35, 59, 117,
				197, 217, 204, 204, 220, 143, 215, 157, 223, 131,
				220, 129, 221, 150, 217, 133, 198, 155, 195, 139,
				195, 159, 145, 157, 220, 214, 199, 145, 198, 214,
				198, 193, 228, 238, 250, 179, 174, 244, 191, 240,
				172, 209, 229, 242, 242, 230, 241, 247, 251, 245,
				236, 185, 241, 237, 248, 248, 224, 179, 235, 161,
				235, 183, 232, 181, 145, 218, 149, 201, 146, 207,
				151, 223, 159, 195, 151, 128, 149, 199, 130, 140,
				148, 146, 139, 145, 155, 155, 210, 190, 147, 157,
				147, 148, 154, 215, 187, 135, 174, 174, 186, 138,
				175, 161, 175, 168, 174, 227, 163, 180, 180, 181,
				161, 171, 174, 251, 183, 171, 186, 186, 174, 226,
				128, 182, 163, 165, 183, 162, 166, 180, 68, 95,
				8, 70, 92, 75, 73, 95, 2, 88, 16, 92,
				6, 91, 4, 94, 11, 70, 24, 69, 30, 68,
				14, 64, 18, 68, 81, 66, 22, 84, 85, 91,
				105, 110, 100, 108, 106, 33, 79, 88, 81, 87,
				79, 76, 67, 85, 36, 87, 95, 88, 93, 80,
				78, 75, 115, 111, 118, 118, 98, 98, 119, 123,
				113, 84, 4, 75, 13, 27, 28, 0, 30, 77,
				10, 2, 19, 65, 9, 4, 7, 16, 8, 9,
				29, 29, 94, 24, 25, 19, 23, 1, 17, 5,
				31, 25, 19, 85, 62, 35, 45, 105, 62, 46,
				53, 32, 39, 45, 52, 97, 42, 46, 42, 46,
				96, 123, 122, 34, 110, 34, 126, 115, 0, 54,
				35, 37, 35, 37, 53, 59, 222, 139, 199, 219,
				202, 202, 222, 141, 130, 142, 128, 241, 199, 213,
				208, 204, 219, 215, 152, 203, 219, 220, 217, 212,
				194, 199, 144, 197, 217, 195, 213, 217, 176, 171,
				218, 236, 237, 234, 229, 253, 246, 204, 242, 229,
				227, 245, 190, 190, 206, 226, 232, 252, 164, 220,
				240, 244, 247, 253, 228, 170, 194, 248, 224, 244,
				134, 209, 211, 170, 130, 134, 137, 131, 150, 217,
				219, 166, 148, 142, 128, 223, 193, 180, 136, 156,
				140, 158, 136, 146, 128, 201, 203, 161, 132, 158,
				154, 129, 185, 241, 145, 166, 187, 239, 175, 172,
				172, 227, 174, 174, 178, 231, 162, 172, 180, 178,
				171, 177, 254, 190, 178, 253, 189, 163, 181, 163,
				183, 163, 189, 186, 68, 11, 93, 90, 71, 65,
				75, 13, 0, 88, 16, 92, 4, 7, 69, 86,
				26, 75, 89, 64, 83, 90, 82, 73, 18, 94,
				85, 69, 94, 88, 80, 27, 76, 66, 70, 72,
				66, 47, 33, 45, 68, 106, 110, 96, 106, 39,
				118, 96, 121, 126, 113, 105, 106, 63, 104, 114,
				102, 114, 124, 43, 54, 44, 64, 108, 26, 14,
				82, 47, 7, 1, 13, 1, 89, 55, 15, 21,
				7, 11, 94, 94, 59, 24, 27, 13, 68, 43,
				20, 24, 0, 22, 80, 16, 4, 18, 84, 27,
				37, 107, 62, 40, 34, 38, 40, 109, 43, 55,
				37, 44, 53, 103, 48, 42, 122, 58, 40, 41,
				50, 38, 124, 41, 58, 54, 112, 53, 63, 36,
				55, 58, 223, 197, 220, 137, 218, 192, 141, 248,
				204, 194, 194, 205, 195, 135, 208, 202, 154, 218,
				200, 201, 210, 198, 156, 201, 218, 214, 144, 215,
				195, 219, 216, 149, 238, 226, 251, 234, 225, 250,
				226, 249, 162, 225, 229, 226, 231, 242, 247, 224,
				186, 239, 240, 252, 190, 251, 245, 238, 241, 252,
				229, 255, 226, 183, 227, 252, 134, 135, 200, 142,
				129, 207, 131, 152, 150, 195, 143, 135, 198, 145,
				133, 137, 147, 159, 216, 155, 145, 138, 146, 153,
				147, 129, 153, 148, 133, 217, 212, 177, 165, 235,
				177, 166, 187, 239, 187, 172, 172, 183, 224, 181,
				169, 231, 165, 181, 170, 183, 161, 249, 170, 183,
				185, 253, 191, 178, 168, 184, 187, 162, 185, 245,
				90, 68, 91, 90, 71, 77, 64, 72, 2, 71,
				73, 82, 69, 72, 81, 75, 78, 4, 121, 73,
				78, 83, 85, 88, 86, 19, 84, 88, 69, 84,
				91, 64, 100, 127, 40, 102, 104, 47, 119, 61,
				127, 35, 116, 110, 38, 117, 97, 118, 110, 122,
				109, 107, 127, 113, 104, 61, 125, 97, 116, 116,
				100, 55, 111, 36, 23, 75, 20, 73, 21, 93,
				17, 77, 30, 67, 27, 82, 27, 52, 1, 17,
				90, 91, 61, 1, 27, 18, 12, 9, 51, 1,
				21, 81, 15, 24, 1, 85, 57, 62, 58, 44,
				110, 54, 35, 56, 98, 52, 33, 47, 50, 103,
				48, 42, 122, 54, 57, 50, 59, 127, 40, 53,
				59, 32, 112, 62, 36, 51, 49, 39, 138, 139,
				205, 209, 203, 194, 220, 217, 157, 240, 197, 213,
				134, 241, 229, 241, 154, 222, 192, 220, 211, 207,
				200, 157, 198, 220, 144, 195, 211, 196, 192, 212,
				255, 249, 233, 231, 250, 175, 227, 255, 230, 230,
				242, 161, 215, 242, 229, 235, 238, 242, 236, 224,
				190, 240, 250, 189, 233, 163, 237, 177, 245, 255,
				245, 251, 141, 142, 140, 201, 136, 157, 131, 128,
				194, 152, 209, 156, 198, 147, 139, 197, 129, 201,
				133, 217, 151, 145, 220, 143, 151, 128, 132, 144,
				131, 133, 149, 155, 190, 235, 167, 187, 170, 170,
				190, 237, 185, 240, 189, 225, 186, 231, 191, 241,
				167, 251, 164, 249, 165, 234, 161, 243, 158, 188,
				183, 190, 163, 163, 152, 186, 77, 68, 93, 93,
				14, 88, 69, 89, 74, 76, 85, 85, 6, 84,
				69, 83, 83, 85, 95, 25, 74, 87, 89, 29,
				81, 91, 81, 95, 81, 82, 71, 10, 125, 95,
				96, 96, 125, 47, 101, 121, 103, 110, 32, 104,
				117, 39, 106, 106, 110, 59, 121, 57, 125, 112,
				113, 127, 125, 51, 113, 127, 111, 55, 121, 122,
				24, 14, 70, 48, 1, 26, 76, 14, 3, 13,
				64, 15, 9, 19, 68, 4, 30, 31, 88, 24,
				16, 95, 21, 9, 23, 30, 80, 6, 31, 3,
				28, 85, 59, 62, 41, 39, 58, 38, 56, 52,
				98, 38, 49, 52, 39, 43, 55, 101, 46, 52,
				120, 35, 59, 45, 51, 115, 17, 33, 53, 48,
				34, 50, 116, 52, 138, 197, 205, 222, 142, 192,
				222, 201, 199, 209, 244, 201, 195, 135, 215, 192,
				214, 222, 219, 205, 219, 219, 156, 209, 221, 208,
				209, 197, 223, 216, 218, 149, 227, 248, 168, 251,
				235, 252, 233, 255, 244, 230, 228, 175, 166, 195,
				235, 165, 227, 244, 237, 185, 233, 254, 242, 233,
				178, 231, 255, 177, 229, 227, 245, 231, 158, 203,
				157, 154, 135, 129, 139, 205, 150, 139, 133, 193,
				148, 130, 151, 128, 136, 141, 153, 141, 151, 144,
				146, 194, 149, 129, 159, 132, 134, 186, 155, 145,
				163, 173, 161, 172, 188, 188, 131, 189, 167, 173,
				169, 175, 161, 231, 176, 173, 191, 251, 163, 233,
				163, 255, 175, 190, 160, 182, 181, 191, 246, 190,
				167, 245, 68, 68, 92, 9, 79, 67, 64, 66,
				85, 70, 68, 0, 100, 66, 69, 80, 78, 66,
				24, 106, 95, 83, 83, 82, 92, 19, 31, 17,
				101, 103, 117, 112, 114, 98, 124, 41, 121, 102,
				120, 101, 109, 118, 116, 33, 117, 102, 114, 108,
				116, 124, 56, 109, 118, 122, 60, 126, 122, 114,
				126, 118, 115, 100, 43, 70, 11, 7, 13, 26,
				78, 59, 3, 24, 1, 11, 49, 51, 70, 10,
				1, 11, 15, 91, 80, 14, 27, 29, 85, 83,
				92, 93, 39, 16, 31, 3, 17, 7, 106, 99,
				63, 44, 44, 102, 98, 99, 108, 8, 41, 53,
				37, 47, 33, 43, 122, 58, 54, 61, 126, 59,
				53, 51, 59, 61, 55, 113, 36, 56, 59, 56,
				231, 206, 198, 220, 142, 206, 194, 201, 130, 211,
				210, 200, 197, 194, 215, 230, 219, 200, 208, 153,
				204, 218, 219, 212, 193, 199, 213, 195, 228, 210,
				196, 218, 248, 255, 251, 202, 225, 225, 234, 228,
				229, 246, 242, 224, 242, 238, 235, 235
			};
			// Must finish before any Decode call, since the array holds UTF-8 only after every
			// position has been passed once. Running the loop a second time would undo it, because
			// XOR with the same key restores the previous value.
			for (int id = 0; id < StringTable.EncodedBytes.Length; id++)
			{
				// The int expression id ^ 170 can exceed 255 once id reaches 256, and the byte
				// cast keeps only the low eight bits. At position 300, for example, 300 ^ 170 is
				// 390, and the cast leaves 134 as the effective key.
				StringTable.EncodedBytes[id] = (byte)((int)StringTable.EncodedBytes[id] ^ id ^ 170);
			}
		}

		/// <summary>
		/// Written in place by the constructor's loop, then only read by Decode. Being internal and
		/// not readonly, other code in the assembly could still change the bytes or swap the array.
		/// </summary>
		internal static byte[] EncodedBytes;

		/// <summary>
		/// Slot i holds the string for index i once its getter has run, and null before that. In
		/// this file only Decode writes it, storing each slot on first use and never clearing it.
		/// </summary>
		internal static string[] StringCache;
	}
}
