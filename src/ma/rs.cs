/*
 * Holds a set of text entries packed back to back as UTF-8 in one byte array, and hands each one
 * out through its own static accessor, decoding it only on first request. Every accessor checks
 * its slot in the cache array. When the slot is still null, it calls aym with a fixed slot index,
 * byte offset and byte length; aym decodes that span, stores the result in the slot and returns
 * it. Both static arrays start null, so the byte array must be loaded and the cache array
 * allocated with at least 364 slots before any accessor runs, or the first call throws. The
 * entries tile the byte array without gaps: each offset equals the previous offset plus the
 * previous length, and the last span ends at byte 9199.
 */
using System;
using System.Runtime.InteropServices;

namespace ma
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal partial class rs
    {
        // Byte array containing all strings
        internal static byte[] ayk;
        // Cache of decoded strings
        internal static string[] ayl;
        
        /// <summary>
        /// Decodes the byte span from offset up to offset + length of ayk as UTF-8, stores the
        /// result in ayl[index] and returns it; every accessor below calls it with its own fixed
        /// triple. The length counts bytes, not characters, so a 26-byte entry yields 26 characters
        /// only when every byte is ASCII. A two-byte UTF-8 sequence inside it becomes one
        /// character, and the decoded string is shorter than its span.
        /// </summary>
        private static string aym(int index, int offset, int length)
        {
            // GetString throws ArgumentNullException while ayk is still null. It throws
            // ArgumentOutOfRangeException when offset or length is negative or when offset +
            // length runs past the end of ayk, so a byte array shorter than 9199 bytes fails only
            // when an accessor whose span crosses its end is first called. Malformed byte
            // sequences do not throw: the shared UTF8 instance replaces them with U+FFFD. A wrong
            // offset that splits a multi-byte character therefore shows up as replacement
            // characters rather than as an exception.
            string value = System.Text.Encoding.UTF8.GetString(ayk, offset, length);
            // The value goes into the cache before it is returned, so the next call finds a
            // non-null slot and skips decoding. There is no lock: if two threads read the same
            // null slot together, both decode the same bytes and both write an equal string, and
            // the two callers may hold separate but equal instances. The index must fall inside
            // ayl, so the cache needs at least 364 slots to cover index 363, which Dz uses.
            ayl[index] = value;
            // Returns the freshly decoded value itself rather than reading ayl[index] again, so
            // the result does not depend on a concurrent write to the same slot.
            return value;
        }
        
        #region Static Property Methods
        
        /// <summary>
        /// Every accessor follows this shape: the null-coalescing operator returns the cached slot
        /// when it is set and otherwise calls aym, whose return value is the string it just cached.
        /// A slot that was never filled holds null because a new string array starts with null
        /// elements. Entry 0 starts at byte 0 and takes 25 bytes, so it covers bytes 0 through 24
        /// and the next entry begins at 25.
        /// </summary>
        public static string A() { return ayl[0] ?? aym(0, 0, 25); }
        
        /// <summary>
        /// The offset is the running total of all earlier lengths: 0 + 25 = 25 here, and adding
        /// this entry's 26 gives 51, the offset B uses. C# treats names that differ only in case as
        /// distinct members, so A and a are separate entries with separate slots 0 and 1.
        /// </summary>
        public static string a() { return ayl[1] ?? aym(1, 25, 26); }
        
        /// <summary>
        /// Continues the chain with 51 + 27 = 78, the start of b. Editing any length in this table
        /// means shifting every later offset by the same difference, or each following accessor
        /// would decode a span that straddles two entries.
        /// </summary>
        public static string B() { return ayl[2] ?? aym(2, 51, 27); }
        
        public static string b() { return ayl[3] ?? aym(3, 78, 26); }
        
        public static string C() { return ayl[4] ?? aym(4, 104, 29); }
        
        public static string c() { return ayl[5] ?? aym(5, 133, 26); }
        
        /// <summary>
        /// A two-byte span such as 159 to 160 decodes to one character if the bytes form a single
        /// UTF-8 sequence, or two if both are ASCII.
        /// </summary>
        public static string D() { return ayl[6] ?? aym(6, 159, 2); }
        
        public static string d() { return ayl[7] ?? aym(7, 161, 20); }
        
        public static string E() { return ayl[8] ?? aym(8, 181, 37); }
        
        public static string e() { return ayl[9] ?? aym(9, 218, 36); }
        
        public static string F() { return ayl[10] ?? aym(10, 254, 2); }
        
        /// <summary>
        /// This entry has length 0 and shares offset 256 with G. GetString over zero bytes yields a
        /// string with no characters, which is still non-null, so the slot is filled on the first
        /// call and the coalescing check skips aym from then on.
        /// </summary>
        public static string f() { return ayl[11] ?? aym(11, 256, 0); }
        
        /// <summary>
        /// Starts at 256 because the preceding entry contributed no bytes; its 121 bytes end at
        /// 377, the offset of g.
        /// </summary>
        public static string G() { return ayl[12] ?? aym(12, 256, 121); }
        
        public static string g() { return ayl[13] ?? aym(13, 377, 33); }
        
        public static string H() { return ayl[14] ?? aym(14, 410, 20); }
        
        public static string h() { return ayl[15] ?? aym(15, 430, 36); }
        
        public static string I() { return ayl[16] ?? aym(16, 466, 15); }
        
        public static string i() { return ayl[17] ?? aym(17, 481, 25); }
        
        public static string J() { return ayl[18] ?? aym(18, 506, 34); }
        
        public static string j() { return ayl[19] ?? aym(19, 540, 23); }
        
        public static string K() { return ayl[20] ?? aym(20, 563, 15); }
        
        public static string k() { return ayl[21] ?? aym(21, 578, 12); }
        
        public static string L() { return ayl[22] ?? aym(22, 590, 5); }
        
        /// <summary>
        /// A one-byte entry always decodes to exactly one character, since a lone byte is either
        /// ASCII or an incomplete sequence replaced by U+FFFD.
        /// </summary>
        public static string l() { return ayl[23] ?? aym(23, 595, 1); }
        
        public static string M() { return ayl[24] ?? aym(24, 596, 2); }
        
        public static string m() { return ayl[25] ?? aym(25, 598, 2); }
        
        public static string N() { return ayl[26] ?? aym(26, 600, 2); }
        
        public static string n() { return ayl[27] ?? aym(27, 602, 5); }
        
        public static string O() { return ayl[28] ?? aym(28, 607, 4); }
        
        public static string o() { return ayl[29] ?? aym(29, 611, 41); }
        
        public static string P() { return ayl[30] ?? aym(30, 652, 10); }
        
        public static string p() { return ayl[31] ?? aym(31, 662, 11); }
        
        public static string Q() { return ayl[32] ?? aym(32, 673, 4); }
        
        public static string q() { return ayl[33] ?? aym(33, 677, 15); }
        
        public static string R() { return ayl[34] ?? aym(34, 692, 8); }
        
        public static string r() { return ayl[35] ?? aym(35, 700, 18); }
        
        public static string S() { return ayl[36] ?? aym(36, 718, 1); }
        
        public static string s() { return ayl[37] ?? aym(37, 719, 30); }
        
        public static string T() { return ayl[38] ?? aym(38, 749, 21); }
        
        public static string t() { return ayl[39] ?? aym(39, 770, 3); }
        
        public static string U() { return ayl[40] ?? aym(40, 773, 4); }
        
        public static string u() { return ayl[41] ?? aym(41, 777, 4); }
        
        public static string V() { return ayl[42] ?? aym(42, 781, 18); }
        
        public static string v() { return ayl[43] ?? aym(43, 799, 5); }
        
        public static string W() { return ayl[44] ?? aym(44, 804, 5); }
        
        public static string w() { return ayl[45] ?? aym(45, 809, 4); }
        
        public static string X() { return ayl[46] ?? aym(46, 813, 41); }
        
        public static string x() { return ayl[47] ?? aym(47, 854, 49); }
        
        public static string Y() { return ayl[48] ?? aym(48, 903, 8); }
        
        public static string y() { return ayl[49] ?? aym(49, 911, 1); }
        
        public static string Z() { return ayl[50] ?? aym(50, 912, 53); }
        
        public static string z() { return ayl[51] ?? aym(51, 965, 1); }
        
        /// <summary>
        /// From index 52 on, the names gain a two-letter form (aA, aa, aB and so on) and keep the
        /// same upper-then-lower alternation. The slot index keeps counting from 52, and it is the
        /// index, not the name, that ties each accessor to its cache entry.
        /// </summary>
        public static string aA() { return ayl[52] ?? aym(52, 966, 7); }
        
        public static string aa() { return ayl[53] ?? aym(53, 973, 5); }
        
        public static string aB() { return ayl[54] ?? aym(54, 978, 1); }
        
        public static string ab() { return ayl[55] ?? aym(55, 979, 45); }
        
        /// <summary>
        /// As a check, ab starts at 979 with 45 bytes, and 979 + 45 = 1024, which is this offset.
        /// If two accessors were given the same index, they would share one slot, and whichever ran
        /// first would fix the string the other returns, even though their byte spans differ.
        /// </summary>
        public static string aC() { return ayl[56] ?? aym(56, 1024, 20); }
        
        public static string ac() { return ayl[57] ?? aym(57, 1044, 2); }
        
        public static string aD() { return ayl[58] ?? aym(58, 1046, 12); }
        
        public static string ad() { return ayl[59] ?? aym(59, 1058, 10); }
        
        public static string aE() { return ayl[60] ?? aym(60, 1068, 13); }
        
        public static string ae() { return ayl[61] ?? aym(61, 1081, 5); }
        
        public static string aF() { return ayl[62] ?? aym(62, 1086, 4); }
        
        public static string af() { return ayl[63] ?? aym(63, 1090, 12); }
        
        public static string aG() { return ayl[64] ?? aym(64, 1102, 12); }
        
        public static string ag() { return ayl[65] ?? aym(65, 1114, 4); }
        
        public static string aH() { return ayl[66] ?? aym(66, 1118, 14); }
        
        public static string ah() { return ayl[67] ?? aym(67, 1132, 23); }
        
        public static string aI() { return ayl[68] ?? aym(68, 1155, 17); }
        
        public static string ai() { return ayl[69] ?? aym(69, 1172, 12); }
        
        public static string aJ() { return ayl[70] ?? aym(70, 1184, 9); }
        
        public static string aj() { return ayl[71] ?? aym(71, 1193, 17); }
        
        public static string aK() { return ayl[72] ?? aym(72, 1210, 5); }
        
        public static string ak() { return ayl[73] ?? aym(73, 1215, 49); }
        
        public static string aL() { return ayl[74] ?? aym(74, 1264, 1); }
        
        public static string al() { return ayl[75] ?? aym(75, 1265, 5); }
        
        public static string aM() { return ayl[76] ?? aym(76, 1270, 7); }
        
        public static string am() { return ayl[77] ?? aym(77, 1277, 38); }
        
        public static string aN() { return ayl[78] ?? aym(78, 1315, 1); }
        
        public static string an() { return ayl[79] ?? aym(79, 1316, 2); }
        
        public static string aO() { return ayl[80] ?? aym(80, 1318, 1); }
        
        public static string ao() { return ayl[81] ?? aym(81, 1319, 1); }
        
        public static string aP() { return ayl[82] ?? aym(82, 1320, 5); }
        
        public static string ap() { return ayl[83] ?? aym(83, 1325, 10); }
        
        public static string aQ() { return ayl[84] ?? aym(84, 1335, 5); }
        
        public static string aq() { return ayl[85] ?? aym(85, 1340, 25); }
        
        public static string aR() { return ayl[86] ?? aym(86, 1365, 52); }
        
        public static string ar() { return ayl[87] ?? aym(87, 1417, 93); }
        
        public static string aS() { return ayl[88] ?? aym(88, 1510, 110); }
        
        /// <summary>
        /// The @ prefix lets the C# keyword as serve as a method name, so callers write rs.@as();
        /// its slot is 89 and its span is 1620 to 1630.
        /// </summary>
        public static string @as() { return ayl[89] ?? aym(89, 1620, 11); }
        
        public static string aT() { return ayl[90] ?? aym(90, 1631, 31); }
        
        public static string at() { return ayl[91] ?? aym(91, 1662, 11); }
        
        public static string aU() { return ayl[92] ?? aym(92, 1673, 9); }
        
        public static string au() { return ayl[93] ?? aym(93, 1682, 1); }
        
        public static string aV() { return ayl[94] ?? aym(94, 1683, 1); }
        
        public static string av() { return ayl[95] ?? aym(95, 1684, 16); }
        
        public static string aW() { return ayl[96] ?? aym(96, 1700, 3); }
        
        public static string aw() { return ayl[97] ?? aym(97, 1703, 5); }
        
        public static string aX() { return ayl[98] ?? aym(98, 1708, 8); }
        
        public static string ax() { return ayl[99] ?? aym(99, 1716, 6); }
        
        public static string aY() { return ayl[100] ?? aym(100, 1722, 8); }
        
        public static string ay() { return ayl[101] ?? aym(101, 1730, 7); }
        
        public static string aZ() { return ayl[102] ?? aym(102, 1737, 10); }
        
        public static string az() { return ayl[103] ?? aym(103, 1747, 8); }
        
        public static string BA() { return ayl[104] ?? aym(104, 1755, 5); }
        
        public static string Ba() { return ayl[105] ?? aym(105, 1760, 8); }
        
        public static string BB() { return ayl[106] ?? aym(106, 1768, 1); }
        
        public static string Bb() { return ayl[107] ?? aym(107, 1769, 1); }
        
        public static string BC() { return ayl[108] ?? aym(108, 1770, 1); }
        
        public static string Bc() { return ayl[109] ?? aym(109, 1771, 6); }
        
        public static string BD() { return ayl[110] ?? aym(110, 1777, 26); }
        
        public static string Bd() { return ayl[111] ?? aym(111, 1803, 37); }
        
        public static string BE() { return ayl[112] ?? aym(112, 1840, 48); }
        
        public static string Be() { return ayl[113] ?? aym(113, 1888, 7); }
        
        public static string BF() { return ayl[114] ?? aym(114, 1895, 32); }
        
        public static string Bf() { return ayl[115] ?? aym(115, 1927, 2); }
        
        public static string BG() { return ayl[116] ?? aym(116, 1929, 4); }
        
        public static string Bg() { return ayl[117] ?? aym(117, 1933, 7); }
        
        public static string BH() { return ayl[118] ?? aym(118, 1940, 5); }
        
        public static string Bh() { return ayl[119] ?? aym(119, 1945, 7); }
        
        public static string BI() { return ayl[120] ?? aym(120, 1952, 7); }
        
        public static string Bi() { return ayl[121] ?? aym(121, 1959, 6); }
        
        public static string BJ() { return ayl[122] ?? aym(122, 1965, 7); }
        
        public static string Bj() { return ayl[123] ?? aym(123, 1972, 24); }
        
        public static string BK() { return ayl[124] ?? aym(124, 1996, 49); }
        
        public static string Bk() { return ayl[125] ?? aym(125, 2045, 2); }
        
        public static string BL() { return ayl[126] ?? aym(126, 2047, 30); }
        
        public static string Bl() { return ayl[127] ?? aym(127, 2077, 37); }
        
        public static string BM() { return ayl[128] ?? aym(128, 2114, 6); }
        
        public static string Bm() { return ayl[129] ?? aym(129, 2120, 6); }
        
        public static string BN() { return ayl[130] ?? aym(130, 2126, 5); }
        
        public static string Bn() { return ayl[131] ?? aym(131, 2131, 2); }
        
        public static string BO() { return ayl[132] ?? aym(132, 2133, 71); }
        
        public static string Bo() { return ayl[133] ?? aym(133, 2204, 4); }
        
        public static string BP() { return ayl[134] ?? aym(134, 2208, 9); }
        
        public static string Bp() { return ayl[135] ?? aym(135, 2217, 4); }
        
        public static string BQ() { return ayl[136] ?? aym(136, 2221, 8); }
        
        public static string Bq() { return ayl[137] ?? aym(137, 2229, 7); }
        
        public static string BR() { return ayl[138] ?? aym(138, 2236, 10); }
        
        public static string Br() { return ayl[139] ?? aym(139, 2246, 24); }
        
        public static string BS() { return ayl[140] ?? aym(140, 2270, 112); }
        
        public static string Bs() { return ayl[141] ?? aym(141, 2382, 5); }
        
        public static string BT() { return ayl[142] ?? aym(142, 2387, 5); }
        
        /// <summary>
        /// The 163-byte span from 2392 ends at 2554, just before BU's offset of 2555.
        /// </summary>
        public static string Bt() { return ayl[143] ?? aym(143, 2392, 163); }
        
        public static string BU() { return ayl[144] ?? aym(144, 2555, 10); }
        
        public static string Bu() { return ayl[145] ?? aym(145, 2565, 10); }
        
        public static string BV() { return ayl[146] ?? aym(146, 2575, 87); }
        
        public static string Bv() { return ayl[147] ?? aym(147, 2662, 7); }
        
        public static string BW() { return ayl[148] ?? aym(148, 2669, 7); }
        
        /// <summary>
        /// 2676 + 132 = 2808, the start of BX; the 132-byte span is decoded in one GetString call
        /// like the short ones, so long entries cost more only on their first request.
        /// </summary>
        public static string Bw() { return ayl[149] ?? aym(149, 2676, 132); }
        
        public static string BX() { return ayl[150] ?? aym(150, 2808, 12); }
        
        public static string Bx() { return ayl[151] ?? aym(151, 2820, 12); }
        
        public static string BY() { return ayl[152] ?? aym(152, 2832, 65); }
        
        public static string By() { return ayl[153] ?? aym(153, 2897, 17); }
        
        public static string BZ() { return ayl[154] ?? aym(154, 2914, 31); }
        
        public static string Bz() { return ayl[155] ?? aym(155, 2945, 83); }
        
        public static string bA() { return ayl[156] ?? aym(156, 3028, 15); }
        
        public static string ba() { return ayl[157] ?? aym(157, 3043, 15); }
        
        public static string bB() { return ayl[158] ?? aym(158, 3058, 118); }
        
        public static string bb() { return ayl[159] ?? aym(159, 3176, 16); }
        
        public static string bC() { return ayl[160] ?? aym(160, 3192, 16); }
        
        public static string bc() { return ayl[161] ?? aym(161, 3208, 79); }
        
        public static string bD() { return ayl[162] ?? aym(162, 3287, 4); }
        
        public static string bd() { return ayl[163] ?? aym(163, 3291, 6); }
        
        public static string bE() { return ayl[164] ?? aym(164, 3297, 6); }
        
        public static string be() { return ayl[165] ?? aym(165, 3303, 9); }
        
        public static string bF() { return ayl[166] ?? aym(166, 3312, 3); }
        
        public static string bf() { return ayl[167] ?? aym(167, 3315, 6); }
        
        public static string bG() { return ayl[168] ?? aym(168, 3321, 4); }
        
        public static string bg() { return ayl[169] ?? aym(169, 3325, 9); }
        
        public static string bH() { return ayl[170] ?? aym(170, 3334, 23); }
        
        public static string bh() { return ayl[171] ?? aym(171, 3357, 4); }
        
        public static string bI() { return ayl[172] ?? aym(172, 3361, 7); }
        
        public static string bi() { return ayl[173] ?? aym(173, 3368, 6); }
        
        public static string bJ() { return ayl[174] ?? aym(174, 3374, 6); }
        
        public static string bj() { return ayl[175] ?? aym(175, 3380, 10); }
        
        /// <summary>
        /// Entry 176 ends at 3390 + 120 = 3510, where the longest entry begins.
        /// </summary>
        public static string bK() { return ayl[176] ?? aym(176, 3390, 120); }
        
        /// <summary>
        /// At 1342 bytes this is the longest span in the table, running to 4852, the offset of bL.
        /// After its first request, its decoded copy stays in ayl alongside the bytes in ayk for as
        /// long as the slot is not overwritten, so the text is held twice.
        /// </summary>
        public static string bk() { return ayl[177] ?? aym(177, 3510, 1342); }
        
        /// <summary>
        /// 4852 + 203 = 5055, the start of bl.
        /// </summary>
        public static string bL() { return ayl[178] ?? aym(178, 4852, 203); }
        
        /// <summary>
        /// 5055 + 674 = 5729, where bM begins. Entries 177 to 179 together occupy 1342 + 203 + 674
        /// = 2219 bytes, nearly a quarter of the 9199-byte array.
        /// </summary>
        public static string bl() { return ayl[179] ?? aym(179, 5055, 674); }
        
        public static string bM() { return ayl[180] ?? aym(180, 5729, 6); }
        
        public static string bm() { return ayl[181] ?? aym(181, 5735, 5); }
        
        public static string bN() { return ayl[182] ?? aym(182, 5740, 8); }
        
        public static string bn() { return ayl[183] ?? aym(183, 5748, 5); }
        
        public static string bO() { return ayl[184] ?? aym(184, 5753, 21); }
        
        public static string bo() { return ayl[185] ?? aym(185, 5774, 16); }
        
        public static string bP() { return ayl[186] ?? aym(186, 5790, 4); }
        
        public static string bp() { return ayl[187] ?? aym(187, 5794, 4); }
        
        public static string bQ() { return ayl[188] ?? aym(188, 5798, 13); }
        
        public static string bq() { return ayl[189] ?? aym(189, 5811, 9); }
        
        public static string bR() { return ayl[190] ?? aym(190, 5820, 13); }
        
        public static string br() { return ayl[191] ?? aym(191, 5833, 6); }
        
        public static string bS() { return ayl[192] ?? aym(192, 5839, 5); }
        
        public static string bs() { return ayl[193] ?? aym(193, 5844, 12); }
        
        public static string bT() { return ayl[194] ?? aym(194, 5856, 13); }
        
        public static string bt() { return ayl[195] ?? aym(195, 5869, 11); }
        
        public static string bU() { return ayl[196] ?? aym(196, 5880, 8); }
        
        public static string bu() { return ayl[197] ?? aym(197, 5888, 5); }
        
        public static string bV() { return ayl[198] ?? aym(198, 5893, 13); }
        
        public static string bv() { return ayl[199] ?? aym(199, 5906, 17); }
        
        public static string bW() { return ayl[200] ?? aym(200, 5923, 7); }
        
        public static string bw() { return ayl[201] ?? aym(201, 5930, 7); }
        
        public static string bX() { return ayl[202] ?? aym(202, 5937, 26); }
        
        public static string bx() { return ayl[203] ?? aym(203, 5963, 10); }
        
        public static string bY() { return ayl[204] ?? aym(204, 5973, 8); }
        
        public static string by() { return ayl[205] ?? aym(205, 5981, 9); }
        
        public static string bZ() { return ayl[206] ?? aym(206, 5990, 2); }
        
        public static string bz() { return ayl[207] ?? aym(207, 5992, 13); }
        
        /// <summary>
        /// Index 208 begins the C-prefixed pairs. The upper-then-lower naming continues unchanged,
        /// so the position in the list, the slot index and the offset all advance together.
        /// </summary>
        public static string CA() { return ayl[208] ?? aym(208, 6005, 93); }
        
        public static string Ca() { return ayl[209] ?? aym(209, 6098, 5); }
        
        public static string CB() { return ayl[210] ?? aym(210, 6103, 4); }
        
        public static string Cb() { return ayl[211] ?? aym(211, 6107, 58); }
        
        public static string CC() { return ayl[212] ?? aym(212, 6165, 42); }
        
        public static string Cc() { return ayl[213] ?? aym(213, 6207, 7); }
        
        public static string CD() { return ayl[214] ?? aym(214, 6214, 26); }
        
        public static string Cd() { return ayl[215] ?? aym(215, 6240, 72); }
        
        public static string CE() { return ayl[216] ?? aym(216, 6312, 18); }
        
        public static string Ce() { return ayl[217] ?? aym(217, 6330, 95); }
        
        public static string CF() { return ayl[218] ?? aym(218, 6425, 55); }
        
        public static string Cf() { return ayl[219] ?? aym(219, 6480, 48); }
        
        public static string CG() { return ayl[220] ?? aym(220, 6528, 14); }
        
        public static string Cg() { return ayl[221] ?? aym(221, 6542, 100); }
        
        public static string CH() { return ayl[222] ?? aym(222, 6642, 20); }
        
        public static string Ch() { return ayl[223] ?? aym(223, 6662, 3); }
        
        public static string CI() { return ayl[224] ?? aym(224, 6665, 16); }
        
        public static string Ci() { return ayl[225] ?? aym(225, 6681, 3); }
        
        public static string CJ() { return ayl[226] ?? aym(226, 6684, 18); }
        
        public static string Cj() { return ayl[227] ?? aym(227, 6702, 9); }
        
        public static string CK() { return ayl[228] ?? aym(228, 6711, 19); }
        
        /// <summary>
        /// 6730 + 114 = 6844, the offset CL uses.
        /// </summary>
        public static string Ck() { return ayl[229] ?? aym(229, 6730, 114); }
        
        public static string CL() { return ayl[230] ?? aym(230, 6844, 16); }
        
        public static string Cl() { return ayl[231] ?? aym(231, 6860, 15); }
        
        public static string CM() { return ayl[232] ?? aym(232, 6875, 67); }
        
        public static string Cm() { return ayl[233] ?? aym(233, 6942, 48); }
        
        public static string CN() { return ayl[234] ?? aym(234, 6990, 3); }
        
        public static string Cn() { return ayl[235] ?? aym(235, 6993, 8); }
        
        public static string CO() { return ayl[236] ?? aym(236, 7001, 35); }
        
        public static string Co() { return ayl[237] ?? aym(237, 7036, 17); }
        
        public static string CP() { return ayl[238] ?? aym(238, 7053, 45); }
        
        public static string Cp() { return ayl[239] ?? aym(239, 7098, 2); }
        
        public static string CQ() { return ayl[240] ?? aym(240, 7100, 7); }
        
        public static string Cq() { return ayl[241] ?? aym(241, 7107, 2); }
        
        public static string CR() { return ayl[242] ?? aym(242, 7109, 12); }
        
        public static string Cr() { return ayl[243] ?? aym(243, 7121, 10); }
        
        public static string CS() { return ayl[244] ?? aym(244, 7131, 14); }
        
        public static string Cs() { return ayl[245] ?? aym(245, 7145, 7); }
        
        public static string CT() { return ayl[246] ?? aym(246, 7152, 15); }
        
        public static string Ct() { return ayl[247] ?? aym(247, 7167, 1); }
        
        public static string CU() { return ayl[248] ?? aym(248, 7168, 8); }
        
        public static string Cu() { return ayl[249] ?? aym(249, 7176, 26); }
        
        public static string CV() { return ayl[250] ?? aym(250, 7202, 19); }
        
        public static string Cv() { return ayl[251] ?? aym(251, 7221, 7); }
        
        public static string CW() { return ayl[252] ?? aym(252, 7228, 7); }
        
        public static string Cw() { return ayl[253] ?? aym(253, 7235, 25); }
        
        public static string CX() { return ayl[254] ?? aym(254, 7260, 29); }
        
        public static string Cx() { return ayl[255] ?? aym(255, 7289, 2); }
        
        public static string CY() { return ayl[256] ?? aym(256, 7291, 2); }
        
        public static string Cy() { return ayl[257] ?? aym(257, 7293, 13); }
        
        public static string CZ() { return ayl[258] ?? aym(258, 7306, 17); }
        
        public static string Cz() { return ayl[259] ?? aym(259, 7323, 5); }
        
        /// <summary>
        /// Halfway through the c-prefixed pairs, the chain still holds: Cz ends at 7323 + 5 = 7328,
        /// and this entry takes 29 bytes up to 7357.
        /// </summary>
        public static string cA() { return ayl[260] ?? aym(260, 7328, 29); }
        
        public static string ca() { return ayl[261] ?? aym(261, 7357, 18); }
        
        public static string cB() { return ayl[262] ?? aym(262, 7375, 45); }
        
        public static string cb() { return ayl[263] ?? aym(263, 7420, 13); }
        
        public static string cC() { return ayl[264] ?? aym(264, 7433, 8); }
        
        public static string cc() { return ayl[265] ?? aym(265, 7441, 15); }
        
        public static string cD() { return ayl[266] ?? aym(266, 7456, 12); }
        
        public static string cd() { return ayl[267] ?? aym(267, 7468, 2); }
        
        public static string cE() { return ayl[268] ?? aym(268, 7470, 7); }
        
        public static string ce() { return ayl[269] ?? aym(269, 7477, 9); }
        
        public static string cF() { return ayl[270] ?? aym(270, 7486, 16); }
        
        public static string cf() { return ayl[271] ?? aym(271, 7502, 11); }
        
        public static string cG() { return ayl[272] ?? aym(272, 7513, 13); }
        
        public static string cg() { return ayl[273] ?? aym(273, 7526, 3); }
        
        public static string cH() { return ayl[274] ?? aym(274, 7529, 3); }
        
        public static string ch() { return ayl[275] ?? aym(275, 7532, 5); }
        
        public static string cI() { return ayl[276] ?? aym(276, 7537, 14); }
        
        public static string ci() { return ayl[277] ?? aym(277, 7551, 6); }
        
        public static string cJ() { return ayl[278] ?? aym(278, 7557, 11); }
        
        /// <summary>
        /// 7568 + 157 = 7725, the offset of cK.
        /// </summary>
        public static string cj() { return ayl[279] ?? aym(279, 7568, 157); }
        
        public static string cK() { return ayl[280] ?? aym(280, 7725, 12); }
        
        public static string ck() { return ayl[281] ?? aym(281, 7737, 6); }
        
        public static string cL() { return ayl[282] ?? aym(282, 7743, 10); }
        
        public static string cl() { return ayl[283] ?? aym(283, 7753, 6); }
        
        public static string cM() { return ayl[284] ?? aym(284, 7759, 48); }
        
        public static string cm() { return ayl[285] ?? aym(285, 7807, 8); }
        
        public static string cN() { return ayl[286] ?? aym(286, 7815, 94); }
        
        public static string cn() { return ayl[287] ?? aym(287, 7909, 58); }
        
        public static string cO() { return ayl[288] ?? aym(288, 7967, 66); }
        
        public static string co() { return ayl[289] ?? aym(289, 8033, 40); }
        
        /// <summary>
        /// 8073 + 244 = 8317, the offset of cp; this is the last entry longer than 100 bytes.
        /// </summary>
        public static string cP() { return ayl[290] ?? aym(290, 8073, 244); }
        
        public static string cp() { return ayl[291] ?? aym(291, 8317, 3); }
        
        public static string cQ() { return ayl[292] ?? aym(292, 8320, 26); }
        
        public static string cq() { return ayl[293] ?? aym(293, 8346, 60); }
        
        public static string cR() { return ayl[294] ?? aym(294, 8406, 4); }
        
        public static string cr() { return ayl[295] ?? aym(295, 8410, 5); }
        
        public static string cS() { return ayl[296] ?? aym(296, 8415, 5); }
        
        public static string cs() { return ayl[297] ?? aym(297, 8420, 54); }
        
        public static string cT() { return ayl[298] ?? aym(298, 8474, 13); }
        
        public static string ct() { return ayl[299] ?? aym(299, 8487, 19); }
        
        public static string cU() { return ayl[300] ?? aym(300, 8506, 19); }
        
        public static string cu() { return ayl[301] ?? aym(301, 8525, 18); }
        
        public static string cV() { return ayl[302] ?? aym(302, 8543, 13); }
        
        public static string cv() { return ayl[303] ?? aym(303, 8556, 5); }
        
        public static string cW() { return ayl[304] ?? aym(304, 8561, 13); }
        
        public static string cw() { return ayl[305] ?? aym(305, 8574, 5); }
        
        public static string cX() { return ayl[306] ?? aym(306, 8579, 10); }
        
        public static string cx() { return ayl[307] ?? aym(307, 8589, 16); }
        
        public static string cY() { return ayl[308] ?? aym(308, 8605, 14); }
        
        public static string cy() { return ayl[309] ?? aym(309, 8619, 15); }
        
        public static string cZ() { return ayl[310] ?? aym(310, 8634, 12); }
        
        public static string cz() { return ayl[311] ?? aym(311, 8646, 8); }
        
        public static string DA() { return ayl[312] ?? aym(312, 8654, 9); }
        
        public static string Da() { return ayl[313] ?? aym(313, 8663, 30); }
        
        public static string DB() { return ayl[314] ?? aym(314, 8693, 6); }
        
        public static string Db() { return ayl[315] ?? aym(315, 8699, 30); }
        
        public static string DC() { return ayl[316] ?? aym(316, 8729, 5); }
        
        public static string Dc() { return ayl[317] ?? aym(317, 8734, 8); }
        
        /// <summary>
        /// One byte at 8742, so Dd starts at 8743.
        /// </summary>
        public static string DD() { return ayl[318] ?? aym(318, 8742, 1); }
        
        public static string Dd() { return ayl[319] ?? aym(319, 8743, 13); }
        
        public static string DE() { return ayl[320] ?? aym(320, 8756, 14); }
        
        public static string De() { return ayl[321] ?? aym(321, 8770, 19); }
        
        public static string DF() { return ayl[322] ?? aym(322, 8789, 20); }
        
        public static string Df() { return ayl[323] ?? aym(323, 8809, 6); }
        
        public static string DG() { return ayl[324] ?? aym(324, 8815, 10); }
        
        public static string Dg() { return ayl[325] ?? aym(325, 8825, 6); }
        
        public static string DH() { return ayl[326] ?? aym(326, 8831, 7); }
        
        public static string Dh() { return ayl[327] ?? aym(327, 8838, 10); }
        
        public static string DI() { return ayl[328] ?? aym(328, 8848, 20); }
        
        public static string Di() { return ayl[329] ?? aym(329, 8868, 10); }
        
        public static string DJ() { return ayl[330] ?? aym(330, 8878, 17); }
        
        public static string Dj() { return ayl[331] ?? aym(331, 8895, 6); }
        
        public static string DK() { return ayl[332] ?? aym(332, 8901, 17); }
        
        public static string Dk() { return ayl[333] ?? aym(333, 8918, 16); }
        
        public static string DL() { return ayl[334] ?? aym(334, 8934, 3); }
        
        public static string Dl() { return ayl[335] ?? aym(335, 8937, 13); }
        
        public static string DM() { return ayl[336] ?? aym(336, 8950, 7); }
        
        public static string Dm() { return ayl[337] ?? aym(337, 8957, 5); }
        
        public static string DN() { return ayl[338] ?? aym(338, 8962, 28); }
        
        public static string Dn() { return ayl[339] ?? aym(339, 8990, 6); }
        
        public static string DO() { return ayl[340] ?? aym(340, 8996, 4); }
        
        public static string Do() { return ayl[341] ?? aym(341, 9000, 6); }
        
        public static string DP() { return ayl[342] ?? aym(342, 9006, 5); }
        
        public static string Dp() { return ayl[343] ?? aym(343, 9011, 5); }
        
        /// <summary>
        /// DQ and Dq each take a single byte, at 9016 and 9017, with no separator between them.
        /// Nothing inside ayk marks where one entry ends; only the offset and length arguments
        /// passed to aym divide the bytes.
        /// </summary>
        public static string DQ() { return ayl[344] ?? aym(344, 9016, 1); }
        
        public static string Dq() { return ayl[345] ?? aym(345, 9017, 1); }
        
        public static string DR() { return ayl[346] ?? aym(346, 9018, 4); }
        
        public static string Dr() { return ayl[347] ?? aym(347, 9022, 10); }
        
        public static string DS() { return ayl[348] ?? aym(348, 9032, 9); }
        
        public static string Ds() { return ayl[349] ?? aym(349, 9041, 12); }
        
        public static string DT() { return ayl[350] ?? aym(350, 9053, 12); }
        
        public static string Dt() { return ayl[351] ?? aym(351, 9065, 9); }
        
        public static string DU() { return ayl[352] ?? aym(352, 9074, 19); }
        
        public static string Du() { return ayl[353] ?? aym(353, 9093, 17); }
        
        public static string DV() { return ayl[354] ?? aym(354, 9110, 12); }
        
        public static string Dv() { return ayl[355] ?? aym(355, 9122, 24); }
        
        public static string DW() { return ayl[356] ?? aym(356, 9146, 6); }
        
        public static string Dw() { return ayl[357] ?? aym(357, 9152, 4); }
        
        public static string DX() { return ayl[358] ?? aym(358, 9156, 7); }
        
        public static string Dx() { return ayl[359] ?? aym(359, 9163, 8); }
        
        public static string DY() { return ayl[360] ?? aym(360, 9171, 10); }
        
        public static string Dy() { return ayl[361] ?? aym(361, 9181, 1); }
        
        public static string DZ() { return ayl[362] ?? aym(362, 9182, 7); }
        
        /// <summary>
        /// Last entry, using slot 363 and bytes 9189 to 9198. A new entry would take slot 364 at
        /// offset 9199, which needs ayl grown to at least 365 slots and the new bytes appended to
        /// ayk after the current end.
        /// </summary>
        public static string Dz() { return ayl[363] ?? aym(363, 9189, 10); }
        
        #endregion
    }
}
