/*
 * Dialog that shows a connection's current IPv4 settings and writes new static ones through netsh.
 * The caller sets NetworkName before showing it. On load the dialog looks that name up in
 * Networks.GetNetworks and pre-fills the first address, mask, gateway and DNS server. OK validates
 * all four boxes, sets the address and then the DNS, and returns DialogResult.OK only when both
 * netsh runs exit with zero.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Windows.Forms;

namespace NetworkHelper
{
    /// <summary>
    /// 为一个网络连接设置静态 IP（netsh）
    /// </summary>
    public partial class SetNetwork : Form
    {
        private string _NetworkName = "";

        public SetNetwork()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 连接名称
        /// </summary>
        public string NetworkName
        {
            get { return _NetworkName; }
            set { _NetworkName = value; }
        }

        /// <summary>
        /// 填入连接当前的 IP、掩码、网关和 DNS
        /// </summary>
        private void SetNetwork_Load(object sender, EventArgs e)
        {
            this.Text = "设置静态IP - " + NetworkName;
            foreach (Network network in Networks.GetNetworks())
            {
                // The match on the connection name is exact and case-sensitive; if no adapter
                // matches, the boxes stay empty.
                if (network.Name != NetworkName) continue;
                if (network.Ip.Length != 0) txtIp.Text = network.Ip[0];
                if (network.Submask.Length != 0) txtSubmask.Text = network.Submask[0];
                if (network.Getway.Length != 0) txtGetway.Text = network.Getway[0];
                if (network.Dns.Length != 0) txtDns.Text = network.Dns[0];
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            IPAddress address;
            foreach (TextBox box in new TextBox[] { txtIp, txtSubmask, txtGetway, txtDns })
            {
                // Any text that IPAddress.TryParse accepts passes this check. The first invalid
                // box gets focus and no netsh command runs.
                if (!IPAddress.TryParse(box.Text.Trim(), out address))
                {
                    MessageBox.Show("请输入正确的地址！");
                    box.Focus();
                    return;
                }
            }

            string result = Netsh(string.Format("interface ip set address name=\"{0}\" source=static addr={1} mask={2} gateway={3} gwmetric=1", NetworkName, txtIp.Text.Trim(), txtSubmask.Text.Trim(), txtGetway.Text.Trim()));
            if (result == null)
            {
                // DNS is set only after the address command succeeds, so a failed address change
                // leaves DNS untouched.
                result = Netsh(string.Format("interface ip set dns name=\"{0}\" source=static addr={1} register=primary", NetworkName, txtDns.Text.Trim()));
            }

            if (result == null)
            {
                MessageBox.Show("设置成功！");
                // Setting DialogResult closes a modal dialog; on failure the dialog stays open and
                // shows the netsh output.
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show("设置失败：" + result);
            }
        }

        /// <summary>
        /// 运行 netsh，成功返回 null，失败返回它的输出
        /// </summary>
        private string Netsh(string arguments)
        {
            Process p = new Process();
            p.StartInfo.FileName = "netsh.exe";
            p.StartInfo.Arguments = arguments;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();
            // Output is read to the end before WaitForExit, so a full output pipe cannot block
            // netsh. Standard error is not redirected, so a failure returns only the standard
            // output.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            int code = p.ExitCode;
            p.Close();
            return code == 0 ? null : output.Trim();
        }
    }
}
