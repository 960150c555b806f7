/*
 * Lets the user choose the jobs config XML path and stores it in the static
 * FileTransferApplicationMain.JOBS_CONFIG. The read-only text box can only be changed through the
 * file dialog. OK copies the text into JOBS_CONFIG and hides the form, and Cancel only hides it.
 * Hiding keeps the instance, so the text box keeps its last value.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using com.lorvatra.filestransfer;

namespace com.lorvatra.common.jobs.filestransfer
{
	/// <summary>
	/// Summary description for ConfigureForm.
	/// </summary>
	public class ConfigureForm : System.Windows.Forms.Form
	{
		#region Class Variables
		private System.Windows.Forms.OpenFileDialog AFTConfigFileDialog;
		private System.Windows.Forms.Label JobsConfigLabel;
		private System.Windows.Forms.Button JobsConfigButton;
		private System.Windows.Forms.TextBox JobsConfigText;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Button CancelBtn;
		private System.ComponentModel.Container components;
		#endregion

		#region The Constructor
		public ConfigureForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Read only once here, so a path browsed to and then cancelled stays in the box the
			// next time the form is shown.
			JobsConfigText.Text = FileTransferApplicationMain.JOBS_CONFIG;
		}
		#endregion
	
		#region The Destructor
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof (ConfigureForm));
			this.OKBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.AFTConfigFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.JobsConfigLabel = new System.Windows.Forms.Label();
			this.JobsConfigButton = new System.Windows.Forms.Button();
			this.JobsConfigText = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// OKBtn
			// 
			this.OKBtn.Location = new System.Drawing.Point(128, 72);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.TabIndex = 4;
			this.OKBtn.Text = "OK";
			this.OKBtn.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(232, 72);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.TabIndex = 5;
			this.CancelBtn.Text = "Cancel";
			this.CancelBtn.Click += new System.EventHandler(this.CancelButton_Click);
			// 
			// AFTConfigFileDialog
			// 
			this.AFTConfigFileDialog.DefaultExt = "xml";
			this.AFTConfigFileDialog.Filter = "AFT Configuration Files (*.xml)|*.xml";
			this.AFTConfigFileDialog.Title = "Select Configuration File";
			// 
			// JobsConfigLabel
			// 
			this.JobsConfigLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.JobsConfigLabel.Location = new System.Drawing.Point(8, 24);
			this.JobsConfigLabel.Name = "JobsConfigLabel";
			this.JobsConfigLabel.Size = new System.Drawing.Size(96, 16);
			this.JobsConfigLabel.TabIndex = 5;
			this.JobsConfigLabel.Text = "Jobs Config File";
			// 
			// JobsConfigButton
			// 
			this.JobsConfigButton.Image = ((System.Drawing.Image)(resources.GetObject("JobsConfigButton.Image")));
			this.JobsConfigButton.Location = new System.Drawing.Point(336, 24);
			this.JobsConfigButton.Name = "JobsConfigButton";
			this.JobsConfigButton.Size = new System.Drawing.Size(24, 23);
			this.JobsConfigButton.TabIndex = 3;
			this.JobsConfigButton.Click += new System.EventHandler(this.JobsConfigButton_Click);
			// 
			// JobsConfigText
			// 
			this.JobsConfigText.Location = new System.Drawing.Point(120, 24);
			this.JobsConfigText.Name = "JobsConfigText";
			this.JobsConfigText.ReadOnly = true;
			this.JobsConfigText.Size = new System.Drawing.Size(208, 20);
			this.JobsConfigText.TabIndex = 2;
			this.JobsConfigText.Text = "";
			// 
			// ConfigureForm
			// 
			this.AcceptButton = this.OKBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(432, 108);
			this.Controls.Add(this.JobsConfigLabel);
			this.Controls.Add(this.JobsConfigButton);
			this.Controls.Add(this.JobsConfigText);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OKBtn);
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigureForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Configure AFT Service";
			this.ResumeLayout(false);

		}
		#endregion

		
		private void JobsConfigButton_Click(object sender, System.EventArgs e)
		{
			// Opens the dialog at the current path, and changes the text only when the user
			// confirms.
			AFTConfigFileDialog.FileName = JobsConfigText.Text;
			if ( DialogResult.OK == AFTConfigFileDialog.ShowDialog( this ) )
			{
				JobsConfigText.Text = AFTConfigFileDialog.FileName;
			}
		}

		private void OKButton_Click(object sender, System.EventArgs e)
		{
			// Only updates the static path; a transfer application that is already running is left
			// as it is.
			FileTransferApplicationMain.JOBS_CONFIG = JobsConfigText.Text;
			this.Hide();
		}

		private void CancelButton_Click(object sender, System.EventArgs e)
		{
			this.Hide();
		}
	}
}
