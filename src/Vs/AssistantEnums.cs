/*
 * Declares enumerations for the assistant's four actions and its three speed settings.
 */
namespace RalteRix.Vs
{
    internal enum AssistantAction
    {
        Explain,
        Optimize,
        FindBugs,
        ExplainErrors
    }

    public enum AssistantSpeed
    {
        Fast,
        Balanced,
        Thorough
    }
}
