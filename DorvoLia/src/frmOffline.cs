/*
 * Enables an offline mode with a code the user types. The code must be Base64 for the UTF-8 text
 * of Settings.emailAddress with '@', '.' and '-' removed, followed by the local month and year. A
 * match sets Settings.enableOffline to true and closes the form; a mismatch sets it to false and
 * keeps the form open.
 */
using System;
using System.Text;

namespace DorvoLia
{
    public class frmOffline : System.Windows.Forms.Form
    {
        public frmOffline()
        {
            InitializeComponent();
        }

        private void offlineButton_Click(object sender, EventArgs e)
        {
            try
            {
                DateTime now;
                // Month and year come from the local clock, so a code stays valid only until the
                // local month changes.
                now = DateTime.Now.ToLocalTime();
                int year = now.Year, month = now.Month;
                if (String.IsNullOrEmpty(offlineCode.Text.Trim()))
                {
                    System.Windows.Forms.MessageBox.Show("You must enter a code before continuing.");
                }
                else
                {

                    // The month is not zero-padded: March adds "3", not "03", followed by the
                    // four-digit year.
                    string expectedCodeString = Settings.emailAddress.Replace("@", "").Replace(".", "").Replace("-", "") + month.ToString() + year.ToString();
                    // Text that is not valid Base64 makes FromBase64String throw, which the catch
                    // below reports.
                    if (System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(offlineCode.Text.Trim())) == expectedCodeString)
                    {
                        Settings.enableOffline = true;
                        System.Windows.Forms.MessageBox.Show("Offline Mode is Enabled, please generate your report.");
                        Close();
                    }
                    else
                    {
                        Settings.enableOffline = false;
                        System.Windows.Forms.MessageBox.Show("Invalid Authorization Code.");
                    }
                }


            }
            catch (Exception)
            {
                // Also reached when Settings.emailAddress is still null, because Replace on it
                // throws.
                System.Windows.Forms.MessageBox.Show("Invalid Authorization Code.  Please check your code and try again.");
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
            this.offlineCode = new System.Windows.Forms.TextBox();
            this.lblOfflineCode = new System.Windows.Forms.Label();
            this.offlineButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // offlineCode
            // 
            this.offlineCode.Location = new System.Drawing.Point(12, 34);
            this.offlineCode.Name = "offlineCode";
            this.offlineCode.Size = new System.Drawing.Size(314, 20);
            this.offlineCode.TabIndex = 0;
            // 
            // lblOfflineCode
            // 
            this.lblOfflineCode.AutoSize = true;
            this.lblOfflineCode.ForeColor = System.Drawing.Color.White;
            this.lblOfflineCode.Location = new System.Drawing.Point(13, 15);
            this.lblOfflineCode.Name = "lblOfflineCode";
            this.lblOfflineCode.Size = new System.Drawing.Size(65, 13);
            this.lblOfflineCode.TabIndex = 1;
            this.lblOfflineCode.Text = "Offline Code";
            // 
            // offlineButton
            // 
            this.offlineButton.Location = new System.Drawing.Point(332, 32);
            this.offlineButton.Name = "offlineButton";
            this.offlineButton.Size = new System.Drawing.Size(75, 23);
            this.offlineButton.TabIndex = 2;
            this.offlineButton.Text = "Confirm";
            this.offlineButton.UseVisualStyleBackColor = true;
            this.offlineButton.Click += new System.EventHandler(this.offlineButton_Click);
            // 
            // frmOffline
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.ClientSize = new System.Drawing.Size(419, 69);
            this.Controls.Add(this.offlineButton);
            this.Controls.Add(this.lblOfflineCode);
            this.Controls.Add(this.offlineCode);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmOffline";
            this.Text = "Offline Access Password";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox offlineCode;
        private System.Windows.Forms.Label lblOfflineCode;
        private System.Windows.Forms.Button offlineButton;
    }
}
