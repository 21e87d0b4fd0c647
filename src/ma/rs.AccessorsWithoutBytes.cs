/*
 * Declares the accessors that the code calls and neither rs.cs nor rs.LaterAccessors.cs holds, in
 * the form of the latter. Each slot continues the naming sequence (A=0, a=1, B=2 ... z=51; a
 * two-letter name XY takes 52*X+Y). Their byte spans are not in the project, so each names none:
 * offset 15494, where the known spans end, and length 0.
 */
namespace ma {
  internal partial class rs {
    /// <summary>
    /// Returns strings by slot number. Each accessor reads ayl at the index written in its body,
    /// and only when that read yields null does it call aym with that same index, the offset 15494
    /// and the length 0, returning whatever aym gives back. The accessors share only ayl and aym,
    /// and they need no call order. No accessor writes to ayl, so a later call reaches aym again
    /// unless the slot has become non-null in the meantime. Hb's slot follows the name rule: H is
    /// 14 and b is 3, so 52*14+3 = 731, which is 0x2db.
    /// </summary>
    public static string Hb() {
      // The ?? operator evaluates ayl[0x2db] first and calls aym only when that read is null. Any
      // non-null value comes back untouched, and aym's arguments are then never evaluated. If aym
      // returns null, Hb returns null too. If aym throws, the exception reaches the caller,
      // because nothing here catches it.
      return ayl[0x2db] ?? aym(0x2db, 15494, 0); // 15494
    }
    /// <summary>
    /// HL reads slot 0x2ee: H is 14 and L is 22, so 52*14+22 = 750 = 0x2ee. Slots 732 to 749 lie
    /// between Hb and HL and have no accessor in this file. An accessor written for one of them
    /// must take its hex from the same formula, or its name and slot will disagree.
    /// </summary>
    public static string HL() {
      // The slot number appears twice, once as ayl's index and once as aym's first argument. Both
      // must change together; otherwise the slot checked for null would differ from the slot
      // number passed to aym.
      return ayl[0x2ee] ?? aym(0x2ee, 15494, 0); // 15494
    }
    /// <summary>
    /// Q is 32, so HQ lands on 728+32 = 760 = 0x2f8. The next accessor, HR, starts at 762, so slot
    /// 761, which the rule gives to Hq, is read by no accessor in this file.
    /// </summary>
    public static string HQ() {
      return ayl[0x2f8] ?? aym(0x2f8, 15494, 0); // 15494
    }
    /// <summary>
    /// R is 34, so HR reads 52*14+34 = 762 = 0x2fa. From here the slots run without a gap up to Hz
    /// at 779.
    /// </summary>
    public static string HR() {
      return ayl[0x2fa] ?? aym(0x2fa, 15494, 0); // 15494
    }
    /// <summary>
    /// C# identifiers are case-sensitive, so Hr and HR are separate methods. Lowercase r is 35, one
    /// above uppercase R, which puts Hr at 763 = 0x2fb. Calling the wrong case compiles and
    /// silently reads the neighbouring slot.
    /// </summary>
    public static string Hr() {
      return ayl[0x2fb] ?? aym(0x2fb, 15494, 0); // 15494
    }
    public static string HS() {
      return ayl[0x2fc] ?? aym(0x2fc, 15494, 0); // 15494
    }
    public static string Hs() {
      // s is 37, so Hs reads 728+37 = 765 = 0x2fd; its uppercase twin HS sits one below at 764 =
      // 0x2fc.
      return ayl[0x2fd] ?? aym(0x2fd, 15494, 0); // 15494
    }
    public static string HT() {
      return ayl[0x2fe] ?? aym(0x2fe, 15494, 0); // 15494
    }
    public static string Ht() {
      return ayl[0x2ff] ?? aym(0x2ff, 15494, 0); // 15494
    }
    public static string HU() {
      // The offset 15494 is written in decimal, while the slot is in hex. Here 0x300 is 768, which
      // is 52*14+40 for U. The offset is the same literal throughout these accessors, so only the
      // slot number tells one aym call from another.
      return ayl[0x300] ?? aym(0x300, 15494, 0); // 15494
    }
    public static string Hu() {
      return ayl[0x301] ?? aym(0x301, 15494, 0); // 15494
    }
    public static string HV() {
      return ayl[0x302] ?? aym(0x302, 15494, 0); // 15494
    }
    public static string Hv() {
      return ayl[0x303] ?? aym(0x303, 15494, 0); // 15494
    }
    public static string HW() {
      return ayl[0x304] ?? aym(0x304, 15494, 0); // 15494
    }
    public static string Hw() {
      return ayl[0x305] ?? aym(0x305, 15494, 0); // 15494
    }
    /// <summary>
    /// X is 46, so HX reads 728+46 = 774 = 0x306, and Hx follows at 775 = 0x307.
    /// </summary>
    public static string HX() {
      return ayl[0x306] ?? aym(0x306, 15494, 0); // 15494
    }
    public static string Hx() {
      return ayl[0x307] ?? aym(0x307, 15494, 0); // 15494
    }
    public static string HY() {
      return ayl[0x308] ?? aym(0x308, 15494, 0); // 15494
    }
    public static string Hy() {
      return ayl[0x309] ?? aym(0x309, 15494, 0); // 15494
    }
    /// <summary>
    /// Z is 50, so HZ reads 728+50 = 778 = 0x30a, the last uppercase second letter in the H run.
    /// </summary>
    public static string HZ() {
      return ayl[0x30a] ?? aym(0x30a, 15494, 0); // 15494
    }
    /// <summary>
    /// z is 51, the largest value a second letter can take, so Hz at 779 = 0x30b ends the run that
    /// begins with H. The next name, hA, raises the first letter from 14 to 15, which adds exactly
    /// 52 and lands on 780.
    /// </summary>
    public static string Hz() {
      return ayl[0x30b] ?? aym(0x30b, 15494, 0); // 15494
    }
    /// <summary>
    /// A lowercase first letter continues the count rather than restarting it: h is 15 and A is 0,
    /// so hA reads 52*15 = 780 = 0x30c.
    /// </summary>
    public static string hA() {
      return ayl[0x30c] ?? aym(0x30c, 15494, 0); // 15494
    }
    public static string ha() {
      return ayl[0x30d] ?? aym(0x30d, 15494, 0); // 15494
    }
    public static string hB() {
      return ayl[0x30e] ?? aym(0x30e, 15494, 0); // 15494
    }
    public static string hb() {
      return ayl[0x30f] ?? aym(0x30f, 15494, 0); // 15494
    }
    public static string hC() {
      return ayl[0x310] ?? aym(0x310, 15494, 0); // 15494
    }
    public static string hc() {
      return ayl[0x311] ?? aym(0x311, 15494, 0); // 15494
    }
    public static string hD() {
      return ayl[0x312] ?? aym(0x312, 15494, 0); // 15494
    }
    public static string hd() {
      return ayl[0x313] ?? aym(0x313, 15494, 0); // 15494
    }
    public static string hE() {
      return ayl[0x314] ?? aym(0x314, 15494, 0); // 15494
    }
    public static string he() {
      return ayl[0x315] ?? aym(0x315, 15494, 0); // 15494
    }
    public static string hF() {
      return ayl[0x316] ?? aym(0x316, 15494, 0); // 15494
    }
    public static string hf() {
      return ayl[0x317] ?? aym(0x317, 15494, 0); // 15494
    }
    public static string hG() {
      return ayl[0x318] ?? aym(0x318, 15494, 0); // 15494
    }
    public static string hg() {
      return ayl[0x319] ?? aym(0x319, 15494, 0); // 15494
    }
    public static string hH() {
      return ayl[0x31a] ?? aym(0x31a, 15494, 0); // 15494
    }
    public static string hh() {
      return ayl[0x31b] ?? aym(0x31b, 15494, 0); // 15494
    }
    public static string hI() {
      return ayl[0x31c] ?? aym(0x31c, 15494, 0); // 15494
    }
    /// <summary>
    /// i is 17, so hi reads 780+17 = 797 = 0x31d. The second letter alone moves the slot within the
    /// 52-wide block set by the first letter h.
    /// </summary>
    public static string hi() {
      return ayl[0x31d] ?? aym(0x31d, 15494, 0); // 15494
    }
    public static string hJ() {
      return ayl[0x31e] ?? aym(0x31e, 15494, 0); // 15494
    }
    public static string hj() {
      return ayl[0x31f] ?? aym(0x31f, 15494, 0); // 15494
    }
    public static string hK() {
      return ayl[0x320] ?? aym(0x320, 15494, 0); // 15494
    }
    public static string hk() {
      return ayl[0x321] ?? aym(0x321, 15494, 0); // 15494
    }
    public static string hL() {
      return ayl[0x322] ?? aym(0x322, 15494, 0); // 15494
    }
    public static string hl() {
      return ayl[0x323] ?? aym(0x323, 15494, 0); // 15494
    }
    /// <summary>
    /// M is 24, so hM reads 780+24 = 804 = 0x324, with hm directly after it at 805 = 0x325.
    /// </summary>
    public static string hM() {
      return ayl[0x324] ?? aym(0x324, 15494, 0); // 15494
    }
    public static string hm() {
      return ayl[0x325] ?? aym(0x325, 15494, 0); // 15494
    }
    public static string hN() {
      return ayl[0x326] ?? aym(0x326, 15494, 0); // 15494
    }
    public static string hn() {
      return ayl[0x327] ?? aym(0x327, 15494, 0); // 15494
    }
    public static string hO() {
      return ayl[0x328] ?? aym(0x328, 15494, 0); // 15494
    }
    public static string ho() {
      return ayl[0x329] ?? aym(0x329, 15494, 0); // 15494
    }
    public static string hP() {
      return ayl[0x32a] ?? aym(0x32a, 15494, 0); // 15494
    }
    public static string hp() {
      return ayl[0x32b] ?? aym(0x32b, 15494, 0); // 15494
    }
    public static string hQ() {
      return ayl[0x32c] ?? aym(0x32c, 15494, 0); // 15494
    }
    public static string hq() {
      return ayl[0x32d] ?? aym(0x32d, 15494, 0); // 15494
    }
    public static string hR() {
      return ayl[0x32e] ?? aym(0x32e, 15494, 0); // 15494
    }
    public static string hr() {
      return ayl[0x32f] ?? aym(0x32f, 15494, 0); // 15494
    }
    /// <summary>
    /// S is 36, so hS reads 780+36 = 816 = 0x330; hs follows at 817.
    /// </summary>
    public static string hS() {
      return ayl[0x330] ?? aym(0x330, 15494, 0); // 15494
    }
    public static string hs() {
      return ayl[0x331] ?? aym(0x331, 15494, 0); // 15494
    }
    public static string hT() {
      return ayl[0x332] ?? aym(0x332, 15494, 0); // 15494
    }
    public static string ht() {
      return ayl[0x333] ?? aym(0x333, 15494, 0); // 15494
    }
    public static string hU() {
      return ayl[0x334] ?? aym(0x334, 15494, 0); // 15494
    }
    public static string hu() {
      return ayl[0x335] ?? aym(0x335, 15494, 0); // 15494
    }
    public static string hV() {
      return ayl[0x336] ?? aym(0x336, 15494, 0); // 15494
    }
    public static string hv() {
      return ayl[0x337] ?? aym(0x337, 15494, 0); // 15494
    }
    public static string hW() {
      return ayl[0x338] ?? aym(0x338, 15494, 0); // 15494
    }
    public static string hw() {
      return ayl[0x339] ?? aym(0x339, 15494, 0); // 15494
    }
    public static string hX() {
      return ayl[0x33a] ?? aym(0x33a, 15494, 0); // 15494
    }
    public static string hx() {
      return ayl[0x33b] ?? aym(0x33b, 15494, 0); // 15494
    }
    public static string hY() {
      return ayl[0x33c] ?? aym(0x33c, 15494, 0); // 15494
    }
    public static string hy() {
      return ayl[0x33d] ?? aym(0x33d, 15494, 0); // 15494
    }
    public static string hZ() {
      return ayl[0x33e] ?? aym(0x33e, 15494, 0); // 15494
    }
    /// <summary>
    /// hz reads 780+51 = 831 = 0x33f, the top of the h block, so the next accessor, IA, opens a new
    /// block at 832.
    /// </summary>
    public static string hz() {
      return ayl[0x33f] ?? aym(0x33f, 15494, 0); // 15494
    }
    public static string IA() {
      return ayl[0x340] ?? aym(0x340, 15494, 0); // 15494
    }
    public static string Ia() {
      return ayl[0x341] ?? aym(0x341, 15494, 0); // 15494
    }
    public static string IB() {
      return ayl[0x342] ?? aym(0x342, 15494, 0); // 15494
    }
    public static string Ib() {
      return ayl[0x343] ?? aym(0x343, 15494, 0); // 15494
    }
    public static string IC() {
      return ayl[0x344] ?? aym(0x344, 15494, 0); // 15494
    }
    public static string Ic() {
      return ayl[0x345] ?? aym(0x345, 15494, 0); // 15494
    }
    /// <summary>
    /// D is 6 and d is 7, so ID reads 832+6 = 838 = 0x346 and Id reads 839 = 0x347. The two differ
    /// only in case, and so do their slots, by one.
    /// </summary>
    public static string ID() {
      return ayl[0x346] ?? aym(0x346, 15494, 0); // 15494
    }
    public static string Id() {
      return ayl[0x347] ?? aym(0x347, 15494, 0); // 15494
    }
    public static string IE() {
      return ayl[0x348] ?? aym(0x348, 15494, 0); // 15494
    }
    public static string Ie() {
      return ayl[0x349] ?? aym(0x349, 15494, 0); // 15494
    }
    public static string IF() {
      return ayl[0x34a] ?? aym(0x34a, 15494, 0); // 15494
    }
    public static string If() {
      return ayl[0x34b] ?? aym(0x34b, 15494, 0); // 15494
    }
    public static string IG() {
      return ayl[0x34c] ?? aym(0x34c, 15494, 0); // 15494
    }
    public static string Ig() {
      return ayl[0x34d] ?? aym(0x34d, 15494, 0); // 15494
    }
    public static string IH() {
      return ayl[0x34e] ?? aym(0x34e, 15494, 0); // 15494
    }
    public static string Ih() {
      return ayl[0x34f] ?? aym(0x34f, 15494, 0); // 15494
    }
    /// <summary>
    /// When both letters are I, each contributes its 16 in its own position: 52*16+16 = 848 =
    /// 0x350.
    /// </summary>
    public static string II() {
      return ayl[0x350] ?? aym(0x350, 15494, 0); // 15494
    }
    public static string Ii() {
      return ayl[0x351] ?? aym(0x351, 15494, 0); // 15494
    }
    public static string IJ() {
      return ayl[0x352] ?? aym(0x352, 15494, 0); // 15494
    }
    public static string Ij() {
      return ayl[0x353] ?? aym(0x353, 15494, 0); // 15494
    }
    public static string IK() {
      return ayl[0x354] ?? aym(0x354, 15494, 0); // 15494
    }
    public static string Ik() {
      return ayl[0x355] ?? aym(0x355, 15494, 0); // 15494
    }
    public static string IL() {
      return ayl[0x356] ?? aym(0x356, 15494, 0); // 15494
    }
    public static string Il() {
      return ayl[0x357] ?? aym(0x357, 15494, 0); // 15494
    }
    public static string IM() {
      return ayl[0x358] ?? aym(0x358, 15494, 0); // 15494
    }
    public static string Im() {
      return ayl[0x359] ?? aym(0x359, 15494, 0); // 15494
    }
    public static string IN() {
      return ayl[0x35a] ?? aym(0x35a, 15494, 0); // 15494
    }
    public static string In() {
      return ayl[0x35b] ?? aym(0x35b, 15494, 0); // 15494
    }
    public static string IO() {
      return ayl[0x35c] ?? aym(0x35c, 15494, 0); // 15494
    }
    public static string Io() {
      return ayl[0x35d] ?? aym(0x35d, 15494, 0); // 15494
    }
    public static string IP() {
      return ayl[0x35e] ?? aym(0x35e, 15494, 0); // 15494
    }
    public static string Ip() {
      return ayl[0x35f] ?? aym(0x35f, 15494, 0); // 15494
    }
    public static string IQ() {
      return ayl[0x360] ?? aym(0x360, 15494, 0); // 15494
    }
    public static string Iq() {
      return ayl[0x361] ?? aym(0x361, 15494, 0); // 15494
    }
    public static string IR() {
      return ayl[0x362] ?? aym(0x362, 15494, 0); // 15494
    }
    public static string Ir() {
      return ayl[0x363] ?? aym(0x363, 15494, 0); // 15494
    }
    public static string IS() {
      return ayl[0x364] ?? aym(0x364, 15494, 0); // 15494
    }
    public static string Is() {
      return ayl[0x365] ?? aym(0x365, 15494, 0); // 15494
    }
    public static string IT() {
      return ayl[0x366] ?? aym(0x366, 15494, 0); // 15494
    }
    public static string It() {
      return ayl[0x367] ?? aym(0x367, 15494, 0); // 15494
    }
    public static string IU() {
      return ayl[0x368] ?? aym(0x368, 15494, 0); // 15494
    }
    public static string Iu() {
      return ayl[0x369] ?? aym(0x369, 15494, 0); // 15494
    }
    public static string IV() {
      return ayl[0x36a] ?? aym(0x36a, 15494, 0); // 15494
    }
    public static string Iv() {
      return ayl[0x36b] ?? aym(0x36b, 15494, 0); // 15494
    }
    public static string IW() {
      return ayl[0x36c] ?? aym(0x36c, 15494, 0); // 15494
    }
    public static string Iw() {
      return ayl[0x36d] ?? aym(0x36d, 15494, 0); // 15494
    }
    public static string IX() {
      return ayl[0x36e] ?? aym(0x36e, 15494, 0); // 15494
    }
    public static string Ix() {
      return ayl[0x36f] ?? aym(0x36f, 15494, 0); // 15494
    }
    public static string IY() {
      return ayl[0x370] ?? aym(0x370, 15494, 0); // 15494
    }
    public static string Iy() {
      return ayl[0x371] ?? aym(0x371, 15494, 0); // 15494
    }
    public static string IZ() {
      return ayl[0x372] ?? aym(0x372, 15494, 0); // 15494
    }
    public static string Iz() {
      return ayl[0x373] ?? aym(0x373, 15494, 0); // 15494
    }
    /// <summary>
    /// Lowercase i as a first letter is 17, so iA reads 52*17 = 884 = 0x374.
    /// </summary>
    public static string iA() {
      return ayl[0x374] ?? aym(0x374, 15494, 0); // 15494
    }
    public static string ia() {
      return ayl[0x375] ?? aym(0x375, 15494, 0); // 15494
    }
    public static string iB() {
      return ayl[0x376] ?? aym(0x376, 15494, 0); // 15494
    }
    public static string ib() {
      return ayl[0x377] ?? aym(0x377, 15494, 0); // 15494
    }
    public static string iC() {
      return ayl[0x378] ?? aym(0x378, 15494, 0); // 15494
    }
    public static string ic() {
      return ayl[0x379] ?? aym(0x379, 15494, 0); // 15494
    }
    public static string iD() {
      return ayl[0x37a] ?? aym(0x37a, 15494, 0); // 15494
    }
    public static string id() {
      return ayl[0x37b] ?? aym(0x37b, 15494, 0); // 15494
    }
    public static string iE() {
      return ayl[0x37c] ?? aym(0x37c, 15494, 0); // 15494
    }
    public static string ie() {
      return ayl[0x37d] ?? aym(0x37d, 15494, 0); // 15494
    }
    public static string iF() {
      return ayl[0x37e] ?? aym(0x37e, 15494, 0); // 15494
    }
    /// <summary>
    /// The @ prefix lets the keyword if serve as a method name. The member's name is if, and
    /// callers must write rs.@if(). f is 11, so the slot is 884+11 = 895 = 0x37f.
    /// </summary>
    public static string @if() {
      return ayl[0x37f] ?? aym(0x37f, 15494, 0); // 15494
    }
    public static string iG() {
      return ayl[0x380] ?? aym(0x380, 15494, 0); // 15494
    }
    public static string ig() {
      return ayl[0x381] ?? aym(0x381, 15494, 0); // 15494
    }
    public static string iH() {
      return ayl[0x382] ?? aym(0x382, 15494, 0); // 15494
    }
    public static string ih() {
      return ayl[0x383] ?? aym(0x383, 15494, 0); // 15494
    }
    public static string iI() {
      return ayl[0x384] ?? aym(0x384, 15494, 0); // 15494
    }
    public static string ii() {
      return ayl[0x385] ?? aym(0x385, 15494, 0); // 15494
    }
    public static string iJ() {
      return ayl[0x386] ?? aym(0x386, 15494, 0); // 15494
    }
    public static string ij() {
      return ayl[0x387] ?? aym(0x387, 15494, 0); // 15494
    }
    public static string iK() {
      return ayl[0x388] ?? aym(0x388, 15494, 0); // 15494
    }
    public static string ik() {
      return ayl[0x389] ?? aym(0x389, 15494, 0); // 15494
    }
    public static string iL() {
      return ayl[0x38a] ?? aym(0x38a, 15494, 0); // 15494
    }
    public static string il() {
      return ayl[0x38b] ?? aym(0x38b, 15494, 0); // 15494
    }
    public static string iM() {
      return ayl[0x38c] ?? aym(0x38c, 15494, 0); // 15494
    }
    public static string im() {
      return ayl[0x38d] ?? aym(0x38d, 15494, 0); // 15494
    }
    public static string iN() {
      return ayl[0x38e] ?? aym(0x38e, 15494, 0); // 15494
    }
    public static string @in() {
      return ayl[0x38f] ?? aym(0x38f, 15494, 0); // 15494
    }
    public static string iO() {
      return ayl[0x390] ?? aym(0x390, 15494, 0); // 15494
    }
    public static string io() {
      return ayl[0x391] ?? aym(0x391, 15494, 0); // 15494
    }
    public static string iP() {
      return ayl[0x392] ?? aym(0x392, 15494, 0); // 15494
    }
    public static string ip() {
      return ayl[0x393] ?? aym(0x393, 15494, 0); // 15494
    }
    public static string iQ() {
      return ayl[0x394] ?? aym(0x394, 15494, 0); // 15494
    }
    public static string iq() {
      return ayl[0x395] ?? aym(0x395, 15494, 0); // 15494
    }
    public static string iR() {
      return ayl[0x396] ?? aym(0x396, 15494, 0); // 15494
    }
    public static string ir() {
      return ayl[0x397] ?? aym(0x397, 15494, 0); // 15494
    }
    public static string iS() {
      return ayl[0x398] ?? aym(0x398, 15494, 0); // 15494
    }
    public static string @is() {
      return ayl[0x399] ?? aym(0x399, 15494, 0); // 15494
    }
    public static string iT() {
      return ayl[0x39a] ?? aym(0x39a, 15494, 0); // 15494
    }
    /// <summary>
    /// it is not a keyword, so it is declared plainly. t is 39, giving 884+39 = 923 = 0x39b.
    /// </summary>
    public static string it() {
      return ayl[0x39b] ?? aym(0x39b, 15494, 0); // 15494
    }
    public static string iU() {
      return ayl[0x39c] ?? aym(0x39c, 15494, 0); // 15494
    }
    public static string iu() {
      return ayl[0x39d] ?? aym(0x39d, 15494, 0); // 15494
    }
    public static string iV() {
      return ayl[0x39e] ?? aym(0x39e, 15494, 0); // 15494
    }
    public static string iv() {
      return ayl[0x39f] ?? aym(0x39f, 15494, 0); // 15494
    }
    public static string iW() {
      return ayl[0x3a0] ?? aym(0x3a0, 15494, 0); // 15494
    }
    public static string iw() {
      return ayl[0x3a1] ?? aym(0x3a1, 15494, 0); // 15494
    }
    public static string iX() {
      return ayl[0x3a2] ?? aym(0x3a2, 15494, 0); // 15494
    }
    public static string ix() {
      return ayl[0x3a3] ?? aym(0x3a3, 15494, 0); // 15494
    }
    public static string iY() {
      return ayl[0x3a4] ?? aym(0x3a4, 15494, 0); // 15494
    }
    public static string iy() {
      return ayl[0x3a5] ?? aym(0x3a5, 15494, 0); // 15494
    }
    public static string iZ() {
      return ayl[0x3a6] ?? aym(0x3a6, 15494, 0); // 15494
    }
    public static string iz() {
      return ayl[0x3a7] ?? aym(0x3a7, 15494, 0); // 15494
    }
    /// <summary>
    /// J is 18, so JA opens its block at 52*18 = 936 = 0x3a8.
    /// </summary>
    public static string JA() {
      return ayl[0x3a8] ?? aym(0x3a8, 15494, 0); // 15494
    }
    public static string Ja() {
      return ayl[0x3a9] ?? aym(0x3a9, 15494, 0); // 15494
    }
    public static string JB() {
      return ayl[0x3aa] ?? aym(0x3aa, 15494, 0); // 15494
    }
    public static string Jb() {
      return ayl[0x3ab] ?? aym(0x3ab, 15494, 0); // 15494
    }
    public static string JC() {
      return ayl[0x3ac] ?? aym(0x3ac, 15494, 0); // 15494
    }
    public static string Jc() {
      return ayl[0x3ad] ?? aym(0x3ad, 15494, 0); // 15494
    }
    public static string JD() {
      return ayl[0x3ae] ?? aym(0x3ae, 15494, 0); // 15494
    }
    public static string Jd() {
      return ayl[0x3af] ?? aym(0x3af, 15494, 0); // 15494
    }
    public static string JE() {
      return ayl[0x3b0] ?? aym(0x3b0, 15494, 0); // 15494
    }
    public static string Je() {
      return ayl[0x3b1] ?? aym(0x3b1, 15494, 0); // 15494
    }
    public static string JF() {
      return ayl[0x3b2] ?? aym(0x3b2, 15494, 0); // 15494
    }
    public static string Jf() {
      return ayl[0x3b3] ?? aym(0x3b3, 15494, 0); // 15494
    }
    public static string JG() {
      return ayl[0x3b4] ?? aym(0x3b4, 15494, 0); // 15494
    }
    public static string Jg() {
      return ayl[0x3b5] ?? aym(0x3b5, 15494, 0); // 15494
    }
    public static string JH() {
      return ayl[0x3b6] ?? aym(0x3b6, 15494, 0); // 15494
    }
    public static string Jh() {
      return ayl[0x3b7] ?? aym(0x3b7, 15494, 0); // 15494
    }
    public static string JI() {
      return ayl[0x3b8] ?? aym(0x3b8, 15494, 0); // 15494
    }
    public static string Ji() {
      return ayl[0x3b9] ?? aym(0x3b9, 15494, 0); // 15494
    }
    /// <summary>
    /// JJ adds J's 18 to the block base: 936+18 = 954 = 0x3ba.
    /// </summary>
    public static string JJ() {
      return ayl[0x3ba] ?? aym(0x3ba, 15494, 0); // 15494
    }
    public static string Jj() {
      return ayl[0x3bb] ?? aym(0x3bb, 15494, 0); // 15494
    }
    public static string JK() {
      return ayl[0x3bc] ?? aym(0x3bc, 15494, 0); // 15494
    }
    public static string Jk() {
      return ayl[0x3bd] ?? aym(0x3bd, 15494, 0); // 15494
    }
    public static string JL() {
      return ayl[0x3be] ?? aym(0x3be, 15494, 0); // 15494
    }
    public static string Jl() {
      return ayl[0x3bf] ?? aym(0x3bf, 15494, 0); // 15494
    }
    public static string JM() {
      return ayl[0x3c0] ?? aym(0x3c0, 15494, 0); // 15494
    }
    public static string Jm() {
      return ayl[0x3c1] ?? aym(0x3c1, 15494, 0); // 15494
    }
    public static string JN() {
      return ayl[0x3c2] ?? aym(0x3c2, 15494, 0); // 15494
    }
    public static string Jn() {
      return ayl[0x3c3] ?? aym(0x3c3, 15494, 0); // 15494
    }
    public static string JO() {
      return ayl[0x3c4] ?? aym(0x3c4, 15494, 0); // 15494
    }
    public static string Jo() {
      return ayl[0x3c5] ?? aym(0x3c5, 15494, 0); // 15494
    }
    public static string JP() {
      return ayl[0x3c6] ?? aym(0x3c6, 15494, 0); // 15494
    }
    public static string Jp() {
      return ayl[0x3c7] ?? aym(0x3c7, 15494, 0); // 15494
    }
    public static string JQ() {
      return ayl[0x3c8] ?? aym(0x3c8, 15494, 0); // 15494
    }
    public static string Jq() {
      return ayl[0x3c9] ?? aym(0x3c9, 15494, 0); // 15494
    }
    public static string JR() {
      return ayl[0x3ca] ?? aym(0x3ca, 15494, 0); // 15494
    }
    public static string Jr() {
      return ayl[0x3cb] ?? aym(0x3cb, 15494, 0); // 15494
    }
    public static string JS() {
      return ayl[0x3cc] ?? aym(0x3cc, 15494, 0); // 15494
    }
    public static string Js() {
      return ayl[0x3cd] ?? aym(0x3cd, 15494, 0); // 15494
    }
    public static string JT() {
      return ayl[0x3ce] ?? aym(0x3ce, 15494, 0); // 15494
    }
    public static string Jt() {
      return ayl[0x3cf] ?? aym(0x3cf, 15494, 0); // 15494
    }
    public static string JU() {
      return ayl[0x3d0] ?? aym(0x3d0, 15494, 0); // 15494
    }
    public static string Ju() {
      return ayl[0x3d1] ?? aym(0x3d1, 15494, 0); // 15494
    }
    public static string JV() {
      return ayl[0x3d2] ?? aym(0x3d2, 15494, 0); // 15494
    }
    public static string Jv() {
      return ayl[0x3d3] ?? aym(0x3d3, 15494, 0); // 15494
    }
    public static string JW() {
      return ayl[0x3d4] ?? aym(0x3d4, 15494, 0); // 15494
    }
    public static string Jw() {
      return ayl[0x3d5] ?? aym(0x3d5, 15494, 0); // 15494
    }
    public static string JX() {
      return ayl[0x3d6] ?? aym(0x3d6, 15494, 0); // 15494
    }
    public static string Jx() {
      return ayl[0x3d7] ?? aym(0x3d7, 15494, 0); // 15494
    }
    public static string JY() {
      return ayl[0x3d8] ?? aym(0x3d8, 15494, 0); // 15494
    }
    public static string Jy() {
      return ayl[0x3d9] ?? aym(0x3d9, 15494, 0); // 15494
    }
    public static string JZ() {
      return ayl[0x3da] ?? aym(0x3da, 15494, 0); // 15494
    }
    public static string Jz() {
      return ayl[0x3db] ?? aym(0x3db, 15494, 0); // 15494
    }
    /// <summary>
    /// Lowercase j is 19, so jA reads 52*19 = 988 = 0x3dc.
    /// </summary>
    public static string jA() {
      return ayl[0x3dc] ?? aym(0x3dc, 15494, 0); // 15494
    }
    public static string ja() {
      return ayl[0x3dd] ?? aym(0x3dd, 15494, 0); // 15494
    }
    public static string jB() {
      return ayl[0x3de] ?? aym(0x3de, 15494, 0); // 15494
    }
    public static string jb() {
      return ayl[0x3df] ?? aym(0x3df, 15494, 0); // 15494
    }
    public static string jC() {
      return ayl[0x3e0] ?? aym(0x3e0, 15494, 0); // 15494
    }
    public static string jc() {
      return ayl[0x3e1] ?? aym(0x3e1, 15494, 0); // 15494
    }
    public static string jD() {
      return ayl[0x3e2] ?? aym(0x3e2, 15494, 0); // 15494
    }
    public static string jd() {
      return ayl[0x3e3] ?? aym(0x3e3, 15494, 0); // 15494
    }
    public static string jE() {
      return ayl[0x3e4] ?? aym(0x3e4, 15494, 0); // 15494
    }
    public static string je() {
      return ayl[0x3e5] ?? aym(0x3e5, 15494, 0); // 15494
    }
    public static string jF() {
      return ayl[0x3e6] ?? aym(0x3e6, 15494, 0); // 15494
    }
    public static string jf() {
      return ayl[0x3e7] ?? aym(0x3e7, 15494, 0); // 15494
    }
    /// <summary>
    /// G is 12, so jG reads 988+12 = 1000, written here as 0x3e8.
    /// </summary>
    public static string jG() {
      return ayl[0x3e8] ?? aym(0x3e8, 15494, 0); // 15494
    }
    public static string jg() {
      return ayl[0x3e9] ?? aym(0x3e9, 15494, 0); // 15494
    }
    public static string jH() {
      return ayl[0x3ea] ?? aym(0x3ea, 15494, 0); // 15494
    }
    public static string jh() {
      return ayl[0x3eb] ?? aym(0x3eb, 15494, 0); // 15494
    }
    public static string jI() {
      return ayl[0x3ec] ?? aym(0x3ec, 15494, 0); // 15494
    }
    public static string ji() {
      return ayl[0x3ed] ?? aym(0x3ed, 15494, 0); // 15494
    }
    public static string jJ() {
      return ayl[0x3ee] ?? aym(0x3ee, 15494, 0); // 15494
    }
    public static string jj() {
      return ayl[0x3ef] ?? aym(0x3ef, 15494, 0); // 15494
    }
    public static string jK() {
      return ayl[0x3f0] ?? aym(0x3f0, 15494, 0); // 15494
    }
    public static string jk() {
      return ayl[0x3f1] ?? aym(0x3f1, 15494, 0); // 15494
    }
    public static string jL() {
      return ayl[0x3f2] ?? aym(0x3f2, 15494, 0); // 15494
    }
    public static string jl() {
      return ayl[0x3f3] ?? aym(0x3f3, 15494, 0); // 15494
    }
    public static string jM() {
      return ayl[0x3f4] ?? aym(0x3f4, 15494, 0); // 15494
    }
    public static string jm() {
      return ayl[0x3f5] ?? aym(0x3f5, 15494, 0); // 15494
    }
    public static string jN() {
      return ayl[0x3f6] ?? aym(0x3f6, 15494, 0); // 15494
    }
    public static string jn() {
      return ayl[0x3f7] ?? aym(0x3f7, 15494, 0); // 15494
    }
    public static string jO() {
      return ayl[0x3f8] ?? aym(0x3f8, 15494, 0); // 15494
    }
    public static string jo() {
      return ayl[0x3f9] ?? aym(0x3f9, 15494, 0); // 15494
    }
    public static string jP() {
      return ayl[0x3fa] ?? aym(0x3fa, 15494, 0); // 15494
    }
    public static string jp() {
      return ayl[0x3fb] ?? aym(0x3fb, 15494, 0); // 15494
    }
    public static string jQ() {
      return ayl[0x3fc] ?? aym(0x3fc, 15494, 0); // 15494
    }
    public static string jq() {
      return ayl[0x3fd] ?? aym(0x3fd, 15494, 0); // 15494
    }
    public static string jR() {
      return ayl[0x3fe] ?? aym(0x3fe, 15494, 0); // 15494
    }
    public static string jr() {
      return ayl[0x3ff] ?? aym(0x3ff, 15494, 0); // 15494
    }
    /// <summary>
    /// S is 36, so jS reads 988+36 = 1024 = 0x400, the first slot in this file that needs four hex
    /// digits after 0x.
    /// </summary>
    public static string jS() {
      return ayl[0x400] ?? aym(0x400, 15494, 0); // 15494
    }
    public static string js() {
      return ayl[0x401] ?? aym(0x401, 15494, 0); // 15494
    }
    public static string jT() {
      return ayl[0x402] ?? aym(0x402, 15494, 0); // 15494
    }
    public static string jt() {
      return ayl[0x403] ?? aym(0x403, 15494, 0); // 15494
    }
    public static string jU() {
      return ayl[0x404] ?? aym(0x404, 15494, 0); // 15494
    }
    public static string ju() {
      return ayl[0x405] ?? aym(0x405, 15494, 0); // 15494
    }
    public static string jV() {
      return ayl[0x406] ?? aym(0x406, 15494, 0); // 15494
    }
    public static string jv() {
      return ayl[0x407] ?? aym(0x407, 15494, 0); // 15494
    }
    public static string jW() {
      return ayl[0x408] ?? aym(0x408, 15494, 0); // 15494
    }
    public static string jw() {
      return ayl[0x409] ?? aym(0x409, 15494, 0); // 15494
    }
    public static string jX() {
      return ayl[0x40a] ?? aym(0x40a, 15494, 0); // 15494
    }
    public static string jx() {
      return ayl[0x40b] ?? aym(0x40b, 15494, 0); // 15494
    }
    public static string jY() {
      return ayl[0x40c] ?? aym(0x40c, 15494, 0); // 15494
    }
    public static string jy() {
      return ayl[0x40d] ?? aym(0x40d, 15494, 0); // 15494
    }
    public static string jZ() {
      return ayl[0x40e] ?? aym(0x40e, 15494, 0); // 15494
    }
    public static string jz() {
      return ayl[0x40f] ?? aym(0x40f, 15494, 0); // 15494
    }
    /// <summary>
    /// K is 20, so KA opens its block at 52*20 = 1040 = 0x410.
    /// </summary>
    public static string KA() {
      return ayl[0x410] ?? aym(0x410, 15494, 0); // 15494
    }
    public static string Ka() {
      return ayl[0x411] ?? aym(0x411, 15494, 0); // 15494
    }
    public static string KB() {
      return ayl[0x412] ?? aym(0x412, 15494, 0); // 15494
    }
    public static string Kb() {
      return ayl[0x413] ?? aym(0x413, 15494, 0); // 15494
    }
    public static string KC() {
      return ayl[0x414] ?? aym(0x414, 15494, 0); // 15494
    }
    public static string Kc() {
      return ayl[0x415] ?? aym(0x415, 15494, 0); // 15494
    }
    public static string KD() {
      return ayl[0x416] ?? aym(0x416, 15494, 0); // 15494
    }
    public static string Kd() {
      return ayl[0x417] ?? aym(0x417, 15494, 0); // 15494
    }
    public static string KE() {
      return ayl[0x418] ?? aym(0x418, 15494, 0); // 15494
    }
    public static string Ke() {
      return ayl[0x419] ?? aym(0x419, 15494, 0); // 15494
    }
    public static string KF() {
      return ayl[0x41a] ?? aym(0x41a, 15494, 0); // 15494
    }
    public static string Kf() {
      return ayl[0x41b] ?? aym(0x41b, 15494, 0); // 15494
    }
    public static string KG() {
      return ayl[0x41c] ?? aym(0x41c, 15494, 0); // 15494
    }
    public static string Kg() {
      return ayl[0x41d] ?? aym(0x41d, 15494, 0); // 15494
    }
    public static string KH() {
      return ayl[0x41e] ?? aym(0x41e, 15494, 0); // 15494
    }
    public static string Kh() {
      return ayl[0x41f] ?? aym(0x41f, 15494, 0); // 15494
    }
    public static string KI() {
      return ayl[0x420] ?? aym(0x420, 15494, 0); // 15494
    }
    public static string Ki() {
      return ayl[0x421] ?? aym(0x421, 15494, 0); // 15494
    }
    public static string KJ() {
      return ayl[0x422] ?? aym(0x422, 15494, 0); // 15494
    }
    public static string Kj() {
      return ayl[0x423] ?? aym(0x423, 15494, 0); // 15494
    }
    /// <summary>
    /// KK reads 1040+20 = 1060 = 0x424.
    /// </summary>
    public static string KK() {
      return ayl[0x424] ?? aym(0x424, 15494, 0); // 15494
    }
    public static string Kk() {
      return ayl[0x425] ?? aym(0x425, 15494, 0); // 15494
    }
    public static string KL() {
      return ayl[0x426] ?? aym(0x426, 15494, 0); // 15494
    }
    public static string Kl() {
      return ayl[0x427] ?? aym(0x427, 15494, 0); // 15494
    }
    public static string KM() {
      return ayl[0x428] ?? aym(0x428, 15494, 0); // 15494
    }
    public static string Km() {
      return ayl[0x429] ?? aym(0x429, 15494, 0); // 15494
    }
    public static string KN() {
      return ayl[0x42a] ?? aym(0x42a, 15494, 0); // 15494
    }
    public static string Kn() {
      return ayl[0x42b] ?? aym(0x42b, 15494, 0); // 15494
    }
    public static string KO() {
      return ayl[0x42c] ?? aym(0x42c, 15494, 0); // 15494
    }
    public static string Ko() {
      return ayl[0x42d] ?? aym(0x42d, 15494, 0); // 15494
    }
    public static string KP() {
      return ayl[0x42e] ?? aym(0x42e, 15494, 0); // 15494
    }
    public static string Kp() {
      return ayl[0x42f] ?? aym(0x42f, 15494, 0); // 15494
    }
    public static string KQ() {
      return ayl[0x430] ?? aym(0x430, 15494, 0); // 15494
    }
    public static string Kq() {
      return ayl[0x431] ?? aym(0x431, 15494, 0); // 15494
    }
    public static string KR() {
      return ayl[0x432] ?? aym(0x432, 15494, 0); // 15494
    }
    public static string Kr() {
      return ayl[0x433] ?? aym(0x433, 15494, 0); // 15494
    }
    public static string KS() {
      return ayl[0x434] ?? aym(0x434, 15494, 0); // 15494
    }
    public static string Ks() {
      return ayl[0x435] ?? aym(0x435, 15494, 0); // 15494
    }
    public static string KT() {
      return ayl[0x436] ?? aym(0x436, 15494, 0); // 15494
    }
    public static string Kt() {
      return ayl[0x437] ?? aym(0x437, 15494, 0); // 15494
    }
    public static string KU() {
      return ayl[0x438] ?? aym(0x438, 15494, 0); // 15494
    }
    public static string Ku() {
      return ayl[0x439] ?? aym(0x439, 15494, 0); // 15494
    }
    public static string KV() {
      return ayl[0x43a] ?? aym(0x43a, 15494, 0); // 15494
    }
    public static string Kv() {
      return ayl[0x43b] ?? aym(0x43b, 15494, 0); // 15494
    }
    public static string KW() {
      return ayl[0x43c] ?? aym(0x43c, 15494, 0); // 15494
    }
    public static string Kw() {
      return ayl[0x43d] ?? aym(0x43d, 15494, 0); // 15494
    }
    public static string KX() {
      return ayl[0x43e] ?? aym(0x43e, 15494, 0); // 15494
    }
    public static string Kx() {
      return ayl[0x43f] ?? aym(0x43f, 15494, 0); // 15494
    }
    public static string KY() {
      return ayl[0x440] ?? aym(0x440, 15494, 0); // 15494
    }
    public static string Ky() {
      return ayl[0x441] ?? aym(0x441, 15494, 0); // 15494
    }
    public static string KZ() {
      return ayl[0x442] ?? aym(0x442, 15494, 0); // 15494
    }
    public static string Kz() {
      return ayl[0x443] ?? aym(0x443, 15494, 0); // 15494
    }
    /// <summary>
    /// Lowercase k is 21, so kA reads 52*21 = 1092 = 0x444.
    /// </summary>
    public static string kA() {
      return ayl[0x444] ?? aym(0x444, 15494, 0); // 15494
    }
    public static string ka() {
      return ayl[0x445] ?? aym(0x445, 15494, 0); // 15494
    }
    public static string kB() {
      return ayl[0x446] ?? aym(0x446, 15494, 0); // 15494
    }
    public static string kb() {
      return ayl[0x447] ?? aym(0x447, 15494, 0); // 15494
    }
    public static string kC() {
      return ayl[0x448] ?? aym(0x448, 15494, 0); // 15494
    }
    public static string kc() {
      return ayl[0x449] ?? aym(0x449, 15494, 0); // 15494
    }
    public static string kD() {
      return ayl[0x44a] ?? aym(0x44a, 15494, 0); // 15494
    }
    public static string kd() {
      return ayl[0x44b] ?? aym(0x44b, 15494, 0); // 15494
    }
    public static string kE() {
      return ayl[0x44c] ?? aym(0x44c, 15494, 0); // 15494
    }
    public static string ke() {
      return ayl[0x44d] ?? aym(0x44d, 15494, 0); // 15494
    }
    public static string kF() {
      return ayl[0x44e] ?? aym(0x44e, 15494, 0); // 15494
    }
    public static string kf() {
      return ayl[0x44f] ?? aym(0x44f, 15494, 0); // 15494
    }
    public static string kG() {
      return ayl[0x450] ?? aym(0x450, 15494, 0); // 15494
    }
    public static string kg() {
      return ayl[0x451] ?? aym(0x451, 15494, 0); // 15494
    }
    public static string kH() {
      return ayl[0x452] ?? aym(0x452, 15494, 0); // 15494
    }
    public static string kh() {
      return ayl[0x453] ?? aym(0x453, 15494, 0); // 15494
    }
    public static string kI() {
      return ayl[0x454] ?? aym(0x454, 15494, 0); // 15494
    }
    public static string ki() {
      return ayl[0x455] ?? aym(0x455, 15494, 0); // 15494
    }
    public static string kJ() {
      return ayl[0x456] ?? aym(0x456, 15494, 0); // 15494
    }
    public static string kj() {
      return ayl[0x457] ?? aym(0x457, 15494, 0); // 15494
    }
    public static string kK() {
      return ayl[0x458] ?? aym(0x458, 15494, 0); // 15494
    }
    /// <summary>
    /// kk reads 1092+21 = 1113 = 0x459.
    /// </summary>
    public static string kk() {
      return ayl[0x459] ?? aym(0x459, 15494, 0); // 15494
    }
    public static string kL() {
      return ayl[0x45a] ?? aym(0x45a, 15494, 0); // 15494
    }
    public static string kl() {
      return ayl[0x45b] ?? aym(0x45b, 15494, 0); // 15494
    }
    public static string kM() {
      return ayl[0x45c] ?? aym(0x45c, 15494, 0); // 15494
    }
    public static string km() {
      return ayl[0x45d] ?? aym(0x45d, 15494, 0); // 15494
    }
    public static string kN() {
      return ayl[0x45e] ?? aym(0x45e, 15494, 0); // 15494
    }
    public static string kn() {
      return ayl[0x45f] ?? aym(0x45f, 15494, 0); // 15494
    }
    public static string kO() {
      return ayl[0x460] ?? aym(0x460, 15494, 0); // 15494
    }
    public static string ko() {
      return ayl[0x461] ?? aym(0x461, 15494, 0); // 15494
    }
    public static string kP() {
      return ayl[0x462] ?? aym(0x462, 15494, 0); // 15494
    }
    public static string kp() {
      return ayl[0x463] ?? aym(0x463, 15494, 0); // 15494
    }
    public static string kQ() {
      return ayl[0x464] ?? aym(0x464, 15494, 0); // 15494
    }
    public static string kq() {
      return ayl[0x465] ?? aym(0x465, 15494, 0); // 15494
    }
    public static string kR() {
      return ayl[0x466] ?? aym(0x466, 15494, 0); // 15494
    }
    public static string kr() {
      return ayl[0x467] ?? aym(0x467, 15494, 0); // 15494
    }
    public static string kS() {
      return ayl[0x468] ?? aym(0x468, 15494, 0); // 15494
    }
    public static string ks() {
      return ayl[0x469] ?? aym(0x469, 15494, 0); // 15494
    }
    public static string kT() {
      return ayl[0x46a] ?? aym(0x46a, 15494, 0); // 15494
    }
    public static string kt() {
      return ayl[0x46b] ?? aym(0x46b, 15494, 0); // 15494
    }
    public static string kU() {
      return ayl[0x46c] ?? aym(0x46c, 15494, 0); // 15494
    }
    public static string ku() {
      return ayl[0x46d] ?? aym(0x46d, 15494, 0); // 15494
    }
    public static string kV() {
      return ayl[0x46e] ?? aym(0x46e, 15494, 0); // 15494
    }
    public static string kv() {
      return ayl[0x46f] ?? aym(0x46f, 15494, 0); // 15494
    }
    public static string kW() {
      return ayl[0x470] ?? aym(0x470, 15494, 0); // 15494
    }
    public static string kw() {
      return ayl[0x471] ?? aym(0x471, 15494, 0); // 15494
    }
    public static string kX() {
      return ayl[0x472] ?? aym(0x472, 15494, 0); // 15494
    }
    public static string kx() {
      return ayl[0x473] ?? aym(0x473, 15494, 0); // 15494
    }
    public static string kY() {
      return ayl[0x474] ?? aym(0x474, 15494, 0); // 15494
    }
    public static string ky() {
      return ayl[0x475] ?? aym(0x475, 15494, 0); // 15494
    }
    public static string kZ() {
      return ayl[0x476] ?? aym(0x476, 15494, 0); // 15494
    }
    public static string kz() {
      return ayl[0x477] ?? aym(0x477, 15494, 0); // 15494
    }
    /// <summary>
    /// L is 22, so LA opens its block at 52*22 = 1144 = 0x478.
    /// </summary>
    public static string LA() {
      return ayl[0x478] ?? aym(0x478, 15494, 0); // 15494
    }
    public static string La() {
      return ayl[0x479] ?? aym(0x479, 15494, 0); // 15494
    }
    public static string LB() {
      return ayl[0x47a] ?? aym(0x47a, 15494, 0); // 15494
    }
    public static string Lb() {
      return ayl[0x47b] ?? aym(0x47b, 15494, 0); // 15494
    }
    public static string LC() {
      return ayl[0x47c] ?? aym(0x47c, 15494, 0); // 15494
    }
    public static string Lc() {
      return ayl[0x47d] ?? aym(0x47d, 15494, 0); // 15494
    }
    public static string LD() {
      return ayl[0x47e] ?? aym(0x47e, 15494, 0); // 15494
    }
    public static string Ld() {
      return ayl[0x47f] ?? aym(0x47f, 15494, 0); // 15494
    }
    public static string LE() {
      return ayl[0x480] ?? aym(0x480, 15494, 0); // 15494
    }
    public static string Le() {
      return ayl[0x481] ?? aym(0x481, 15494, 0); // 15494
    }
    public static string LF() {
      return ayl[0x482] ?? aym(0x482, 15494, 0); // 15494
    }
    public static string Lf() {
      return ayl[0x483] ?? aym(0x483, 15494, 0); // 15494
    }
    public static string LG() {
      return ayl[0x484] ?? aym(0x484, 15494, 0); // 15494
    }
    public static string Lg() {
      return ayl[0x485] ?? aym(0x485, 15494, 0); // 15494
    }
    public static string LH() {
      return ayl[0x486] ?? aym(0x486, 15494, 0); // 15494
    }
    public static string Lh() {
      return ayl[0x487] ?? aym(0x487, 15494, 0); // 15494
    }
    public static string LI() {
      return ayl[0x488] ?? aym(0x488, 15494, 0); // 15494
    }
    public static string Li() {
      return ayl[0x489] ?? aym(0x489, 15494, 0); // 15494
    }
    public static string LJ() {
      return ayl[0x48a] ?? aym(0x48a, 15494, 0); // 15494
    }
    public static string Lj() {
      return ayl[0x48b] ?? aym(0x48b, 15494, 0); // 15494
    }
    public static string LK() {
      return ayl[0x48c] ?? aym(0x48c, 15494, 0); // 15494
    }
    public static string Lk() {
      return ayl[0x48d] ?? aym(0x48d, 15494, 0); // 15494
    }
    /// <summary>
    /// LL reads 1144+22 = 1166 = 0x48e.
    /// </summary>
    public static string LL() {
      return ayl[0x48e] ?? aym(0x48e, 15494, 0); // 15494
    }
    public static string Ll() {
      return ayl[0x48f] ?? aym(0x48f, 15494, 0); // 15494
    }
    public static string LM() {
      return ayl[0x490] ?? aym(0x490, 15494, 0); // 15494
    }
    public static string Lm() {
      return ayl[0x491] ?? aym(0x491, 15494, 0); // 15494
    }
    public static string LN() {
      return ayl[0x492] ?? aym(0x492, 15494, 0); // 15494
    }
    public static string Ln() {
      return ayl[0x493] ?? aym(0x493, 15494, 0); // 15494
    }
    public static string LO() {
      return ayl[0x494] ?? aym(0x494, 15494, 0); // 15494
    }
    public static string Lo() {
      return ayl[0x495] ?? aym(0x495, 15494, 0); // 15494
    }
    public static string LP() {
      return ayl[0x496] ?? aym(0x496, 15494, 0); // 15494
    }
    public static string Lp() {
      return ayl[0x497] ?? aym(0x497, 15494, 0); // 15494
    }
    public static string LQ() {
      return ayl[0x498] ?? aym(0x498, 15494, 0); // 15494
    }
    public static string Lq() {
      return ayl[0x499] ?? aym(0x499, 15494, 0); // 15494
    }
    public static string LR() {
      return ayl[0x49a] ?? aym(0x49a, 15494, 0); // 15494
    }
    public static string Lr() {
      return ayl[0x49b] ?? aym(0x49b, 15494, 0); // 15494
    }
    public static string LS() {
      return ayl[0x49c] ?? aym(0x49c, 15494, 0); // 15494
    }
    public static string Ls() {
      return ayl[0x49d] ?? aym(0x49d, 15494, 0); // 15494
    }
    public static string LT() {
      return ayl[0x49e] ?? aym(0x49e, 15494, 0); // 15494
    }
    public static string Lt() {
      return ayl[0x49f] ?? aym(0x49f, 15494, 0); // 15494
    }
    public static string LU() {
      return ayl[0x4a0] ?? aym(0x4a0, 15494, 0); // 15494
    }
    public static string Lu() {
      return ayl[0x4a1] ?? aym(0x4a1, 15494, 0); // 15494
    }
    public static string LV() {
      return ayl[0x4a2] ?? aym(0x4a2, 15494, 0); // 15494
    }
    public static string Lv() {
      return ayl[0x4a3] ?? aym(0x4a3, 15494, 0); // 15494
    }
    public static string LW() {
      return ayl[0x4a4] ?? aym(0x4a4, 15494, 0); // 15494
    }
    public static string Lw() {
      return ayl[0x4a5] ?? aym(0x4a5, 15494, 0); // 15494
    }
    public static string LX() {
      return ayl[0x4a6] ?? aym(0x4a6, 15494, 0); // 15494
    }
    public static string Lx() {
      return ayl[0x4a7] ?? aym(0x4a7, 15494, 0); // 15494
    }
    public static string LY() {
      return ayl[0x4a8] ?? aym(0x4a8, 15494, 0); // 15494
    }
    public static string Ly() {
      return ayl[0x4a9] ?? aym(0x4a9, 15494, 0); // 15494
    }
    public static string LZ() {
      return ayl[0x4aa] ?? aym(0x4aa, 15494, 0); // 15494
    }
    public static string Lz() {
      return ayl[0x4ab] ?? aym(0x4ab, 15494, 0); // 15494
    }
    /// <summary>
    /// Lowercase l is 23, so lA reads 52*23 = 1196 = 0x4ac, far from IA's 832 despite the similar
    /// look.
    /// </summary>
    public static string lA() {
      return ayl[0x4ac] ?? aym(0x4ac, 15494, 0); // 15494
    }
    public static string la() {
      return ayl[0x4ad] ?? aym(0x4ad, 15494, 0); // 15494
    }
    /// <summary>
    /// B is 2, so lB reads 1196+2 = 1198 = 0x4ae.
    /// </summary>
    public static string lB() {
      return ayl[0x4ae] ?? aym(0x4ae, 15494, 0); // 15494
    }
    /// <summary>
    /// C is 4, so lC reads 1196+4 = 1200 = 0x4b0. Slot 1199, which the rule gives to lb, is read by
    /// no accessor in this file.
    /// </summary>
    public static string lC() {
      return ayl[0x4b0] ?? aym(0x4b0, 15494, 0); // 15494
    }
    public static string lc() {
      return ayl[0x4b1] ?? aym(0x4b1, 15494, 0); // 15494
    }
    public static string lD() {
      return ayl[0x4b2] ?? aym(0x4b2, 15494, 0); // 15494
    }
    public static string ld() {
      return ayl[0x4b3] ?? aym(0x4b3, 15494, 0); // 15494
    }
    public static string lE() {
      return ayl[0x4b4] ?? aym(0x4b4, 15494, 0); // 15494
    }
    public static string le() {
      return ayl[0x4b5] ?? aym(0x4b5, 15494, 0); // 15494
    }
    public static string lF() {
      return ayl[0x4b6] ?? aym(0x4b6, 15494, 0); // 15494
    }
    public static string lf() {
      return ayl[0x4b7] ?? aym(0x4b7, 15494, 0); // 15494
    }
    public static string lG() {
      return ayl[0x4b8] ?? aym(0x4b8, 15494, 0); // 15494
    }
    public static string lg() {
      return ayl[0x4b9] ?? aym(0x4b9, 15494, 0); // 15494
    }
    public static string lH() {
      return ayl[0x4ba] ?? aym(0x4ba, 15494, 0); // 15494
    }
    public static string lh() {
      return ayl[0x4bb] ?? aym(0x4bb, 15494, 0); // 15494
    }
    public static string lI() {
      return ayl[0x4bc] ?? aym(0x4bc, 15494, 0); // 15494
    }
    public static string li() {
      return ayl[0x4bd] ?? aym(0x4bd, 15494, 0); // 15494
    }
    public static string lJ() {
      return ayl[0x4be] ?? aym(0x4be, 15494, 0); // 15494
    }
    public static string lj() {
      return ayl[0x4bf] ?? aym(0x4bf, 15494, 0); // 15494
    }
    /// <summary>
    /// K is 20, so lK reads 1196+20 = 1216 = 0x4c0.
    /// </summary>
    public static string lK() {
      return ayl[0x4c0] ?? aym(0x4c0, 15494, 0); // 15494
    }
    /// <summary>
    /// W is 44, so lW reads 1196+44 = 1240 = 0x4d8. Slots 1217 to 1239, which the rule gives to lk
    /// through lV, are read by no accessor in this file.
    /// </summary>
    public static string lW() {
      return ayl[0x4d8] ?? aym(0x4d8, 15494, 0); // 15494
    }
    public static string lw() {
      return ayl[0x4d9] ?? aym(0x4d9, 15494, 0); // 15494
    }
    public static string lX() {
      return ayl[0x4da] ?? aym(0x4da, 15494, 0); // 15494
    }
    public static string lx() {
      return ayl[0x4db] ?? aym(0x4db, 15494, 0); // 15494
    }
    public static string lY() {
      return ayl[0x4dc] ?? aym(0x4dc, 15494, 0); // 15494
    }
    public static string ly() {
      return ayl[0x4dd] ?? aym(0x4dd, 15494, 0); // 15494
    }
    public static string lZ() {
      return ayl[0x4de] ?? aym(0x4de, 15494, 0); // 15494
    }
    public static string lz() {
      return ayl[0x4df] ?? aym(0x4df, 15494, 0); // 15494
    }
    /// <summary>
    /// M is 24, so MA opens its block at 52*24 = 1248 = 0x4e0.
    /// </summary>
    public static string MA() {
      return ayl[0x4e0] ?? aym(0x4e0, 15494, 0); // 15494
    }
    public static string Ma() {
      return ayl[0x4e1] ?? aym(0x4e1, 15494, 0); // 15494
    }
    public static string MB() {
      return ayl[0x4e2] ?? aym(0x4e2, 15494, 0); // 15494
    }
    public static string Mb() {
      return ayl[0x4e3] ?? aym(0x4e3, 15494, 0); // 15494
    }
    public static string MC() {
      return ayl[0x4e4] ?? aym(0x4e4, 15494, 0); // 15494
    }
    public static string Mc() {
      return ayl[0x4e5] ?? aym(0x4e5, 15494, 0); // 15494
    }
    public static string MD() {
      return ayl[0x4e6] ?? aym(0x4e6, 15494, 0); // 15494
    }
    public static string Md() {
      return ayl[0x4e7] ?? aym(0x4e7, 15494, 0); // 15494
    }
    public static string ME() {
      return ayl[0x4e8] ?? aym(0x4e8, 15494, 0); // 15494
    }
    /// <summary>
    /// e is 9, so Me reads 1248+9 = 1257 = 0x4e9, the highest slot any accessor here uses. ayl must
    /// accept that index, because a failing read happens before aym is reached.
    /// </summary>
    public static string Me() {
      // Only ayl is consulted before aym, so if aym returns null the slot stays as it was, and the
      // next call to Me calls aym again with the same three arguments.
      return ayl[0x4e9] ?? aym(0x4e9, 15494, 0); // 15494
    }
  }
}
