/*
 * Holds the settings a query formatter reads, with defaults set at construction.
 */
namespace RalteRix.Core
{
    public sealed class SqlFormatOptions
    {
        public int IndentSize = 4;
        public bool UppercaseKeywords = true;
        public bool ListItemsOnNewLines = true;
        public bool AndOrOnNewLines = true;
        public int ClauseWidth = 8;
    }
}
