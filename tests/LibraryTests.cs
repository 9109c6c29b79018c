using S9AppFramework;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Xunit;
using HTML = S9AppFramework.S9Logic.Output.HTML;

namespace Tests
{
    public class LibraryTests
    {
        [Fact]
        public void TextHelpers()
        {
            Assert.Equal("XML File", S9Logic.Ops.AddSpacesToSentence("XMLFile"));
            Assert.Equal("This Is", S9Logic.Ops.AddSpacesToSentence("ThisIs"));
            Assert.Equal("YWJj", S9Logic.Ops.Base64Encode("abc"));
            Assert.Equal("abc", S9Logic.Ops.Base64Decode("YWJj"));
            Assert.Equal("000000FF", S9Logic.Ops.intToHex(255));
            Assert.Matches("^[A-Z0-9]{10}$", S9Logic.Ops.getRandomString(10));
        }

        [Fact]
        public void TextHelperRules()
        {
            Assert.Equal("XMLFile", S9Logic.Ops.AddSpacesToSentence("XMLFile", false));
            Assert.Equal("", S9Logic.Ops.AddSpacesToSentence("  "));
            Assert.Null(S9Logic.Ops.Base64Encode(null));
            Assert.Null(S9Logic.Ops.Base64Encode(""));
            Assert.Null(S9Logic.Ops.Base64Decode(""));
            Assert.Throws<FormatException>(() => S9Logic.Ops.Base64Decode("not base64!"));
            Assert.Equal("FFFFFFFF", S9Logic.Ops.intToHex(-1));
        }

        [Fact]
        public void AppSettings()
        {
            // Read from the saved file: Mono's RefreshSection leaves AppSettings cached.
            string key = "test-" + Guid.NewGuid().ToString("N");
            Func<System.Configuration.Configuration> saved = () => ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            try
            {
                S9Logic.Config.AddSettings(key, "first");
                Assert.Equal("first", saved().AppSettings.Settings[key].Value);
            }
            finally
            {
                var conf = saved();
                conf.AppSettings.Settings.Remove(key);
                conf.Save();
            }

            S9Logic.Data.SQL.getSQLSettings();
            Assert.Equal(ConfigurationManager.AppSettings["sqlConnectionString"].Trim(), S9Logic.Data.SQL.SQLServerSettings.SQLServer);
        }

        [Fact]
        public void MachineFacts()
        {
            Assert.False(string.IsNullOrEmpty(S9Logic.S9.Analysis.Configuration.returnOSVersion()));
            S9Logic.S9.Analysis.Configuration.displayTotalRAM();
            Assert.Equal(Environment.ProcessorCount.ToString(), S9Logic.S9.Analysis.Configuration.displayCores());
        }

        [Fact]
        public void HtmlOutput()
        {
            string file = Path.GetTempFileName();
            HTML.createHTMLBootstrapReport(file, HTML.writeHeader("Server", 2) + HTML.writeValuewithLabel("8", "Cores"), HTML.createAlert("Offline", "warning"));
            string html = File.ReadAllText(file);
            Assert.StartsWith("<!DOCTYPE html>", html);
            Assert.Contains("<div class='alert alert-warning' role='alert'>Offline</div><br><h2 align=center>Server</h2><b>Cores:</b> 8<br>", html);

            string chart = HTML.generateChartHtml(new Dictionary<string, int> { { "2024-03", 2 }, { "2024-04", 1 } }, "Documents", "bar");
            Assert.Contains("labels: ['2024-03', '2024-04']", chart);
            Assert.Contains("data: [2, 1]", chart);
        }

        [Fact]
        public void HtmlOutputRules()
        {
            Assert.Equal("<h3>Other</h3>", HTML.writeHeader("Other", 9));
            Assert.Equal("", HTML.writeValue(null));
            Assert.Throws<ArgumentException>(() => HTML.generateChartHtml(new Dictionary<string, int>(), "x", "area"));

            string withBadge = HTML.createCollapsablePanel("Users", "jdoe", "1 found", "1", "default", true);
            Assert.Contains("</a>  <span class='badge badge-danger'>1</span></h3>", withBadge);
            Assert.Contains("class='panel-collapse collapse in'", withBadge);
            string plain = HTML.createCollapsablePanel("Users", "jdoe", "1 found", " ");
            Assert.DoesNotContain("badge", plain);
            Assert.Contains("class='panel-collapse collapse'", plain);
            Assert.Throws<NullReferenceException>(() => HTML.createCollapsablePanel("Users", "jdoe", "", null));
        }

        [Fact]
        public void Logging()
        {
            string folder = Path.Combine(Path.GetTempPath(), "logs-" + Guid.NewGuid().ToString("N"));
            S9Logic.Logging.writeTextFile("started", "run", folder);
            Assert.Equal("started\r\n" + Environment.NewLine, File.ReadAllText(Path.Combine(folder, "run.log")));

            string exceptions = Path.Combine(Environment.CurrentDirectory, "logs", "Exceptions_" + DateTime.Now.ToString("MMddyyyy") + ".log");
            S9Logic.Logging.catchExceptions(new InvalidOperationException("exception-" + Guid.NewGuid()), "while testing");
            Assert.Contains("while testing | exception-", File.ReadAllText(exceptions));
        }

        [Fact]
        public void LoggingRules()
        {
            string folder = Path.Combine(Path.GetTempPath(), "logs-" + Guid.NewGuid().ToString("N"));
            S9Logic.Logging.writeTextFile("kept", "run.txt", folder);
            Assert.True(File.Exists(Path.Combine(folder, "run.txt")));

            S9Logic.Logging.writeTextFile("stamped", @"\stamped", folder, true);
            Assert.Matches(@"^\S+ \S+( [AP]M)? - stamped\r\n", File.ReadAllText(Path.Combine(folder, "stamped.log")));

            S9Logic.Logging.writeTextFile("not stamped", "", folder, true);
            Assert.Equal("not stamped\r\n" + Environment.NewLine, File.ReadAllText(Path.Combine(folder, "ErrorLog.log")));
        }
    }
}
