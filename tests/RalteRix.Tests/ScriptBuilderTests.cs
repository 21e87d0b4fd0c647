using System.Collections.Generic;
using Xunit;
using RalteRix.Core;

namespace RalteRix.Tests
{
    /// <summary>The EXEC scaffold that completion inserts after a procedure's name.</summary>
    public class ScriptBuilderTests
    {
        [Fact]
        public void ExecScaffoldPutsEachParameterOnItsOwnLine()
        {
            var proc = new DbObject { Schema = "dbo", Name = "AddOrder", Kind = ObjectKind.Procedure };
            proc.Parameters.AddRange(new List<DbParameter>
            {
                new DbParameter { Name = "@customer", TypeName = "int" },
                new DbParameter { Name = "@id", TypeName = "int", IsOutput = true }
            });

            Assert.Equal(" @customer = 0, -- int\r\n    @id = @id      -- int OUTPUT", ScriptBuilder.ExecParameters(proc));
        }
    }
}
