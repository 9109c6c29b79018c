using S9AppFramework;
using System;
using System.IO;
using System.Linq;
using Xunit;
using Configuration = S9AppFramework.S9Logic.S9.Analysis.Configuration;
using GlobalCapture = S9AppFramework.S9Logic.S9.Analysis.GlobalCapture;
using GlobalSearch = S9AppFramework.S9Logic.S9.Analysis.GlobalSearch;
using SQL = S9AppFramework.S9Logic.Data.SQL;

namespace Tests
{
    /// <summary>
    /// The SQL Server jobs, through the SQL Server stand-in on tests/data.
    /// </summary>
    public class SqlTests
    {
        private readonly string data = StandIns.Data;

        [Fact]
        public void SqlServerAccess()
        {
            StandIns.PointAtDocumentDatabase();
            Assert.True(SQL.testSqlConnection(SQL.getConnectionStringDetails("connectionstring")));
            Assert.Equal("127.0.0.1", SQL.getConnectionStringDetails("Server"));
            Assert.Equal("IXDOCS", SQL.getConnectionStringDetails("database"));
            Assert.Equal("ixretix", SQL.getConnectionStringDetails("userid"));
            Assert.Null(SQL.getConnectionStringDetails("timeout"));
            Assert.Equal(new[] { "By Vendor", "Unpaid", "Expiring" }, SQL.runSQLQueryReturnValueStringMultirow("SELECT NAME FROM SSSEARCHES ORDER BY IID").Values);
            Assert.Equal(3, SQL.executeReader("SELECT IID, NAME FROM SSSEARCHES").Rows.Count);
            Assert.Equal(5, SQL.runSQLQueryReturnValueInt("SELECT COUNT(*) FROM SSFIELDS"));
            Assert.Equal("Invoices", SQL.runSQLQueryReturnValueString("SELECT TOP 1 NAME FROM SSARCHIVES ORDER BY IID"));
        }

        [Fact]
        public void SqlServerAccessRules()
        {
            StandIns.PointAtDocumentDatabase();
            Assert.Equal("5", SQL.runSQLQueryReturnValueString("SELECT COUNT(*) FROM SSFIELDS"));
            Assert.Null(SQL.runSQLQueryReturnValueString("SELECT NULL"));
            Assert.Equal("", SQL.runSQLQueryReturnValueString("SELECT NULL", true));
            Assert.Null(SQL.runSQLQueryReturnValueString("SELECT NAME FROM SSARCHIVES WHERE IID = 99"));
            Assert.Equal(0, SQL.runSQLQueryReturnValueInt("SELECT SUM(SIZE) FROM SSCATALOG WHERE IID = 99"));
            Assert.Equal(6, SQL.runSQLQueryReturnValueInt("SELECT 6.0"));
            Assert.Equal(0, SQL.runSQLQueryReturnValueInt("SELECT COUNT(*) FROM NOSUCHTABLE"));
            Assert.Empty(SQL.runSQLQueryReturnValueStringMultirow("SELECT NAME FROM NOSUCHTABLE"));
            Assert.Equal(0, SQL.executeReader("SELECT NAME FROM NOSUCHTABLE").Rows.Count);
            Assert.False(SQL.testSqlConnection("Server=127.0.0.1,1;User ID=ixretix;Password=standin;Connect Timeout=2"));
        }

        [Fact]
        public void InstallationFacts()
        {
            StandIns.PointAtServer();
            Assert.StartsWith("Microsoft SQL Server", Configuration.returnSQLInstanceVersion());
            Assert.Equal(Environment.MachineName.ToUpper(), Configuration.returnSQLServerName());
            Assert.True(Configuration.globalSearchPresent());
            Assert.True(Configuration.globalCapturePresent());
            Assert.False(Configuration.SQLScriptingPresent());
            Assert.Equal(new[] { "1" }, Configuration.returnDatabaseIDs().Values);
            Assert.Equal("IXDOCS", Configuration.returnDatabaseNameByID("1"));
            Assert.Null(Configuration.returnDatabaseNameByID("1' OR '1' = '1"));
            Assert.Contains("Database=IXDOCS", Configuration.returnConnectionStringByID("1"));
            Assert.Equal("Server=127.0.0.1;Database=SSCAPTURE;", Configuration.returnGlobalCaptureConnectionString());
            Assert.Equal("11.2.1", Configuration.returnGlobalSearchVersion());
            Assert.Equal("8.1.0", Configuration.returnGlobalCaptureVersion());
            Assert.Equal(new[] { 2, 1, 2 }, new[] { Configuration.inboxCount(), Configuration.groupCount(), Configuration.userCount() });
            Assert.Equal(Path.Combine(data, "install"), Configuration.returnInstallLocation());
            Assert.Equal(Path.Combine(data, "install", "API"), Configuration.returnWebAPIDirectoryLocation());
            Assert.Equal(Path.Combine(data, "install", "REST"), Configuration.returnWebRESTDirectoryLocation());
            Assert.Equal(Path.Combine(data, "install", "99"), Configuration.returnCaptureWorkflowLocation());
            Assert.Equal("2", Configuration.getCWFCount());
            Assert.Equal("1", Configuration.getCWFTemplateCount());
            Assert.Equal(1, Configuration.getFrevvoCount());
            Assert.Equal(1, Configuration.getWebFormsMappingCount());
        }

        [Fact]
        public void GlobalSearchAnalysis()
        {
            StandIns.PointAtServer();
            Assert.Equal(3, GlobalSearch.getTotalSecuredUserCount());
            Assert.Equal(new[] { "ACCOUNTING:0:1", "jdoe:1:1", "asmith:1:0" }, GlobalSearch.databaseSecuredUsers(1).Select(user => user.GroupOrUserName + ":" + user.Type + ":" + user.Active));
            Assert.Equal(new[] { "Scans:2", "Email:0" }, GlobalSearch.inboxList().Select(inbox => inbox.Name + ":" + inbox.fileCount));
            Assert.Equal(new[] { "IXDOCS/Invoices", "IXDOCS/Contracts", "IXDOCS/Contracts" }, new GlobalSearch().getArchiveImagePathDetails().Select(path => path.dbName + "/" + path.archiveName));

            StandIns.PointAtDocumentDatabase();
            Assert.Equal(new[] { 2, 5, 3, 4, 3, 1, 1, 2, 2, 2, 1 }, new[] { GlobalSearch.archiveCount(), GlobalSearch.documentCount(), GlobalSearch.documentCountByArchive(1),
                GlobalSearch.fieldCount(), GlobalSearch.searchCount(), GlobalSearch.tableFieldCount(), GlobalSearch.ABLCount(), GlobalSearch.nonABLCount(),
                GlobalSearch.DXCCount(), GlobalSearch.DWFCount(), GlobalSearch.DWFCountByArchive(2) });
            Assert.Equal(new[] { "Amount", "Due Date", "Invoice Number", "Vendor" }, GlobalSearch.fieldList());
            Assert.Equal(new[] { "By Vendor", "Unpaid" }, GlobalSearch.searchListByArchive(1));
            Assert.Equal(new[] { "Approve Invoice", "Renewal Notice" }, GlobalSearch.DWFList());
            Assert.Equal(new[] { "Renewal Notice" }, GlobalSearch.DWFListByArchive(2));
            Assert.Equal(new[] { "Invoices:Approve Invoice", "Contracts:Renewal Notice" }, GlobalSearch.wxcList().Select(workflow => workflow.ArchiveName + ":" + workflow.WFName));
            Assert.Equal(new[] { "Invoices:True", "Contracts:False" }, GlobalSearch.archiveList().Select(archive => archive.Name + ":" + archive.FullText));
            Assert.Equal(new[] { "Invoices:Invoice Number", "Invoices:Amount", "Invoices:Vendor", "Contracts:Due Date" }, GlobalSearch.archiveFieldList().Select(field => field.archiveName + ":" + field.fieldName));
            Assert.Equal(new[] { "Invoice Number:CHARACTER:", "Amount:DECIMAL:", "Vendor:CHARACTER:Vendors", "Due Date:DATETIME:" }, GlobalSearch.listFields().Select(field => field.fieldName + ":" + field.fieldType + ":" + field.fieldList));
            Assert.Equal(15, GlobalSearch.archiveStoragePathsSize());
            Assert.Equal(15, GlobalSearch.archiveStoragePathsSizeByID("2"));
            Assert.Matches(@"^\d+(\.\d+)?$", GlobalSearch.getSQLDatabaseSize());
            Assert.Matches(@"^\d+$", GlobalSearch.getSQLIndexSize());
            Assert.Matches(@"^\d+$", GlobalSearch.returnssAuditSize());
        }

        [Fact]
        public void AGroupThatTheDomainLacksGivesZero()
        {
            StandIns.PointAtServer();
            string groups = Environment.GetEnvironmentVariable("DOMAIN_GROUPS_FILE");
            try
            {
                Environment.SetEnvironmentVariable("DOMAIN_GROUPS_FILE", Path.Combine(data, "no-such-file.txt"));
                Assert.Equal(0, GlobalSearch.getTotalSecuredUserCount());
            }
            finally
            {
                Environment.SetEnvironmentVariable("DOMAIN_GROUPS_FILE", groups);
            }
        }

        [Fact]
        public void GlobalCaptureOnSql()
        {
            StandIns.PointAtServer();
            Assert.Equal(new[] { 2, 2, 2, 6 }, new[] { GlobalCapture.templateCount(), GlobalCapture.fieldCount(), GlobalCapture.countGCEngines(), GlobalCapture.countGCCores() });
            Assert.Equal(new[] { "PO Number", "Total" }, GlobalCapture.fieldList());
            Assert.Equal(new[] { "PO Number:NUMERIC:10", "Total:DECIMAL:12" }, GlobalCapture.listFields().Select(field => field.fieldName + ":" + field.fieldType + ":" + field.fieldLength));
        }

        [Fact]
        public void TableFromQuery()
        {
            StandIns.PointAtServer();
            Assert.Equal("<table class='table striped'><thead><tr><th scope='col'>NAME</th></tr></thead><tbody><tr><td>Scans</td></tr><tr><td>Email</td></tr></tbody></table>",
                S9Logic.Output.HTML.createTableFromQuery("SELECT NAME FROM SSMASTER.DBO.SSINBOXES ORDER BY IID", null));
            Assert.Equal("</tbody></table>", S9Logic.Output.HTML.createTableFromQuery("SELECT NAME FROM SSMASTER.DBO.SSINBOXES WHERE IID = 0"));
        }
    }
}
