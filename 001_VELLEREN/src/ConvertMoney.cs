/*
 * Turns a decimal amount given as a string into the uppercase Chinese form used on RMB documents.
 * ConvertSum handles the sign and the size limit, splits at the decimal point, and hands the
 * integer part to ConvertData and the fraction to ConvertXiaoShu. ConvertData cuts the integer
 * into groups of up to four digits from the right and spells each group through ConvertDigit and
 * the Convert2/3/4Digit helpers, which map single digits with ConvertChinese. It then joins the
 * groups with 万 and 亿. Each stage first writes every zero out and then collapses or drops zeros
 * with string replacements, so later steps rely on the exact text earlier ones produce.
 */
using System;

namespace VELLEREN
{
    /// <summary>
    /// 将阿拉伯数字转换成中文大写
    /// </summary>
    public class ConvertMoney
    {
        public ConvertMoney() { }



        /// <summary>
        /// 转换成人民币大小金额
        /// </summary>
        /// <param name="str">金额</param>
        /// <returns>返回大写形式</returns>
        public string ConvertSum(string str)
        {
            string res = "";
            // A negative value is made positive and remembered as the 负 prefix. Zero takes neither
            // branch, so "0" comes out as 零元整.
            if (!(IsPositveDecimal(str)) && decimal.Parse(str) != 0)
            {
                // str is replaced by the text of the absolute value, so the split below never sees
                // a minus sign.
                str = GetDecimal(str).ToString();
                res = "负";
            }

            // The ceiling keeps the integer part at twelve digits or fewer, which is the most
            // ConvertData can group into 亿, 万 and units.
            if (decimal.Parse(str) > 999999999999.99m)
                return "数字太大，无法换算，请输入一万亿元以下的金额";
            else
            {
                string[] str1 = null;
                // Splitting at '.' gives the integer digits and, when present, the fraction
                // digits: 12345.6 yields "12345" and "6".
                str1 = str.Split(new Char[] { '.' });
                if (str1.Length == 1)
                    return res + ConvertData(str1[0]) + "元整";
                else
                {
                    string returnValue = res + ConvertData(str1[0]) + "元";
                    // Padding with "00" lets a one-digit fraction be tested as two digits. "0"
                    // becomes "000" and reads "00", so 5.0 and 5.001 both end in 整, while 5.05
                    // goes to ConvertXiaoShu.
                    if ((str1[1] + "00").Substring(0, 2) == "00")
                    {
                        returnValue += "整";
                    }
                    else
                    {
                        // Worked example: for 12345.6, ConvertData gives 壹万贰仟叁佰肆拾伍, then 元 is
                        // added, then 陆角.
                        returnValue += ConvertXiaoShu(str1[1]);
                    }
                    return returnValue;
                }
            }

        }

        /// <summary>
        /// 取得绝对值
        /// </summary>
        /// <param name="str">传入参数</param>
        /// <returns></returns>
        public decimal GetDecimal(string str)
        {
            decimal read = decimal.Parse(str);
            if (read > 0)
                return read;
            else
                return Math.Abs(read);
        }

        /// <summary>
        /// 判断是否大于0
        /// </summary>
        /// <param name="str">传入参数</param>
        /// <returns></returns>
        public bool IsPositveDecimal(string str)
        {
            decimal result;
            try
            {
                result = decimal.Parse(str);
            }
            catch (Exception)
            {
                return false;
            }
            if (result > 0)
                return true;
            else
                return false;
        }

        // 将数字片段进行分割
        public string ConvertData(string str)
        {
            string str1 = "";
            string inChina = "";
            int strLenth = str.Length;
            // Lengths up to four are spelled directly. Longer inputs are cut into four-digit
            // groups from the right, each spelled by ConvertDigit, and joined with 万 and 亿. A
            // length over twelve matches no branch and returns an empty string.
            if (strLenth <= 4)
                inChina = ConvertDigit(str);
            else if (strLenth <= 8)
            {
                str1 = str.Substring(strLenth - 4, 4);
                inChina = ConvertDigit(str1);
                str1 = str.Substring(0, strLenth - 4);
                inChina = ConvertDigit(str1) + "万" + inChina;
                // An all-zero upper group spells as 零, which would leave 零万, so the unit is kept
                // without the zero. Zeros that meet at the join are merged into one.
                inChina = inChina.Replace("零万", "万");
                inChina = inChina.Replace("零零", "零");
            }
            else if (strLenth <= 12)
            {
                str1 = str.Substring(strLenth - 4, 4);
                inChina = ConvertDigit(str1);
                str1 = str.Substring(strLenth - 8, 4);
                inChina = ConvertDigit(str1) + "万" + inChina;
                str1 = str.Substring(0, strLenth - 8);
                inChina = ConvertDigit(str1) + "亿" + inChina;
                inChina = inChina.Replace("零亿", "亿");
                // When the middle group is all zeros the text reads 亿零万…, and 万 is dropped so a
                // single 零 bridges to the lower digits. Trace for 100000000: the groups 壹, 零, 零
                // join to 壹亿零万零, become 壹亿零零, then 壹亿零, and the switch below trims this to 壹亿.
                inChina = inChina.Replace("亿零万", "亿零");
                inChina = inChina.Replace("零万", "万");
                // Replace does not rescan its own output, so a run of three zeros is only
                // shortened to two by one pass; the second pass finishes the merge.
                inChina = inChina.Replace("零零", "零");
                inChina = inChina.Replace("零零", "零");
            }
            strLenth = inChina.Length;
            // A trailing 零 after a unit character means all lower digits were zero, so it is cut:
            // 1000 spells as 壹仟零 and returns 壹仟.
            if (strLenth >= 2)
            {
                string lastTwo = inChina.Substring(strLenth - 2, 2);
                switch (lastTwo)
                {
                    case "佰零":
                        inChina = inChina.Substring(0, strLenth - 2) + "佰";
                        break;
                    case "仟零":
                        inChina = inChina.Substring(0, strLenth - 2) + "仟";
                        break;
                    case "万零":
                        inChina = inChina.Substring(0, strLenth - 2) + "万";
                        break;
                    case "亿零":
                        inChina = inChina.Substring(0, strLenth - 2) + "亿";
                        break;

                }
            }
            return inChina;

        }
        //小数部分转换
        public string ConvertXiaoShu(string str)
        {

            int strLenth = str.Length;
            // Only the first two fraction digits are read, as 角 and 分. Later digits are not used,
            // and nothing is rounded.
            if (strLenth == 1)
            {
                string str1 = ConvertChinese(str) + "角";
                return str1;
            }
            else
            {
                string str1 = str.Substring(0, 1);
                string inChinese = ConvertChinese(str1) + "角";
                str1 = str.Substring(1, 1);
                inChinese = inChinese + ConvertChinese(str1) + "分";
                // Zero units are removed: "05" gives 零角伍分 and then 伍分, while "50" gives 伍角零分 and
                // then 伍角.
                inChinese = inChinese.Replace("零分", "");
                inChinese = inChinese.Replace("零角", "");
                return inChinese;
            }


        }

        public string ConvertDigit(string str)
        {
            int strLenth = str.Length;
            string inChinses = "";
            // Only lengths one to four are handled; any other length leaves the result empty.
            switch (strLenth)
            {
                case 1:
                    inChinses = ConvertChinese(str);
                    break;
                case 2:
                    inChinses = Convert2Digit(str);
                    break;
                case 3:
                    inChinses = Convert3Digit(str);
                    break;
                case 4:
                    inChinses = Convert4Digit(str);
                    break;
            }
            // A round tens value leaves 拾零, and the zero is removed here, so "10" gives 壹拾.
            inChinses = inChinses.Replace("拾零", "拾");
            strLenth = inChinses.Length;
            return inChinses;
        }

        // 四位数据处理
        // 区分每一位，进行金额转换
        public string Convert4Digit(string str)
        {
            string str1 = str.Substring(0, 1);
            string str2 = str.Substring(1, 1);
            string str3 = str.Substring(2, 1);
            string str4 = str.Substring(3, 1);
            string inChinese = "";
            // Every position is written with its unit, so 1005 gives 壹仟零佰零拾伍. The zeros then lose
            // their units and runs of zeros are merged, giving 壹仟零伍. A group with leading zeros
            // such as 0005 becomes 零伍, which supplies the 零 in 壹万零伍.
            inChinese = inChinese + ConvertChinese(str1) + "仟";
            inChinese = inChinese + ConvertChinese(str2) + "佰";
            inChinese = inChinese + ConvertChinese(str3) + "拾";
            inChinese = inChinese + ConvertChinese(str4);
            inChinese = inChinese.Replace("零仟", "零");
            inChinese = inChinese.Replace("零佰", "零");
            inChinese = inChinese.Replace("零拾", "零");
            // Three passes are needed because up to five zeros can stand in a row, and each
            // Replace merges only separate pairs.
            inChinese = inChinese.Replace("零零", "零");
            inChinese = inChinese.Replace("零零", "零");
            inChinese = inChinese.Replace("零零", "零");
            return inChinese;


        }

        // 三位数据
        public string Convert3Digit(string str)
        {
            string str1 = str.Substring(0, 1);
            string str2 = str.Substring(1, 1);
            string str3 = str.Substring(2, 1);
            string inChinese = "";
            inChinese = inChinese + ConvertChinese(str1) + "佰";
            inChinese = inChinese + ConvertChinese(str2) + "拾";
            inChinese = inChinese + ConvertChinese(str3);
            // Works the same way as Convert4Digit for three positions: 105 gives 壹佰零拾伍 and then
            // 壹佰零伍.
            inChinese = inChinese.Replace("零佰", "零");
            inChinese = inChinese.Replace("零拾", "零");
            inChinese = inChinese.Replace("零零", "零");
            inChinese = inChinese.Replace("零零", "零");
            return inChinese;
        }

        // 二位数据
        public string Convert2Digit(string str)
        {
            string str1 = str.Substring(0, 1);
            string str2 = str.Substring(1, 1);
            string inChinese = "";
            inChinese = inChinese + ConvertChinese(str1) + "拾";
            inChinese = inChinese + ConvertChinese(str2);
            // A zero tens digit keeps only 零, so 05 gives 零伍. A zero units digit leaves 拾零, which
            // ConvertDigit removes.
            inChinese = inChinese.Replace("零拾", "零");
            inChinese = inChinese.Replace("零零", "零");
            return inChinese;
        }

        /// <summary>
        /// 将阿拉伯数字转成中文
        /// </summary>
        /// <param name="str">单个阿拉伯数字</param>
        /// <returns>单个中文</returns>
        public string ConvertChinese(string str)
        {
            string inChinese = "";
            // Maps one digit character to its uppercase numeral. Any other string, including input
            // longer than one character, returns an empty string.
            switch (str)
            {
                case "0":
                    inChinese = "零";
                    break;

                case "1":
                    inChinese = "壹";
                    break;

                case "2":
                    inChinese = "贰";
                    break;

                case "3":
                    inChinese = "叁";
                    break;
                case "4":
                    inChinese = "肆";
                    break;
                case "5":
                    inChinese = "伍";
                    break;
                case "6":
                    inChinese = "陆";
                    break;
                case "7":
                    inChinese = "柒";
                    break;
                case "8":
                    inChinese = "捌";
                    break;
                case "9":
                    inChinese = "玖";
                    break;

            }
            return inChinese;
        }
    }
}
