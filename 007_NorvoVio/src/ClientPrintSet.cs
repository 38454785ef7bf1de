/*
 * Loads the print settings for one document type from a Print.config XML file in the install
 * folder, which is found through the current user's registry. The constructor gets the folder from
 * GetInstallerPath, builds an empty three-table schema with GetDataSet, and fills that schema from
 * the file when the file exists. It then copies the matching Print row into the properties. A
 * document type with no row leaves the integer properties at 0 and the string properties null.
 */
using System;
using System.Data;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;

namespace NorvoVio
{
    /// <summary>
    /// 目前打印模式情形
    /// </summary>
    public class ClientPrintSet
    {
        private int _DocTypeID;
        private int _PrintModeID;
        private string _DocTypeName;
        private string _PrinterName;
        private int _LeftValue = 0;
        private int _TopValue = 0;

        public ClientPrintSet(int doctype)
        {
            // The folder value is joined directly to the file name, so it must end with a path
            // separator.
            string Root = GetInstallerPath();
            string FileName = Root + "Print.config";
            DataSet ds = GetDataSet();

            if (File.Exists(FileName))
            {
                // IgnoreSchema keeps the tables and column types built by GetDataSet, and XML data
                // that does not fit them is not loaded.
                ds.ReadXml(FileName, XmlReadMode.IgnoreSchema);
            }

            // The first value of the Printer table is the default printer; if the file is missing
            // or has no Printer row, Rows[0] throws.
            string DefaultPrinterName = ds.Tables["Printer"].Rows[0][0].ToString();
            DataTable dt = ds.Tables["Print"];

            // If DocTypeID repeats, only the first matching row is used.
            DataRow[] drs = dt.Select("DocTypeID = " + doctype); 
            if (drs.Length > 0)
            {
                DocTypeID = Convert.ToInt16(drs[0]["DocTypeID"]);
                DocTypeName = drs[0]["DocTypeName"].ToString();

                // A printer equal to the default is stored as an empty string, so an empty name
                // means the default printer.
                PrinterName = drs[0]["PrinterName"].ToString() == DefaultPrinterName ? "" : drs[0]["PrinterName"].ToString();
                // Convert.ToInt16 throws OverflowException for values outside -32768 to 32767,
                // before the result is widened to int.
                PrintModeID = Convert.ToInt16(drs[0]["PrintModeID"]);
                // A missing offset (DBNull) becomes 0 instead of throwing.
                LeftValue = Convert.IsDBNull(drs[0]["LeftValue"]) ? 0 : Convert.ToInt16(drs[0]["LeftValue"]);
                TopValue = Convert.IsDBNull(drs[0]["TopValue"]) ? 0 : Convert.ToInt16(drs[0]["TopValue"]);
            }
        }

        /// <summary>
        /// 打印機名稱
        /// </summary>
        public string PrinterName
        {
            get { return _PrinterName; }
            set { _PrinterName = value; }
        }

        public int DocTypeID
        {
            get { return _DocTypeID; }
            set { _DocTypeID = value; }
        }

        public string DocTypeName
        {
            get { return _DocTypeName; }
            set { _DocTypeName = value; }
        }

        public int PrintModeID
        {
            get { return _PrintModeID; }
            set { _PrintModeID = value; }
        }

        public int LeftValue
        {
            get { return _LeftValue; }
            set { _LeftValue = value; }
        }

        public int TopValue
        {
            get { return _TopValue; }
            set { _TopValue = value; }
        }

        /// <summary>
        /// 建立一個DataSet的物件
        /// </summary>
        private DataSet GetDataSet()
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable("Print");
            dt.Columns.Add("DocTypeID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("DocTypeName", System.Type.GetType("System.String"));
            dt.Columns.Add("PrinterName", System.Type.GetType("System.String"));
            dt.Columns.Add("PrintModeID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("LeftValue", System.Type.GetType("System.Int32"));
            dt.Columns.Add("TopValue", System.Type.GetType("System.Int32"));
            ds.Tables.Add(dt);

            dt = new DataTable("PrintMode");
            dt.Columns.Add("PrintModeID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("PrintModeName", System.Type.GetType("System.String"));
            ds.Tables.Add(dt);

            dt = new DataTable("Printer");
            dt.Columns.Add("PrinterName", System.Type.GetType("System.String"));
            ds.Tables.Add(dt);

            return ds;
        }

        /// <summary>
        /// Read Cytania Client Path
        /// </summary>
        /// <returns></returns>
        private string GetInstallerPath()
        {
            // The literal holds two backslashes between Software and the name; if that key is
            // absent, the single-backslash key below is tried.
            string key = "Software\\\\NorvoVio5.0";
            RegistryKey UsersLM = Registry.CurrentUser;

            RegistryKey UninstallKeyValue = UsersLM.OpenSubKey(key);
            //避開Software\之間Dont Have \\的Key值取出錯誤。
            if (UninstallKeyValue == null)
            {
                UninstallKeyValue = UsersLM.OpenSubKey("Software\\CytaniaClient5.0");
            }
            // If neither key exists, or InstallerPath is not set, this line throws
            // NullReferenceException.
            string setupFile = UninstallKeyValue.GetValue("InstallerPath").ToString();
            UninstallKeyValue.Close();
            UsersLM.Close();
            return setupFile;
        }

    }
}
