/*
 * Defines how callers get the current database name, every database name, and one database's
 * metadata by name.
 */
using System.Collections.Generic;

namespace RalteRix.Core
{
    public interface IMetadataProvider
    {
        string CurrentDatabase { get; }
        DatabaseMetadata GetDatabase(string name);
        IReadOnlyList<string> Databases { get; }
    }
}
