namespace NetworkHelper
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Default));
            this.btnSetIP = new System.Windows.Forms.Button();
            this.btnMyIP = new System.Windows.Forms.Button();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.btnOpenPort = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnSetIP
            // 
            this.btnSetIP.Location = new System.Drawing.Point(539, 34);
            this.btnSetIP.Name = "btnSetIP";
            this.btnSetIP.Size = new System.Drawing.Size(101, 23);
            this.btnSetIP.TabIndex = 4;
            this.btnSetIP.Text = "设置局域网IP";
            this.btnSetIP.UseVisualStyleBackColor = true;
            this.btnSetIP.Click += new System.EventHandler(this.btnSetIP_Click);
            // 
            // btnMyIP
            // 
            this.btnMyIP.Location = new System.Drawing.Point(539, 299);
            this.btnMyIP.Name = "btnMyIP";
            this.btnMyIP.Size = new System.Drawing.Size(101, 23);
            this.btnMyIP.TabIndex = 8;
            this.btnMyIP.Text = "重新扫描(&R)";
            this.btnMyIP.UseVisualStyleBackColor = true;
            this.btnMyIP.Click += new System.EventHandler(this.btnMyIP_Click);
            // 
            // webBrowser1
            // 
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScrollBarsEnabled = false;
            this.webBrowser1.Size = new System.Drawing.Size(523, 334);
            this.webBrowser1.TabIndex = 9;
            this.webBrowser1.Url = new System.Uri("", System.UriKind.Relative);
            // 
            // btnOpenPort
            // 
            this.btnOpenPort.Location = new System.Drawing.Point(540, 63);
            this.btnOpenPort.Name = "btnOpenPort";
            this.btnOpenPort.Size = new System.Drawing.Size(101, 23);
            this.btnOpenPort.TabIndex = 6;
            this.btnOpenPort.Text = "打开局域网端口";
            this.btnOpenPort.UseVisualStyleBackColor = true;
            this.btnOpenPort.Visible = false;
            this.btnOpenPort.Click += new System.EventHandler(this.btnOpenPort_Click);
            // 
            // Default
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(654, 334);
            this.Controls.Add(this.webBrowser1);
            this.Controls.Add(this.btnMyIP);
            this.Controls.Add(this.btnOpenPort);
            this.Controls.Add(this.btnSetIP);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Default";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "远帆软件网络诊断工具";
            this.Load += new System.EventHandler(this.Default_Load);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Button btnSetIP;
        private System.Windows.Forms.Button btnMyIP;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.Button btnOpenPort;




    }
}
