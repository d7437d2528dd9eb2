/*
 * Extends the account with personal and contact fields, kept partly in sys_users and partly in
 * users_stu. The constructor loads the account, then the sys_users extras, then the users_stu row
 * if one exists, leaving defaults for anything not found. Each update method first makes sure a
 * users_stu row exists. It then writes the shared fields to sys_users and the rest to users_stu,
 * and reports success from the users_stu update.
 */
using System;
using System.Data.SqlClient;

/// <summary>
/// 用户的完整信息：账号、身份信息、联系信息
/// </summary>
public class Userinf_Com : Userinf
{
    public string bh = "", xb = "", mz = "", yddh = "";
    public string jg = "", zjlx = "", sfzh = "", csrq = "", zzmm = "";
    public string xq = "", yddhs = "", ssdh = "", ss = "", qq = "", yjdz = "", yzbm = "";
    public string cc = "";
    public int xz;

    public Userinf_Com(int id)
    {
        // An unknown id leaves every field at its default.
        if (!GetinfByID(id))
            return;
        object[] o = dc.DBtopline("select bh, xb, mz, yddh from [sys_users] where id=@id", new SqlParameter("@id", id));
        // This row must exist, because GetinfByID has just found the same id.
        bh = o[0].ToString(); xb = o[1].ToString(); mz = o[2].ToString(); yddh = o[3].ToString();
        o = dc.DBtopline("select jg, zjlx, sfzh, csrq, zzmm, xq, yddhs, ssdh, ss, qq, yjdz, yzbm, cc, xz from [users_stu] where id=@id", new SqlParameter("@id", id));
        // Users without a users_stu row keep empty extras and an xz of 0.
        if (o.Length == 0)
            return;
        jg = o[0].ToString(); zjlx = o[1].ToString(); sfzh = o[2].ToString(); csrq = o[3].ToString(); zzmm = o[4].ToString();
        xq = o[5].ToString(); yddhs = o[6].ToString(); ssdh = o[7].ToString(); ss = o[8].ToString(); qq = o[9].ToString();
        yjdz = o[10].ToString(); yzbm = o[11].ToString(); cc = o[12].ToString();
        xz = o[13] is DBNull ? 0 : Convert.ToInt32(o[13]);
    }

    /// <summary>
    /// 照片文件名，读取时取自 users_stu
    /// </summary>
    public string picfilename
    {
        get
        {
            // Queried on every read, not cached; a missing row or a null value gives an empty
            // string.
            object o = dc.Scl("select pic from [users_stu] where id=@id", new SqlParameter("@id", userid));
            return o == null ? "" : o.ToString();
        }
    }

    /// <summary>
    /// 照片地址，未上传时为空
    /// </summary>
    public string picurl
    {
        get
        {
            string f = picfilename;
            // The path is relative to the site root and lies under the same upload root that
            // FileExc uses.
            return f == "" ? "" : "upfiles/" + Config.RandUpFolder + "/" + app_userpic.PicFolder + "/" + f;
        }
    }

    /// <summary>
    /// 校验必填信息，返回缺项说明，完整时为空
    /// </summary>
    public string CheckInf()
    {
        System.Collections.Generic.List<string> s = new System.Collections.Generic.List<string>();
        if (xm == "") s.Add("姓名为空");
        if (yddh == "") s.Add("移动电话为空");
        if (!new MyFuncs().StrIsEmail(email)) s.Add("电子邮箱为空或格式有误");
        if (userkind == "stu" && sfzh == "") s.Add("身份证号为空");
        // Items are joined by a typed backslash-n, which MyFuncs.Alert turns into a line break.
        // The ID-card number is required only for userkind stu.
        return string.Join("\\n", s);
    }

    /// <summary>
    /// 确保 users_stu 中有该用户的记录
    /// </summary>
    public void EnsureStu()
    {
        // Inserts only when the row is missing, copying id and bh, so repeated calls add nothing.
        dc.Exc("insert into [users_stu] (id, bh) select id, bh from [sys_users] where id=@id and id not in (select id from [users_stu])", new SqlParameter("@id", userid));
    }

    public bool Update_Sfinf()
    {
        EnsureStu();
        SqlParameter[] ps = {
            new SqlParameter("@id", userid), new SqlParameter("@xm", xm), new SqlParameter("@xb", xb), new SqlParameter("@mz", mz),
            new SqlParameter("@jg", jg), new SqlParameter("@zjlx", zjlx), new SqlParameter("@sfzh", sfzh),
            new SqlParameter("@csrq", csrq), new SqlParameter("@zzmm", zzmm) };
        // Name, sex and ethnicity go to both tables. ps[0] to ps[3] are attached to this
        // statement, so the second statement gets copies.
        dc.Exc("update [sys_users] set xm=@xm, xb=@xb, mz=@mz where id=@id", ps[0], ps[1], ps[2], ps[3]);
        return dc.Exc("update [users_stu] set xm=@xm, xb=@xb, mz=@mz, jg=@jg, zjlx=@zjlx, sfzh=@sfzh, csrq=@csrq, zzmm=@zzmm where id=@id", Copy(ps)) > 0;
    }

    public bool Update_Lxinf()
    {
        EnsureStu();
        SqlParameter[] ps = {
            new SqlParameter("@id", userid), new SqlParameter("@yddh", yddh), new SqlParameter("@xq", xq),
            new SqlParameter("@yddhs", yddhs), new SqlParameter("@ss", ss), new SqlParameter("@qq", qq),
            new SqlParameter("@yjdz", yjdz), new SqlParameter("@yzbm", yzbm) };
        // Only the mobile number is duplicated in sys_users.
        dc.Exc("update [sys_users] set yddh=@yddh where id=@id", ps[0], ps[1]);
        return dc.Exc("update [users_stu] set yddh=@yddh, xq=@xq, yddhs=@yddhs, ss=@ss, qq=@qq, yjdz=@yjdz, yzbm=@yzbm where id=@id", Copy(ps)) > 0;
    }
}
