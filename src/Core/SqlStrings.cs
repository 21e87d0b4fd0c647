/*
 * Holds the fixed word lists and snippet templates that the SQL assistant reads, all built once
 * when SqlKeywords is first used. Every entry is the string returned by a call on ma.rs, so lists
 * share a word by calling the same accessor rather than by repeating a literal. The arrays keep
 * their written order and carry no comparer, while the three HashSet fields compare
 * case-insensitively. Snippet is a plain holder of three strings, and the Snippets array creates
 * its instances; no code here changes any list after initialization, though the arrays and sets
 * stay writable.
 */
using System;
using System.Collections.Generic;

namespace RalteRix.Core
{
    /// <summary>
    /// Pairs a typed shortcut with a description and the text it expands into; the fields are
    /// public and writable, so any holder of a Snippet can change them.
    /// </summary>
    public sealed class Snippet
    {
        public string Shortcut;
        public string Description;
        /// <summary>
        /// Body is stored exactly as passed; this type does no expansion or placeholder handling of
        /// it.
        /// </summary>
        public string Body;
        /// <summary>
        /// Copies the three arguments into the fields in the order shortcut, description, body,
        /// with no null or empty checks, so a null passed here is stored as is.
        /// </summary>
        public Snippet(string shortcut, string description, string body)
        {
            Shortcut = shortcut;
            Description = description;
            Body = body;
        }
    }

    /// <summary>
    /// Static field initializers run once, in the order written, the first time any member is used;
    /// if one of the ma.rs calls throws, the type fails to initialize and every later access to
    /// SqlKeywords throws TypeInitializationException.
    /// </summary>
    public static class SqlKeywords
    {
        /// <summary>
        /// Plain array of reserved words in listed order; it has no comparer, so a caller matching
        /// user text against it must choose its own case rule, and readonly fixes only the
        /// reference, not the elements.
        /// </summary>
        public static readonly string[] Reserved = new string[] { ma.rs.Hw(), ma.rs.Gb(), ma.rs.BN(), ma.rs.hC(),
            ma.rs.hf(), ma.rs.eX(), ma.rs.hW(), ma.rs.hw(), ma.rs.Fd(), ma.rs.ED(), ma.rs.hE(), ma.rs.ET(),
            ma.rs.hX(), ma.rs.du(), ma.rs.Hr(), ma.rs.hx(), ma.rs.HT(), ma.rs.ha(), ma.rs.hY(), ma.rs.ES(),
            ma.rs.hy(), ma.rs.hZ(), ma.rs.hz(), ma.rs.Hx(), ma.rs.dt(), ma.rs.IA(), ma.rs.Hy(), ma.rs.Ia(),
            ma.rs.IB(), ma.rs.Et(), ma.rs.ey(), ma.rs.BM(), ma.rs.Ib(), ma.rs.IC(), ma.rs.Ic(), ma.rs.ID(),
            ma.rs.Id(), ma.rs.IE(), ma.rs.Hs(), ma.rs.hl(), ma.rs.FD(), ma.rs.Es(), ma.rs.EL(), ma.rs.Ie(),
            ma.rs.dT(), ma.rs.Ek(), ma.rs.IF(), ma.rs.If(), ma.rs.GB(), ma.rs.ez(), ma.rs.IG(), ma.rs.dV(),
            ma.rs.Ig(), ma.rs.EN(), ma.rs.En(), ma.rs.IH(), ma.rs.Ih(), ma.rs.HV(), ma.rs.dv(), ma.rs.dx(),
            ma.rs.fq(), ma.rs.II(), ma.rs.Ii(), ma.rs.ER(), ma.rs.IJ(), ma.rs.Ij(), ma.rs.HW(), ma.rs.hB(),
            ma.rs.IK(), ma.rs.Ik(), ma.rs.Eg(), ma.rs.IL(), ma.rs.BQ(), ma.rs.Il(), ma.rs.Ej(), ma.rs.HS(),
            ma.rs.hc(), ma.rs.IM(), ma.rs.Im(), ma.rs.IN(), ma.rs.In(), ma.rs.Em(), ma.rs.hF(), ma.rs.Hz(),
            ma.rs.IO(), ma.rs.dS(), ma.rs.Hv(), ma.rs.EH(), ma.rs.Io(), ma.rs.fn(), ma.rs.IP(), ma.rs.Ip(),
            ma.rs.IQ(), ma.rs.he(), ma.rs.Iq(), ma.rs.IR(), ma.rs.dU(), ma.rs.Ir(), ma.rs.hi(), ma.rs.IS(),
            ma.rs.hd(), ma.rs.eb(), ma.rs.Is(), ma.rs.HY(), ma.rs.IT(), ma.rs.It(), ma.rs.Gj(), ma.rs.Er(),
            ma.rs.IU(), ma.rs.Iu(), ma.rs.IV(), ma.rs.Iv(), ma.rs.IW(), ma.rs.Bn(), ma.rs.Iw(), ma.rs.IX(),
            ma.rs.Ht(), ma.rs.Ei(), ma.rs.Ix(), ma.rs.IY(), ma.rs.Iy(), ma.rs.HZ(), ma.rs.EM(), ma.rs.Bo(),
            ma.rs.BP(), ma.rs.IZ(), ma.rs.EQ(), ma.rs.Iz(), ma.rs.iA(), ma.rs.ia(), ma.rs.iB(), ma.rs.ib(),
            ma.rs.FE(), ma.rs.iC(), ma.rs.Eo(), ma.rs.ic(), ma.rs.EK(), ma.rs.iD(), ma.rs.dX(), ma.rs.id(),
            ma.rs.iE(), ma.rs.ie(), ma.rs.dW(), ma.rs.hL(), ma.rs.iF(), ma.rs.dr(), ma.rs.@if(), ma.rs.iG(),
            ma.rs.ig(), ma.rs.iH(), ma.rs.El(), ma.rs.ih(), ma.rs.iI(), ma.rs.hG(), ma.rs.ii(), ma.rs.iJ(),
            ma.rs.EI(), ma.rs.ij(), ma.rs.iK(), ma.rs.fN(), ma.rs.ik(), ma.rs.Eh(), ma.rs.Ed(), ma.rs.EE(),
            ma.rs.Bq(), ma.rs.dw(), ma.rs.eZ(), ma.rs.iL(), ma.rs.Hu(), ma.rs.hA(), ma.rs.il(), ma.rs.ds(),
            ma.rs.iM(), ma.rs.EP(), ma.rs.hN(), ma.rs.HL(), ma.rs.im(), ma.rs.Bp(), ma.rs.Ep(), ma.rs.hD(),
            ma.rs.GJ(), ma.rs.EO(), ma.rs.dR(), ma.rs.iN(), ma.rs.@in() };

        /// <summary>
        /// Words offered by completion, in the order given; many entries come from the same
        /// accessors as Reserved, Functions and StatementStarters, so changing one accessor's value
        /// changes every list that calls it.
        /// </summary>
        public static readonly string[] Completion = new string[] { ma.rs.dr(), ma.rs.Eg(), ma.rs.GJ(), ma.rs.hC(),
            ma.rs.Bn(), ma.rs.hd(), ma.rs.hF(), ma.rs.fq(), ma.rs.hE(), ma.rs.he(), ma.rs.iO(), ma.rs.io(),
            ma.rs.eX(), ma.rs.Gj(), ma.rs.GB(), ma.rs.Eh(), ma.rs.iP(), ma.rs.ip(), ma.rs.iQ(), ma.rs.iq(),
            ma.rs.iR(), ma.rs.ir(), ma.rs.iS(), ma.rs.@is(), ma.rs.iT(), ma.rs.it(), ma.rs.fn(),
            ma.rs.Gk(), ma.rs.GK(), ma.rs.hc(), ma.rs.Hu(), ma.rs.iU(), ma.rs.HV(), ma.rs.Hv(), ma.rs.hW(),
            ma.rs.IF(), ma.rs.fC(), ma.rs.iu(), ma.rs.iV(), ma.rs.iv(), ma.rs.HL(), ma.rs.ds(), ma.rs.El(),
            ma.rs.dT(), ma.rs.iW(), ma.rs.dU(), ma.rs.fO(), ma.rs.iw(), ma.rs.iX(), ma.rs.fF(), ma.rs.EH(),
            ma.rs.HT(), ma.rs.hD(), ma.rs.fN(), ma.rs.EN(), ma.rs.En(), ma.rs.eb(), ma.rs.dR(), ma.rs.Ht(),
            ma.rs.ix(), ma.rs.fc(), ma.rs.EL(), ma.rs.ED(), ma.rs.iY(), ma.rs.Ee(), ma.rs.dt(), ma.rs.iy(),
            ma.rs.dX(), ma.rs.iZ(), ma.rs.iz(), ma.rs.JA(), ma.rs.Ja(), ma.rs.JB(), ma.rs.Eq(),
            ma.rs.EQ(), ma.rs.EM(), ma.rs.Eo(), ma.rs.Em(), ma.rs.EO(), ma.rs.ET(), ma.rs.Et(), ma.rs.Il(),
            ma.rs.Jb(), ma.rs.dv(), ma.rs.dx(), ma.rs.EP(), ma.rs.JC(), ma.rs.Jc(), ma.rs.JD(), ma.rs.Jd(),
            ma.rs.JE(), ma.rs.Je(), ma.rs.JF(), ma.rs.Jf(), ma.rs.JG(), ma.rs.Jg(), ma.rs.JH(), ma.rs.Jh(),
            ma.rs.JI(), ma.rs.Ji(), ma.rs.JJ(), ma.rs.Jj(), ma.rs.JK(), ma.rs.Hw(), ma.rs.Jk(), ma.rs.JL(),
            ma.rs.Jl(), ma.rs.JM(), ma.rs.Jm(), ma.rs.JN(), ma.rs.Jn(), ma.rs.JO(), ma.rs.Jo(), ma.rs.JP(),
            ma.rs.iB(), ma.rs.Hy(), ma.rs.Ie(), ma.rs.Im(), ma.rs.hA(), ma.rs.ha(), ma.rs.Jp(), ma.rs.fa(),
            ma.rs.JQ(), ma.rs.IW(), ma.rs.hg(), ma.rs.Jq(), ma.rs.JR(), ma.rs.Jr(), ma.rs.JS(), ma.rs.Js(),
            ma.rs.EI(), ma.rs.Ix(), ma.rs.il(), ma.rs.hz(), ma.rs.Ih(), ma.rs.Gb(), ma.rs.hf(), ma.rs.hG(),
            ma.rs.Iu(), ma.rs.IV(), ma.rs.Hs(), ma.rs.JT(), ma.rs.Er(), ma.rs.ES(), ma.rs.Es(), ma.rs.HW(),
            ma.rs.Jt(), ma.rs.JU(), ma.rs.Ju(), ma.rs.fF(), ma.rs.ff(), ma.rs.ew(), ma.rs.JV(),
            ma.rs.Fx(), ma.rs.Ed(), ma.rs.EE(), ma.rs.Jv(), ma.rs.Ej(), ma.rs.EK(), ma.rs.Ek(),
            ma.rs.JW(), ma.rs.Jw(), ma.rs.JX(), ma.rs.Jx(), ma.rs.JY(), ma.rs.Jy(), ma.rs.JZ(), ma.rs.Jz(),
            ma.rs.jA(), ma.rs.ja(), ma.rs.jB(), ma.rs.jb(), ma.rs.jC(), ma.rs.jc(), ma.rs.jD(), ma.rs.jd(),
            ma.rs.jE(), ma.rs.je(), ma.rs.jF(), ma.rs.jf(), ma.rs.jG(), ma.rs.jg(), ma.rs.jH(), ma.rs.jh(),
            ma.rs.jI(), ma.rs.ji(), ma.rs.jJ(), ma.rs.jj(), ma.rs.jK(), ma.rs.jk(), ma.rs.jL(), ma.rs.jl() };

        /// <summary>
        /// Built-in function names; a few accessors here, such as jE and jf, also feed Completion,
        /// so those words count as both a completion word and a function for any caller that checks
        /// both arrays.
        /// </summary>
        public static readonly string[] Functions = new string[] { ma.rs.jM(), ma.rs.jm(), ma.rs.hv(), ma.rs.jN(),
            ma.rs.jn(), ma.rs.jO(), ma.rs.jo(), ma.rs.hQ(), ma.rs.ex(), ma.rs.jP(), ma.rs.jE(), ma.rs.jp(),
            ma.rs.jQ(), ma.rs.jq(), ma.rs.hZ(), ma.rs.jR(), ma.rs.jr(), ma.rs.jS(), ma.rs.js(), ma.rs.ey(),
            ma.rs.jT(), ma.rs.ho(), ma.rs.hP(), ma.rs.jt(), ma.rs.Id(), ma.rs.IE(), ma.rs.jU(), ma.rs.ju(),
            ma.rs.jV(), ma.rs.jv(), ma.rs.jW(), ma.rs.jw(), ma.rs.jX(), ma.rs.jx(), ma.rs.jY(),
            ma.rs.jy(), ma.rs.jZ(), ma.rs.jz(), ma.rs.KA(), ma.rs.Ka(), ma.rs.KB(), ma.rs.Kb(), ma.rs.KC(),
            ma.rs.Kc(), ma.rs.KD(), ma.rs.Kd(), ma.rs.KE(), ma.rs.Ke(), ma.rs.KF(), ma.rs.Kf(), ma.rs.KG(),
            ma.rs.Kg(), ma.rs.KH(), ma.rs.Kh(), ma.rs.KI(), ma.rs.Ki(), ma.rs.hU(), ma.rs.KJ(), ma.rs.Kj(),
            ma.rs.KK(), ma.rs.Kk(), ma.rs.KL(), ma.rs.Kl(), ma.rs.KM(), ma.rs.Km(), ma.rs.KN(), ma.rs.Kn(),
            ma.rs.KO(), ma.rs.Ko(), ma.rs.KP(), ma.rs.IQ(), ma.rs.Kp(), ma.rs.KQ(), ma.rs.Kq(), ma.rs.KR(),
            ma.rs.Kr(), ma.rs.hR(), ma.rs.hq(), ma.rs.KS(), ma.rs.jf(), ma.rs.Ks(), ma.rs.KT(), ma.rs.Kt(),
            ma.rs.Is(), ma.rs.KU(), ma.rs.Ku(), ma.rs.KV(), ma.rs.Kv(), ma.rs.KW(), ma.rs.Kw(), ma.rs.KX(),
            ma.rs.Kx(), ma.rs.KY(), ma.rs.Ky(), ma.rs.KZ(), ma.rs.Kz(), ma.rs.kA(), ma.rs.ka(), ma.rs.kB(),
            ma.rs.kb(), ma.rs.kC(), ma.rs.kc(), ma.rs.iD(), ma.rs.kD(), ma.rs.kd(), ma.rs.kE(), ma.rs.ke(),
            ma.rs.kF(), ma.rs.kf(), ma.rs.iH(), ma.rs.kG(), ma.rs.kg(), ma.rs.kH(), ma.rs.kh(), ma.rs.kI(),
            ma.rs.ki(), ma.rs.hS(), ma.rs.hs(), ma.rs.kJ(), ma.rs.hr(), ma.rs.kj(), ma.rs.kK(), ma.rs.kk(),
            ma.rs.kL(), ma.rs.hp(), ma.rs.kl(), ma.rs.kM(), ma.rs.km(), ma.rs.kN(), ma.rs.kn(), ma.rs.iJ(),
            ma.rs.kO(), ma.rs.ko(), ma.rs.kP(), ma.rs.kp(), ma.rs.kQ(), ma.rs.eY(), ma.rs.eZ(), ma.rs.kq(),
            ma.rs.kR(), ma.rs.kr(), ma.rs.kS(), ma.rs.ks(), ma.rs.kT(), ma.rs.hT(), ma.rs.ht(), ma.rs.kt(),
            ma.rs.kU(), ma.rs.ku(), ma.rs.kV(), ma.rs.kv(), ma.rs.kW(), ma.rs.kw(), ma.rs.kX(), ma.rs.kx() };

        /// <summary>
        /// Twenty-two templates, each built from three calls taken as shortcut, description and
        /// body. Several descriptions reuse an accessor that Completion also lists, such as Jc, JH,
        /// iP and GK, so the description text of those snippets equals a completion word.
        /// </summary>
        public static readonly Snippet[] Snippets = new Snippet[] { new Snippet(ma.rs.kY(), ma.rs.ky(), ma.rs.kZ()),
            new Snippet(ma.rs.kz(), ma.rs.LA(), ma.rs.La()),
            new Snippet(ma.rs.LB(), ma.rs.Lb(), ma.rs.LC()),
            new Snippet(ma.rs.Lc(), ma.rs.LD(), ma.rs.Ld()),
            new Snippet(ma.rs.LE(), ma.rs.Le(), ma.rs.LF()),
            new Snippet(ma.rs.Lf(), ma.rs.LG(), ma.rs.Lg()),
            new Snippet(ma.rs.LH(), ma.rs.Lh(), ma.rs.LI()),
            new Snippet(ma.rs.Li(), ma.rs.LJ(), ma.rs.Lj()),
            new Snippet(ma.rs.LK(), ma.rs.Lk(), ma.rs.LL()),
            new Snippet(ma.rs.Ll(), ma.rs.Jc(), ma.rs.LM()),
            new Snippet(ma.rs.Lm(), ma.rs.JH(), ma.rs.LN()),
            new Snippet(ma.rs.Ln(), ma.rs.Jh(), ma.rs.LO()),
            new Snippet(ma.rs.Lo(), ma.rs.Jn(), ma.rs.LP()),
            new Snippet(ma.rs.Lp(), ma.rs.iP(), ma.rs.LQ()),
            new Snippet(ma.rs.Lq(), ma.rs.ip(), ma.rs.LR()),
            new Snippet(ma.rs.Lr(), ma.rs.GK(), ma.rs.LS()),
            new Snippet(ma.rs.Ls(), ma.rs.Gk(), ma.rs.LT()),
            new Snippet(ma.rs.Lt(), ma.rs.LU(), ma.rs.Lu()),
            new Snippet(ma.rs.LV(), ma.rs.Lv(), ma.rs.LW()),
            new Snippet(ma.rs.Lw(), ma.rs.LX(), ma.rs.Lx()),
            new Snippet(ma.rs.LY(), ma.rs.Ly(), ma.rs.LZ()),
            new Snippet(ma.rs.Lz(), ma.rs.lA(), ma.rs.la()) };

        /// <summary>
        /// OrdinalIgnoreCase makes Contains ignore letter case, so a token typed in lower case
        /// finds an entry stored in upper case. The collection initializer calls Add for each
        /// entry, and a repeated value is dropped silently rather than throwing, so the set may
        /// hold fewer items than are listed.
        /// </summary>
        public static readonly HashSet<string> StatementStarters = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ma.rs.dr(), ma.rs.dS(), ma.rs.ds(), ma.rs.dT(), ma.rs.dU(), ma.rs.dR(), ma.rs.EL(),
            ma.rs.El(), ma.rs.Em(), ma.rs.EN(), ma.rs.EO(), ma.rs.ED(), ma.rs.En(),
            ma.rs.dv(), ma.rs.dx(), ma.rs.EP(), ma.rs.BM(), ma.rs.BN(), ma.rs.dV(), ma.rs.dw(),
            ma.rs.EM(), ma.rs.Eo(), ma.rs.Ej(), ma.rs.EK(), ma.rs.Ek(), ma.rs.Er(),
            ma.rs.ER(), ma.rs.ES(), ma.rs.Es(), ma.rs.Eq(), ma.rs.EQ(), ma.rs.Fd(),
            ma.rs.FE(), ma.rs.FD(), ma.rs.Ep(), ma.rs.ET(), ma.rs.Et(), ma.rs.Il(),
            ma.rs.dt(), ma.rs.dX(), ma.rs.dW(),
        };

        /// <summary>
        /// The table list of a FROM clause stops at any of these words; it includes the statement
        /// starters dr, dS, ds, dT and dU, so the start of a new statement also ends a FROM clause.
        /// lB appears only here and in NotAnAlias.
        /// </summary>
        public static readonly HashSet<string> FromClauseEnders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ma.rs.GJ(), ma.rs.HS(), ma.rs.Iw(), ma.rs.hc(), ma.rs.Hu(), ma.rs.HV(),
            ma.rs.Hv(), ma.rs.IW(), ma.rs.HW(), ma.rs.lB(),
            ma.rs.El(), ma.rs.dr(), ma.rs.dS(), ma.rs.ds(), ma.rs.dT(), ma.rs.dU(),
            ma.rs.hD(), ma.rs.fF(), ma.rs.HL(),
        };

        /// <summary>
        /// Matched case-insensitively like the other sets. Every entry of FromClauseEnders is also
        /// listed here, so a word that ends a FROM clause is never taken as an alias of the table
        /// before it; adding an ender to FromClauseEnders without adding it here would break that
        /// rule.
        /// </summary>
        public static readonly HashSet<string> NotAnAlias = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ma.rs.eX(), ma.rs.Gj(), ma.rs.GJ(), ma.rs.fn(), ma.rs.IO(), ma.rs.IQ(), ma.rs.iD(), ma.rs.IL(),
            ma.rs.IX(), ma.rs.Ib(), ma.rs.fo(), ma.rs.HS(), ma.rs.Iw(), ma.rs.hc(), ma.rs.Hu(), ma.rs.HV(),
            ma.rs.Hv(), ma.rs.IW(),
            ma.rs.dR(), ma.rs.El(), ma.rs.dr(), ma.rs.dS(), ma.rs.ds(), ma.rs.dT(), ma.rs.dU(), ma.rs.fO(),
            ma.rs.hD(), ma.rs.fF(), ma.rs.HL(), ma.rs.HW(), ma.rs.Ix(), ma.rs.il(), ma.rs.ij(), ma.rs.JC(),
            ma.rs.En(), ma.rs.EN(), ma.rs.ED(), ma.rs.Em(), ma.rs.EL(),
            ma.rs.dv(), ma.rs.dx(), ma.rs.Eo(),
            ma.rs.lB(),
            ma.rs.Eg(), ma.rs.EH(), ma.rs.Ie(), ma.rs.hC(), ma.rs.Bn(), ma.rs.hd(), ma.rs.fN(),
            ma.rs.EM(), ma.rs.dw(), ma.rs.dV(), ma.rs.BM(), ma.rs.BN(),
            ma.rs.EP(), ma.rs.EO(), ma.rs.ET(), ma.rs.Et()
        };
    }
}
