namespace CyvaTor
{
    partial class Default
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Default));
            this.labVersion = new System.Windows.Forms.Label();
            this.labNewVersion = new System.Windows.Forms.Label();
            this.btnCheck = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // labVersion
            // 
            this.labVersion.AutoSize = true;
            this.labVersion.Location = new System.Drawing.Point(20, 20);
            this.labVersion.Name = "labVersion";
            this.labVersion.Size = new System.Drawing.Size(65, 12);
            this.labVersion.TabIndex = 0;
            this.labVersion.Text = "当前版本：-";
            // 
            // labNewVersion
            // 
            this.labNewVersion.AutoSize = true;
            this.labNewVersion.Location = new System.Drawing.Point(20, 45);
            this.labNewVersion.Name = "labNewVersion";
            this.labNewVersion.Size = new System.Drawing.Size(65, 12);
            this.labNewVersion.TabIndex = 1;
            this.labNewVersion.Text = "最新版本：-";
            // 
            // btnCheck
            // 
            this.btnCheck.Location = new System.Drawing.Point(200, 30);
            this.btnCheck.Name = "btnCheck";
            this.btnCheck.Size = new System.Drawing.Size(90, 23);
            this.btnCheck.TabIndex = 2;
            this.btnCheck.Text = "检查更新";
            this.btnCheck.UseVisualStyleBackColor = true;
            this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 3600000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Default
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(310, 80);
            this.Controls.Add(this.btnCheck);
            this.Controls.Add(this.labNewVersion);
            this.Controls.Add(this.labVersion);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Default";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "更新程序";
            this.Shown += new System.EventHandler(this.Default_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labVersion;
        private System.Windows.Forms.Label labNewVersion;
        private System.Windows.Forms.Button btnCheck;
        public System.Windows.Forms.Timer timer1;
    }
}
