/*
 * Shows a dialog whose progress bar follows the update run by UpdateProcessor.Instance. The form
 * starts that update from OnLoad. The processor reports back through two events raised on its own
 * update thread. Each handler stores what it needs and posts a delegate with BeginInvoke, so the
 * controls are only touched on the form's thread. The form refuses to close while the update
 * thread is alive, and closes and disposes itself once UpdateCompleted arrives.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Privifen.Library.Tools.Update
{
	/// <summary>
	/// Progress form that displays progress as manifests are being examined and 
	/// files are downloaded.
	/// </summary>
	public class ProgressForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.ProgressBar progressBar;

		#region Member Variables
		int progressBarMaxValue;
		int progressBarCurrentValue;
		MethodInvoker updateProgressInvoker;
		MethodInvoker closeApplicationInvoker;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// This is read once when the form is constructed, so UpdateProcessor.Create must already
		/// have run or the event wiring in the constructor fails.
		/// </summary>
		UpdateProcessor updateProcessor = UpdateProcessor.Instance;
		#endregion

		#region Constructors
		public ProgressForm()
		{
			InitializeComponent();

			updateProcessor.ProgressChanged += 
				new UpdateProcessorProgressChangedHandler(updateProcessor_ProgressChanged);
			updateProgressInvoker = 
				new MethodInvoker(UpdateProgress);

			updateProcessor.UpdateCompleted +=
				new EventHandler(updateProcessor_UpdateCompleted);
			closeApplicationInvoker = 
				new MethodInvoker(UpdateComplete);
		}
		#endregion

		#region Event Handlers
		private void UpdateProgress()
		{
			// This lock pairs with the handler's lock, so Maximum and Value always come from the
			// same event. Maximum is set first because Value must stay within the bar's range.
			lock(this)
			{
				progressBar.Maximum = progressBarMaxValue;
				progressBar.Value = progressBarCurrentValue;
			}
		}

		private void updateProcessor_ProgressChanged(object sender, 
			UpdateProcessorProgressChangedEventArgs e)
		{
			lock(this)
			{
				// These values are written on the update thread and read on the UI thread. For
				// example, the second of three steps stores 2 and 3.
				progressBarCurrentValue = e.CurrentProgress;
				progressBarMaxValue = e.TotalProgress;
			}

			BeginInvoke(updateProgressInvoker);
		}

		private void UpdateComplete()
		{
			Close();
			this.Dispose();
		}

		private void updateProcessor_UpdateCompleted(object sender, EventArgs e)
		{
			BeginInvoke(closeApplicationInvoker);
		}
		#endregion

		#region Overrides
		protected override void OnLoad(EventArgs e)
		{
			// The update thread starts only here, once the window handle exists, so the
			// BeginInvoke calls in the handlers have a target.
			updateProcessor.BeginUpdate();
			base.OnLoad (e);
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		protected override void OnClosing(CancelEventArgs e)
		{
			// This stops the form from being closed while the update thread is still running.
			if(UpdateProcessor.Instance.IsUpdating)
				e.Cancel = true;
			base.OnClosing(e);
		}
		#endregion

		#region Public Properties
		public string StatusDescription
		{
			get { return statusLabel.Text; }
			set { statusLabel.Text = value; }
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label = new System.Windows.Forms.Label();
			this.statusLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// label
			// 
			this.label.Location = new System.Drawing.Point(8, 8);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(40, 24);
			this.label.TabIndex = 0;
			this.label.Text = "Status:";
			// 
			// statusLabel
			// 
			this.statusLabel.Location = new System.Drawing.Point(48, 8);
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(240, 24);
			this.statusLabel.TabIndex = 1;
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(8, 32);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(280, 16);
			this.progressBar.TabIndex = 2;
			// 
			// ProgressForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(296, 59);
			this.ControlBox = false;
			this.Controls.Add(this.statusLabel);
			this.Controls.Add(this.label);
			this.Controls.Add(this.progressBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ProgressForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Processing Updates";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
