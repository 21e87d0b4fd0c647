/*
 * Holds a text edit as start offset, length and replacement, and per-category word casing that
 * defaults to upper keywords and functions and lower data types.
 */
using RalteRix;

namespace RalteRix.Core
{
    public sealed class TextChange
    {
        public int Start;
        public int Length;
        public string Text;
        public override string ToString() => Start + "+" + Length + "->" + Text;
    }

    public sealed class CasingOptions
    {
        public WordCase Keywords = WordCase.Upper;
        public WordCase Functions = WordCase.Upper;
        public WordCase DataTypes = WordCase.Lower;
    }
}
