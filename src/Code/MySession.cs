/*
 * Wraps the ASP.NET session of the current request in typed accessors; Get turns a missing session
 * or key into an empty string. Login copies a Userinf into the session and issues a fresh access
 * key. Pages put that key in their links, and CheckKey compares the query string against it. The
 * session also holds a login error counter, the last selected object together with its page, and a
 * form token.
 */
using System;
using System.Web;
using System.Web.SessionState;

/// <summary>
/// 会话信息：登录用户、访问码、出错次数等
/// </summary>
public class MySession
{
    private static HttpSessionState S
    {
        get { return HttpContext.Current.Session; }
    }

    private static string Get(string name)
    {
        return S == null || S[name] == null ? "" : S[name].ToString();
    }

    /// <summary>
    /// 访问码：登录时生成，页面链接以 ?key= 传递
    /// </summary>
    public static string Key
    {
        get { return Get("key"); }
    }

    public static void SetKey()
    {
        // The key is the first 16 hex characters of a new GUID.
        S["key"] = Guid.NewGuid().ToString("N").Substring(0, 16);
    }

    /// <summary>
    /// 检查请求中的访问码与会话中的是否一致，不一致时记录
    /// </summary>
    public static bool CheckKey()
    {
        string key = HttpContext.Current.Request.QueryString["key"];
        // An empty session key never matches, so the check fails before login. Each failure is
        // logged together with the key that was sent.
        if (Key != "" && key == Key)
            return true;
        SystemLogs log = new SystemLogs();
        log.Save("Key", "访问码错误 " + key);
        return false;
    }

    public static int UserID
    {
        // 0 means there is no user in the session.
        get { return S == null || S["userid"] == null ? 0 : (int)S["userid"]; }
    }

    public static string UserName
    {
        get { return Get("username"); }
    }

    public static string UserDW
    {
        get { return Get("userdw"); }
    }

    public static string UserRoles
    {
        get { return Get("roles"); }
    }

    public static bool IsSir
    {
        get { return Get("userkind") == "sir"; }
    }

    /// <summary>
    /// 校级单位（代码 00）用户，可查看所有院系
    /// </summary>
    public static bool IsXjdw
    {
        get { return UserDW == "00"; }
    }

    /// <summary>
    /// 登录时的用户信息校验结果，为空表示信息完整
    /// </summary>
    public static string InfErr
    {
        get { return Get("inferr"); }
    }

    public static void Login(Userinf user, string inferr)
    {
        S["userid"] = user.userid;
        S["username"] = user.username;
        S["userdw"] = user.yx;
        S["roles"] = user.roles;
        S["userkind"] = user.userkind;
        S["rolename"] = user.GetRoleName();
        S["xm"] = user.xm;
        S["inferr"] = inferr;
        // A new key is issued on every login, so links that carry an earlier key stop passing
        // CheckKey.
        SetKey();
    }

    public static string UserRoleName()
    {
        return Get("rolename");
    }

    public static string UserXm()
    {
        return Get("xm");
    }

    /// <summary>
    /// 选定对象所在的页面
    /// </summary>
    public static string objs
    {
        get { return Get("objs"); }
    }

    /// <summary>
    /// 在列表中选定的对象（用户编号）
    /// </summary>
    public static string objsel
    {
        get { return Get("objsel"); }
        // Setting the selection also records the current page file name in objs, which ties the
        // selection to the page that made it.
        set { S["objsel"] = value; S["objs"] = new Pageinf().FileName; }
    }

    public static int ErrTimes
    {
        get { return S["errtimes"] == null ? 0 : (int)S["errtimes"]; }
    }

    public static void ErrAdd()
    {
        // Increments the counter, starting from 0 when it is unset.
        S["errtimes"] = ErrTimes + 1;
    }

    public static void ErrClear()
    {
        S["errtimes"] = 0;
    }

    /// <summary>
    /// 生成表单令牌，防止重复提交
    /// </summary>
    public static string SetFormToken()
    {
        // Each call replaces the stored token, so only the most recently rendered form passes
        // CheckFormToken.
        S["formtoken"] = Guid.NewGuid().ToString("N");
        return Get("formtoken");
    }

    public static bool CheckFormToken(string token)
    {
        // An empty token is refused. Without this, a session with no stored token would match,
        // because Get returns an empty string.
        return token != "" && token == Get("formtoken");
    }

    public static void Abandon()
    {
        // Clear removes the values at once; Abandon alone ends the session only after the current
        // request.
        S.Clear();
        S.Abandon();
    }
}
