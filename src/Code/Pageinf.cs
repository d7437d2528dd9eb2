using System;
using System.IO;
using System.Web;

/// <summary>
/// 当前请求的页面信息
/// </summary>
public class Pageinf
{
    /// <summary>
    /// 页面文件名（小写），如 default.aspx
    /// </summary>
    public string FileName
    {
        get { return Path.GetFileName(HttpContext.Current.Request.FilePath).ToLower(); }
    }
}
