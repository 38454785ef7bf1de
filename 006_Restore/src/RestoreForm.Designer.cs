namespace Restore
{
    partial class RestoreForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestoreForm));
            this.btnStart = new System.Windows.Forms.Button();
            this.lbxInstallerInfo = new System.Windows.Forms.ListBox();
            this.StateText = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(419, 180);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(83, 23);
            this.btnStart.TabIndex = 0;
            this.btnStart.Text = "开始恢复(&R)";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // lbxInstallerInfo
            // 
            this.lbxInstallerInfo.FormattingEnabled = true;
            this.lbxInstallerInfo.ItemHeight = 12;
            this.lbxInstallerInfo.Location = new System.Drawing.Point(32, 26);
            this.lbxInstallerInfo.Name = "lbxInstallerInfo";
            this.lbxInstallerInfo.Size = new System.Drawing.Size(470, 124);
            this.lbxInstallerInfo.TabIndex = 3;
            // 
            // StateText
            // 
            this.StateText.AutoSize = true;
            this.StateText.Location = new System.Drawing.Point(35, 160);
            this.StateText.Name = "StateText";
            this.StateText.Size = new System.Drawing.Size(0, 12);
            this.StateText.TabIndex = 5;
            // 
            // RestoreForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(533, 234);
            this.Controls.Add(this.StateText);
            this.Controls.Add(this.lbxInstallerInfo);
            this.Controls.Add(this.btnStart);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RestoreForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "蓝桥软件恢复工具(一般用于重装windows或移机)";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RestoreForm_FormClosed);
            this.Load += new System.EventHandler(this.RestoreForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.ListBox lbxInstallerInfo;
        private System.Windows.Forms.Label StateText;

    }
}
