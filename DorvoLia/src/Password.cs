/*
 * Gates the opening of the Main form behind a password. Confirm_Click first compares the entry
 * with a code built from the current UTC date and the machine name. On a match it shows the Main
 * instance created with this form and hides this one. Otherwise it stores the trimmed entry in the
 * nested Settings class and, on a worker thread, downloads a JSON array from the
 * authorizationFileAddress app setting and looks for the entry among its passwords, calling
 * Application.Exit if none matches. Status text reaches lblStatus through updateStatus, which
 * switches to the UI thread when needed.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DorvoLia
{
    public class Password : Form
    {
        public static int attempts = 0;
        /// <summary>
        /// Created when this form is constructed and shown by both branches of Confirm_Click.
        /// </summary>
        private Main obj = new Main();
        public Password()
        {
            InitializeComponent();
            // Shows the service-account warning while the form is still being built.
            IsCurrentUserSSAdministrator();
        }

        private void label1_Click(object sender, EventArgs e)
        {
        }

        private void performAuthentication()
        {
            updateStatus("Connecting to the Internet...");
            // Download Authorized JSON File
            var webClient = new System.Net.WebClient();
            // Blocks until the whole file arrives, which is why it runs inside Task.Run; a network
            // or URL failure throws out of the awaited task in Confirm_Click.
            string result = webClient.DownloadString(System.Configuration.ConfigurationManager.AppSettings["authorizationFileAddress"]);
            updateStatus("Checking Authorization.");
            // The top level must be a JSON array; an object or malformed text throws here.
            var json = JArray.Parse(result);
            bool authorized = false;
            List<AuthorizationDetails> authDetails = new List<AuthorizationDetails>();
            List<string> passwordsList = new List<string>();
            // Parse JSON
            foreach (JToken entry in json)
            {
                updateStatus("Checking Password.");
                AuthorizationDetails tempEntry = new AuthorizationDetails();
                // Customer and expiration are read into authDetails, but only the password list is
                // used for the decision below.
                tempEntry.password = (string)entry["password"];
                tempEntry.user = (string)entry["customer"];
                tempEntry.expiration = (DateTime)entry["expiration"];
                authDetails.Add(tempEntry);
                // Stored passwords are trimmed here and the entry at Confirm_Click is trimmed too,
                // so outer whitespace on either side never affects the ordinal, case-sensitive
                // Contains check.
                passwordsList.Add(tempEntry.password.Trim());
            }
            // Set before the comparison, so this text also appears when the password then fails.
            updateStatus("Successfully Authenticated.  Please wait.");
            // Authorize user
            if (passwordsList.Contains(Settings.password))
            {
                authorized = true;
            }
            // If user is not authorized, close the application
            if (!authorized)
            {
                MessageBox.Show("You have entered an invalid password.  This application will now close.", "Error Authenticating", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
        }
        /// <summary>
        /// Called from the thread-pool thread in performAuthentication, where InvokeRequired is
        /// true; Invoke re-enters this method on the UI thread and waits for it to finish.
        /// </summary>
        public void updateStatus(string text)
        {
            if (lblStatus.InvokeRequired)
            {
                lblStatus.Invoke(new Action<string>(updateStatus), new object[] { text });
                return;
            }
            lblStatus.Text = text;
        }
        internal class AuthorizationDetails
        {
            internal string password;
            internal string user;
            internal DateTime expiration;
        }
        /// <summary>
        /// Inside Password this nested class hides DorvoLia.Settings, so Settings.password here
        /// means this field, not the top-level one.
        /// </summary>
        public static class Settings
        {

            public static string password;
        }
        /// <summary>
        /// The input depends only on the UTC day and the machine name, so one machine gets the same
        /// code all day, and the code changes at UTC midnight.
        /// </summary>
        public static string generatePassword()
        {
            string machineName = Environment.MachineName;
            string dateString = DateTime.UtcNow.ToString("yyyyMMdd"); // e.g., "20250523"
            string rawInput = dateString + "-" + machineName;

            using (SHA256 sha = SHA256.Create())
            {
                byte[] hashBytes = sha.ComputeHash(Encoding.UTF8.GetBytes(rawInput));
                // Take first 7 bytes → 14 hex chars (e.g., "a1b2c3d4e5f678")
                return BitConverter.ToString(hashBytes, 0, 7).Replace("-", string.Empty);
            }
        }

            private async void Confirm_Click(object sender, EventArgs e)
        {
            // BitConverter.ToString emits uppercase hex, so only an uppercase entry can match; an
            // empty entry never matches because the code is always 14 characters.
            if ((generatePassword() == passwordInput.Text.Trim()) && (!String.IsNullOrEmpty(passwordInput.Text)))
            {
                lblStatus.Text = "Launching Application, Please wait.";
                Confirm.Enabled = true;
                obj.Show();
                this.Hide();
            }
            else
            {
                // Both controls stay disabled while the download runs, so a second click cannot
                // start another check.
                Confirm.Enabled = false;
                passwordInput.Enabled = false;
                Settings.password = passwordInput.Text.Trim();
                await Task.Run(() =>
                {
                    performAuthentication();
                });
                // Runs after performAuthentication returns.
                Confirm.Enabled = true;
                obj.Show();
                this.Hide();
            }
        }

        private void Password_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns true when the lowercased user name contains ssadministrator or the user answers
        /// Yes; No calls Application.Exit and returns false, and the caller keeps running until the
        /// message loop ends.
        /// </summary>
        public static Boolean IsCurrentUserSSAdministrator()
        {
            if (!Environment.UserName.ToLower().Contains("ssadministrator"))
            {
                if (MessageBox.Show("You are not signed in as the Ixretix Service Account, SSAdministrator.  It is recommended that you run this application as that user to ensure you have access to the Ixretix Application and Database." + Environment.NewLine + Environment.NewLine + " Do you wish to continue?", "User Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    return true;
                }
                else
                {
                    Application.Exit();
                    return false;
                }
            }
            else
            {
                return true;
            }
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
            this.passwordInput = new System.Windows.Forms.MaskedTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.Confirm = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // passwordInput
            // 
            this.passwordInput.Location = new System.Drawing.Point(15, 46);
            this.passwordInput.Name = "passwordInput";
            this.passwordInput.PasswordChar = '*';
            this.passwordInput.Size = new System.Drawing.Size(364, 20);
            this.passwordInput.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label1.ForeColor = System.Drawing.SystemColors.Control;
            this.label1.Location = new System.Drawing.Point(15, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(364, 34);
            this.label1.TabIndex = 1;
            this.label1.Text = "Internet access and an authorized password is required to use this application.  " +
    "Please enter your password below.";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // Confirm
            // 
            this.Confirm.Location = new System.Drawing.Point(304, 84);
            this.Confirm.Name = "Confirm";
            this.Confirm.Size = new System.Drawing.Size(75, 23);
            this.Confirm.TabIndex = 2;
            this.Confirm.Text = "Confirm";
            this.Confirm.UseVisualStyleBackColor = true;
            this.Confirm.Click += new System.EventHandler(this.Confirm_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.lblStatus.Location = new System.Drawing.Point(12, 84);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(0, 13);
            this.lblStatus.TabIndex = 3;
            // 
            // Password
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.ClientSize = new System.Drawing.Size(391, 119);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.Confirm);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.passwordInput);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "Password";
            this.Text = "Enter Your Password";
            this.Load += new System.EventHandler(this.Password_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MaskedTextBox passwordInput;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button Confirm;
        private System.Windows.Forms.Label lblStatus;
    }
}
