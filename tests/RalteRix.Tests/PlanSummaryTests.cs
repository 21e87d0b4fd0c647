using Xunit;
using RalteRix.Core;

namespace RalteRix.Tests
{
    /// <summary>The Assistant's plan summary, from a showplan in the form SQL Server writes it.</summary>
    public class PlanSummaryTests
    {
        const string Plan =
            "<ShowPlanXML xmlns=\"http://schemas.microsoft.com/sqlserver/2004/07/showplan\"><BatchSequence><Batch><Statements>" +
            "<StmtSimple StatementSubTreeCost=\"2\" StatementEstRows=\"10\"><QueryPlan>" +
            "<MissingIndexes><MissingIndexGroup Impact=\"90\"><MissingIndex Database=\"[Sales]\" Schema=\"[dbo]\" Table=\"[Orders]\">" +
            "<ColumnGroup Usage=\"EQUALITY\"><Column Name=\"[CustomerId]\" ColumnId=\"2\"/></ColumnGroup>" +
            "<ColumnGroup Usage=\"INCLUDE\"><Column Name=\"[Total]\" ColumnId=\"5\"/></ColumnGroup>" +
            "</MissingIndex></MissingIndexGroup></MissingIndexes>" +
            "<RelOp PhysicalOp=\"Clustered Index Scan\" LogicalOp=\"Clustered Index Scan\" EstimatedTotalSubtreeCost=\"2\" EstimatedRows=\"10\">" +
            "<IndexScan><Object Schema=\"[dbo]\" Table=\"[Orders]\" Index=\"[PK_Orders]\"/></IndexScan></RelOp>" +
            "</QueryPlan></StmtSimple></Statements></Batch></BatchSequence></ShowPlanXML>";

        [Fact]
        public void SummaryNamesTheOperatorsObjectAndTheMissingIndex()
        {
            string summary = PlanSummary.Summarize(new[] { Plan });

            Assert.Contains("100% - Clustered Index Scan  [[dbo], [Orders], [PK_Orders]], est rows 10\n", summary);
            Assert.Contains("  missing index: [Sales] → [dbo].[Orders] ([CustomerId]) include ([Total])\n", summary);
        }
    }
}
