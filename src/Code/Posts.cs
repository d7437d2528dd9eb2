/*
 * Loads, saves and renders posts stored in the posts table, grouped by column codes from
 * posts_sorts. Column codes are prefixes: a post belongs to a column when its sort starts with the
 * column id. Any code starting with 00 is kept out of the public lists and pages. The constructor
 * that takes an id fills the fields and state; Addnew and Update write the fields back through the
 * shared Params method.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;

/// <summary>
/// 公告资讯
/// </summary>
public class Posts
{
    /// <summary>
    /// True when the constructor found the post.
    /// </summary>
    public bool state;
    public string sort = "";
    public string title = "";
    public string content_TB = "";
    public string annex = "";
    public string writer = "";
    /// <summary>
    /// Set only by the constructor that takes an id; a new post keeps 0.
    /// </summary>
    private int id;
    private SqlDatacns dc = new SqlDatacns();

    public Posts()
    {
    }

    /// <summary>
    /// 读取指定编号的信息，state 表示是否存在
    /// </summary>
    public Posts(string id)
    {
        // A non-numeric id becomes 0 and is looked up as 0.
        int.TryParse(id, out this.id);
        object[] o = dc.DBtopline("select sort, title, contents, annex, writer from [posts] where id=@id", new SqlParameter("@id", this.id));
        state = o.Length > 0;
        if (!state)
            return;
        sort = o[0].ToString(); title = o[1].ToString(); content_TB = o[2].ToString(); annex = o[3].ToString(); writer = o[4].ToString();
    }

    private SqlParameter[] Params()
    {
        // One parameter list serves both statements. Addnew ignores @id, and Update ignores
        // @posttime, so an update keeps the original posting time.
        return new SqlParameter[] {
            new SqlParameter("@id", id), new SqlParameter("@sort", sort), new SqlParameter("@title", title),
            new SqlParameter("@contents", content_TB), new SqlParameter("@annex", annex), new SqlParameter("@writer", writer),
            new SqlParameter("@posttime", DateTime.Now) };
    }

    public bool Addnew()
    {
        return dc.Exc("insert into [posts] (sort, title, contents, annex, writer, posttime) values (@sort, @title, @contents, @annex, @writer, @posttime)", Params()) > 0;
    }

    public bool Update()
    {
        return dc.Exc("update [posts] set sort=@sort, title=@title, contents=@contents, annex=@annex, writer=@writer where id=@id", Params()) > 0;
    }

    /// <summary>
    /// 一条信息的标题、发布信息、正文和附件
    /// </summary>
    public string ShowPostContents(int pid)
    {
        Posts p = new Posts(pid.ToString());
        // Missing posts and posts in a 00 column get the same message, so hidden posts look
        // absent.
        if (!p.state || p.sort.StartsWith("00"))
            return "访问参数有误";
        // The body is HTML-encoded and its newlines become <br />. annex is a comma-separated list
        // of file IDs, which FileExc lists from the upload root with no child folder.
        return "<h3>" + HttpUtility.HtmlEncode(p.title) + "</h3><p>" + HttpUtility.HtmlEncode(p.writer) + "</p><div>"
            + HttpUtility.HtmlEncode(p.content_TB).Replace("\n", "<br />") + "</div><p>" + new FileExc().FileListStr(p.annex) + "</p>";
    }

    /// <summary>
    /// 信息列表：指定栏目时列出该栏目最新 top 条，否则每个一级栏目列出最新 each 条
    /// </summary>
    public string ShowPostsList(string fid, string keyword, int each, int top)
    {
        StringBuilder sb = new StringBuilder();
        // With no fid, the pattern "__" matches every two-character column id, that is, the
        // first-level columns. With a fid, it matches that id.
        DataTable sorts = dc.dt("select id, name from [posts_sorts] where id like @fid and id not like '00%' order by taxis, id",
            new SqlParameter("@fid", fid == "" ? "__" : fid));
        foreach (DataRow s in sorts.Rows)
        {
            sb.Append("<h3><a href=\"showcontent.aspx?fid=" + s["id"] + "\">" + HttpUtility.HtmlEncode(s["name"]) + "</a></h3>");
            // When all columns are listed, each column shows `each` posts; a single chosen column
            // shows `top` posts.
            sb.Append(PostsList(s["id"].ToString(), keyword, fid == "" ? each : top));
        }
        return sb.ToString();
    }

    /// <summary>
    /// 栏目（含下级）中标题含关键字的最新若干条信息的链接列表
    /// </summary>
    public static string PostsList(string sort, string keyword, int top)
    {
        StringBuilder sb = new StringBuilder("<ul>");
        // Appending "%" to sort includes subcolumns whose codes extend the given one. An empty
        // keyword gives "%%", which matches every non-null title.
        DataTable t = new SqlDatacns().dt("select id, title, posttime from [posts] where sort like @sort and sort not like '00%' and title like @key order by id desc",
            new SqlParameter("@sort", sort + "%"), new SqlParameter("@key", "%" + keyword + "%"));
        // All matching rows are fetched newest first, and only the first `top` of them are
        // written. A top of 0 or less yields an empty list.
        for (int i = 0; i < t.Rows.Count && i < top; i++)
            sb.Append("<li><a href=\"showcontent.aspx?pid=" + t.Rows[i]["id"] + "\">" + HttpUtility.HtmlEncode(t.Rows[i]["title"]) + "</a> "
                + ((DateTime)t.Rows[i]["posttime"]).ToString("yyyy-MM-dd") + "</li>");
        return sb.Append("</ul>").ToString();
    }
}
