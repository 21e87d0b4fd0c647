/*
 * Holds the add-in settings in one shared, mutable static instance, and the fields of one
 * completion-list entry.
 */
namespace RalteRix.Core
{
    public sealed class RalteRixSettings
    {
        /// <summary>
        /// A single static instance is shared by every reader of the settings; changing its fields
        /// or replacing it affects all of them.
        /// </summary>
        public static RalteRixSettings Current = new RalteRixSettings();

        public bool Enabled = true;
        public bool AutoPopup = true;
        /// <summary>
        /// Fields without an initializer start at 0 or false.
        /// </summary>
        public int AutoPopupDelayMs;

        public bool UppercaseKeywords = true;
        public SchemaQualification QualifyObjects = SchemaQualification.Always;
        public bool AssignAliases = true;
        public bool QualifyColumnsWithAlias;
        public bool ExpandInsertAndExec = true;

        public bool HoverInfo = true;
        public bool TurnOffSsmsIntelliSense = true;
        public bool CommitOnSpace;
        public bool SuggestJoinsByName = true;
        public bool SuggestJoins = true;
        public bool ShowSnippets = true;
        public int CacheMinutes;
        public int MaxItems = 2000;
        public bool ShowDefinitionBox = true;
        public bool SuggestionTabs = true;
    }

    /// <summary>자동완성 목록 한 줄.</summary>
    public sealed class CompletionItem
    {
        public string Display;
        public string Detail;
        public string Insert;
        public string Description;
        public ItemKind Kind;
        public int Priority;
        public string FilterText;
        public DbObject Source;
        public string SourceDatabase;
        public bool ScriptDefinitionOnCommit;
        public DbColumn SourceColumn;
        public string Owner;
        /// <summary>
        /// Starts at -1, unlike the other numeric fields, which start at 0.
        /// </summary>
        public int CaretOffset = -1;

        /// <summary>
        /// Returns Display, so the item's label is its string form.
        /// </summary>
        public override string ToString() => Display;
    }
}
