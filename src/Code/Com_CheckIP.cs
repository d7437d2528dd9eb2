/*
 * Decides whether a sign-in terminal may submit. The supplied key must equal the SigninKey app
 * setting, and the IP must appear as a kzqip value in zy_list.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;

/// <summary>
/// 签到终端检查：IP 须为已登记的控制器 IP，key 须与设置的签到密钥一致
/// </summary>
public class Com_CheckIP
{
    public bool CheckIP(string ip, string key)
    {
        string signkey = ConfigurationManager.AppSettings["SigninKey"];
        // An empty ip or a missing setting is rejected before any database query.
        if (string.IsNullOrEmpty(ip) || string.IsNullOrEmpty(signkey) || key != signkey)
            return false;
        return (int)new SqlDatacns().Scl("select count(*) from [zy_list] where kzqip=@ip", new SqlParameter("@ip", ip)) > 0;
    }
}
