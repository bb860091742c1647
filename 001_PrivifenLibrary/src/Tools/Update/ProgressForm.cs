using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Privifen.Library.Communications.Xrtd;

namespace Privifen.Library.Tools.Update
{
    /// <summary>
    /// Form to attach the evt handlers, hook up the progress bar, and show the progress of the applications
    /// </summary>
    public class ProgressForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.ProgressBar progressBar;

        private System.ComponentModel.Container components = null;
        private int progressBarMaxValue;
        private int progressBarCurrentValue;
        private MethodInvoker updateProgressInvoker;
        private MethodInvoker closeApplicationInvoker;
        private UpdateProcessor updateProcessor = UpdateProcessor.Instance;

        public ProgressForm()
        {
            InitializeComponent();

            updateProcessor.ProgressChanged += updateProcessor_ProgressChanged;
            updateProgressInvoker = UpdateProgress;

            updateProcessor.UpdateCompleted += updateProcessor_UpdateCompleted;
            closeApplicationInvoker = UpdateComplete;
        }

        private void UpdateProgress()
        {
            progressBar.Maximum = progressBarMaxValue;
            progressBar.Value = progressBarCurrentValue;
        }

        private void updateProcessor_ProgressChanged(object sender, UpdateProcessorProgressChangedEventArgs e)
        {
            lock (this)
            {
                progressBarCurrentValue = e.CurrentProgress;
                progressBarMaxValue = e.TotalProgress;
            }
            
            this.BeginInvoke(updateProgressInvoker);
        }

        private void UpdateComplete()
        {
            Close();
            Dispose();
        }

        private void updateProcessor_UpdateCompleted(object sender, EventArgs e)
        {
            this.BeginInvoke(closeApplicationInvoker);
        }

        protected override void OnLoad(EventArgs e)
        {
            updateProcessor.BeginUpdate();

            base.OnLoad(e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (UpdateProcessor.Instance.IsUpdating)
                e.Cancel = true;
            
            base.OnClosing(e);
        }

        public string StatusDescription
        {
            get { return statusLabel.Text; }
            set { statusLabel.Text = value; }
        }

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
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "ProgressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Processing Updates";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
