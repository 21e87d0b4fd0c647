/*
 * Declares the small enumerations the core shares for completion contexts and tabs, item and
 * object kinds, risk levels, DDL targets, findings, renames, casing and tokens. None has explicit
 * values, so each member's number is its position counting from zero.
 */
namespace RalteRix.Core
{
    public enum AssistantProvider
    {
        Claude,
        OpenAI
    }

    /// <summary>
    /// None is the zero value, so a ContextKind field that is never assigned holds None.
    /// </summary>
    public enum ContextKind
    {
        None,
        StatementStart,
        Keyword,
        AfterExpression,
        ObjectName,
        Procedure,
        Database,
        Column,
        JoinOn,
        InsertColumns
    }

    public enum DdlTarget
    {
        Any,
        Procedure,
        View,
        Function,
        Table,
        Trigger,
        Synonym
    }

    public enum FindingKind
    {
        Unused,
        AssignedNotRead
    }

    public enum ItemKind
    {
        Join,
        Column,
        Alias,
        Variable,
        Table,
        View,
        TableFunction,
        Synonym,
        Cte,
        LocalTable,
        Procedure,
        ScalarFunction,
        Schema,
        Database,
        Snippet,
        Function,
        Keyword
    }

    public enum ObjectKind
    {
        Table,
        View,
        Procedure,
        ScalarFunction,
        TableFunction,
        Synonym,
        Other
    }

    public enum RenameKind
    {
        Variable,
        Alias
    }

    public enum SchemaQualification
    {
        Never,
        WhenNotDefault,
        Always
    }

    /// <summary>
    /// Values rise in this order from ReadOnly at 0 to Dangerous at 2, and ReadOnly, as the zero
    /// value, is what an unassigned field of this type holds; reordering the members would change
    /// both.
    /// </summary>
    public enum SqlRiskLevel
    {
        ReadOnly,
        Modifies,
        Dangerous,
        ControlsTransactions
    }

    public enum TokenKind
    {
        Word,
        QuotedIdentifier,
        Variable,
        String,
        Number,
        Comment,
        Dot,
        Comma,
        OpenParen,
        CloseParen,
        Semicolon,
        Operator
    }

    /// <summary>
    /// Leave is the zero value, so an unassigned field of this type reads as Leave.
    /// </summary>
    public enum WordCase
    {
        Leave,
        Upper,
        Lower
    }
}
