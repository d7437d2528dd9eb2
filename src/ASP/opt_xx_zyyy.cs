/*
 * Lets a signed-in user book a resource's morning, afternoon or evening slot on a chosen date, and
 * view their own orders in the same grid. Page_Load fills the unit and date dropdowns once. On
 * each request it then queries open resources for that unit and date together with their lock
 * flags, returning no rows if the unit is closed that day. In list mode gv1 is bound but hidden,
 * and gv1_DataBound renders its rows as HTML cards linking back here with zid and date, which open
 * ShowEdit. gv1.Columns[0].Visible serves as the mode flag: true for the resource list, false for
 * the my-orders view.
 */
namespace ASP {
    using System.Data.SqlClient;
    using System;
    using System.Text;
    using System.Web;
    using System.Web.Caching;
    using System.Web.DynamicData;
    using System.Web.Hosting;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Data;
    using System.Security.Cryptography;
    
    
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class opt_xx_zyyy : global::System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected global::System.Web.UI.WebControls.DropDownList pn_gldw;
        
        protected global::System.Web.UI.WebControls.DropDownList pn_yydate;
        
        protected global::System.Web.UI.WebControls.Label msg_panel;
        
        protected global::System.Web.UI.WebControls.LinkButton pn_showmyorder;
        
        protected global::System.Web.UI.WebControls.LinkButton pn_back;
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl showdetails;
        
        protected global::System.Web.UI.WebControls.GridView gv1;
        
        protected global::System.Web.UI.WebControls.SqlDataSource ds1;
        
        protected global::System.Web.UI.WebControls.Label recordcount;
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_list;
        
        protected global::System.Web.UI.WebControls.Label e_msg;
        
        protected global::System.Web.UI.WebControls.HiddenField he_id;
        
        protected global::System.Web.UI.WebControls.TextBox e_bh;
        
        protected global::System.Web.UI.WebControls.TextBox e_mc;
        
        protected global::System.Web.UI.WebControls.TextBox e_szd;
        
        protected global::System.Web.UI.WebControls.CheckBoxList e_yycols;
        
        protected global::System.Web.UI.WebControls.Label e_yycode;
        
        protected global::System.Web.UI.WebControls.Button e_submit;
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_edit;
        
        private bool check;
        
        /// <summary>
        /// Shared helper for the scalar and single-row queries below.
        /// </summary>
        private SqlDatacns dc = new SqlDatacns();
        
        private SystemLogs sl = new SystemLogs();
        
        private ControlSetting cs = new ControlSetting();
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        private static string SqlText(string value) {
            return value == null ? "" : value.Replace("'", "''");
        }
        
        protected void Page_Load(object sender, EventArgs e) {
            check = MySession.CheckKey();
            if (!check) return;
            msg_panel.Text = "";
            e_msg.Text = "";
            if (!IsPostBack) {
                cs.SetDropList(pn_gldw, "select code, '['+ code +'] '+ name as name from [zy_dw]");
                // If nothing is preselected and the list has a second item, index 1 is chosen, so
                // the page opens on that entry rather than the first.
                if (pn_gldw.SelectedValue == "" && pn_gldw.Items.Count > 1) pn_gldw.SelectedIndex = 1;
                app_order order = new app_order();
                order.SetOrderDates(pn_yydate, 3);
                if (Request.QueryString["date"] != null) {
                    try {
                        // The DropDownList throws when given a date that is not in its list. The
                        // empty catch keeps the default date in that case.
                        pn_yydate.SelectedValue = Request.QueryString["date"];
                    } catch {
                    }
                }
                // A zid in the URL, as the card links produce, opens the edit panel for that
                // resource directly.
                if (Request.QueryString["zid"] != null) ShowEdit(Request.QueryString["zid"]);
            }
            ds1.ConnectionString = Config.Constr;
            // In my-orders mode, a postback raised by gv1 itself rebuilds the orders query and
            // skips the resource query, so the grid stays in that mode.
            if (IsPostBack && !gv1.Columns[0].Visible && Request.Form["__EVENTTARGET"] == gv1.UniqueID) {
                Pn_Showmyorder_Click(sender, e);
                return;
            }
            // Lists at most 15 resources whose isopen equals the text of true and whose gldw is
            // the selected unit. The left join on zy_lock for the selected date supplies the three
            // slot flags, which are null when no lock row exists.
            ds1.SelectCommand = "select top 15 li.id as [编号], li.mc as [名称], li.type as [类型],  lo.col1 as [上午], lo.col2 as [下午], lo.col3 as [晚上] from [zy_list] li left join [zy_lock] as lo on lo.zyid=li.id and lo.zytime='"
                + SqlText(pn_yydate.SelectedValue) + "' where li.isopen='"
                + true + "' and li.gldw='"
                + SqlText(pn_gldw.SelectedValue) + "' and li.id not in (select zyid from [zy_lock] where (lo.col1='"
                + true + "') and (lo.col2='"
                + true + "') and (lo.col3='"
                + true + "')) order by li.type, li.mc, li.id desc";
            // Setting the resource query always returns the grid to list mode.
            gv1.Columns[0].Visible = true;
            // A zy_dwlock row for this unit and date marks the day as closed. The message is
            // shown, and the filter "1=2" makes ds1 return no rows.
            if ((int)dc.Scl("select count(*) from [zy_dwlock] where zydw='" + SqlText(pn_gldw.SelectedValue) + "' and zytime='" + SqlText(pn_yydate.SelectedValue) + "'") > 0) {
                msg_panel.Text = "是日闭馆，不可预约";
                ds1.FilterExpression = "1=2";
            }
            if (!IsPostBack) cs.SetGridView(gv1, ds1, "编号", 4);
        }
        
        protected void gv1_DataBound(object sender, EventArgs e) {
            if (!check) return;
            recordcount.Text = ((DataView)ds1.Select(DataSourceSelectArguments.Empty)).Count.ToString();
            // In my-orders mode, the grid itself is shown with column 4 processed by ReplaceCol,
            // and the card panel is hidden.
            if (!gv1.Columns[0].Visible) {
                gv1.Visible = true;
                app_order order = new app_order();
                order.ReplaceCol(gv1, 4);
                showdetails.Visible = false;
                return;
            }
            gv1.Visible = false;
            string key = MySession.Key;
            StringBuilder html = new StringBuilder();
            foreach (GridViewRow row in gv1.Rows) {
                // Cell positions are offset by one from the query columns because column 0 comes
                // first: cell 1 is 编号, cell 2 is 名称, and cells 4 to 6 hold the slot flags.
                string id = row.Cells[1].Text;
                // The text is decoded before encoding so that text the grid already encoded is not
                // encoded twice: "A&amp;B" comes back as "A&amp;B", not "A&amp;amp;B".
                string name = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(row.Cells[2].Text));
                bool morning = false;
                bool afternoon = false;
                bool evening = false;
                // If a cell holds no CheckBox, the flag read there and any later flags stay false,
                // and those slots show as free.
                try {
                    morning = ((System.Web.UI.WebControls.CheckBox)row.Cells[4].Controls[0]).Checked;
                    afternoon = ((System.Web.UI.WebControls.CheckBox)row.Cells[5].Controls[0]).Checked;
                    evening = ((System.Web.UI.WebControls.CheckBox)row.Cells[6].Controls[0]).Checked;
                } catch {
                }
                // The link reopens this page with the key, resource id and selected date.
                // Page_Load uses these to reselect the date and call ShowEdit.
                string link = HttpUtility.HtmlAttributeEncode("?key=" + key + "&zid=" + id + "&date=" + pn_yydate.SelectedValue);
                html.AppendLine("<dl>");
                html.AppendLine("<dt><a href=\"" + link + "\" ><img src=\"images\\computer.jpg\" width=\"100px\" height=\"100px\" alt=\"设备图标\" /></a></dt>");
                html.AppendLine("<dd><a href=\"" + link + "\" >" + name + "</a></dd>");
                html.AppendLine("<dd><table id=\"r" + id + "cols\" class=\"checkboxlist\" border=\"0\">");
                // Booked slots are rendered as disabled checkboxes, and every label links to the
                // same edit link.
                html.AppendLine("<tr><td><input id=\"r" + id + "col1\" type=\"checkbox\" name=\"r" + id + "col1\" " + (morning ? "disabled=\"disabled\"" : "") + " /><label for=\"r" + id + "col1\"><a href=\"" + link + "\" >上午</a></label></td></tr>");
                html.AppendLine("<tr><td><input id=\"r" + id + "col2\" type=\"checkbox\" name=\"r" + id + "col2\" " + (afternoon ? "disabled=\"disabled\"" : "") + " /><label for=\"r" + id + "col2\"><a href=\"" + link + "\" >下午</a></label></td></tr>");
                html.AppendLine("<tr><td><input id=\"r" + id + "col3\" type=\"checkbox\" name=\"r" + id + "col3\" " + (evening ? "disabled=\"disabled\"" : "") + " /><label for=\"r" + id + "col3\"><a href=\"" + link + "\" >晚上</a></label></td></tr>");
                html.AppendLine("</table></dd></dl>");
            }
            html.AppendLine("<div class=\"clear\"></div>");
            showdetails.Visible = true;
            showdetails.InnerHtml = html.ToString();
        }
        
        protected void databind(object sender, EventArgs e) {
            gv1.DataBind();
            right_list.Visible = true;
            right_edit.Visible = false;
        }
        
        protected void pn_back_Click(object sender, EventArgs e) {
            right_edit.Visible = false;
            right_list.Visible = true;
            gv1.DataBind();
        }
        
        protected void add_Click(object sender, EventArgs e) {
            if (!check) return;
            ShowEdit("0");
        }
        
        protected void gv1_SelectedIndexChanged(object sender, EventArgs e) {
            if (!check) return;
            ShowEdit(gv1.DataKeys[gv1.SelectedIndex].Values[0].ToString());
        }
        
        /// <summary>
        /// The id "0" resets the panel and loads nothing. Any other id loads the resource's bh, mc
        /// and szd (fields 2, 3 and 5 of the select) and sets each e_yycols item from that date's
        /// lock row. With no lock row, all three items are unchecked and enabled.
        /// </summary>
        private void ShowEdit(string id) {
            right_edit.Visible = true;
            right_list.Visible = false;
            cs.ControlReset(right_edit);
            cs.SetValue(he_id, id);
            if (id != "0") {
                object[] row = dc.DBtopline("select gldw, type, bh, mc, ksyrs, szd, kzqip from [zy_list] where id='" + SqlText(id) + "'");
                if (row.Length > 0) {
                    cs.SetValue(e_bh, row[2]);
                    cs.SetValue(e_mc, row[3]);
                    cs.SetValue(e_szd, row[5]);
                } else e_msg.Text = "指定项数据不存在，请重试";
                // col1 to col3 map to e_yycols items 0 to 2.
                row = dc.DBtopline("select col1 as [上午], col2 as [下午], col3 as [晚上] from [zy_lock] where zytime='" + SqlText(pn_yydate.SelectedValue) + "' and zyid='" + SqlText(id) + "'");
                if (row.Length > 0) {
                    for (int i = 0; i < 3; i++) {
                        // Flags false, true, false disable and uncheck only the afternoon item.
                        if ((bool)row[i]) {
                            e_yycols.Items[i].Selected = false;
                            e_yycols.Items[i].Enabled = false;
                        } else e_yycols.Items[i].Enabled = true;
                    }
                    return;
                }
                for (int i = 0; i < 3; i++) {
                    e_yycols.Items[i].Selected = false;
                    e_yycols.Items[i].Enabled = true;
                }
            }
        }
        
        protected void e_submit_Click(object sender, EventArgs e) {
            if (!check) return;
            // he_id holds the id that ShowEdit stored.
            int id = cs.GetIntValue(he_id);
            string cols = cs.Get_ChecklistValues(e_yycols);
            if (cols == "") {
                e_msg.Text = "请选择预约时段";
                return;
            }
            app_order order = new app_order();
            string error = "";
            // When CheckOneOrder rejects the order, its message is shown and nothing is saved.
            if (!order.CheckOneOrder(MySession.UserName, pn_yydate.SelectedValue, ref error)) {
                e_msg.Text = error;
                return;
            }
            int code = 0;
            // On success, code receives the reservation code, which is shown in an alert and in
            // the label. The log records bh and mc under "Suc" or "Err" either way.
            if (order.SaveOneOrder(MySession.UserName, pn_yydate.SelectedValue, id, cols, ref code)) {
                MyFuncs funcs = new MyFuncs();
                e_msg.Text = "成功保存信息" + funcs.Alert("预约成功，请记录预约码：\n" + code.ToString());
                e_yycode.Text = code.ToString() + " (用于签到，请记录)";
                sl.Save("Suc", cs.GetValue(e_bh) + ", " + cs.GetValue(e_mc));
                return;
            }
            e_msg.Text = "保存信息失败，请重试";
            e_yycode.Text = "未分配";
            sl.Save("Err", cs.GetValue(e_bh) + ", " + cs.GetValue(e_mc));
        }
        
        protected void Pn_Showmyorder_Click(object sender, EventArgs e) {
            right_edit.Visible = false;
            right_list.Visible = true;
            // Hiding column 0 switches to my-orders mode, which Page_Load and gv1_DataBound both
            // test.
            gv1.Columns[0].Visible = false;
            ds1.SelectCommand = "select o.id as [编号], l.mc as [资源名称], zytime as [日期], yycols as [时间段], yycode as [预约授权码], signed as [签到标志], issh as [审核标志] from [zy_orders] o, [zy_list] l where o.zyid=l.id and o.username='" + SqlText(MySession.UserName) + "' order by o.zytime desc, o.id desc";
            // Clears the closed-day "1=2" filter so the user's orders always show.
            ds1.FilterExpression = null;
            gv1.DataBind();
        }
    }
}
