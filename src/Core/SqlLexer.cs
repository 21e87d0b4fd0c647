/*
 * Turns query text into a flat list of tokens in one left-to-right pass: the first character of
 * each token picks a branch, and that branch moves the index past it. Strings and quoted
 * identifiers share one quote scanner, which skips doubled closing characters and reports when the
 * text ends inside the quotes. A line-start flag is carried across loop turns to mark tokens that
 * open a line. Separately, a name is checked against the same identifier character rules and a
 * case-insensitive reserved word set to decide whether it needs quoting, and multi-part names are
 * joined with dots.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RalteRix.Core
{
    /// <summary>
    /// Tokenizes T-SQL text. Resilient by design: it never throws and always advances, because
    /// IntelliSense runs on buffers that are usually mid-edit and syntactically invalid.
    /// </summary>
    public static class SqlLexer
    {
        /// <summary>
        /// The set compares with OrdinalIgnoreCase, so "select", "SELECT" and "Select" all count as
        /// reserved in QuoteIfNeeded.
        /// </summary>
        private static readonly HashSet<string> ReservedWords = new HashSet<string>(SqlKeywords.Reserved, StringComparer.OrdinalIgnoreCase);

        /// <summary>Tokenizes <paramref name="text"/>. Whitespace is dropped; comments and strings are kept.</summary>
        public static List<SqlToken> Tokenize(string text)
        {
            List<SqlToken> tokens = new List<SqlToken>();
            int index = 0;
            int length = text.Length;
            // Starts true so the first token in the text is marked as starting a line, even if
            // leading spaces come before it.
            bool startOfLine = true;

            // Every branch below moves index forward by at least one character, so the loop always
            // ends, even on malformed input.
            while (index < length)
            {
                char ch = text[index];

                if (ch == '\n')
                {
                    startOfLine = true;
                    index++;
                    continue;
                }

                if (char.IsWhiteSpace(ch))
                {
                    index++;
                    continue;
                }

                int start = index;
                // StartsLine takes the flag's current value, which stays true from the last
                // newline until a token consumes it.
                SqlToken token = new SqlToken { Start = start, StartsLine = startOfLine };
                startOfLine = false;

                // line comment
                if (ch == '-' && Peek(text, index + 1) == '-')
                {
                    // Stops on the newline without consuming it, so the next loop turn sees it and
                    // sets startOfLine for the following token.
                    while (index < length && text[index] != '\n')
                    {
                        index++;
                    }
                    token.Kind = TokenKind.Comment;
                }
                // block comment (nestable in T-SQL)
                else if (ch == '/' && Peek(text, index + 1) == '*')
                {
                    int depth = 0;
                    token.Unterminated = true;
                    while (index < length)
                    {
                        if (text[index] == '/' && Peek(text, index + 1) == '*')
                        {
                            depth++;
                            index += 2;
                        }
                        else if (text[index] == '*' && Peek(text, index + 1) == '/')
                        {
                            depth--;
                            index += 2;
                            if (depth == 0)
                            {
                                token.Unterminated = false;
                                break;
                            }
                        }
                        else
                        {
                            if (text[index] == '\n')
                            {
                                // A newline inside the comment makes the token after the comment
                                // count as starting a line.
                                startOfLine = true;
                            }
                            index++;
                        }
                    }
                    token.Kind = TokenKind.Comment;
                }
                // string literal (N'...' also starts here)
                else if (ch == '\'' || ((ch == 'N' || ch == 'n') && Peek(text, index + 1) == '\''))
                {
                    if (ch != '\'')
                    {
                        // Steps past the N prefix only; Start was already taken, so the token's
                        // Text still includes the N.
                        index++;
                    }
                    // For 'it''s', the doubled quote is skipped and the scan ends after the final
                    // quote; with no closing quote the token runs to the end of the text.
                    index = ScanQuoted(text, index + 1, '\'', '\'', out token.Unterminated);
                    token.Kind = TokenKind.String;
                }
                // bracketed identifier
                else if (ch == '[')
                {
                    index = ScanQuoted(text, index + 1, ']', ']', out token.Unterminated);
                    token.Kind = TokenKind.QuotedIdentifier;
                }
                // double-quoted identifier
                else if (ch == '"')
                {
                    index = ScanQuoted(text, index + 1, '"', '"', out token.Unterminated);
                    token.Kind = TokenKind.QuotedIdentifier;
                }
                // variable
                else if (ch == '@')
                {
                    index++;
                    // IsIdentChar accepts '@', so "@@ROWCOUNT" becomes one Variable token, and a
                    // lone "@" becomes a Variable of length 1.
                    while (index < length && IsIdentChar(text[index]))
                    {
                        index++;
                    }
                    token.Kind = TokenKind.Variable;
                }
                // number
                else if (char.IsDigit(ch) || (ch == '.' && char.IsDigit(Peek(text, index + 1))))
                {
                    // With no hex digits after "0x", the token is just "0x".
                    if (ch == '0' && (Peek(text, index + 1) == 'x' || Peek(text, index + 1) == 'X'))
                    {
                        index += 2;
                        while (index < length && Uri.IsHexDigit(text[index]))
                        {
                            index++;
                        }
                    }
                    else
                    {
                        while (index < length && (char.IsDigit(text[index]) || text[index] == '.'))
                        {
                            index++;
                        }
                        // The exponent is taken only when a digit, or a sign followed by a digit,
                        // follows the 'e'; "1.5e-3" becomes one number, while in "1e" the 'e' is
                        // left to be scanned as a word.
                        if (index < length && (text[index] == 'e' || text[index] == 'E')
                            && (char.IsDigit(Peek(text, index + 1)) || ((Peek(text, index + 1) == '-' || Peek(text, index + 1) == '+') && char.IsDigit(Peek(text, index + 2)))))
                        {
                            // Skips the 'e' and the sign or first digit; the loop then collects
                            // the remaining digits.
                            index += 2;
                            while (index < length && char.IsDigit(text[index]))
                            {
                                index++;
                            }
                        }
                    }
                    token.Kind = TokenKind.Number;
                }
                // word (letter / underscore / #)
                else if (IsIdentStart(ch) || ch == '#')
                {
                    index++;
                    while (index < length && IsIdentChar(text[index]))
                    {
                        index++;
                    }
                    token.Kind = TokenKind.Word;
                }
                // punctuation and operators
                else
                {
                    index++;
                    switch (ch)
                    {
                        case '.': token.Kind = TokenKind.Dot; break;
                        case ',': token.Kind = TokenKind.Comma; break;
                        case '(': token.Kind = TokenKind.OpenParen; break;
                        case ')': token.Kind = TokenKind.CloseParen; break;
                        case ';': token.Kind = TokenKind.Semicolon; break;
                        default:
                            token.Kind = TokenKind.Operator;
                            if (index < length && "=<>!%&|^~*/".IndexOf(text[index]) >= 0
                                && "<>!=&|~+-*/".IndexOf(ch) >= 0)
                            {
                                index++; // two-character operator like <>, <=, >=, !=, ||
                            }
                            break;
                    }
                }

                token.Length = index - start;
                token.Text = text.Substring(start, token.Length);
                token.Value = GetValue(token);
                tokens.Add(token);
            }

            return tokens;
        }

        /// <summary>
        /// Called with index just past the opening character. It returns the index after the
        /// closing character, or the text length when no close is found.
        /// </summary>
        private static int ScanQuoted(string text, int index, char close, char escape, out bool unterminated)
        {
            int length = text.Length;
            while (index < length)
            {
                if (text[index] == close)
                {
                    if (escape == close && Peek(text, index + 1) == close)
                    {
                        index += 2; // doubled quote -> escaped quote
                    }
                    else
                    {
                        unterminated = false;
                        return index + 1;
                    }
                }
                else
                {
                    index++;
                }
            }
            unterminated = true;
            return length;
        }

        private static string GetValue(SqlToken token)
        {
            if (token.Kind != TokenKind.QuotedIdentifier)
            {
                return token.Text;
            }
            string text = token.Text;
            char close = text[0] == '[' ? ']' : '"';
            // An unterminated identifier has no closing character, so only the opening one is
            // dropped. Doubled closers are then unescaped, so "[a]]b]" gives a]b.
            string inner = token.Unterminated ? text.Substring(1) : text.Substring(1, Math.Max(0, text.Length - 2));
            return inner.Replace(new string(close, 2), close.ToString());
        }

        private static char Peek(string text, int index)
        {
            // Returns '\0' past the end, which fails every test in the caller, so lookahead never
            // throws at the end of the buffer.
            return index >= text.Length ? '\0' : text[index];
        }

        public static bool IsIdentStart(char c)
        {
            return char.IsLetter(c) || c == '_';
        }

        public static bool IsIdentChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#' || c == '@';
        }

        /// <summary>
        /// Quotes a single identifier only when needed (contains spaces, is a keyword, etc.).
        /// </summary>
        public static string QuoteIfNeeded(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            // The checks match IsIdentChar. A first character of '#' or '@' is also allowed, so
            // "#tmp" and "@p" can stay unquoted.
            bool plain = IsIdentStart(name[0]) || name[0] == '#' || name[0] == '@';
            for (int i = 1; plain && i < name.Length; i++)
            {
                if (!char.IsLetterOrDigit(name[i]) && name[i] != '_' && name[i] != '$' && name[i] != '#' && name[i] != '@')
                {
                    plain = false;
                }
            }

            // An unquoted name is returned only if it both uses only identifier characters and is
            // not reserved. "Order Details" (space) and "select" (reserved) both go to the quoting
            // path below.
            if (plain && !ReservedWords.Contains(name))
            {
                return name;
            }

            return ma.rs.eH() + name.Replace(ma.rs.Dy(), ma.rs.HQ()) + ma.rs.Dy();
        }

        /// <summary>Joins possibly-empty, possibly-quoted parts with dots.</summary>
        public static string QuoteParts(params string[] parts)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string part in parts)
            {
                // Null or empty parts are skipped without adding a dot, so ("", "dbo", "T") gives
                // "dbo.T".
                if (string.IsNullOrEmpty(part))
                {
                    continue;
                }
                if (sb.Length > 0)
                {
                    sb.Append('.');
                }
                sb.Append(QuoteIfNeeded(part));
            }
            return sb.ToString();
        }
    }
}
