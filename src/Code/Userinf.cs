/*
 * Loads, authenticates, updates and deletes user accounts in sys_users, taking the unit name from
 * code_dw_yx. Load fills every field from the first row that matches a where fragment. CheckAuth
 * uses Load by user name; on success it builds a Userinf_Com to check profile completeness, then
 * MySession.Login stores the account in the session. The password field holds the stored MD5 hex
 * digest, not the plain text.
 */
using System;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// 用户账号信息
/// </summary>
public class Userinf
{
    public int userid;
    public string username = "";
    /// <summary>
    /// Update writes this value unchanged, so set it through MD5Encrypt, or CheckAuth will stop
    /// matching.
    /// </summary>
    public string password = "";
    public string email = "";
    public string userkind = "";
    public string roles = "";
    public string yx = "";
    public string subyx = "";
    public string yxmc = "";
    public string xm = "";
    protected SqlDatacns dc = new SqlDatacns();

    /// <summary>
    /// 按条件读取账号，成功返回 true
    /// </summary>
    protected bool Load(string where, SqlParameter p)
    {
        // The where fragment is pasted into the SQL; the callers here pass fixed text with one
        // named parameter. The left join leaves yxmc empty when the unit code has no name.
        object[] o = dc.DBtopline("select u.id, u.username, u.password, u.email, u.userkind, u.roles, u.yx, u.subyx, y.name, u.xm from [sys_users] u left join [code_dw_yx] y on y.code=u.yx where " + where, p);
        if (o.Length == 0)
            return false;
        userid = (int)o[0];
        username = o[1].ToString();
        password = o[2].ToString();
        email = o[3].ToString();
        userkind = o[4].ToString();
        roles = o[5].ToString();
        yx = o[6].ToString();
        subyx = o[7].ToString();
        yxmc = o[8].ToString();
        xm = o[9].ToString();
        return true;
    }

    public bool GetinfByID(int id)
    {
        return Load("u.id=@id", new SqlParameter("@id", id));
    }

    public bool GetinfBySession()
    {
        return GetinfByID(MySession.UserID);
    }

    public string GetRoleName()
    {
        object o = dc.Scl("select name from [code_role] where code=@code", new SqlParameter("@code", roles));
        // When no role name matches, Scl returns null and the raw role code is shown instead.
        return o == null ? roles : o.ToString();
    }

    public string MD5Encrypt(string str)
    {
        return new StrCoding().get_MD5Str(str);
    }

    /// <summary>
    /// 验证账号密码，成功则写入会话并记录登录
    /// </summary>
    public bool CheckAuth(string name, string psw, ref string reason)
    {
        if (name == "" || psw == "")
        {
            reason = "请输入账号和密码";
            return false;
        }
        if (!Load("u.username=@name", new SqlParameter("@name", name)))
        {
            reason = "账号不存在";
            return false;
        }
        // The input is hashed and compared with the stored digest. A wrong password is logged with
        // the user id and name.
        if (MD5Encrypt(psw) != password)
        {
            reason = "密码错误";
            new SystemLogs().Save("Err", userid.ToString(), "[login]" + name + " 密码错误");
            return false;
        }
        // The active flag is checked only after the password, so a disabled account is reported
        // only to someone who knows its password.
        if (!(bool)dc.Scl("select active from [sys_users] where id=@id", new SqlParameter("@id", userid)))
        {
            reason = "账号已停用，请联系管理员";
            return false;
        }
        // Profile completeness is computed at login and stored as InfErr; an empty string means
        // the profile is complete.
        Userinf_Com uc = new Userinf_Com(userid);
        MySession.Login(this, uc.CheckInf());
        new SystemLogs().Save("Log", userid.ToString(), "[login]" + name);
        return true;
    }

    /// <summary>
    /// 保存账号信息；登录名已被他人占用时返回 false
    /// </summary>
    public bool Update()
    {
        SqlParameter[] ps = {
            new SqlParameter("@id", userid), new SqlParameter("@username", username),
            new SqlParameter("@password", password), new SqlParameter("@email", email),
            new SqlParameter("@roles", roles), new SqlParameter("@yx", yx), new SqlParameter("@subyx", subyx) };
        // Counts other accounts that have the same user name. ps[0] and ps[1] are attached to this
        // query, so the update gets copies.
        if ((int)dc.Scl("select count(*) from [sys_users] where username=@username and id<>@id", ps[0], ps[1]) > 0)
            return false;
        return dc.Exc("update [sys_users] set username=@username, password=@password, email=@email, roles=@roles, yx=@yx, subyx=@subyx where id=@id", Copy(ps)) > 0;
    }

    protected static SqlParameter[] Copy(SqlParameter[] ps)
    {
        // Builds new parameters with the same names and values, because each SqlParameter can be
        // attached to only one command.
        return Array.ConvertAll(ps, p => new SqlParameter(p.ParameterName, p.Value));
    }

    public bool Delete()
    {
        // users_stu is cleared first. The result reports only whether the sys_users row was
        // removed.
        dc.Exc("delete from [users_stu] where id=@id", new SqlParameter("@id", userid));
        return dc.Exc("delete from [sys_users] where id=@id", new SqlParameter("@id", userid)) > 0;
    }
}
