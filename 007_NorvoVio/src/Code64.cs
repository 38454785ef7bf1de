/*
 * Converts text to and from Base64 through the encoding named by code_type, such as "utf-8".
 */
using System;
using System.Text;

namespace NorvoVio
{
    class Code64
    {
        public static string EncodeBase64(string code_type,string code)
        {
            string encode = "";
            // This runs outside the try, so an unknown code_type throws; with "utf-8", "AB"
            // becomes bytes 0x41 0x42 and then "QUI=".
            byte[] bytes = Encoding.GetEncoding(code_type).GetBytes(code);
            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch (Exception)
            {
                encode = code;
            }
            return encode;
        }
        

        public static string DecodeBase64(string code_type, string code)
        {
            string decode = "";
            // Malformed Base64 throws here, outside the try; the catch only returns the input
            // unchanged when the text decoding fails.
            byte[] bytes = Convert.FromBase64String(code);
            try
            {
                decode = Encoding.GetEncoding(code_type).GetString(bytes);
            }
            catch (Exception)
            {
                decode = code;
            }
            return decode;
        }
    }
}
