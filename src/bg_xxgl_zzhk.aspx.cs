/*
 * Shows a student profile in read-only labels from one Stuinf built from an id, which is the
 * session user's by default, or the uid query value when IsSir is true; userpicurl is public for
 * the markup.
 */
using System;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public class opt_xxhz : System.Web.UI.Page
{
    protected Label inf_xh;
    protected Label inf_xm;
    protected Label inf_xb;
    protected Label inf_mz;
    protected Label inf_csrq;
    protected Label inf_sfzh;
    protected Label inf_zzmm;
    protected Label inf_jg;
    protected Label inf_cc;
    protected Label inf_dw;
    protected Label inf_ss;
    protected Label inf_lxfs;
    protected Label inf_qq;
    protected Label inf_email;
    protected Label inf_yzbm;
    protected Label inf_yjdz;
    protected Label inf_bzr;
    protected Label inf_bzrdh;
    protected HtmlTable table_userinf_stu;
    protected HtmlGenericControl right_list;

    public string userpicurl = "";
    bool check;
    protected void Page_Load(object sender, EventArgs e)
    {
        check = MySession.CheckKey();
        if (!check)
        {
            return;
        }

        int id = MySession.UserID;

        if (MySession.IsSir && Request.QueryString["uid"] != null)
        {
            // TryParse writes 0 to id when uid is not numeric, so id 0 is loaded instead of the
            // session user.
            int.TryParse(Request.QueryString["uid"], out id);
        }

        Stuinf s = new Stuinf(id);

        inf_xh.Text = s.username;
        inf_dw.Text = s.dw;
        // Example: cc X with xz 4 displays as X(4年).
        inf_cc.Text = s.cc + "(" + s.xz.ToString() + "年)";
        inf_xm.Text = s.xm;
        inf_xb.Text = s.xb;
        inf_mz.Text = s.mz;
        inf_csrq.Text = s.csrq;
        inf_sfzh.Text = s.sfzh;
        inf_jg.Text = s.jg;
        inf_zzmm.Text = s.zzmm;
        inf_lxfs.Text = s.yddh + "(" + s.yddhs + "), " + s.ssdh;
        inf_ss.Text = s.ss;
        inf_email.Text = "<a href=\"mailto:" + s.email + "\">" + s.email + "</a>";
        inf_qq.Text = s.qq;
        inf_yjdz.Text = s.yjdz;
        inf_yzbm.Text = s.yzbm;
        userpicurl = s.picurl;
        // If no file exists at the mapped path, the default image is used.
        if (!System.IO.File.Exists(Server.MapPath(userpicurl)))
        {
            userpicurl = "images/user.jpg";
        }

    }
}
