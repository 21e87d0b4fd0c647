/*
 * Decides whether a buffer holds SQL by finding "SQL", in any case, in its content type name or a
 * base type name; a null buffer or content type counts as not SQL.
 */
using System.Linq;
using Microsoft.VisualStudio.Text;

namespace RalteRix.Vs
{
    internal static class SqlBuffers
    {
        public static bool IsSql(ITextBuffer buffer)
        {
            var ct = buffer?.ContentType;
            if (ct == null) return false;
            if (ct.TypeName.IndexOf("SQL", System.StringComparison.OrdinalIgnoreCase) >= 0) return true;
            return ct.BaseTypes.Any(b => b.TypeName.IndexOf("SQL", System.StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }

    /// <summary>Marks a completion session as one this extension augments.</summary>
    internal sealed class RalteRixSessionMarker
    {
        public bool Forced;
    }
}
