/*
 * Rewrites SQL routine text by token position, not by plain text search. FromDefinition uses the
 * lexer to find the first CREATE word token and splices ALTER into its place, leaving every other
 * character untouched. HeaderStart walks back from a name position through the preceding
 * non-comment tokens to locate the header keywords.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalteRix.Core {
  /// <summary>
  /// Pure text surgery on a routine's or trigger's body: flip CREATE to ALTER without disturbing a byte of
  /// the definition around it (so comments, whitespace and the GO batch separators survive), and find where
  /// an object really starts when the server recorded only the bit after AS.
  /// </summary>
  public static class AlterScript {
    /// <summary>
    /// Used only to confirm that a whole-word CREATE begins exactly at a token's start and to
    /// measure its length.
    /// </summary>
    private static readonly Regex CreateFirst = new Regex(@"\bCREATE\b", RegexOptions.IgnoreCase);
    private static readonly HashSet<string> Routines = new HashSet<string>(new[] {
      "PROCEDURE", "PROC", "FUNCTION", "FUNC", "TRIGGER"
    }, StringComparer.OrdinalIgnoreCase);

    /// <summary>The first CREATE in the text, rewritten as ALTER; the original when there is none.</summary>
    public static string FromDefinition(string definition) {
      if (string.IsNullOrEmpty(definition))
        return definition;
      // Going through the lexer means a CREATE that the lexer treats as part of a comment or
      // string is not mistaken for a word token.
      foreach (SqlToken token in SqlLexer.Tokenize(definition)) {
        if (!token.IsWord("CREATE"))
          continue;
        Match match = CreateFirst.Match(definition, token.Start);
        // Only the matched word is replaced, so "create proc x" becomes "ALTER proc x" and
        // everything after it is copied as is.
        if (match.Success && match.Index == token.Start)
          return definition.Substring(0, token.Start) + "ALTER" + definition.Substring(token.Start + match.Length);
      }
      return definition;
    }

    /// <summary>
    /// The absolute position in the document of a CREATE/ALTER header ending in a routine or TRIGGER name
    /// that starts at nameStart, or -1 when there isn't one. Walks back past comments and whitespace, then
    /// over the qualifier, schema and name.
    /// </summary>
    public static int HeaderStart(string text, int nameStart) {
      // Comments are dropped and only tokens ending at or before nameStart are kept, so the name
      // itself is excluded and the last token is whatever precedes it; empty text leaves no tokens
      // and gives -1.
      var tokens = SqlLexer.Tokenize(text).Where(t => t.Kind != TokenKind.Comment && t.End <= nameStart).ToList();
      int i = tokens.Count - 1;
      // schema "." [database "."] name
      while (i >= 1 && tokens[i].Kind == TokenKind.Dot && tokens[i - 1].IsIdentifier)
        i -= 2;
      if (i < 1 || tokens[i].Kind != TokenKind.Word || !Routines.Contains(tokens[i].Text))
        return -1;
      if (!tokens[i - 1].IsWord("CREATE") && !tokens[i - 1].IsWord("ALTER"))
        return -1;
      int start = tokens[i - 1].Start;
      // CREATE OR ALTER . CREATE is what's actually in front now, so the new header starts there.
      if (i >= 3 && tokens[i - 2].IsWord("OR") && tokens[i - 3].IsWord("CREATE"))
        start = tokens[i - 3].Start;
      return start;
    }
  }
}
