using System.Linq;
using Xunit;
using GlobalCapture = S9AppFramework.S9Logic.S9.Analysis.GlobalCapture;
using Mongo = S9AppFramework.S9Logic.Data.MongoDB;

namespace Tests
{
    /// <summary>
    /// GlobalCapture on MongoDB, through the MongoDB stand-in on tests/data/mongo.
    /// </summary>
    public class MongoTests
    {
        private readonly string data = StandIns.Data;

        [Fact]
        public void GlobalCaptureOnMongoDB()
        {
            string connectionString = Mongo.initalizeMongoDBClient("127.0.0.1");
            Assert.Equal("mongodb://127.0.0.1:27017", connectionString);
            Assert.Equal(new[] { "GlobalForms", "WorkflowEngine" }, Mongo.listMongoDatabases().Select(database => database["name"].AsString).OrderBy(name => name));
            Assert.Equal(new[] { "Expense Report" }, GlobalCapture.listGF().Select(form => form.title));
            Assert.Equal(new[] { "Invoice Capture" }, GlobalCapture.listGCWorkflows().Select(workflow => workflow.Name));
            Assert.Equal(new[] { "Invoice Approval" }, GlobalCapture.listGAWorkflows().Select(workflow => workflow.Name));
            Assert.Single(GlobalCapture.listGAWorkflowsByDB(1));
            Assert.Empty(GlobalCapture.listGAWorkflowsByDB(2));
            Assert.Equal(new[] { "Approve:ApprovalNode:Manager approval", "Notify:EmailNode:" }, GlobalCapture.returnGAWorkflowNodes().Select(node => node.Title + ":" + node.NodeType + ":" + node.Description));
            Assert.Equal(new[] { "Collect:/scans:Watch folder:", "Read:::Zonal OCR" }, GlobalCapture.returnGCWorkflowNodes().Select(node => node.Title + ":" + node.ServerPath + ":" + node.NodeTitle + ":" + node.Description));
            Assert.Equal(4, GlobalCapture.returnWorkflowNodes().Count);
            Assert.Equal(new[] { 1, 1, 2, 1, 3 }, new[] { GlobalCapture.countGAWorkflows(), GlobalCapture.countGCWorkflows(), GlobalCapture.countProcesses(), GlobalCapture.countProcesses(4), GlobalCapture.countProcessesNotComplete() });
            Assert.Equal(new[] { "2024-03=2", "2024-04=1" }, GlobalCapture.getDocumentCountsByMonth(connectionString).Select(month => month.Key + "=" + month.Value));
        }

        [Fact]
        public void CredentialsGoIntoTheConnectionString()
        {
            Assert.Equal("mongodb://admin:p%40ss+word@127.0.0.1:27017/?authMechanism=SCRAM-SHA-1&authSource=admin", Mongo.initalizeMongoDBClient("127.0.0.1", 27017, " p@ss word ", "admin"));
            Mongo.initalizeMongoDBClient("127.0.0.1");
        }
    }
}
