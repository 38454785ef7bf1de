/*
 * Lists the name of every network adapter returned by Networks.GetNetworks. It opens SetNetwork
 * for the selected name so the user can configure that connection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using Microsoft.Win32;
using System.Text;

namespace NetworkHelper
{
    public partial class IpTransferTool : Form
    {
        public IpTransferTool()
        {
            InitializeComponent();
        }

        /// <summary>
        /// For each adapter it takes the first IP, mask, gateway and DNS, using "" when an array is
        /// null or empty. These go into a fresh StringBuilder that the next adapter replaces, so
        /// only the name reaches the list.
        /// </summary>
        private void IpTransferTool_Load(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            List<Network> list = Networks.GetNetworks();
            foreach (Network network in list)
            {
                sb = new StringBuilder();
                string[] ip = network.Ip;
                string[] submask = network.Submask;
                string[] getway = network.Getway;
                string[] dns = network.Dns;
                string ipv = "";
                string submaskv = "";
                string getwayv = "";
                string dnsv = "";

                if (ip == null) ipv = ""; else if (ip.Length != 0) ipv = ip[0];
                if (submask == null) submaskv = ""; else if (submask.Length != 0) submaskv = submask[0];
                if (getway == null) getwayv = ""; else if (getway.Length != 0) getwayv = getway[0];
                if (dns == null) dnsv = ""; else if (dns.Length != 0) dnsv = dns[0];

                lbxNetwork.Items.Add(network.Name);
                sb.AppendLine(network.Name);
                sb.AppendLine(ipv);
                sb.AppendLine(submaskv);
                sb.AppendLine(getwayv);
                sb.AppendLine(dnsv);
            }
        }

        /// <summary>
        /// ListBox.Text is the selected item's text, so an empty or blank selection shows a prompt
        /// instead of the dialog.
        /// </summary>
        private void btnSet_Click(object sender, EventArgs e)
        {
            object sel = lbxNetwork.Text;
            if (sel != null && sel.ToString().Trim() != "")
            {
                SetNetwork frm = new SetNetwork();
                frm.NetworkName = sel.ToString();
                frm.ShowDialog();
            }
            else MessageBox.Show("请选择网络连接！");
        }

        private void btnPort_Click(object sender, EventArgs e)
        {
        }
    }
}
