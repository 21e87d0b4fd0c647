/*
 * Kw and Stmt name the SQL words SqlContextAnalyzer compares tokens with. Each member forwards to
 * the ma.rs accessor of the same name, so the words stay in the string table.
 */
namespace RalteRix.Core
{
    /// <summary>
    /// Every member is a read-only static property with no backing field, so each read calls its
    /// ma.rs accessor again and nothing is cached in this class. A comparison therefore sees
    /// whatever that accessor returns at the moment of the read.
    /// </summary>
    internal static class Kw
    {
        internal static string aB => ma.rs.aB();
        internal static string BM => ma.rs.BM();
        /// <summary>
        /// Member names are case-sensitive. BN and Bn, BP and Bp, and BQ and Bq are separate
        /// properties that call separate accessors, so changing a name's case switches it to a
        /// different accessor.
        /// </summary>
        internal static string BN => ma.rs.BN();
        internal static string Bn => ma.rs.Bn();
        internal static string Bo => ma.rs.Bo();
        internal static string BP => ma.rs.BP();
        internal static string Bp => ma.rs.Bp();
        internal static string BQ => ma.rs.BQ();
        internal static string Bq => ma.rs.Bq();
        internal static string DQ => ma.rs.DQ();
        internal static string dR => ma.rs.dR();
        internal static string dr => ma.rs.dr();
        internal static string dS => ma.rs.dS();
        internal static string ds => ma.rs.ds();
        internal static string dT => ma.rs.dT();
        internal static string dU => ma.rs.dU();
        internal static string dV => ma.rs.dV();
        internal static string dv => ma.rs.dv();
        internal static string dw => ma.rs.dw();
        internal static string dx => ma.rs.dx();
        internal static string ED => ma.rs.ED();
        internal static string Eg => ma.rs.Eg();
        internal static string EH => ma.rs.EH();
        internal static string Eh => ma.rs.Eh();
        internal static string EI => ma.rs.EI();
        internal static string Ei => ma.rs.Ei();
        internal static string Ej => ma.rs.Ej();
        internal static string EK => ma.rs.EK();
        internal static string Ek => ma.rs.Ek();
        internal static string EL => ma.rs.EL();
        internal static string El => ma.rs.El();
        internal static string EM => ma.rs.EM();
        internal static string Em => ma.rs.Em();
        internal static string EN => ma.rs.EN();
        internal static string En => ma.rs.En();
        internal static string EO => ma.rs.EO();
        internal static string Eo => ma.rs.Eo();
        internal static string EP => ma.rs.EP();
        internal static string ER => ma.rs.ER();
        internal static string eb => ma.rs.eb();
        internal static string eH => ma.rs.eH();
        internal static string ev => ma.rs.ev();
        internal static string ew => ma.rs.ew();
        internal static string eX => ma.rs.eX();
        internal static string Fb => ma.rs.Fb();
        internal static string f => ma.rs.f();
        internal static string fa => ma.rs.fa();
        internal static string fc => ma.rs.fc();
        internal static string fd => ma.rs.fd();
        internal static string fE => ma.rs.fE();
        internal static string fF => ma.rs.fF();
        internal static string fN => ma.rs.fN();
        internal static string fn => ma.rs.fn();
        internal static string fO => ma.rs.fO();
        internal static string fo => ma.rs.fo();
        internal static string fq => ma.rs.fq();
        internal static string GB => ma.rs.GB();
        internal static string Gb => ma.rs.Gb();
        internal static string GC => ma.rs.GC();
        internal static string GJ => ma.rs.GJ();
        internal static string Gj => ma.rs.Gj();
        internal static string gx => ma.rs.gx();
        internal static string Hb => ma.rs.Hb();
        internal static string HL => ma.rs.HL();
        internal static string HR => ma.rs.HR();
        internal static string Hr => ma.rs.Hr();
        internal static string HS => ma.rs.HS();
        internal static string Hs => ma.rs.Hs();
        internal static string HT => ma.rs.HT();
        internal static string Ht => ma.rs.Ht();
        internal static string HU => ma.rs.HU();
        internal static string Hu => ma.rs.Hu();
        internal static string HV => ma.rs.HV();
        internal static string Hv => ma.rs.Hv();
        internal static string HW => ma.rs.HW();
        internal static string Hw => ma.rs.Hw();
        internal static string HX => ma.rs.HX();
        internal static string Hx => ma.rs.Hx();
        internal static string HY => ma.rs.HY();
        internal static string Hy => ma.rs.Hy();
        internal static string HZ => ma.rs.HZ();
        internal static string Hz => ma.rs.Hz();
        /// <summary>
        /// From hA to hv the members come in upper- and lower-case pairs of the same letter, and
        /// each pair calls two different accessors.
        /// </summary>
        internal static string hA => ma.rs.hA();
        internal static string ha => ma.rs.ha();
        internal static string hB => ma.rs.hB();
        internal static string hb => ma.rs.hb();
        internal static string hC => ma.rs.hC();
        internal static string hc => ma.rs.hc();
        internal static string hD => ma.rs.hD();
        internal static string hd => ma.rs.hd();
        internal static string hE => ma.rs.hE();
        internal static string he => ma.rs.he();
        internal static string hF => ma.rs.hF();
        internal static string hf => ma.rs.hf();
        internal static string hG => ma.rs.hG();
        internal static string hg => ma.rs.hg();
        internal static string hH => ma.rs.hH();
        internal static string hh => ma.rs.hh();
        internal static string hI => ma.rs.hI();
        internal static string hi => ma.rs.hi();
        internal static string hJ => ma.rs.hJ();
        internal static string hj => ma.rs.hj();
        internal static string hK => ma.rs.hK();
        internal static string hk => ma.rs.hk();
        internal static string hL => ma.rs.hL();
        internal static string hl => ma.rs.hl();
        internal static string hM => ma.rs.hM();
        internal static string hm => ma.rs.hm();
        internal static string hN => ma.rs.hN();
        internal static string hn => ma.rs.hn();
        internal static string hO => ma.rs.hO();
        internal static string ho => ma.rs.ho();
        internal static string hP => ma.rs.hP();
        internal static string hp => ma.rs.hp();
        internal static string hQ => ma.rs.hQ();
        internal static string hq => ma.rs.hq();
        internal static string hR => ma.rs.hR();
        internal static string hr => ma.rs.hr();
        internal static string hS => ma.rs.hS();
        internal static string hs => ma.rs.hs();
        internal static string hT => ma.rs.hT();
        internal static string ht => ma.rs.ht();
        internal static string hU => ma.rs.hU();
        internal static string hu => ma.rs.hu();
        internal static string hV => ma.rs.hV();
        internal static string hv => ma.rs.hv();
    }

    /// <summary>
    /// Stmt has four members whose names and accessors match Kw.BM, Kw.BN, Kw.Hr and Kw.dV. The two
    /// classes call the accessors on their own, so changing which accessor one member calls leaves
    /// the other class's member as it was.
    /// </summary>
    internal static class Stmt
    {
        internal static string BM => ma.rs.BM();
        internal static string BN => ma.rs.BN();
        internal static string Hr => ma.rs.Hr();
        internal static string dV => ma.rs.dV();
    }
}
