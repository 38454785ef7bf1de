/*
 * A window for editing and viewing report XML. A file is read into a text box and can be saved
 * back to the same path. The 查看 button passes the text to the embedded Print control, which
 * previews the pages as bitmaps and prints them. The opened file name is the only state shared
 * between the open and save handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace NorvoVio
{
    public class PrintWindow:System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox tbxBody;
        private System.Windows.Forms.Button btnShow;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnPreview;
        private Print print1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Button button1;
        private string fileName = "";
        private System.ComponentModel.IContainer components = null;

        public PrintWindow() {
            InitializeComponent();
            // Limits the open dialog to .xsl files and replaces the designer's placeholder file
            // name.
            this.openFileDialog1.DefaultExt = "xsl";
            this.openFileDialog1.FileName = "";
            this.openFileDialog1.Filter = "报表文件(*.xsl)|*.xsl";
            this.openFileDialog1.FilterIndex = 0;
        }

        private void btnShow_Click(object sender, EventArgs e)
        {
            if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // Remembered for btnSave_Click.
                fileName = openFileDialog1.FileName;
                System.IO.StreamReader sr = new System.IO.StreamReader(fileName);
                tbxBody.Text = sr.ReadToEnd();
                sr.Close();
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Does nothing until a file has been opened; otherwise it overwrites that file with
            // the text box content.
            if (fileName != "")
            {
                System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName, false);
                sw.Write(tbxBody.Text);
                sw.Close();
            }
        }

        /// <summary>
        /// 查看：载入文本框中的报表，逐页显示GetPage画出的页面；“打印”以ExecPrint打印到客户端设置的打印机；载入出错（LoadXML已提示）时不显示，窗口留着改正文本
        /// </summary>
        private void btnPreview_Click(object sender, EventArgs e)
        {
            print1.LoadXML(tbxBody.Text);
            if (!print1.Loaded) return;
            Form preview = new Form();
            preview.Text = "查看（共" + print1.PageCount() + "页）";
            preview.ClientSize = new System.Drawing.Size(900, 640);
            preview.AutoScroll = true;
            Button btnPrint = new Button();
            btnPrint.Text = "打印";
            btnPrint.Location = new System.Drawing.Point(10, 10);
            btnPrint.Click += delegate
            {
                // ExecPrint reloads through LoadDoc, which reads the LoadXml property, so the
                // current text is copied there first; Coding is false, so the text is used as is.
                print1.LoadXml = tbxBody.Text;
                print1.ExecPrint(0);
            };
            preview.Controls.Add(btnPrint);
            int x = 10;
            // Pages sit side by side below the button, 10 pixels apart: a first page 800 pixels
            // wide at x = 10 puts the second at x = 820.
            for (int i = 0; i < print1.PageCount(); i++)
            {
                PictureBox page = new PictureBox();
                page.Image = print1.GetPage(i);
                page.SizeMode = PictureBoxSizeMode.AutoSize;
                page.BorderStyle = BorderStyle.FixedSingle;
                page.Location = new System.Drawing.Point(x, 45);
                preview.Controls.Add(page);
                x += page.Image.Width + 10;
            }
            // Modal, with this window as owner.
            preview.ShowDialog(this);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            
            StringBuilder s = new StringBuilder();
            // Appends one line per code point in the loop's range: the number followed by its
            // character.
            for (int i = 65281; i < 65375; i++)
            {
                char c = (char)i;
                tbxBody.Text += i +":" + c.ToString()+ "\r\n";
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
            this.tbxBody = new System.Windows.Forms.TextBox();
            this.btnShow = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnPreview = new System.Windows.Forms.Button();
            this.print1 = new NorvoVio.Print();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tbxBody
            // 
            this.tbxBody.Location = new System.Drawing.Point(22, 44);
            this.tbxBody.Multiline = true;
            this.tbxBody.Name = "tbxBody";
            this.tbxBody.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbxBody.Size = new System.Drawing.Size(691, 359);
            this.tbxBody.TabIndex = 0;
            // 
            // btnShow
            // 
            this.btnShow.Location = new System.Drawing.Point(22, 12);
            this.btnShow.Name = "btnShow";
            this.btnShow.Size = new System.Drawing.Size(75, 23);
            this.btnShow.TabIndex = 1;
            this.btnShow.Text = "浏览...";
            this.btnShow.UseVisualStyleBackColor = true;
            this.btnShow.Click += new System.EventHandler(this.btnShow_Click);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(103, 12);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnPreview
            // 
            this.btnPreview.Location = new System.Drawing.Point(537, 428);
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.Size = new System.Drawing.Size(75, 23);
            this.btnPreview.TabIndex = 3;
            this.btnPreview.Text = "查看";
            this.btnPreview.UseVisualStyleBackColor = true;
            this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
            // 
            // print1
            // 
            this.print1.BaseAddress = null;
            this.print1.Coding = false;
            this.print1.DocType = 0;
            this.print1.Encoding = "utf-8";
            this.print1.LoadXml = "";
            this.print1.LoadXmlUrl = "";
            this.print1.Location = new System.Drawing.Point(22, 409);
            this.print1.Name = "print1";
            this.print1.Size = new System.Drawing.Size(228, 43);
            this.print1.TabIndex = 4;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(205, 427);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 5;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // PrintWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(740, 497);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.print1);
            this.Controls.Add(this.btnPreview);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnShow);
            this.Controls.Add(this.tbxBody);
            this.Name = "PrintWindow";
            this.Text = "Form1";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
