/*
 * Helpers that page code uses for script alerts and e-mail format checks.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;

/// <summary>
/// 常用函数
/// </summary>
public class MyFuncs
{
    /// <summary>
    /// 弹出提示框的脚本
    /// </summary>
    public string Alert(string msg)
    {
        // JavaScriptStringEncode doubles backslashes, which would turn a typed backslash-n (as
        // CheckInf uses to join its lines) into a doubled backslash. The Replace restores the
        // single backslash so the alert shows a line break.
        return "<script type=\"text/javascript\">alert('" + HttpUtility.JavaScriptStringEncode(msg).Replace("\\\\n", "\\n") + "');</script>";
    }

    public bool StrIsEmail(string str)
    {
        return !string.IsNullOrEmpty(str) && Regex.IsMatch(str, @"^[\w.+-]+@[\w-]+(\.[\w-]+)+$");
    }
}
