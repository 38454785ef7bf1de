namespace Restore {
    partial class RestoreDB {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.TextBox tbxAttachPath;
        private System.Windows.Forms.Button btnAppend;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.TextBox tbxBakPath;
        private System.Windows.Forms.Button btnBak;
        private System.Windows.Forms.OpenFileDialog openFileDialog2;
        private System.Windows.Forms.Button btnEXE;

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
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.tbxAttachPath = new System.Windows.Forms.TextBox();
            this.btnAppend = new System.Windows.Forms.Button();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.tbxBakPath = new System.Windows.Forms.TextBox();
            this.btnBak = new System.Windows.Forms.Button();
            this.openFileDialog2 = new System.Windows.Forms.OpenFileDialog();
            this.btnEXE = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "数据库文件|*.mdf";
            // 
            // tbxAttachPath
            // 
            this.tbxAttachPath.Location = new System.Drawing.Point(74, 63);
            this.tbxAttachPath.Name = "tbxAttachPath";
            this.tbxAttachPath.Size = new System.Drawing.Size(175, 21);
            this.tbxAttachPath.TabIndex = 0;
            // 
            // btnAppend
            // 
            this.btnAppend.Location = new System.Drawing.Point(255, 63);
            this.btnAppend.Name = "btnAppend";
            this.btnAppend.Size = new System.Drawing.Size(82, 23);
            this.btnAppend.TabIndex = 1;
            this.btnAppend.Text = "浏览";
            this.btnAppend.UseVisualStyleBackColor = true;
            this.btnAppend.Click += new System.EventHandler(this.btnAppend_Click);
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new System.Drawing.Point(32, 26);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(173, 16);
            this.radioButton1.TabIndex = 2;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "通过mdf文件进行附加数据库";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(32, 118);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(137, 16);
            this.radioButton2.TabIndex = 3;
            this.radioButton2.Text = "通过bak备份文件还原";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
            // 
            // tbxBakPath
            // 
            this.tbxBakPath.Enabled = false;
            this.tbxBakPath.Location = new System.Drawing.Point(74, 151);
            this.tbxBakPath.Name = "tbxBakPath";
            this.tbxBakPath.Size = new System.Drawing.Size(175, 21);
            this.tbxBakPath.TabIndex = 4;
            // 
            // btnBak
            // 
            this.btnBak.Enabled = false;
            this.btnBak.Location = new System.Drawing.Point(255, 149);
            this.btnBak.Name = "btnBak";
            this.btnBak.Size = new System.Drawing.Size(82, 23);
            this.btnBak.TabIndex = 5;
            this.btnBak.Text = "浏览";
            this.btnBak.UseVisualStyleBackColor = true;
            this.btnBak.Click += new System.EventHandler(this.btnBak_Click);
            // 
            // openFileDialog2
            // 
            this.openFileDialog2.Filter = "备份文件|*.bak|所有文件|*.*";
            // 
            // btnEXE
            // 
            this.btnEXE.Location = new System.Drawing.Point(255, 205);
            this.btnEXE.Name = "btnEXE";
            this.btnEXE.Size = new System.Drawing.Size(82, 23);
            this.btnEXE.TabIndex = 7;
            this.btnEXE.Text = "开始执行(&E)";
            this.btnEXE.UseVisualStyleBackColor = true;
            this.btnEXE.Click += new System.EventHandler(this.btnEXE_Click);
            // 
            // RestoreDB
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(369, 263);
            this.Controls.Add(this.btnEXE);
            this.Controls.Add(this.btnBak);
            this.Controls.Add(this.tbxBakPath);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.btnAppend);
            this.Controls.Add(this.tbxAttachPath);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RestoreDB";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "恢复数据库";
            this.Load += new System.EventHandler(this.RestoreDB_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
