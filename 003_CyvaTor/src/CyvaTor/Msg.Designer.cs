namespace CyvaTor
{
    partial class Msg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labMsg = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // labMsg
            //
            this.labMsg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labMsg.Name = "labMsg";
            this.labMsg.TabIndex = 0;
            this.labMsg.Text = "正在连接服务器，请稍候……";
            this.labMsg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // Msg
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(260, 60);
            this.ControlBox = false;
            this.Controls.Add(this.labMsg);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Msg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "请稍候";
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.Msg_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Msg_FormClosing);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Label labMsg;
    }
}
