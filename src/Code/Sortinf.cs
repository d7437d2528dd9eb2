/*
 * Reads and writes one row of sys_sorts, the table behind the Com_Navigation menu. A row with f_id
 * 0 is a column; other rows are functions under the row whose id is their f_id, and taxis orders
 * rows within the menu. The constructor fills the fields from the given id, Addnew inserts them as
 * a new row, and Update writes them over the row that sid names.
 */
using System;
using System.Data.SqlClient;

/// <summary>
/// 一个功能栏目（sys_sorts 的一行）
/// </summary>
public class Sortinf
{
    public int sid;
    /// <summary>
    /// Defaults to 1, the s_id value the navigation menu reads.
    /// </summary>
    public int sysid = 1;
    public int fid;
    public int taxis;
    public string title = "";
    public string body = "";
    public string roles = "";
    public string spuserlist = "";
    public string link = "";
    private SqlDatacns dc = new SqlDatacns();

    /// <summary>
    /// 读取指定栏目，0 为新栏目
    /// </summary>
    public Sortinf(int id)
    {
        object[] o = dc.DBtopline("select id, s_id, f_id, taxis, title, body, roles, spuserlist, link from [sys_sorts] where id=@id", new SqlParameter("@id", id));
        // For id 0, or any id without a row, the defaults stay, so the object describes a new
        // column.
        if (o.Length == 0)
            return;
        sid = (int)o[0]; sysid = (int)o[1]; fid = (int)o[2]; taxis = (int)o[3];
        title = o[4].ToString(); body = o[5].ToString(); roles = o[6].ToString(); spuserlist = o[7].ToString(); link = o[8].ToString();
    }

    private SqlParameter[] Params()
    {
        // Addnew ignores @id, so sid is not written and keeps its value after the insert.
        return new SqlParameter[] {
            new SqlParameter("@id", sid), new SqlParameter("@s_id", sysid), new SqlParameter("@f_id", fid), new SqlParameter("@taxis", taxis),
            new SqlParameter("@title", title), new SqlParameter("@body", body), new SqlParameter("@roles", roles),
            new SqlParameter("@spuserlist", spuserlist), new SqlParameter("@link", link) };
    }

    public bool Addnew()
    {
        return dc.Exc("insert into [sys_sorts] (s_id, f_id, taxis, title, body, roles, spuserlist, link) values (@s_id, @f_id, @taxis, @title, @body, @roles, @spuserlist, @link)", Params()) > 0;
    }

    public bool Update()
    {
        return dc.Exc("update [sys_sorts] set s_id=@s_id, f_id=@f_id, taxis=@taxis, title=@title, body=@body, roles=@roles, spuserlist=@spuserlist, link=@link where id=@id", Params()) > 0;
    }

    /// <summary>
    /// 删除栏目；有下级栏目时不删除，返回 false
    /// </summary>
    public bool Delete()
    {
        // Deletion is refused while any row names this one as its parent, so functions are never
        // left without their column.
        if ((int)dc.Scl("select count(*) from [sys_sorts] where f_id=@id", new SqlParameter("@id", sid)) > 0)
            return false;
        return dc.Exc("delete from [sys_sorts] where id=@id", new SqlParameter("@id", sid)) > 0;
    }
}
