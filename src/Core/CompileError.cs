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
            return StreamProtocol.ErrorLinePrefix + Line + StreamProtocol.ErrorLineSuffix + Message + (Number > 0 ? StreamProtocol.ErrorNumberPrefix + Number + StreamProtocol.ErrorNumberSuffix : StreamProtocol.EmptyString);
        }
    }
}
