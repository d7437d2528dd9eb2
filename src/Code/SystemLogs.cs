/*
 * Writes one row to sys_logs per call; the shorter overloads fill the missing object and contents
 * with empty strings. Each row also records the current time, client IP, page file name and
 * session user ID, so a request context is required.
 */
using System;
using System.Data.SqlClient;
using System.Web;

/// <summary>
/// 系统日志
/// </summary>
public class SystemLogs
{
    public void Save(string operation)
    {
        Save(operation, "", "");
    }

    public void Save(string operation, string contents)
    {
        Save(operation, "", contents);
    }

    /// <summary>
    /// 记录一条操作：操作类型、对象、内容，以及时间、IP、页面和当前用户
    /// </summary>
    public void Save(string operation, string theobject, string contents)
    {
        SqlDatacns dc = new SqlDatacns();
        // The user ID is 0 when nobody is logged in, and an insert error propagates to the caller.
        dc.Exc("insert into [sys_logs] ([time], ip, operation, page, theuser, [object], contents) values (@time, @ip, @operation, @page, @theuser, @object, @contents)",
            new SqlParameter("@time", DateTime.Now),
            new SqlParameter("@ip", HttpContext.Current.Request.UserHostAddress ?? ""),
            new SqlParameter("@operation", operation),
            new SqlParameter("@page", new Pageinf().FileName),
            new SqlParameter("@theuser", MySession.UserID),
            new SqlParameter("@object", theobject ?? ""),
            new SqlParameter("@contents", contents ?? ""));
    }
}
