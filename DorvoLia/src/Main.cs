using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using S9AppFramework;
using Configuration = S9AppFramework.S9Logic.S9.Analysis.Configuration;
using GlobalSearch = S9AppFramework.S9Logic.S9.Analysis.GlobalSearch;
using GlobalCapture = S9AppFramework.S9Logic.S9.Analysis.GlobalCapture;
using HTML = S9AppFramework.S9Logic.Output.HTML;

namespace DorvoLia
{
    public class Main : Form
    {
        public Main()
        {
            InitializeComponent();
        }

        private void Main_FormClosed(object sender, FormClosedEventArgs e)
        {
            Application.Exit();
        }

        private void btnOfflineMode_Click(object sender, EventArgs e)
        {
            Settings.emailAddress = txtEmailAddress.Text.Trim();
            new frmOffline().ShowDialog(this);
        }

        private void btnGenerateReport_Click(object sender, EventArgs e)
        {
            Settings.customerName = txtCustomerName.Text.Trim();
            Settings.emailAddress = txtEmailAddress.Text.Trim();
            Settings.serverName = txtSQLServer.Text.Trim();
            Settings.authenticationType = cmbAuthentication.Text;
            Settings.userName = txtUserName.Text.Trim();
            Settings.password = txtPassword.Text;
            Settings.MongoServer = txtMongoServer.Text.Trim();
            Settings.MongoUsername = txtMongoUsername.Text.Trim();
            Settings.MongoPassword = txtMongoPassword.Text;
            Settings.skipMongoDB = chkSkipMongoDB.Checked;
            Settings.saveLocation = txtSaveLocation.Text.Trim();

            if (isMissing(Settings.customerName, "a customer name") || isMissing(Settings.emailAddress, "an email address")
                || isMissing(Settings.serverName, "a SQL Server") || isMissing(Settings.saveLocation, "a save folder"))
                return;

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder { DataSource = Settings.serverName };
            if (Settings.authenticationType == "Windows")
                builder.IntegratedSecurity = true;
            else
            {
                builder.UserID = Settings.userName;
                builder.Password = Settings.password;
            }
            Settings.connectionString = builder.ConnectionString;

            lblStatus.Text = "Connecting to SQL Server.";
            lblStatus.Refresh();
            S9Logic.Data.SQL.getSQLSettings(Settings.connectionString);
            if (!S9Logic.Data.SQL.testSqlConnection(Settings.connectionString))
            {
                lblStatus.Text = "";
                MessageBox.Show("Could not connect to SQL Server " + Settings.serverName + ".  Please check the server and authentication and try again.");
                return;
            }

            try
            {
                lblStatus.Text = "Generating Report, Please wait.";
                lblStatus.Refresh();
                string fileName = Settings.customerName + "_HealthCheck_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".html";
                string filePath = Path.Combine(Settings.saveLocation, fileName);
                S9Logic.Output.HTML.createHTMLBootstrapReport(filePath, generateReport());

                if (Settings.enableOffline)
                    lblStatus.Text = "Report saved to " + filePath + ".  Offline Mode: not uploaded.";
                else if (Amazon.uploadToAmazon(filePath, fileName))
                    lblStatus.Text = "Report saved to " + filePath + " and uploaded.";
                else
                    lblStatus.Text = "Report saved to " + filePath + ".  The upload failed.";
            }
            catch (Exception ex)
            {
                S9Logic.Logging.catchExceptions(ex);
                lblStatus.Text = "";
                MessageBox.Show("The report could not be generated: " + ex.Message);
            }
        }

        private static bool isMissing(string value, string name)
        {
            if (!String.IsNullOrEmpty(value))
                return false;
            MessageBox.Show("You must enter " + name + " before continuing.");
            return true;
        }

        private string generateReport()
        {
            Settings.globalSearchInstalled = Configuration.globalSearchPresent();
            Settings.globalCaptureInstalled = Configuration.globalCapturePresent();
            int frevvoCount = Configuration.getFrevvoCount();
            Settings.frevvoInstalled = frevvoCount > 0;
            Dictionary<int, string> databaseIDs = Settings.globalSearchInstalled ? Configuration.returnDatabaseIDs() : new Dictionary<int, string>();
            Settings.documentDatabases = databaseIDs.Values.Select(Configuration.returnDatabaseNameByID).ToList();
            Settings.globalFormsInstalled = false;
            if (!Settings.skipMongoDB)
            {
                Settings.MongoDBConnectionString = S9Logic.Data.MongoDB.initalizeMongoDBClient(Settings.MongoServer, 27017, Settings.MongoPassword, Settings.MongoUsername);
                Settings.globalFormsInstalled = S9Logic.Data.MongoDB.listMongoDatabases().Any(database => database["name"] == "GlobalForms");
            }

            StringBuilder html = new StringBuilder();
            html.Append(HTML.writeHeader("Ixretix Health Check: " + Settings.customerName, 1));
            html.Append(value("Prepared for", Settings.emailAddress));
            html.Append(value("Date", DateTime.Now));

            html.Append(HTML.writeHeader("Server", 2));
            html.Append(value("SQL Server", Configuration.returnSQLServerName()));
            html.Append(value("SQL Server Version", Configuration.returnSQLInstanceVersion()));
            html.Append(value("Operating System", Configuration.returnOSVersion()));
            html.Append(value("Total RAM (GB)", Configuration.displayTotalRAM()));
            html.Append(value("Processor Cores", Configuration.displayCores()));

            if (Settings.globalSearchInstalled)
            {
                html.Append(HTML.writeHeader("GlobalSearch", 2));
                html.Append(value("Version", Configuration.returnGlobalSearchVersion()));
                html.Append(value("Install Location", Configuration.returnInstallLocation()));
                html.Append(value("Web API Location", Configuration.returnWebAPIDirectoryLocation()));
                html.Append(value("Web REST Location", Configuration.returnWebRESTDirectoryLocation()));
                html.Append(value("Capture Workflow Location", Configuration.returnCaptureWorkflowLocation()));
                html.Append(value("Capture Workflows", Configuration.getCWFCount()));
                html.Append(value("Capture Workflow Templates", Configuration.getCWFTemplateCount()));
                html.Append(value("SQL Scripting Present", Configuration.SQLScriptingPresent()));
                html.Append(value("Inboxes", Configuration.inboxCount()));
                html.Append(value("Groups", Configuration.groupCount()));
                html.Append(value("Users", Configuration.userCount()));
                html.Append(value("Total Secured Users", GlobalSearch.getTotalSecuredUserCount()));
                html.Append(value("Document Databases", string.Join(", ", Settings.documentDatabases)));
                html.Append(panel("Inboxes", GlobalSearch.inboxList(), describe));

                foreach (string databaseID in databaseIDs.Values)
                {
                    int DBID = Convert.ToInt32(databaseID);
                    html.Append(HTML.writeHeader("Database: " + Configuration.returnDatabaseNameByID(databaseID), 3));
                    html.Append(panel("Secured Users", GlobalSearch.databaseSecuredUsers(DBID), describe));
                    if (!Settings.skipMongoDB)
                        html.Append(panel("GlobalAction Workflows", GlobalCapture.listGAWorkflowsByDB(DBID), workflow => workflow.Name));

                    S9Logic.Data.SQL.getSQLSettings(Configuration.returnConnectionStringByID(databaseID));
                    html.Append(value("Database Size (MB)", GlobalSearch.getSQLDatabaseSize()));
                    html.Append(value("Index Size (MB)", GlobalSearch.getSQLIndexSize()));
                    html.Append(value("Audit Size (MB)", GlobalSearch.returnssAuditSize()));
                    html.Append(value("Archive Storage Size (bytes)", GlobalSearch.archiveStoragePathsSize()));
                    html.Append(value("Archives", GlobalSearch.archiveCount()));
                    html.Append(value("Documents", GlobalSearch.documentCount()));
                    html.Append(value("Fields", GlobalSearch.fieldCount()));
                    html.Append(value("Table Fields", GlobalSearch.tableFieldCount()));
                    html.Append(value("Searches", GlobalSearch.searchCount()));
                    html.Append(value("Assembly Based Lists", GlobalSearch.ABLCount()));
                    html.Append(value("Other Lists", GlobalSearch.nonABLCount()));
                    html.Append(value("Data Exchange Sources", GlobalSearch.DXCCount()));
                    html.Append(value("Document Workflows", GlobalSearch.DWFCount()));
                    html.Append(panel("Field Names", GlobalSearch.fieldList(), name => name));
                    html.Append(panel("Fields", GlobalSearch.listFields(), describe));
                    html.Append(panel("Archive Fields", GlobalSearch.archiveFieldList(), describe));
                    html.Append(panel("Document Workflow Names", GlobalSearch.DWFList(), name => name));
                    html.Append(panel("Document Workflows", GlobalSearch.wxcList(), describe));

                    foreach (GlobalSearch.archiveDetails archive in GlobalSearch.archiveList())
                    {
                        html.Append(HTML.writeHeader("Archive: " + archive.Name, 4));
                        html.Append(value("Details", describe(archive)));
                        html.Append(value("Documents", GlobalSearch.documentCountByArchive(archive.ID)));
                        html.Append(value("Document Workflows", GlobalSearch.DWFCountByArchive(archive.ID)));
                        html.Append(value("Storage Size (bytes)", GlobalSearch.archiveStoragePathsSizeByID(archive.ID.ToString())));
                        html.Append(panel("Searches", GlobalSearch.searchListByArchive(archive.ID), name => name));
                        html.Append(panel("Document Workflows", GlobalSearch.DWFListByArchive(archive.ID), name => name));
                    }
                    S9Logic.Data.SQL.getSQLSettings(Settings.connectionString);
                }

                html.Append(panel("Archive Image Paths", new GlobalSearch().getArchiveImagePathDetails(), describe));
                S9Logic.Data.SQL.getSQLSettings(Settings.connectionString);
            }

            if (Settings.frevvoInstalled)
            {
                html.Append(HTML.writeHeader("Frevvo", 2));
                html.Append(value("Forms", frevvoCount));
                html.Append(value("Form Mappings", Configuration.getWebFormsMappingCount()));
            }

            if (Settings.globalCaptureInstalled)
            {
                html.Append(HTML.writeHeader("GlobalCapture", 2));
                html.Append(value("Version", Configuration.returnGlobalCaptureVersion()));
                html.Append(value("Connection String", Configuration.returnGlobalCaptureConnectionString()));
                html.Append(value("Templates", GlobalCapture.templateCount()));
                html.Append(value("Fields", GlobalCapture.fieldCount()));
                html.Append(value("Engines", GlobalCapture.countGCEngines()));
                html.Append(value("Cores", GlobalCapture.countGCCores()));
                html.Append(panel("Field Names", GlobalCapture.fieldList(), name => name));
                html.Append(panel("Fields", GlobalCapture.listFields(), describe));
                if (!Settings.skipMongoDB)
                {
                    html.Append(value("GlobalCapture Workflows", GlobalCapture.countGCWorkflows()));
                    html.Append(value("GlobalAction Workflows", GlobalCapture.countGAWorkflows()));
                    html.Append(value("Processes", GlobalCapture.countProcesses()));
                    html.Append(value("Processes Not Complete", GlobalCapture.countProcessesNotComplete()));
                    html.Append(panel("GlobalCapture Workflows", GlobalCapture.listGCWorkflows(), workflow => workflow.Name));
                    html.Append(panel("GlobalAction Workflows", GlobalCapture.listGAWorkflows(), workflow => workflow.Name));
                    html.Append(panel("GlobalCapture Workflow Nodes", GlobalCapture.returnGCWorkflowNodes(), describe));
                    html.Append(panel("GlobalAction Workflow Nodes", GlobalCapture.returnGAWorkflowNodes(), describe));
                    html.Append(panel("All Workflow Nodes", GlobalCapture.returnWorkflowNodes(), describe));
                    html.Append(HTML.writeHeader("Documents by Month", 3));
                    html.Append(HTML.generateChartHtml(GlobalCapture.getDocumentCountsByMonth(Settings.MongoDBConnectionString), "Documents", "bar"));
                }
            }

            if (Settings.globalFormsInstalled)
            {
                html.Append(HTML.writeHeader("GlobalForms", 2));
                html.Append(panel("Forms", GlobalCapture.listGF(), describe));
            }

            return html.ToString();
        }

        private static string value(string label, object figure)
        {
            return HTML.writeValuewithLabel(HTML.writeValue(Convert.ToString(figure)), label);
        }

        private static string panel<T>(string title, IEnumerable<T> items, Func<T, string> line)
        {
            List<string> lines = items.Select(line).ToList();
            return HTML.createCollapsablePanel(title, string.Join(HTML.createLineBreak(), lines), lines.Count + " found", lines.Count.ToString(), "default");
        }

        private static string describe(object item)
        {
            return string.Join(", ", item.GetType().GetProperties().Select(property => property.Name + ": " + property.GetValue(item)));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblCustomerName = new System.Windows.Forms.Label();
            this.txtCustomerName = new System.Windows.Forms.TextBox();
            this.lblEmailAddress = new System.Windows.Forms.Label();
            this.txtEmailAddress = new System.Windows.Forms.TextBox();
            this.lblSQLServer = new System.Windows.Forms.Label();
            this.txtSQLServer = new System.Windows.Forms.TextBox();
            this.lblAuthentication = new System.Windows.Forms.Label();
            this.cmbAuthentication = new System.Windows.Forms.ComboBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.MaskedTextBox();
            this.lblMongoServer = new System.Windows.Forms.Label();
            this.txtMongoServer = new System.Windows.Forms.TextBox();
            this.lblMongoUsername = new System.Windows.Forms.Label();
            this.txtMongoUsername = new System.Windows.Forms.TextBox();
            this.lblMongoPassword = new System.Windows.Forms.Label();
            this.txtMongoPassword = new System.Windows.Forms.MaskedTextBox();
            this.chkSkipMongoDB = new System.Windows.Forms.CheckBox();
            this.lblSaveLocation = new System.Windows.Forms.Label();
            this.txtSaveLocation = new System.Windows.Forms.TextBox();
            this.btnGenerateReport = new System.Windows.Forms.Button();
            this.btnOfflineMode = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblCustomerName
            // 
            this.lblCustomerName.AutoSize = true;
            this.lblCustomerName.ForeColor = System.Drawing.Color.White;
            this.lblCustomerName.Location = new System.Drawing.Point(12, 15);
            this.lblCustomerName.Name = "lblCustomerName";
            this.lblCustomerName.Text = "Customer Name";
            // 
            // txtCustomerName
            // 
            this.txtCustomerName.Location = new System.Drawing.Point(150, 12);
            this.txtCustomerName.Name = "txtCustomerName";
            this.txtCustomerName.Size = new System.Drawing.Size(260, 20);
            this.txtCustomerName.TabIndex = 0;
            // 
            // lblEmailAddress
            // 
            this.lblEmailAddress.AutoSize = true;
            this.lblEmailAddress.ForeColor = System.Drawing.Color.White;
            this.lblEmailAddress.Location = new System.Drawing.Point(12, 41);
            this.lblEmailAddress.Name = "lblEmailAddress";
            this.lblEmailAddress.Text = "Email Address";
            // 
            // txtEmailAddress
            // 
            this.txtEmailAddress.Location = new System.Drawing.Point(150, 38);
            this.txtEmailAddress.Name = "txtEmailAddress";
            this.txtEmailAddress.Size = new System.Drawing.Size(260, 20);
            this.txtEmailAddress.TabIndex = 1;
            // 
            // lblSQLServer
            // 
            this.lblSQLServer.AutoSize = true;
            this.lblSQLServer.ForeColor = System.Drawing.Color.White;
            this.lblSQLServer.Location = new System.Drawing.Point(12, 67);
            this.lblSQLServer.Name = "lblSQLServer";
            this.lblSQLServer.Text = "SQL Server";
            // 
            // txtSQLServer
            // 
            this.txtSQLServer.Location = new System.Drawing.Point(150, 64);
            this.txtSQLServer.Name = "txtSQLServer";
            this.txtSQLServer.Size = new System.Drawing.Size(260, 20);
            this.txtSQLServer.TabIndex = 2;
            // 
            // lblAuthentication
            // 
            this.lblAuthentication.AutoSize = true;
            this.lblAuthentication.ForeColor = System.Drawing.Color.White;
            this.lblAuthentication.Location = new System.Drawing.Point(12, 93);
            this.lblAuthentication.Name = "lblAuthentication";
            this.lblAuthentication.Text = "Authentication";
            // 
            // cmbAuthentication
            // 
            this.cmbAuthentication.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAuthentication.Items.AddRange(new object[] { "Windows", "SQL Server" });
            this.cmbAuthentication.Location = new System.Drawing.Point(150, 90);
            this.cmbAuthentication.Name = "cmbAuthentication";
            this.cmbAuthentication.SelectedIndex = 0;
            this.cmbAuthentication.Size = new System.Drawing.Size(260, 21);
            this.cmbAuthentication.TabIndex = 3;
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.ForeColor = System.Drawing.Color.White;
            this.lblUserName.Location = new System.Drawing.Point(12, 120);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Text = "SQL User Name";
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(150, 117);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(260, 20);
            this.txtUserName.TabIndex = 4;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.ForeColor = System.Drawing.Color.White;
            this.lblPassword.Location = new System.Drawing.Point(12, 146);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "SQL Password";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(150, 143);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(260, 20);
            this.txtPassword.TabIndex = 5;
            // 
            // lblMongoServer
            // 
            this.lblMongoServer.AutoSize = true;
            this.lblMongoServer.ForeColor = System.Drawing.Color.White;
            this.lblMongoServer.Location = new System.Drawing.Point(12, 172);
            this.lblMongoServer.Name = "lblMongoServer";
            this.lblMongoServer.Text = "MongoDB Server";
            // 
            // txtMongoServer
            // 
            this.txtMongoServer.Location = new System.Drawing.Point(150, 169);
            this.txtMongoServer.Name = "txtMongoServer";
            this.txtMongoServer.Size = new System.Drawing.Size(260, 20);
            this.txtMongoServer.TabIndex = 6;
            // 
            // lblMongoUsername
            // 
            this.lblMongoUsername.AutoSize = true;
            this.lblMongoUsername.ForeColor = System.Drawing.Color.White;
            this.lblMongoUsername.Location = new System.Drawing.Point(12, 198);
            this.lblMongoUsername.Name = "lblMongoUsername";
            this.lblMongoUsername.Text = "MongoDB User Name";
            // 
            // txtMongoUsername
            // 
            this.txtMongoUsername.Location = new System.Drawing.Point(150, 195);
            this.txtMongoUsername.Name = "txtMongoUsername";
            this.txtMongoUsername.Size = new System.Drawing.Size(260, 20);
            this.txtMongoUsername.TabIndex = 7;
            // 
            // lblMongoPassword
            // 
            this.lblMongoPassword.AutoSize = true;
            this.lblMongoPassword.ForeColor = System.Drawing.Color.White;
            this.lblMongoPassword.Location = new System.Drawing.Point(12, 224);
            this.lblMongoPassword.Name = "lblMongoPassword";
            this.lblMongoPassword.Text = "MongoDB Password";
            // 
            // txtMongoPassword
            // 
            this.txtMongoPassword.Location = new System.Drawing.Point(150, 221);
            this.txtMongoPassword.Name = "txtMongoPassword";
            this.txtMongoPassword.PasswordChar = '*';
            this.txtMongoPassword.Size = new System.Drawing.Size(260, 20);
            this.txtMongoPassword.TabIndex = 8;
            // 
            // chkSkipMongoDB
            // 
            this.chkSkipMongoDB.AutoSize = true;
            this.chkSkipMongoDB.ForeColor = System.Drawing.Color.White;
            this.chkSkipMongoDB.Location = new System.Drawing.Point(150, 247);
            this.chkSkipMongoDB.Name = "chkSkipMongoDB";
            this.chkSkipMongoDB.TabIndex = 9;
            this.chkSkipMongoDB.Text = "Skip MongoDB";
            // 
            // lblSaveLocation
            // 
            this.lblSaveLocation.AutoSize = true;
            this.lblSaveLocation.ForeColor = System.Drawing.Color.White;
            this.lblSaveLocation.Location = new System.Drawing.Point(12, 276);
            this.lblSaveLocation.Name = "lblSaveLocation";
            this.lblSaveLocation.Text = "Save Folder";
            // 
            // txtSaveLocation
            // 
            this.txtSaveLocation.Location = new System.Drawing.Point(150, 273);
            this.txtSaveLocation.Name = "txtSaveLocation";
            this.txtSaveLocation.Size = new System.Drawing.Size(260, 20);
            this.txtSaveLocation.TabIndex = 10;
            // 
            // btnGenerateReport
            // 
            this.btnGenerateReport.Location = new System.Drawing.Point(300, 305);
            this.btnGenerateReport.Name = "btnGenerateReport";
            this.btnGenerateReport.Size = new System.Drawing.Size(110, 23);
            this.btnGenerateReport.TabIndex = 11;
            this.btnGenerateReport.Text = "Generate Report";
            this.btnGenerateReport.UseVisualStyleBackColor = true;
            this.btnGenerateReport.Click += new System.EventHandler(this.btnGenerateReport_Click);
            // 
            // btnOfflineMode
            // 
            this.btnOfflineMode.Location = new System.Drawing.Point(184, 305);
            this.btnOfflineMode.Name = "btnOfflineMode";
            this.btnOfflineMode.Size = new System.Drawing.Size(110, 23);
            this.btnOfflineMode.TabIndex = 12;
            this.btnOfflineMode.Text = "Offline Mode";
            this.btnOfflineMode.UseVisualStyleBackColor = true;
            this.btnOfflineMode.Click += new System.EventHandler(this.btnOfflineMode_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.lblStatus.Location = new System.Drawing.Point(12, 336);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(398, 40);
            this.lblStatus.TabIndex = 13;
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.ClientSize = new System.Drawing.Size(422, 385);
            this.Controls.Add(this.lblCustomerName);
            this.Controls.Add(this.txtCustomerName);
            this.Controls.Add(this.lblEmailAddress);
            this.Controls.Add(this.txtEmailAddress);
            this.Controls.Add(this.lblSQLServer);
            this.Controls.Add(this.txtSQLServer);
            this.Controls.Add(this.lblAuthentication);
            this.Controls.Add(this.cmbAuthentication);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblMongoServer);
            this.Controls.Add(this.txtMongoServer);
            this.Controls.Add(this.lblMongoUsername);
            this.Controls.Add(this.txtMongoUsername);
            this.Controls.Add(this.lblMongoPassword);
            this.Controls.Add(this.txtMongoPassword);
            this.Controls.Add(this.chkSkipMongoDB);
            this.Controls.Add(this.lblSaveLocation);
            this.Controls.Add(this.txtSaveLocation);
            this.Controls.Add(this.btnGenerateReport);
            this.Controls.Add(this.btnOfflineMode);
            this.Controls.Add(this.lblStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Main";
            this.Text = "Ixretix Health Check";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Main_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblCustomerName;
        private System.Windows.Forms.TextBox txtCustomerName;
        private System.Windows.Forms.Label lblEmailAddress;
        private System.Windows.Forms.TextBox txtEmailAddress;
        private System.Windows.Forms.Label lblSQLServer;
        private System.Windows.Forms.TextBox txtSQLServer;
        private System.Windows.Forms.Label lblAuthentication;
        private System.Windows.Forms.ComboBox cmbAuthentication;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.MaskedTextBox txtPassword;
        private System.Windows.Forms.Label lblMongoServer;
        private System.Windows.Forms.TextBox txtMongoServer;
        private System.Windows.Forms.Label lblMongoUsername;
        private System.Windows.Forms.TextBox txtMongoUsername;
        private System.Windows.Forms.Label lblMongoPassword;
        private System.Windows.Forms.MaskedTextBox txtMongoPassword;
        private System.Windows.Forms.CheckBox chkSkipMongoDB;
        private System.Windows.Forms.Label lblSaveLocation;
        private System.Windows.Forms.TextBox txtSaveLocation;
        private System.Windows.Forms.Button btnGenerateReport;
        private System.Windows.Forms.Button btnOfflineMode;
        private System.Windows.Forms.Label lblStatus;
    }
}
