/*
 * Holds one lexed token: its kind, source span (Start, Length, End), raw and normalized text, and
 * flags; the formatter uses its case-insensitive keyword tests.
 */
using System;

namespace RalteRix.Core {
    // A token of SQL text: a word, number, string, comment, operator, parenthesis... It knows where it
    // sits in the text it came from, what it says, and whether it begins its line.
    public sealed class SqlToken {
        public TokenKind Kind;
        public int Start;
        public int Length;
        public string Text;   // the text as it appears in the source
        public string Value;  // normalized, e.g. identifier with brackets stripped
        public bool StartsLine;
        public bool Unterminated;

        public bool IsIdentifier => this.Kind == TokenKind.Word || this.Kind == TokenKind.QuotedIdentifier;

        // Whether the token is the specific keyword, compared without regard to case.
        public bool IsWord(string word) {
            return this.Kind == TokenKind.Word && string.Equals(this.Text, word, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// GO counts only as a keyword at the start of its line; elsewhere the same word is an
        /// ordinary keyword.
        /// </summary>
        public bool IsGo => this.Kind == TokenKind.Word && this.StartsLine && string.Equals(this.Text, "GO", StringComparison.OrdinalIgnoreCase);

        public override string ToString() {
            return this.Kind.ToString() + "(" + this.Text;
        }

        /// <summary>
        /// Index just past the token in the source, which the formatter uses to take the whitespace
        /// gap before the next token.
        /// </summary>
        public int End => this.Start + this.Length;
    }
}
