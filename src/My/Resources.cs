/*
 * The fixed texts CompletionEngine builds its items, descriptions, join conditions and aliases
 * from: punctuation, SQL words, descriptions, and the column-name endings the join guesses use.
 */
namespace RalteRix.My
{
    /// <summary>
    /// Every member is a const string, so each value is fixed at build time and can't be changed at
    /// run time.
    /// </summary>
    internal static class Resources
    {
        public const string empty = "";
        public const string space = " ";
        /// <summary>
        /// Holds the same single space as space. The two are separate constants, so changing one
        /// leaves the other as it is.
        /// </summary>
        public const string wordSeparator = " ";
        public const string dot = ".";
        /// <summary>
        /// comma and comma_space are both a comma followed by a space, while columnSeparator is a
        /// bare comma with no space after it.
        /// </summary>
        public const string comma = ", ";
        public const string comma_space = ", ";
        public const string columnSeparator = ",";
        public const string underscore = "_";
        public const string star = "*";
        public const string At = "@";
        public const string ellipsis = "...";
        public const string comma_ellipsis = ", ...";
        public const string arrow = " -> ";
        public const string spaceColonSpace = " : ";
        public const string space_hyph_space = " - ";
        public const string space_OPEN = " (";
        /// <summary>
        /// Equals comma_ellipsis followed by space_OPEN, which gives a comma, a space, three dots,
        /// a space and an opening parenthesis.
        /// </summary>
        public const string commaEllipis_OPEN = ", ... (";
        /// <summary>
        /// Puts a space before the closing parenthesis, unlike closeParens_doubleQuote.
        /// </summary>
        public const string space_closingParenthesis = " )";
        /// <summary>
        /// Holds the same text as space_OPEN, a space and then an opening parenthesis.
        /// closeParens_doubleQuote is a bare closing parenthesis, and no quote character appears in
        /// either one.
        /// </summary>
        public const string doubleQuote_OPEN = " (";
        public const string closeParens_doubleQuote = ")";
        public const string space_OUTPUT = " OUTPUT";
        /// <summary>
        /// These constants start and end with a space, so they can sit directly between two words.
        /// For example, joining a = b and c = d with space_AND_space gives a = b AND c = d.
        /// </summary>
        public const string space_AND_space = " AND ";
        public const string space_opEQUALS_space = " = ";
        public const string space_ON = " ON ";
        public const string notNullMarker = " NOT NULL";
        /// <summary>The caret marker of a snippet body: CaretOffset is taken at it and it is removed.</summary>
        public const string caretMarker = "$";
        /// <summary>
        /// Two newline characters, which leave one blank line between the texts on either side.
        /// </summary>
        public const string snippetBodySeparator = "\n\n";
        /// <summary>
        /// Lower case with a trailing underscore, unlike the upper-case SQL words below.
        /// </summary>
        public const string sp_ = "sp_";
        public const string defaultAlias = "t";

        // SQL words, upper case as SqlContext holds them
        public const string verb_CREATE = "CREATE";
        public const string into = "INTO";
        public const string table = "TABLE";
        public const string view = "VIEW";
        public const string synonym = "SYNONYM";
        public const string update = "UPDATE";
        /// <summary>
        /// wordBeforeStar1 to wordBeforeStar5 can each stand right before a star in a select list,
        /// as in SELECT *, SELECT DISTINCT *, SELECT ALL *, TOP 10 PERCENT * and TOP 5 WITH TIES *.
        /// </summary>
        public const string wordBeforeStar1 = "SELECT";
        public const string wordBeforeStar2 = "DISTINCT";
        public const string wordBeforeStar3 = "ALL";
        public const string wordBeforeStar4 = "PERCENT";
        public const string wordBeforeStar5 = "TIES";
        /// <summary>
        /// In SELECT TOP 5 *, TOP stands two words before the star, with the count between them.
        /// </summary>
        public const string wordTwoBeforeStar = "TOP";
        public const string JOIN = "JOIN";
        public const string AS = "AS";
        public const string ON = "ON";
        public const string ONLY = "ONLY";
        public const string OUTER = "OUTER";
        public const string USING = "USING";
        public const string UNNEST = "UNNEST";

        // descriptions and details
        public const string groupByMarker = "GROUP BY";
        /// <summary>
        /// Equals groupByMarker plus a trailing space, so the two differ in length by one. A text
        /// such as GROUP BY x contains both.
        /// </summary>
        public const string groupBySpace = "GROUP BY ";
        /// <summary>
        /// Ends in a space, so any text that follows starts one space after the closing
        /// parenthesis.
        /// </summary>
        public const string sourceOnCommit = "(definition scripted on commit) ";
        /// <summary>
        /// This prefix and the ones near it end in a colon and a space, or in a plain space, so a
        /// name can be appended directly. For example, commonTableExpr followed by Orders gives
        /// Common table expression: Orders.
        /// </summary>
        public const string commonTableExpr = "Common table expression: ";
        /// <summary>
        /// tableVariable, tempTable, variableDescription, keyword and builtinFunction have no
        /// trailing space, unlike the prefixes around them.
        /// </summary>
        public const string tableVariable = "Table variable";
        public const string tempTable = "Temporary table";
        public const string schemaOfData = "Schema ";
        public const string databaseOnServer = "Database ";
        public const string from = "From ";
        public const string cte_colon = "CTE: ";
        public const string variable_colon = "Declared table: ";
        /// <summary>
        /// Has a space at each end, so it can sit between two names without extra spacing.
        /// </summary>
        public const string detailFrom = " from ";
        public const string as_colon = "Alias of: ";
        public const string references_colon = "Refers to: ";
        public const string variableDescription = "Variable";
        /// <summary>
        /// Holds the same text as columnName, just as foreignKeyPrefix and foreignKey hold the same
        /// text below.
        /// </summary>
        public const string columnNameCondition = "Join on matching key columns";
        public const string columnName = "Join on matching key columns";
        public const string foreignKeyPrefix = "Foreign key: ";
        public const string foreignKey = "Foreign key: ";
        public const string keyword = "Keyword";
        public const string builtinFunction = "Built-in function";
        public const string snippet = "Snippet: ";

        // column-name endings and plural forms for the join guesses
        public const string idSuffix = "Id";
        /// <summary>
        /// Includes the underscore, so Customer_Id ends in it while CustomerId ends only in
        /// idSuffix. pkSuffix2 and keySuffix1 both hold Key.
        /// </summary>
        public const string pkSuffix1 = "_Id";
        public const string pkSuffix2 = "Key";
        public const string keySuffix1 = "Key";
        public const string keySuffix2 = "Code";
        public const string keySuffix3 = "No";
        /// <summary>
        /// pluralSuffix3 pairs with singularEnding in English plurals: Categories without ies and
        /// with y added becomes Category.
        /// </summary>
        public const string pluralSuffix3 = "ies";
        public const string singularEnding = "y";
        /// <summary>
        /// The plural endings nest. Categories ends in ies, in es and in s, so a check on a shorter
        /// ending also matches words that end in a longer one.
        /// </summary>
        public const string pluralSuffix2 = "es";
        public const string pluralSuffix1 = "s";

        // key-like column names that are never used to guess a join
        public const string nonKeyColumn1 = "Code";
        /// <summary>
        /// nonKeyColumn1 and nonKeyColumn2 equal keySuffix2 and keySuffix3, so each of these two
        /// names is nothing but a key ending.
        /// </summary>
        public const string nonKeyColumn2 = "No";
        /// <summary>
        /// nonKeyColumn3 to nonKeyColumn20 and nonKeyColumn24 to nonKeyColumn27 end in idSuffix,
        /// and nonKeyColumn21 to nonKeyColumn23 end in pkSuffix2. Together with the first two,
        /// every entry on this list ends in one of the key endings above.
        /// </summary>
        public const string nonKeyColumn3 = "CreatedById";
        public const string nonKeyColumn4 = "ModifiedById";
        public const string nonKeyColumn5 = "UpdatedById";
        public const string nonKeyColumn6 = "DeletedById";
        /// <summary>
        /// CreatedByUserId is a separate entry from CreatedById, and the same holds for the
        /// Modified and Updated pairs, because neither name is contained in the other.
        /// </summary>
        public const string nonKeyColumn7 = "CreatedByUserId";
        public const string nonKeyColumn8 = "ModifiedByUserId";
        public const string nonKeyColumn9 = "UpdatedByUserId";
        public const string nonKeyColumn10 = "OwnerId";
        public const string nonKeyColumn11 = "TenantId";
        public const string nonKeyColumn12 = "CompanyId";
        public const string nonKeyColumn13 = "OrganizationId";
        public const string nonKeyColumn14 = "LanguageId";
        public const string nonKeyColumn15 = "CultureId";
        public const string nonKeyColumn16 = "StatusId";
        public const string nonKeyColumn17 = "StateId";
        public const string nonKeyColumn18 = "TypeId";
        public const string nonKeyColumn19 = "CategoryId";
        public const string nonKeyColumn20 = "ParentId";
        public const string nonKeyColumn21 = "SortKey";
        public const string nonKeyColumn22 = "RowKey";
        public const string nonKeyColumn23 = "PartitionKey";
        public const string nonKeyColumn24 = "ExternalId";
        public const string nonKeyColumn25 = "SessionId";
        public const string nonKeyColumn26 = "TransactionId";
        /// <summary>
        /// The numbering runs without a gap from 1 to 27.
        /// </summary>
        public const string nonKeyColumn27 = "CorrelationId";
    }
}
