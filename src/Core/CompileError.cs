/*
 * Holds one database compile error and formats it for display as line and message, adding the
 * error number only when it is positive.
 */
namespace RalteRix.Core
{
    public sealed class CompileError
    {
        public int Line;
        public int Number;
        public string Message;
        public override string ToString()
        {
            return SqlFuzzyBackend.ErrorLinePrefix + Line + SqlFuzzyBackend.ErrorLineSuffix + Message + (Number > 0 ? SqlFuzzyBackend.ErrorNumberPrefix + Number + SqlFuzzyBackend.ErrorNumberSuffix : SqlFuzzyBackend.EmptyString);
        }
    }
}
