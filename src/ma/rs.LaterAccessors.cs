/*
 * Maps each parameterless static accessor to one fixed slot of the shared ayl array and to a span
 * given to aym as a start offset plus a length. Every accessor reads its slot first and calls aym
 * only when that slot holds null, so ayl is the one piece of shared state they all consult. Slot
 * numbers rise by one per method, from 0x16c to 0x2d7, which is 364 accessors. Each span begins
 * exactly where the previous one ends, so the start offsets are a running sum of the lengths.
 * Moving, inserting or removing an entry means adjusting every later slot and offset to keep both
 * sequences unbroken.
 */
namespace ma {
  internal partial class rs {
    /// <summary>
    /// Slot 0x16c is decimal 364. The span starts at 9199 and covers 8 positions, so it ends at
    /// 9206 and da resumes at 9207. That contiguity holds for every pair of neighbours below.
    /// </summary>
    public static string dA() {
      // The ?? operator evaluates aym only when ayl[0x16c] is null; any non-null entry is returned
      // without calling it. If aym itself returns null, that null goes straight back to the
      // caller, and the next call tries aym again.
      return ayl[0x16c] ?? aym(0x16c, 9199, 8); // 9199
    }
    /// <summary>
    /// This name differs from dA only in letter case. C# identifiers are case-sensitive, so both
    /// members coexist, and a caller who types the wrong case compiles cleanly but receives the
    /// neighbouring slot's string.
    /// </summary>
    public static string da() {
      return ayl[0x16d] ?? aym(0x16d, 9207, 10); // 9207
    }
    /// <summary>
    /// The first argument to aym repeats the index read from ayl. The two must stay equal in every
    /// accessor so that the slot checked for null and the slot named to aym are the same entry.
    /// </summary>
    public static string dB() {
      return ayl[0x16e] ?? aym(0x16e, 9217, 12); // 9217
    }
    /// <summary>
    /// With length 15 from 9229, the span ends at 9243, and dC starts at 9244. Each start is the
    /// previous start plus the previous length, so an error in one length shifts every span after
    /// it.
    /// </summary>
    public static string db() {
      return ayl[0x16f] ?? aym(0x16f, 9229, 15); // 9229
    }
    public static string dC() {
      return ayl[0x170] ?? aym(0x170, 9244, 11); // 9244
    }
    /// <summary>
    /// A 40-position span, 9255 through 9294. dD then takes 31 positions from 9295, ending at 9325
    /// so that dd starts at 9326.
    /// </summary>
    public static string dc() {
      return ayl[0x171] ?? aym(0x171, 9255, 40); // 9255
    }
    public static string dD() {
      return ayl[0x172] ?? aym(0x172, 9295, 31); // 9295
    }
    /// <summary>
    /// dd and dE both have length 3 (9326 to 9328 and 9329 to 9331). Equal lengths do not make the
    /// results equal, because each accessor points at its own distinct span and slot.
    /// </summary>
    public static string dd() {
      return ayl[0x173] ?? aym(0x173, 9326, 3); // 9326
    }
    public static string dE() {
      return ayl[0x174] ?? aym(0x174, 9329, 3); // 9329
    }
    public static string de() {
      // 55 positions from 9332 end at 9386, which is one below dF's start of 9387.
      return ayl[0x175] ?? aym(0x175, 9332, 55); // 9332
    }
    public static string dF() {
      return ayl[0x176] ?? aym(0x176, 9387, 11); // 9387
    }
    public static string df() {
      return ayl[0x177] ?? aym(0x177, 9398, 7); // 9398
    }
    public static string dG() {
      return ayl[0x178] ?? aym(0x178, 9405, 5); // 9405
    }
    public static string dg() {
      return ayl[0x179] ?? aym(0x179, 9410, 4); // 9410
    }
    public static string dH() {
      return ayl[0x17a] ?? aym(0x17a, 9414, 5); // 9414
    }
    public static string dh() {
      return ayl[0x17b] ?? aym(0x17b, 9419, 6); // 9419
    }
    public static string dI() {
      return ayl[0x17c] ?? aym(0x17c, 9425, 3); // 9425
    }
    /// <summary>
    /// A length of 1 selects the single position 9428, so dJ begins immediately at 9429. There is
    /// no zero-length entry anywhere in this run.
    /// </summary>
    public static string di() {
      return ayl[0x17d] ?? aym(0x17d, 9428, 1); // 9428
    }
    public static string dJ() {
      return ayl[0x17e] ?? aym(0x17e, 9429, 5); // 9429
    }
    /// <summary>
    /// Slot 0x17f is decimal 383. Indexes are written in hex and offsets in decimal, so compare
    /// like with like when checking the sequence.
    /// </summary>
    public static string dj() {
      return ayl[0x17f] ?? aym(0x17f, 9434, 8); // 9434
    }
    public static string dK() {
      return ayl[0x180] ?? aym(0x180, 9442, 6); // 9442
    }
    public static string dk() {
      return ayl[0x181] ?? aym(0x181, 9448, 8); // 9448
    }
    public static string dL() {
      return ayl[0x182] ?? aym(0x182, 9456, 7); // 9456
    }
    /// <summary>
    /// Another single-position span at 9463; dM follows at 9464 with length 7, ending at 9470.
    /// </summary>
    public static string dl() {
      return ayl[0x183] ?? aym(0x183, 9463, 1); // 9463
    }
    public static string dM() {
      return ayl[0x184] ?? aym(0x184, 9464, 7); // 9464
    }
    public static string dm() {
      return ayl[0x185] ?? aym(0x185, 9471, 11); // 9471
    }
    public static string dN() {
      return ayl[0x186] ?? aym(0x186, 9482, 12); // 9482
    }
    public static string dn() {
      return ayl[0x187] ?? aym(0x187, 9494, 7); // 9494
    }
    public static string dO() {
      return ayl[0x188] ?? aym(0x188, 9501, 5); // 9501
    }
    public static string @do() {
      return ayl[0x189] ?? aym(0x189, 9506, 6); // 9506
    }
    public static string dP() {
      return ayl[0x18a] ?? aym(0x18a, 9512, 3); // 9512
    }
    public static string dp() {
      return ayl[0x18b] ?? aym(0x18b, 9515, 11); // 9515
    }
    /// <summary>
    /// 22 positions from 9526 end at 9547, and dq resumes at 9548.
    /// </summary>
    public static string dQ() {
      return ayl[0x18c] ?? aym(0x18c, 9526, 22); // 9526
    }
    public static string dq() {
      return ayl[0x18d] ?? aym(0x18d, 9548, 9); // 9548
    }
    public static string dR() {
      return ayl[0x18e] ?? aym(0x18e, 9557, 4); // 9557
    }
    public static string dr() {
      return ayl[0x18f] ?? aym(0x18f, 9561, 6); // 9561
    }
    public static string dS() {
      return ayl[0x190] ?? aym(0x190, 9567, 6); // 9567
    }
    /// <summary>
    /// The check-then-call expression takes no lock. Two threads that both see this slot as null at
    /// the same moment will each call aym, and each thread returns whatever its own call produced.
    /// </summary>
    public static string ds() {
      return ayl[0x191] ?? aym(0x191, 9573, 6); // 9573
    }
    public static string dT() {
      return ayl[0x192] ?? aym(0x192, 9579, 6); // 9579
    }
    public static string dt() {
      return ayl[0x193] ?? aym(0x193, 9585, 6); // 9585
    }
    /// <summary>
    /// dU has length 5 and the four accessors after it have length 4 each: 9591 + 5 = 9596, then
    /// 9600, 9604 and 9608, leaving dw to start at 9612.
    /// </summary>
    public static string dU() {
      return ayl[0x194] ?? aym(0x194, 9591, 5); // 9591
    }
    public static string du() {
      return ayl[0x195] ?? aym(0x195, 9596, 4); // 9596
    }
    public static string dV() {
      return ayl[0x196] ?? aym(0x196, 9600, 4); // 9600
    }
    public static string dv() {
      return ayl[0x197] ?? aym(0x197, 9604, 4); // 9604
    }
    public static string dW() {
      return ayl[0x198] ?? aym(0x198, 9608, 4); // 9608
    }
    public static string dw() {
      return ayl[0x199] ?? aym(0x199, 9612, 8); // 9612
    }
    public static string dX() {
      return ayl[0x19a] ?? aym(0x19a, 9620, 8); // 9620
    }
    public static string dx() {
      return ayl[0x19b] ?? aym(0x19b, 9628, 7); // 9628
    }
    /// <summary>
    /// 16 positions from 9635 end at 9650; dy resumes at 9651.
    /// </summary>
    public static string dY() {
      return ayl[0x19c] ?? aym(0x19c, 9635, 16); // 9635
    }
    public static string dy() {
      return ayl[0x19d] ?? aym(0x19d, 9651, 6); // 9651
    }
    /// <summary>
    /// The 36-position span runs 9657 through 9692. dz starts at 9693 and takes 9, which brings EA
    /// to 9702.
    /// </summary>
    public static string dZ() {
      return ayl[0x19e] ?? aym(0x19e, 9657, 36); // 9657
    }
    public static string dz() {
      return ayl[0x19f] ?? aym(0x19f, 9693, 9); // 9693
    }
    /// <summary>
    /// The name prefix moves from d to E here, while slot and offset both run on unbroken: 0x19f
    /// becomes 0x1a0, and 9693 + 9 becomes 9702.
    /// </summary>
    public static string EA() {
      return ayl[0x1a0] ?? aym(0x1a0, 9702, 9); // 9702
    }
    /// <summary>
    /// 30 positions from 9711 end at 9740. EB then takes 5, so Eb starts at 9746.
    /// </summary>
    public static string Ea() {
      return ayl[0x1a1] ?? aym(0x1a1, 9711, 30); // 9711
    }
    public static string EB() {
      return ayl[0x1a2] ?? aym(0x1a2, 9741, 5); // 9741
    }
    /// <summary>
    /// 25 positions from 9746 reach 9770, so EC starts at 9771.
    /// </summary>
    public static string Eb() {
      return ayl[0x1a3] ?? aym(0x1a3, 9746, 25); // 9746
    }
    public static string EC() {
      return ayl[0x1a4] ?? aym(0x1a4, 9771, 5); // 9771
    }
    public static string Ec() {
      return ayl[0x1a5] ?? aym(0x1a5, 9776, 12); // 9776
    }
    public static string ED() {
      return ayl[0x1a6] ?? aym(0x1a6, 9788, 5); // 9788
    }
    public static string Ed() {
      return ayl[0x1a7] ?? aym(0x1a7, 9793, 4); // 9793
    }
    public static string EE() {
      return ayl[0x1a8] ?? aym(0x1a8, 9797, 11); // 9797
    }
    public static string Ee() {
      return ayl[0x1a9] ?? aym(0x1a9, 9808, 17); // 9808
    }
    /// <summary>
    /// 38 positions from 9825 end at 9862. Ef takes 69 from 9863, and EG takes 59 from 9932, so Eg
    /// starts at 9991.
    /// </summary>
    public static string EF() {
      return ayl[0x1aa] ?? aym(0x1aa, 9825, 38); // 9825
    }
    public static string Ef() {
      return ayl[0x1ab] ?? aym(0x1ab, 9863, 69); // 9863
    }
    public static string EG() {
      return ayl[0x1ac] ?? aym(0x1ac, 9932, 59); // 9932
    }
    public static string Eg() {
      return ayl[0x1ad] ?? aym(0x1ad, 9991, 4); // 9991
    }
    public static string EH() {
      return ayl[0x1ae] ?? aym(0x1ae, 9995, 4); // 9995
    }
    public static string Eh() {
      return ayl[0x1af] ?? aym(0x1af, 9999, 3); // 9999
    }
    /// <summary>
    /// The offsets pass from four to five digits here (9999 + 3 = 10002). Being plain int literals,
    /// the change needs no special handling.
    /// </summary>
    public static string EI() {
      return ayl[0x1b0] ?? aym(0x1b0, 10002, 5); // 10002
    }
    public static string Ei() {
      return ayl[0x1b1] ?? aym(0x1b1, 10007, 7); // 10007
    }
    public static string EJ() {
      return ayl[0x1b2] ?? aym(0x1b2, 10014, 3); // 10014
    }
    public static string Ej() {
      return ayl[0x1b3] ?? aym(0x1b3, 10017, 5); // 10017
    }
    public static string EK() {
      return ayl[0x1b4] ?? aym(0x1b4, 10022, 6); // 10022
    }
    public static string Ek() {
      return ayl[0x1b5] ?? aym(0x1b5, 10028, 4); // 10028
    }
    public static string EL() {
      return ayl[0x1b6] ?? aym(0x1b6, 10032, 7); // 10032
    }
    public static string El() {
      return ayl[0x1b7] ?? aym(0x1b7, 10039, 3); // 10039
    }
    public static string EM() {
      return ayl[0x1b8] ?? aym(0x1b8, 10042, 5); // 10042
    }
    /// <summary>
    /// A two-position span, 10047 and 10048, with EN following at 10049.
    /// </summary>
    public static string Em() {
      return ayl[0x1b9] ?? aym(0x1b9, 10047, 2); // 10047
    }
    public static string EN() {
      return ayl[0x1ba] ?? aym(0x1ba, 10049, 4); // 10049
    }
    public static string En() {
      return ayl[0x1bb] ?? aym(0x1bb, 10053, 3); // 10053
    }
    public static string EO() {
      return ayl[0x1bc] ?? aym(0x1bc, 10056, 5); // 10056
    }
    public static string Eo() {
      return ayl[0x1bd] ?? aym(0x1bd, 10061, 6); // 10061
    }
    public static string EP() {
      return ayl[0x1be] ?? aym(0x1be, 10067, 3); // 10067
    }
    public static string Ep() {
      return ayl[0x1bf] ?? aym(0x1bf, 10070, 7); // 10070
    }
    public static string EQ() {
      return ayl[0x1c0] ?? aym(0x1c0, 10077, 9); // 10077
    }
    public static string Eq() {
      return ayl[0x1c1] ?? aym(0x1c1, 10086, 5); // 10086
    }
    public static string ER() {
      return ayl[0x1c2] ?? aym(0x1c2, 10091, 5); // 10091
    }
    public static string Er() {
      return ayl[0x1c3] ?? aym(0x1c3, 10096, 4); // 10096
    }
    public static string ES() {
      return ayl[0x1c4] ?? aym(0x1c4, 10100, 5); // 10100
    }
    public static string Es() {
      return ayl[0x1c5] ?? aym(0x1c5, 10105, 10); // 10105
    }
    public static string ET() {
      return ayl[0x1c6] ?? aym(0x1c6, 10115, 5); // 10115
    }
    public static string Et() {
      return ayl[0x1c7] ?? aym(0x1c7, 10120, 8); // 10120
    }
    public static string EU() {
      return ayl[0x1c8] ?? aym(0x1c8, 10128, 2); // 10128
    }
    public static string Eu() {
      return ayl[0x1c9] ?? aym(0x1c9, 10130, 8); // 10130
    }
    /// <summary>
    /// A single-position span at 10138; Ev starts at 10139.
    /// </summary>
    public static string EV() {
      return ayl[0x1ca] ?? aym(0x1ca, 10138, 1); // 10138
    }
    public static string Ev() {
      return ayl[0x1cb] ?? aym(0x1cb, 10139, 4); // 10139
    }
    public static string EW() {
      return ayl[0x1cc] ?? aym(0x1cc, 10143, 9); // 10143
    }
    /// <summary>
    /// 14 positions from 10152 end at 10165, so EX starts at 10166.
    /// </summary>
    public static string Ew() {
      return ayl[0x1cd] ?? aym(0x1cd, 10152, 14); // 10152
    }
    public static string EX() {
      return ayl[0x1ce] ?? aym(0x1ce, 10166, 4); // 10166
    }
    public static string Ex() {
      return ayl[0x1cf] ?? aym(0x1cf, 10170, 18); // 10170
    }
    public static string EY() {
      return ayl[0x1d0] ?? aym(0x1d0, 10188, 2); // 10188
    }
    public static string Ey() {
      return ayl[0x1d1] ?? aym(0x1d1, 10190, 8); // 10190
    }
    public static string EZ() {
      return ayl[0x1d2] ?? aym(0x1d2, 10198, 2); // 10198
    }
    public static string Ez() {
      return ayl[0x1d3] ?? aym(0x1d3, 10200, 3); // 10200
    }
    /// <summary>
    /// eA and EA differ only in case and read different slots (0x1d4 and 0x1a0), so the exact
    /// spelling decides which string comes back.
    /// </summary>
    public static string eA() {
      return ayl[0x1d4] ?? aym(0x1d4, 10203, 24); // 10203
    }
    public static string ea() {
      return ayl[0x1d5] ?? aym(0x1d5, 10227, 16); // 10227
    }
    public static string eB() {
      return ayl[0x1d6] ?? aym(0x1d6, 10243, 8); // 10243
    }
    public static string eb() {
      return ayl[0x1d7] ?? aym(0x1d7, 10251, 4); // 10251
    }
    public static string eC() {
      return ayl[0x1d8] ?? aym(0x1d8, 10255, 2); // 10255
    }
    /// <summary>
    /// 23 positions from 10257 end at 10279. The next four accessors take 2, 2, 3 and 2 positions,
    /// from 10280 up to 10288, and eF begins at 10289.
    /// </summary>
    public static string ec() {
      return ayl[0x1d9] ?? aym(0x1d9, 10257, 23); // 10257
    }
    public static string eD() {
      return ayl[0x1da] ?? aym(0x1da, 10280, 2); // 10280
    }
    public static string ed() {
      return ayl[0x1db] ?? aym(0x1db, 10282, 2); // 10282
    }
    public static string eE() {
      return ayl[0x1dc] ?? aym(0x1dc, 10284, 3); // 10284
    }
    public static string ee() {
      return ayl[0x1dd] ?? aym(0x1dd, 10287, 2); // 10287
    }
    public static string eF() {
      return ayl[0x1de] ?? aym(0x1de, 10289, 16); // 10289
    }
    public static string ef() {
      return ayl[0x1df] ?? aym(0x1df, 10305, 4); // 10305
    }
    public static string eG() {
      return ayl[0x1e0] ?? aym(0x1e0, 10309, 4); // 10309
    }
    public static string eg() {
      return ayl[0x1e1] ?? aym(0x1e1, 10313, 7); // 10313
    }
    public static string eH() {
      return ayl[0x1e2] ?? aym(0x1e2, 10320, 1); // 10320
    }
    public static string eh() {
      return ayl[0x1e3] ?? aym(0x1e3, 10321, 5); // 10321
    }
    public static string eI() {
      return ayl[0x1e4] ?? aym(0x1e4, 10326, 2); // 10326
    }
    public static string ei() {
      return ayl[0x1e5] ?? aym(0x1e5, 10328, 6); // 10328
    }
    public static string eJ() {
      return ayl[0x1e6] ?? aym(0x1e6, 10334, 3); // 10334
    }
    public static string ej() {
      return ayl[0x1e7] ?? aym(0x1e7, 10337, 56); // 10337
    }
    public static string eK() {
      return ayl[0x1e8] ?? aym(0x1e8, 10393, 15); // 10393
    }
    /// <summary>
    /// ek, eL, el, eM and em form a run of long spans with lengths 120, 113, 114, 130 and 108.
    /// These total 585 from 10408, so eN starts at 10993.
    /// </summary>
    public static string ek() {
      return ayl[0x1e9] ?? aym(0x1e9, 10408, 120); // 10408
    }
    public static string eL() {
      return ayl[0x1ea] ?? aym(0x1ea, 10528, 113); // 10528
    }
    public static string el() {
      return ayl[0x1eb] ?? aym(0x1eb, 10641, 114); // 10641
    }
    public static string eM() {
      return ayl[0x1ec] ?? aym(0x1ec, 10755, 130); // 10755
    }
    public static string em() {
      return ayl[0x1ed] ?? aym(0x1ed, 10885, 108); // 10885
    }
    public static string eN() {
      // Short spans resume after the long run: 4 positions, 10993 through 10996.
      return ayl[0x1ee] ?? aym(0x1ee, 10993, 4); // 10993
    }
    public static string en() {
      return ayl[0x1ef] ?? aym(0x1ef, 10997, 5); // 10997
    }
    public static string eO() {
      return ayl[0x1f0] ?? aym(0x1f0, 11002, 13); // 11002
    }
    public static string eo() {
      return ayl[0x1f1] ?? aym(0x1f1, 11015, 4); // 11015
    }
    public static string eP() {
      return ayl[0x1f2] ?? aym(0x1f2, 11019, 19); // 11019
    }
    public static string ep() {
      return ayl[0x1f3] ?? aym(0x1f3, 11038, 6); // 11038
    }
    public static string eQ() {
      return ayl[0x1f4] ?? aym(0x1f4, 11044, 5); // 11044
    }
    public static string eq() {
      return ayl[0x1f5] ?? aym(0x1f5, 11049, 6); // 11049
    }
    public static string eR() {
      return ayl[0x1f6] ?? aym(0x1f6, 11055, 2); // 11055
    }
    public static string er() {
      return ayl[0x1f7] ?? aym(0x1f7, 11057, 5); // 11057
    }
    /// <summary>
    /// 14 positions from 11062 end at 11075. es takes 15 from 11076, so eT starts at 11091.
    /// </summary>
    public static string eS() {
      return ayl[0x1f8] ?? aym(0x1f8, 11062, 14); // 11062
    }
    public static string es() {
      return ayl[0x1f9] ?? aym(0x1f9, 11076, 15); // 11076
    }
    public static string eT() {
      return ayl[0x1fa] ?? aym(0x1fa, 11091, 9); // 11091
    }
    public static string et() {
      return ayl[0x1fb] ?? aym(0x1fb, 11100, 9); // 11100
    }
    public static string eU() {
      return ayl[0x1fc] ?? aym(0x1fc, 11109, 15); // 11109
    }
    public static string eu() {
      return ayl[0x1fd] ?? aym(0x1fd, 11124, 6); // 11124
    }
    public static string eV() {
      return ayl[0x1fe] ?? aym(0x1fe, 11130, 4); // 11130
    }
    public static string ev() {
      return ayl[0x1ff] ?? aym(0x1ff, 11134, 2); // 11134
    }
    public static string eW() {
      return ayl[0x200] ?? aym(0x200, 11136, 6); // 11136
    }
    public static string ew() {
      return ayl[0x201] ?? aym(0x201, 11142, 7); // 11142
    }
    public static string eX() {
      return ayl[0x202] ?? aym(0x202, 11149, 2); // 11149
    }
    public static string ex() {
      return ayl[0x203] ?? aym(0x203, 11151, 4); // 11151
    }
    public static string eY() {
      return ayl[0x204] ?? aym(0x204, 11155, 8); // 11155
    }
    public static string ey() {
      return ayl[0x205] ?? aym(0x205, 11163, 7); // 11163
    }
    public static string eZ() {
      return ayl[0x206] ?? aym(0x206, 11170, 11); // 11170
    }
    public static string ez() {
      return ayl[0x207] ?? aym(0x207, 11181, 11); // 11181
    }
    /// <summary>
    /// FA and Fa each cover a single position, 11192 and 11193, and FB starts at 11194.
    /// </summary>
    public static string FA() {
      return ayl[0x208] ?? aym(0x208, 11192, 1); // 11192
    }
    public static string Fa() {
      return ayl[0x209] ?? aym(0x209, 11193, 1); // 11193
    }
    public static string FB() {
      return ayl[0x20a] ?? aym(0x20a, 11194, 10); // 11194
    }
    /// <summary>
    /// Fb and FC are again single positions, 11204 and 11205, leaving Fc to start at 11206.
    /// </summary>
    public static string Fb() {
      return ayl[0x20b] ?? aym(0x20b, 11204, 1); // 11204
    }
    public static string FC() {
      return ayl[0x20c] ?? aym(0x20c, 11205, 1); // 11205
    }
    public static string Fc() {
      return ayl[0x20d] ?? aym(0x20d, 11206, 8); // 11206
    }
    public static string FD() {
      return ayl[0x20e] ?? aym(0x20e, 11214, 4); // 11214
    }
    public static string Fd() {
      return ayl[0x20f] ?? aym(0x20f, 11218, 6); // 11218
    }
    public static string FE() {
      return ayl[0x210] ?? aym(0x210, 11224, 7); // 11224
    }
    public static string Fe() {
      return ayl[0x211] ?? aym(0x211, 11231, 21); // 11231
    }
    /// <summary>
    /// 82 positions from 11252 end at 11333, so Ff starts at 11334.
    /// </summary>
    public static string FF() {
      return ayl[0x212] ?? aym(0x212, 11252, 82); // 11252
    }
    public static string Ff() {
      return ayl[0x213] ?? aym(0x213, 11334, 6); // 11334
    }
    public static string FG() {
      return ayl[0x214] ?? aym(0x214, 11340, 3); // 11340
    }
    public static string Fg() {
      return ayl[0x215] ?? aym(0x215, 11343, 8); // 11343
    }
    public static string FH() {
      return ayl[0x216] ?? aym(0x216, 11351, 7); // 11351
    }
    public static string Fh() {
      return ayl[0x217] ?? aym(0x217, 11358, 3); // 11358
    }
    public static string FI() {
      return ayl[0x218] ?? aym(0x218, 11361, 7); // 11361
    }
    public static string Fi() {
      return ayl[0x219] ?? aym(0x219, 11368, 7); // 11368
    }
    public static string FJ() {
      return ayl[0x21a] ?? aym(0x21a, 11375, 5); // 11375
    }
    public static string Fj() {
      return ayl[0x21b] ?? aym(0x21b, 11380, 10); // 11380
    }
    public static string FK() {
      return ayl[0x21c] ?? aym(0x21c, 11390, 5); // 11390
    }
    public static string Fk() {
      return ayl[0x21d] ?? aym(0x21d, 11395, 4); // 11395
    }
    public static string FL() {
      return ayl[0x21e] ?? aym(0x21e, 11399, 4); // 11399
    }
    public static string Fl() {
      return ayl[0x21f] ?? aym(0x21f, 11403, 8); // 11403
    }
    public static string FM() {
      return ayl[0x220] ?? aym(0x220, 11411, 9); // 11411
    }
    public static string Fm() {
      return ayl[0x221] ?? aym(0x221, 11420, 13); // 11420
    }
    public static string FN() {
      return ayl[0x222] ?? aym(0x222, 11433, 4); // 11433
    }
    public static string Fn() {
      return ayl[0x223] ?? aym(0x223, 11437, 14); // 11437
    }
    public static string FO() {
      return ayl[0x224] ?? aym(0x224, 11451, 4); // 11451
    }
    public static string Fo() {
      return ayl[0x225] ?? aym(0x225, 11455, 7); // 11455
    }
    public static string FP() {
      return ayl[0x226] ?? aym(0x226, 11462, 5); // 11462
    }
    public static string Fp() {
      return ayl[0x227] ?? aym(0x227, 11467, 8); // 11467
    }
    public static string FQ() {
      return ayl[0x228] ?? aym(0x228, 11475, 5); // 11475
    }
    public static string Fq() {
      return ayl[0x229] ?? aym(0x229, 11480, 6); // 11480
    }
    public static string FR() {
      return ayl[0x22a] ?? aym(0x22a, 11486, 9); // 11486
    }
    public static string Fr() {
      return ayl[0x22b] ?? aym(0x22b, 11495, 5); // 11495
    }
    /// <summary>
    /// 16 positions from 11500 end at 11515; Fs follows at 11516.
    /// </summary>
    public static string FS() {
      return ayl[0x22c] ?? aym(0x22c, 11500, 16); // 11500
    }
    public static string Fs() {
      return ayl[0x22d] ?? aym(0x22d, 11516, 3); // 11516
    }
    public static string FT() {
      return ayl[0x22e] ?? aym(0x22e, 11519, 11); // 11519
    }
    public static string Ft() {
      return ayl[0x22f] ?? aym(0x22f, 11530, 10); // 11530
    }
    public static string FU() {
      return ayl[0x230] ?? aym(0x230, 11540, 9); // 11540
    }
    public static string Fu() {
      return ayl[0x231] ?? aym(0x231, 11549, 11); // 11549
    }
    public static string FV() {
      return ayl[0x232] ?? aym(0x232, 11560, 9); // 11560
    }
    public static string Fv() {
      return ayl[0x233] ?? aym(0x233, 11569, 8); // 11569
    }
    public static string FW() {
      return ayl[0x234] ?? aym(0x234, 11577, 7); // 11577
    }
    public static string Fw() {
      return ayl[0x235] ?? aym(0x235, 11584, 6); // 11584
    }
    public static string FX() {
      return ayl[0x236] ?? aym(0x236, 11590, 5); // 11590
    }
    public static string Fx() {
      return ayl[0x237] ?? aym(0x237, 11595, 7); // 11595
    }
    public static string FY() {
      return ayl[0x238] ?? aym(0x238, 11602, 10); // 11602
    }
    public static string Fy() {
      return ayl[0x239] ?? aym(0x239, 11612, 10); // 11612
    }
    public static string FZ() {
      return ayl[0x23a] ?? aym(0x23a, 11622, 17); // 11622
    }
    public static string Fz() {
      return ayl[0x23b] ?? aym(0x23b, 11639, 3); // 11639
    }
    /// <summary>
    /// The prefix changes from F to lowercase f, continuing slot 0x23b with 0x23c and offset 11639
    /// + 3 with 11642.
    /// </summary>
    public static string fA() {
      return ayl[0x23c] ?? aym(0x23c, 11642, 5); // 11642
    }
    public static string fa() {
      return ayl[0x23d] ?? aym(0x23d, 11647, 6); // 11647
    }
    public static string fB() {
      return ayl[0x23e] ?? aym(0x23e, 11653, 15); // 11653
    }
    public static string fb() {
      return ayl[0x23f] ?? aym(0x23f, 11668, 7); // 11668
    }
    public static string fC() {
      return ayl[0x240] ?? aym(0x240, 11675, 6); // 11675
    }
    public static string fc() {
      return ayl[0x241] ?? aym(0x241, 11681, 4); // 11681
    }
    public static string fD() {
      return ayl[0x242] ?? aym(0x242, 11685, 4); // 11685
    }
    public static string fd() {
      return ayl[0x243] ?? aym(0x243, 11689, 4); // 11689
    }
    public static string fE() {
      return ayl[0x244] ?? aym(0x244, 11693, 5); // 11693
    }
    public static string fe() {
      return ayl[0x245] ?? aym(0x245, 11698, 7); // 11698
    }
    public static string fF() {
      return ayl[0x246] ?? aym(0x246, 11705, 6); // 11705
    }
    public static string ff() {
      return ayl[0x247] ?? aym(0x247, 11711, 8); // 11711
    }
    public static string fG() {
      return ayl[0x248] ?? aym(0x248, 11719, 4); // 11719
    }
    public static string fg() {
      return ayl[0x249] ?? aym(0x249, 11723, 5); // 11723
    }
    public static string fH() {
      return ayl[0x24a] ?? aym(0x24a, 11728, 4); // 11728
    }
    public static string fh() {
      return ayl[0x24b] ?? aym(0x24b, 11732, 9); // 11732
    }
    public static string fI() {
      return ayl[0x24c] ?? aym(0x24c, 11741, 9); // 11741
    }
    public static string fi() {
      return ayl[0x24d] ?? aym(0x24d, 11750, 9); // 11750
    }
    public static string fJ() {
      return ayl[0x24e] ?? aym(0x24e, 11759, 5); // 11759
    }
    public static string fj() {
      return ayl[0x24f] ?? aym(0x24f, 11764, 9); // 11764
    }
    public static string fK() {
      return ayl[0x250] ?? aym(0x250, 11773, 11); // 11773
    }
    public static string fk() {
      return ayl[0x251] ?? aym(0x251, 11784, 8); // 11784
    }
    public static string fL() {
      return ayl[0x252] ?? aym(0x252, 11792, 12); // 11792
    }
    public static string fl() {
      return ayl[0x253] ?? aym(0x253, 11804, 10); // 11804
    }
    /// <summary>
    /// 23 positions from 11814 end at 11836; fm starts at 11837.
    /// </summary>
    public static string fM() {
      return ayl[0x254] ?? aym(0x254, 11814, 23); // 11814
    }
    public static string fm() {
      return ayl[0x255] ?? aym(0x255, 11837, 10); // 11837
    }
    public static string fN() {
      return ayl[0x256] ?? aym(0x256, 11847, 4); // 11847
    }
    public static string fn() {
      return ayl[0x257] ?? aym(0x257, 11851, 4); // 11851
    }
    public static string fO() {
      return ayl[0x258] ?? aym(0x258, 11855, 5); // 11855
    }
    public static string fo() {
      return ayl[0x259] ?? aym(0x259, 11860, 5); // 11860
    }
    /// <summary>
    /// fP, fp and fQ take 26, 45 and 53 positions: 11865 + 26 = 11891, then 11936, then 11989,
    /// where fq starts.
    /// </summary>
    public static string fP() {
      return ayl[0x25a] ?? aym(0x25a, 11865, 26); // 11865
    }
    public static string fp() {
      return ayl[0x25b] ?? aym(0x25b, 11891, 45); // 11891
    }
    public static string fQ() {
      return ayl[0x25c] ?? aym(0x25c, 11936, 53); // 11936
    }
    public static string fq() {
      return ayl[0x25d] ?? aym(0x25d, 11989, 6); // 11989
    }
    public static string fR() {
      return ayl[0x25e] ?? aym(0x25e, 11995, 6); // 11995
    }
    public static string fr() {
      return ayl[0x25f] ?? aym(0x25f, 12001, 13); // 12001
    }
    public static string fS() {
      return ayl[0x260] ?? aym(0x260, 12014, 3); // 12014
    }
    public static string fs() {
      return ayl[0x261] ?? aym(0x261, 12017, 6); // 12017
    }
    public static string fT() {
      return ayl[0x262] ?? aym(0x262, 12023, 10); // 12023
    }
    public static string ft() {
      return ayl[0x263] ?? aym(0x263, 12033, 8); // 12033
    }
    public static string fU() {
      return ayl[0x264] ?? aym(0x264, 12041, 7); // 12041
    }
    /// <summary>
    /// 24 positions from 12048 end at 12071; fV starts at 12072.
    /// </summary>
    public static string fu() {
      return ayl[0x265] ?? aym(0x265, 12048, 24); // 12048
    }
    public static string fV() {
      return ayl[0x266] ?? aym(0x266, 12072, 15); // 12072
    }
    public static string fv() {
      return ayl[0x267] ?? aym(0x267, 12087, 14); // 12087
    }
    public static string fW() {
      return ayl[0x268] ?? aym(0x268, 12101, 8); // 12101
    }
    public static string fw() {
      return ayl[0x269] ?? aym(0x269, 12109, 10); // 12109
    }
    public static string fX() {
      return ayl[0x26a] ?? aym(0x26a, 12119, 24); // 12119
    }
    public static string fx() {
      return ayl[0x26b] ?? aym(0x26b, 12143, 14); // 12143
    }
    public static string fY() {
      return ayl[0x26c] ?? aym(0x26c, 12157, 10); // 12157
    }
    public static string fy() {
      return ayl[0x26d] ?? aym(0x26d, 12167, 9); // 12167
    }
    public static string fZ() {
      return ayl[0x26e] ?? aym(0x26e, 12176, 3); // 12176
    }
    public static string fz() {
      return ayl[0x26f] ?? aym(0x26f, 12179, 6); // 12179
    }
    /// <summary>
    /// The prefix changes to G at slot 0x270, carrying on from fz, which ends at 12184 (12179 + 6 −
    /// 1).
    /// </summary>
    public static string GA() {
      return ayl[0x270] ?? aym(0x270, 12185, 10); // 12185
    }
    public static string Ga() {
      return ayl[0x271] ?? aym(0x271, 12195, 8); // 12195
    }
    public static string GB() {
      return ayl[0x272] ?? aym(0x272, 12203, 8); // 12203
    }
    public static string Gb() {
      return ayl[0x273] ?? aym(0x273, 12211, 3); // 12211
    }
    /// <summary>
    /// A single-position span at 12214; Gc follows at 12215.
    /// </summary>
    public static string GC() {
      return ayl[0x274] ?? aym(0x274, 12214, 1); // 12214
    }
    public static string Gc() {
      return ayl[0x275] ?? aym(0x275, 12215, 5); // 12215
    }
    public static string GD() {
      return ayl[0x276] ?? aym(0x276, 12220, 4); // 12220
    }
    /// <summary>
    /// Gd, GE and Ge take 46, 20 and 38 positions from 12224, reaching 12270 and 12290 in turn, so
    /// GF starts at 12328.
    /// </summary>
    public static string Gd() {
      return ayl[0x277] ?? aym(0x277, 12224, 46); // 12224
    }
    public static string GE() {
      return ayl[0x278] ?? aym(0x278, 12270, 20); // 12270
    }
    public static string Ge() {
      return ayl[0x279] ?? aym(0x279, 12290, 38); // 12290
    }
    public static string GF() {
      return ayl[0x27a] ?? aym(0x27a, 12328, 12); // 12328
    }
    public static string Gf() {
      return ayl[0x27b] ?? aym(0x27b, 12340, 2); // 12340
    }
    public static string GG() {
      return ayl[0x27c] ?? aym(0x27c, 12342, 3); // 12342
    }
    public static string Gg() {
      return ayl[0x27d] ?? aym(0x27d, 12345, 2); // 12345
    }
    public static string GH() {
      return ayl[0x27e] ?? aym(0x27e, 12347, 4); // 12347
    }
    public static string Gh() {
      return ayl[0x27f] ?? aym(0x27f, 12351, 3); // 12351
    }
    public static string GI() {
      return ayl[0x280] ?? aym(0x280, 12354, 2); // 12354
    }
    public static string Gi() {
      return ayl[0x281] ?? aym(0x281, 12356, 1); // 12356
    }
    public static string GJ() {
      return ayl[0x282] ?? aym(0x282, 12357, 5); // 12357
    }
    public static string Gj() {
      return ayl[0x283] ?? aym(0x283, 12362, 2); // 12362
    }
    public static string GK() {
      return ayl[0x284] ?? aym(0x284, 12364, 8); // 12364
    }
    public static string Gk() {
      return ayl[0x285] ?? aym(0x285, 12372, 8); // 12372
    }
    public static string GL() {
      return ayl[0x286] ?? aym(0x286, 12380, 7); // 12380
    }
    public static string Gl() {
      return ayl[0x287] ?? aym(0x287, 12387, 17); // 12387
    }
    /// <summary>
    /// A single-position span at 12404; Gm follows at 12405 with length 9.
    /// </summary>
    public static string GM() {
      return ayl[0x288] ?? aym(0x288, 12404, 1); // 12404
    }
    public static string Gm() {
      return ayl[0x289] ?? aym(0x289, 12405, 9); // 12405
    }
    public static string GN() {
      return ayl[0x28a] ?? aym(0x28a, 12414, 4); // 12414
    }
    public static string Gn() {
      return ayl[0x28b] ?? aym(0x28b, 12418, 11); // 12418
    }
    public static string GO() {
      return ayl[0x28c] ?? aym(0x28c, 12429, 6); // 12429
    }
    public static string Go() {
      return ayl[0x28d] ?? aym(0x28d, 12435, 4); // 12435
    }
    public static string GP() {
      return ayl[0x28e] ?? aym(0x28e, 12439, 8); // 12439
    }
    public static string Gp() {
      return ayl[0x28f] ?? aym(0x28f, 12447, 9); // 12447
    }
    /// <summary>
    /// GQ through GW all have lengths between 9 and 12. For example 12456 + 11 = 12467, and Gq ends
    /// at 12475.
    /// </summary>
    public static string GQ() {
      return ayl[0x290] ?? aym(0x290, 12456, 11); // 12456
    }
    public static string Gq() {
      return ayl[0x291] ?? aym(0x291, 12467, 9); // 12467
    }
    public static string GR() {
      return ayl[0x292] ?? aym(0x292, 12476, 9); // 12476
    }
    public static string Gr() {
      return ayl[0x293] ?? aym(0x293, 12485, 10); // 12485
    }
    public static string GS() {
      return ayl[0x294] ?? aym(0x294, 12495, 12); // 12495
    }
    public static string Gs() {
      return ayl[0x295] ?? aym(0x295, 12507, 10); // 12507
    }
    public static string GT() {
      return ayl[0x296] ?? aym(0x296, 12517, 9); // 12517
    }
    public static string Gt() {
      return ayl[0x297] ?? aym(0x297, 12526, 11); // 12526
    }
    public static string GU() {
      return ayl[0x298] ?? aym(0x298, 12537, 9); // 12537
    }
    public static string Gu() {
      return ayl[0x299] ?? aym(0x299, 12546, 9); // 12546
    }
    public static string GV() {
      return ayl[0x29a] ?? aym(0x29a, 12555, 9); // 12555
    }
    public static string Gv() {
      return ayl[0x29b] ?? aym(0x29b, 12564, 11); // 12564
    }
    public static string GW() {
      return ayl[0x29c] ?? aym(0x29c, 12575, 9); // 12575
    }
    public static string Gw() {
      return ayl[0x29d] ?? aym(0x29d, 12584, 8); // 12584
    }
    public static string GX() {
      return ayl[0x29e] ?? aym(0x29e, 12592, 6); // 12592
    }
    public static string Gx() {
      return ayl[0x29f] ?? aym(0x29f, 12598, 10); // 12598
    }
    public static string GY() {
      return ayl[0x2a0] ?? aym(0x2a0, 12608, 9); // 12608
    }
    public static string Gy() {
      return ayl[0x2a1] ?? aym(0x2a1, 12617, 7); // 12617
    }
    public static string GZ() {
      return ayl[0x2a2] ?? aym(0x2a2, 12624, 9); // 12624
    }
    public static string Gz() {
      return ayl[0x2a3] ?? aym(0x2a3, 12633, 5); // 12633
    }
    /// <summary>
    /// The prefix changes to lowercase g at slot 0x2a4, with offset 12633 + 5 = 12638.
    /// </summary>
    public static string gA() {
      return ayl[0x2a4] ?? aym(0x2a4, 12638, 7); // 12638
    }
    public static string ga() {
      return ayl[0x2a5] ?? aym(0x2a5, 12645, 3); // 12645
    }
    public static string gB() {
      return ayl[0x2a6] ?? aym(0x2a6, 12648, 14); // 12648
    }
    public static string gb() {
      return ayl[0x2a7] ?? aym(0x2a7, 12662, 7); // 12662
    }
    public static string gC() {
      return ayl[0x2a8] ?? aym(0x2a8, 12669, 22); // 12669
    }
    public static string gc() {
      return ayl[0x2a9] ?? aym(0x2a9, 12691, 8); // 12691
    }
    public static string gD() {
      return ayl[0x2aa] ?? aym(0x2aa, 12699, 8); // 12699
    }
    public static string gd() {
      return ayl[0x2ab] ?? aym(0x2ab, 12707, 5); // 12707
    }
    public static string gE() {
      return ayl[0x2ac] ?? aym(0x2ac, 12712, 4); // 12712
    }
    public static string ge() {
      return ayl[0x2ad] ?? aym(0x2ad, 12716, 1); // 12716
    }
    /// <summary>
    /// gF, gf, gG, gg, gH, gh and gI each take 2 positions. Seven of them from 12717 reach 12731,
    /// where gi starts.
    /// </summary>
    public static string gF() {
      return ayl[0x2ae] ?? aym(0x2ae, 12717, 2); // 12717
    }
    public static string gf() {
      return ayl[0x2af] ?? aym(0x2af, 12719, 2); // 12719
    }
    public static string gG() {
      return ayl[0x2b0] ?? aym(0x2b0, 12721, 2); // 12721
    }
    public static string gg() {
      return ayl[0x2b1] ?? aym(0x2b1, 12723, 2); // 12723
    }
    public static string gH() {
      return ayl[0x2b2] ?? aym(0x2b2, 12725, 2); // 12725
    }
    public static string gh() {
      return ayl[0x2b3] ?? aym(0x2b3, 12727, 2); // 12727
    }
    public static string gI() {
      return ayl[0x2b4] ?? aym(0x2b4, 12729, 2); // 12729
    }
    /// <summary>
    /// 36 positions from 12731 end at 12766. gJ takes 22 from 12767, so gj starts at 12789.
    /// </summary>
    public static string gi() {
      return ayl[0x2b5] ?? aym(0x2b5, 12731, 36); // 12731
    }
    public static string gJ() {
      return ayl[0x2b6] ?? aym(0x2b6, 12767, 22); // 12767
    }
    public static string gj() {
      return ayl[0x2b7] ?? aym(0x2b7, 12789, 15); // 12789
    }
    public static string gK() {
      return ayl[0x2b8] ?? aym(0x2b8, 12804, 22); // 12804
    }
    public static string gk() {
      return ayl[0x2b9] ?? aym(0x2b9, 12826, 13); // 12826
    }
    public static string gL() {
      return ayl[0x2ba] ?? aym(0x2ba, 12839, 10); // 12839
    }
    public static string gl() {
      return ayl[0x2bb] ?? aym(0x2bb, 12849, 24); // 12849
    }
    public static string gM() {
      return ayl[0x2bc] ?? aym(0x2bc, 12873, 9); // 12873
    }
    public static string gm() {
      return ayl[0x2bd] ?? aym(0x2bd, 12882, 9); // 12882
    }
    public static string gN() {
      return ayl[0x2be] ?? aym(0x2be, 12891, 5); // 12891
    }
    public static string gn() {
      return ayl[0x2bf] ?? aym(0x2bf, 12896, 4); // 12896
    }
    public static string gO() {
      return ayl[0x2c0] ?? aym(0x2c0, 12900, 16); // 12900
    }
    public static string go() {
      return ayl[0x2c1] ?? aym(0x2c1, 12916, 15); // 12916
    }
    public static string gP() {
      return ayl[0x2c2] ?? aym(0x2c2, 12931, 21); // 12931
    }
    public static string gp() {
      return ayl[0x2c3] ?? aym(0x2c3, 12952, 7); // 12952
    }
    /// <summary>
    /// 65 positions from 12959 end at 13023; gq starts at 13024.
    /// </summary>
    public static string gQ() {
      return ayl[0x2c4] ?? aym(0x2c4, 12959, 65); // 12959
    }
    /// <summary>
    /// gq, gR, gr, gS and gs are the longest spans in this run, with lengths 539, 694, 265, 363 and
    /// 443. Together they cover 2304 positions, from 13024 up to 15327.
    /// </summary>
    public static string gq() {
      return ayl[0x2c5] ?? aym(0x2c5, 13024, 539); // 13024
    }
    /// <summary>
    /// At 694 positions this is the largest span; it ends at 14256, so gr starts at 14257.
    /// </summary>
    public static string gR() {
      return ayl[0x2c6] ?? aym(0x2c6, 13563, 694); // 13563
    }
    public static string gr() {
      return ayl[0x2c7] ?? aym(0x2c7, 14257, 265); // 14257
    }
    public static string gS() {
      return ayl[0x2c8] ?? aym(0x2c8, 14522, 363); // 14522
    }
    public static string gs() {
      return ayl[0x2c9] ?? aym(0x2c9, 14885, 443); // 14885
    }
    public static string gT() {
      return ayl[0x2ca] ?? aym(0x2ca, 15328, 43); // 15328
    }
    public static string gt() {
      return ayl[0x2cb] ?? aym(0x2cb, 15371, 5); // 15371
    }
    /// <summary>
    /// 61 positions from 15376 end at 15436; gu starts at 15437.
    /// </summary>
    public static string gU() {
      return ayl[0x2cc] ?? aym(0x2cc, 15376, 61); // 15376
    }
    /// <summary>
    /// gu, gV, gv, gW, gw and gX each take 2 positions, twelve in total from 15437, so gx starts at
    /// 15449.
    /// </summary>
    public static string gu() {
      return ayl[0x2cd] ?? aym(0x2cd, 15437, 2); // 15437
    }
    public static string gV() {
      return ayl[0x2ce] ?? aym(0x2ce, 15439, 2); // 15439
    }
    public static string gv() {
      return ayl[0x2cf] ?? aym(0x2cf, 15441, 2); // 15441
    }
    public static string gW() {
      return ayl[0x2d0] ?? aym(0x2d0, 15443, 2); // 15443
    }
    public static string gw() {
      return ayl[0x2d1] ?? aym(0x2d1, 15445, 2); // 15445
    }
    public static string gX() {
      return ayl[0x2d2] ?? aym(0x2d2, 15447, 2); // 15447
    }
    /// <summary>
    /// A single-position span at 15449; gY takes 3 from 15450.
    /// </summary>
    public static string gx() {
      return ayl[0x2d3] ?? aym(0x2d3, 15449, 1); // 15449
    }
    public static string gY() {
      return ayl[0x2d4] ?? aym(0x2d4, 15450, 3); // 15450
    }
    /// <summary>
    /// 17 positions from 15453 end at 15469. gZ takes 14 from 15470, so gz starts at 15484.
    /// </summary>
    public static string gy() {
      return ayl[0x2d5] ?? aym(0x2d5, 15453, 17); // 15453
    }
    public static string gZ() {
      return ayl[0x2d6] ?? aym(0x2d6, 15470, 14); // 15470
    }
    /// <summary>
    /// Last accessor in the run. Slot 0x2d7 is decimal 727, so ayl must hold at least 728 entries
    /// or this read throws. Its 10 positions end at 15493.
    /// </summary>
    public static string gz() {
      return ayl[0x2d7] ?? aym(0x2d7, 15484, 10); // 15484
    }
  }
}
