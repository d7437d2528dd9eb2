/*
 * Builds menus and permission checks from the sys_sorts rows with s_id 1, cached in one static
 * table shared by all requests. Rows with f_id 0 are columns; other rows are functions under the
 * column whose id equals their f_id. GetNav re-reads the table on every call, while GetNavString
 * loads it only when nothing is cached yet. A user may see a row when the session role matches an
 * entry in that row's roles list.
 */
using System;
using System.Data;
using System.Text;
using System.Web;

/// <summary>
/// 功能菜单与权限（来自 sys_sorts）
/// </summary>
public class Com_Navigation
{
    private static DataTable menu;

    /// <summary>
    /// 重新读取菜单
    /// </summary>
    public static void Load()
    {
        menu = new SqlDatacns().dt("select id, f_id, title, roles, link from [sys_sorts] where s_id=1 order by f_id, taxis, id");
    }

    /// <summary>
    /// 页面文件对应的菜单项，找不到时各项为空
    /// </summary>
    public static OneNav GetNav(string filename)
    {
        Load();
        OneNav ns = new OneNav();
        // Only the link is lowercased, so callers must pass a lowercase file name, such as the one
        // Pageinf.FileName returns.
        foreach (DataRow r in menu.Rows)
            if (r["link"].ToString().ToLower() == filename)
            {
                ns.id = (int)r["id"];
                ns.fid = (int)r["f_id"];
                ns.title = r["title"].ToString();
                ns.roles = r["roles"].ToString();
                break;
            }
        return ns;
    }

    /// <summary>
    /// 当前用户的角色是否在 ", a, b" 形式的角色列表中
    /// </summary>
    public static bool CheckPower(string roles)
    {
        string role = MySession.UserRoles;
        // A user without a role sees nothing. This also keeps the empty first entry of ", a, b"
        // from ever matching.
        if (role == "")
            return false;
        // Example: roles ", admin, teacher" splits into "", " admin" and " teacher"; after
        // trimming, role "teacher" matches the third entry.
        foreach (string r in (roles ?? "").Split(','))
            if (r.Trim() == role)
                return true;
        return false;
    }

    /// <summary>
    /// 当前用户可见的菜单，fid、id 为当前所在的栏目和功能
    /// </summary>
    public static string GetNavString(int fid, int id)
    {
        if (menu == null)
            Load();
        StringBuilder sb = new StringBuilder();
        foreach (DataRow g in menu.Select("f_id=0"))
        {
            if (!CheckPower(g["roles"].ToString()))
                continue;
            // Items are collected first so a column header is written only when at least one of
            // its functions is visible and has a link.
            StringBuilder items = new StringBuilder();
            // Each link carries the session access key, which MySession.CheckKey compares on the
            // target page.
            foreach (DataRow r in menu.Select("f_id=" + g["id"]))
                if (CheckPower(r["roles"].ToString()) && r["link"].ToString() != "")
                    items.Append("<li" + ((int)r["id"] == id ? " class=\"cur\"" : "") + "><a href=\"" + r["link"] + "?key=" + MySession.Key + "\">" + HttpUtility.HtmlEncode(r["title"]) + "</a></li>");
            if (items.Length > 0)
                sb.Append("<h4" + ((int)g["id"] == fid ? " class=\"cur\"" : "") + ">" + HttpUtility.HtmlEncode(g["title"]) + "</h4><ul>" + items + "</ul>");
        }
        return sb.ToString();
    }
}
