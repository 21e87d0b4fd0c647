/*
 * Collects icon-font glyph strings as named constants so views refer to a glyph by name instead of
 * repeating its codepoint. Several names carry the same codepoint and so render the same glyph.
 */
using System.Collections.Generic;

namespace RalteRix.Ui
{
    // Segoe Fluent Icons codepoints — one place so the UI stays consistent.
    public static class G
    {
        /// <summary>
        /// Because these are const, any other assembly that uses them copies the value into itself
        /// when it compiles, so after a value changes it must be rebuilt to show the new glyph.
        /// </summary>
        public const string Home = "\uE80F", Repair = "\uE90F", Backup = "\uE7B8", Log = "\uE81C",
            Key = "\uE8D7", Report = "\uE9F9", Settings = "\uE713";
        public const string List = "\uE8FD", Connect = "\uE968", Folder = "\uE8B7", Open = "\uE8E5",
            Play = "\uE768", Save = "\uE74E", Export = "\uEDE1", Table = "\uE80A", Code = "\uE943";
        public const string Shield = "\uEA18", Info = "\uE946", Warning = "\uE7BA", Error = "\uEA39",
            Check = "\uE73E", Cancel = "\uE711";
        public const string Search = "\uE721", Sun = "\uE706", Moon = "\uE708";
        public const string Min = "\uE921", Max = "\uE922", Restore = "\uE923", Close = "\uE8BB";
        public const string Copy = "\uE8C8", Refresh = "\uE72C", Doc = "\uE8A5", Filter = "\uE71C", Lock = "\uE72E";
        public const string Clock = "\uE823", Calendar = "\uE787", Speed = "\uEC4A";
        public const string Database = "\uE1D3", Columns = "\uE8A9", Trash = "\uE74D", Link = "\uE71B", Eye = "\uE7B3";
        /// <summary>
        /// View repeats Eye's value, Function, Trigger and Sparkle share one codepoint, and Proc
        /// repeats Code's, so each group shows one glyph; each is still its own literal, and
        /// editing one leaves the others unchanged.
        /// </summary>
        public const string Index = "\uE8EF", View = "\uE7B3", Function = "\uE945", Trigger = "\uE945",
            Proc = "\uE943", Pulse = "\uE9D9", Sparkle = "\uE945", Certificate = "\uEB95", People = "\uE716";
        public const string ChevronRight = "\uE76C", Upload = "\uE898", Download = "\uE896";
    }
}
