/*
 * Reads the running assembly's file version and turns its four parts into one decimal, keeping the
 * first part as the whole number.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Globalization;

namespace Restore
{
public class VersionInfo
{
    public static IFormatProvider iFormatProvider = CultureInfo.CreateSpecificCulture("zh-CN");
    public static decimal MyVersion
    {
        get
        {
            string ss = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            string[] sl = ss.Split('.');
            return Convert.ToDecimal(sl[0] + "." + sl[1] + sl[2] + sl[3],VersionInfo.iFormatProvider);
        }
    }
}
}
