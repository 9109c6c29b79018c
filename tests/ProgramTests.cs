using DorvoLia;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class ProgramTests
    {
        private readonly string data = StandIns.Data;

        [Fact]
        public void SignInRefusesEveryPasswordAndTheProgramEnds()
        {
            Main main = null;
            var messages = StandIns.RunProgram(() => new Password(), form =>
            {
                main = StandIns.Control<Main>(form, "obj");
                StandIns.Control<MaskedTextBox>(form, "passwordInput").Text = "guessed";
                StandIns.Control<Button>(form, "Confirm").PerformClick();
            });

            Assert.StartsWith("You are not signed in as the Ixretix Service Account", messages[0]);
            Assert.Equal("You have entered an invalid password.  This application will now close.", messages[1]);
            Assert.False(main.Visible);
        }

        [Fact]
        public void NoToTheAccountWarningEndsTheProgram()
        {
            var messages = StandIns.RunProgram(() => new Password(), form => { }, DialogResult.No);

            Assert.Single(messages);
        }

        private static string fillReportFields(Form main, string customerName = "Contoso", bool skipMongoDB = false)
        {
            string folder = Path.Combine(Path.GetTempPath(), "reports-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            StandIns.Control<TextBox>(main, "txtCustomerName").Text = customerName;
            StandIns.Control<TextBox>(main, "txtEmailAddress").Text = "it-admin@contoso.example";
            StandIns.Control<TextBox>(main, "txtSQLServer").Text = "127.0.0.1";
            StandIns.Control<ComboBox>(main, "cmbAuthentication").SelectedItem = "SQL Server";
            StandIns.Control<TextBox>(main, "txtUserName").Text = "ixretix";
            StandIns.Control<MaskedTextBox>(main, "txtPassword").Text = "standin";
            StandIns.Control<TextBox>(main, "txtMongoServer").Text = "127.0.0.1";
            StandIns.Control<CheckBox>(main, "chkSkipMongoDB").Checked = skipMongoDB;
            StandIns.Control<TextBox>(main, "txtSaveLocation").Text = folder;
            return folder;
        }

        [Fact]
        public void GenerateReportWritesTheFiguresOfTheDataAndUploadsIt()
        {
            Settings.enableOffline = false;
            string folder = null, status = null;
            var messages = StandIns.RunProgram(() => new Main(), main =>
            {
                folder = fillReportFields(main);
                StandIns.Control<Button>(main, "btnGenerateReport").PerformClick();
                status = StandIns.Control<Label>(main, "lblStatus").Text;
                main.Close();
            });

            Assert.Empty(messages);
            string report = Directory.GetFiles(folder).Single();
            string html = File.ReadAllText(report);
            Assert.Contains("<b>Version:</b> 11.2.1<br>", html);
            Assert.Contains("<b>Total Secured Users:</b> 3<br>", html);
            Assert.Contains("<b>Capture Workflows:</b> 2<br>", html);
            Assert.Contains("<b>Documents:</b> 3<br>", html);
            Assert.Contains("<b>Cores:</b> 6<br>", html);
            Assert.Contains("<b>Processes Not Complete:</b> 3<br>", html);
            Assert.Contains("labels: ['2024-03', '2024-04']", html);
            Assert.Contains("data: [2, 1]", html);
            Assert.Contains("title: Expense Report", html);
            Assert.Equal("Report saved to " + report + " and uploaded.", status);
            Assert.Equal(File.ReadAllBytes(report), File.ReadAllBytes(Path.Combine(data, "uploads", Path.GetFileName(report))));
        }

        [Fact]
        public void AnEmptyRequiredFieldShowsItsMessageAndWritesNothing()
        {
            string folder = null;
            var messages = StandIns.RunProgram(() => new Main(), main =>
            {
                folder = fillReportFields(main, customerName: "");
                StandIns.Control<Button>(main, "btnGenerateReport").PerformClick();
                main.Close();
            });

            Assert.Equal(new[] { "You must enter a customer name before continuing." }, messages);
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void OfflineModeRefusesEachWrongCodeAndBehindItTheReportIsSavedWithoutUpload()
        {
            Settings.enableOffline = false;
            var offlineAfterEachCode = new System.Collections.Generic.List<bool>();
            string folder = null, status = null;
            try
            {
                var messages = StandIns.RunProgram(() => new Main(), main =>
                {
                    folder = fillReportFields(main, customerName: "Fabrikam", skipMongoDB: true);
                    main.BeginInvoke((Action)(() =>
                    {
                        frmOffline offline = Application.OpenForms.OfType<frmOffline>().Single();
                        foreach (string code in new[] { " ", Convert.ToBase64String(Encoding.UTF8.GetBytes("wrong")), "%%%" })
                        {
                            StandIns.Control<TextBox>(offline, "offlineCode").Text = code;
                            StandIns.Control<Button>(offline, "offlineButton").PerformClick();
                            offlineAfterEachCode.Add(Settings.enableOffline);
                        }
                        offline.Close();
                    }));
                    StandIns.Control<Button>(main, "btnOfflineMode").PerformClick();
                    Settings.enableOffline = true;
                    StandIns.Control<Button>(main, "btnGenerateReport").PerformClick();
                    status = StandIns.Control<Label>(main, "lblStatus").Text;
                    main.Close();
                });

                Assert.Equal(new[] { "You must enter a code before continuing.", "Invalid Authorization Code.", "Invalid Authorization Code.  Please check your code and try again." }, messages);
                Assert.Equal(new[] { false, false, false }, offlineAfterEachCode);
                string report = Directory.GetFiles(folder).Single();
                Assert.Equal("Report saved to " + report + ".  Offline Mode: not uploaded.", status);
                Assert.False(File.Exists(Path.Combine(data, "uploads", Path.GetFileName(report))));
            }
            finally
            {
                Settings.enableOffline = false;
            }
        }

        [Fact]
        public void UploadStoresTheFileWhereTheApiSays()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<html>report</html>");
            var upload = typeof(Main).Assembly.GetType("DorvoLia.Amazon").GetMethod("uploadToAmazon");

            Assert.True((bool)upload.Invoke(null, new object[] { file, "upload-test.html" }));
            Assert.Equal("<html>report</html>", File.ReadAllText(Path.Combine(data, "uploads", "upload-test.html")));
        }
    }
}
