#region Using Directives

using System;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace CalneTia
{
    /// <summary>
    /// ProgressBar Window to show updated status based on the BackgroundWorker status.
    /// </summary>
    public class ProgressBarModal : Form
    {
        #region Member Variables

        /// <summary>
        /// Current Installation State.
        /// </summary>
        private bool installing;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Progressbar for show current progress state.
        /// </summary>
        private ProgressBar pbProgress;

        /// <summary>
        /// Main Status-Text.
        /// </summary>
        private Label lbStatus;

        /// <summary>
        /// Sub Status-Text.
        /// </summary>
        private Label lbStatusSub;

        #endregion

        #region Constructors

        /// <summary>
        /// Default Windows Constructor.
        /// </summary>
        private ProgressBarModal()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Member Functions

        /// <summary>
        /// Creates the progress bar window and associate a BackgroundWorker.
        /// </summary>
        /// <param name="title">Window Title.</param>
        /// <param name="worker">Associated BackgroundWorker.</param>
        public static void CreateProgressBar(string title, BackgroundWorker worker)
        {
            ProgressBarModal progress = new ProgressBarModal();

            // Without this, ReportProgress in the worker throws.
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += new ProgressChangedEventHandler(progress.OnProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(progress.OnRunWorkerCompleted);

            // The worker itself is passed as the DoWork argument.
            worker.RunWorkerAsync(worker);

            progress.installing = true;
            progress.Text = title;
            // Blocks until a report of 100, or the end of the work, closes the form.
            progress.ShowDialog();

            worker.ProgressChanged -= progress.OnProgressChanged;
            worker.RunWorkerCompleted -= progress.OnRunWorkerCompleted;
            progress.Dispose();
        }

        /// <summary>
        /// Binding Method for Progress Status-Texts and ProgressBar.
        /// </summary>
        /// <param name="sender">Event Sender (BackgroundWorker).</param>
        /// <param name="e">Event Arguments (Current Update State).</param>
        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // A negative percentage only updates the sub status line and leaves the bar alone. A
            // UserState that is not a string clears that line.
            if (e.ProgressPercentage < 0)
            {
                this.lbStatusSub.Text = e.UserState as string;

                return;
            }

            // Values above 100 throw, because the bar keeps its default 0 to 100 range.
            this.pbProgress.Value = e.ProgressPercentage;

            string status = e.UserState as string;
            // An empty or non-string state keeps the previous main text.
            if (!string.IsNullOrEmpty(status))
            {
                this.lbStatus.Text = status;
            }

            // Reporting exactly 100 closes the window, as the end of the work does. The flag must be
            // cleared before Close, or FormClosing would cancel it.
            if (e.ProgressPercentage == 100)
            {
                this.installing = false;

                this.Close();
            }
        }

        /// <summary>
        /// Closes the window when the work ends, also when it threw or never reported 100.
        /// </summary>
        private void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.installing = false;

            this.Close();
        }

        #endregion

        #region Dispose / Designer generated code

        /// <summary>
        /// Form Close callback method (disallowes user from closing the view while installation is running).
        /// </summary>
        /// <param name="sender">Event Sender (Form).</param>
        /// <param name="e">Event Arguments.</param>
        private void ProgressBarModal_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This also cancels Close calls from code, not only the user's, while the flag is set.
            if (this.installing)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pbProgress = new ProgressBar();
            this.lbStatus = new Label();
            this.lbStatusSub = new Label();
            this.SuspendLayout();

            // objects
            this.pbProgress.Location = new System.Drawing.Point(12, 61);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(389, 24);
            this.pbProgress.Style = ProgressBarStyle.Continuous;
            this.pbProgress.TabIndex = 0;

            // lbStatus
            this.lbStatus.AutoSize = true;
            this.lbStatus.Location = new System.Drawing.Point(12, 14);
            this.lbStatus.Name = "lbStatus";
            this.lbStatus.Size = new System.Drawing.Size(0, 13);
            this.lbStatus.TabIndex = 1;

            // lbStatusSub
            this.lbStatusSub.AutoSize = true;
            this.lbStatusSub.Location = new System.Drawing.Point(12, 38);
            this.lbStatusSub.Name = "lbStatusSub";
            this.lbStatusSub.Size = new System.Drawing.Size(0, 13);
            this.lbStatusSub.TabIndex = 2;

            // ProgressBarModal
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(413, 95);
            this.Controls.Add(this.lbStatusSub);
            this.Controls.Add(this.lbStatus);
            this.Controls.Add(this.pbProgress);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressBarModal";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "ProgressBar";
            this.FormClosing += new FormClosingEventHandler(this.ProgressBarModal_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
