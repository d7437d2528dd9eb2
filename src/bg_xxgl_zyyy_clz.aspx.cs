/*
 * Walks a user through booking a resource in three steps: choose a date, then a unit, then a
 * resource and its time slots. On every request the step is chosen from the hidden fields thetime
 * and theplace, which are filled from the date and gldw query values on the first request. Each
 * step emits links that carry key and the choices so far, so the next step arrives as a fresh
 * request. The resource step builds icon links from gv1's rows. Following one with zid opens
 * right_edit, where e_submit_Click checks and saves the booking through app_order.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public class opt_xx_newzyyy : System.Web.UI.Page
{
    protected DropDownList pn_gldw;
    protected DropDownList pn_yydate;
    protected Label msg_panel;
    protected HtmlGenericControl right_exp;
    protected HiddenField thetime;
    protected HiddenField theplace;
    protected Label pn_msg;
    protected HtmlGenericControl seltime;
    protected HtmlGenericControl rightdiv_time;
    protected HtmlGenericControl selroom;
    protected HtmlGenericControl rightdiv_room;
    protected HtmlGenericControl showdetails;
    protected GridView gv1;
    protected SqlDataSource ds1;
    protected HtmlGenericControl right_list;
    protected Label e_msg;
    protected HiddenField he_id;
    protected TextBox e_bh;
    protected TextBox e_mc;
    protected TextBox e_szd;
    protected CheckBoxList e_yycols;
    protected Label e_yycode;
    protected Button e_submit;
    protected HtmlGenericControl right_edit;

    SqlDatacns dc = new SqlDatacns();
    ControlSetting cs = new ControlSetting();
    SystemLogs sl = new SystemLogs();
    System.Text.StringBuilder sb = new System.Text.StringBuilder();
    bool check;
    string key = @"";
    protected void Page_Load(object sender, EventArgs e)
    {
        check = MySession.CheckKey();
        // key is read before the check because it is echoed into every step link.
        key = MySession.Key;
        if (!check)
        {
            return;
        }
        msg_panel.Text = "";
        e_msg.Text = "";

        if (!IsPostBack)
        {
            cs.SetDropList(pn_gldw, @"select code, '['+ code +'] '+ name as name from [zy_dw]");

            //判断是否只有“全部管理单位”一个选项，如果有超过 1 个就选择第二个
            if (pn_gldw.SelectedValue == "" && pn_gldw.Items.Count > 1)
            {
                pn_gldw.SelectedIndex = 1;
            }

            if (Request.QueryString["gldw"] != null)
            {
                theplace.Value = Request.QueryString["gldw"];
                try
                {
                    // Setting a value that is not in the list throws ArgumentOutOfRangeException;
                    // the empty catch keeps the default selection, while theplace still holds the
                    // query value.
                    pn_gldw.SelectedValue = Request.QueryString["gldw"];
                }
                catch
                { }
            }

            #region 预约日期列表

            app_order ao = new app_order();
            ao.SetOrderDates(pn_yydate, 3);
            if (Request.QueryString["date"] != null)
            {
                thetime.Value = Request.QueryString["date"];
                try
                {
                    pn_yydate.SelectedValue = Request.QueryString["date"];
                }
                catch
                { }
            }

            #endregion
            //从指定项进入详细信息页
            if (Request.QueryString["zid"] != null)
            {
                ShowEdit(Request.QueryString["zid"]);
            }
        }
        // A missing date always leads back to day selection: for ?date=&gldw=A, thetime is empty
        // and the date step is shown.
        if (thetime.Value == "")
        {
            selectday();
        }
        else if (theplace.Value == "")
        {
            selectroom();
        }
        else
        {
            selectzy();
        }
        //数据源
        ds1.ConnectionString = Config.Constr;
        // Selects at most 15 open resources of the chosen unit, left-joined to their zy_lock row
        // for the chosen date, so col1 to col8 are null when no lock row exists. The NOT IN
        // subquery tests the outer lo row. When all eight lo columns are 'True', the subquery
        // returns every zyid in zy_lock, including this resource, so the resource drops out.
        // Otherwise the subquery is empty; e.g. a resource with col3 'False', or with no lock row,
        // stays listed.
        ds1.SelectCommand = @"select top 15 li.id as [编号], li.mc as [名称], li.type as [类型],  lo.col1 as [第一节], lo.col2 as [第二节], lo.col3 as [第三节], col4 as [第四节], col5 as [第五节], col6 as [第六节], col7 as [第七节], col8 as [第八节] from [zy_list] li left join [zy_lock] as lo on lo.zyid=li.id and lo.zytime='" + SqlText(pn_yydate.SelectedValue) + "' where li.isopen='" + true + "' and li.gldw='" + SqlText(pn_gldw.SelectedValue) + @"' and li.id not in (select zyid from [zy_lock] where (lo.col1='" + true + "') and (lo.col2='" + true + "') and (lo.col3='" + true + "') and (lo.col4='" + true + "') and (lo.col5='" + true + "') and (lo.col6='" + true + "') and (lo.col7='" + true + "') and (lo.col8='" + true + @"')) order by li.type, li.mc, li.id desc";
        // With column 0 visible, gv1_DataBound takes its icon-link branch instead of showing the
        // grid.
        gv1.Columns[0].Visible = true;
        if ((int)dc.Scl(@"select count(*) from [zy_dwlock] where zydw='" + SqlText(pn_gldw.SelectedValue) + "' and zytime='" + SqlText(pn_yydate.SelectedValue) + "'") > 0)
        {
            msg_panel.Text = "是日闭馆，不可预约";
            // A zy_dwlock row for this unit and date closes the day. The filter 1=2 is false for
            // every row, so the grid binds empty and no resource links appear.
            ds1.FilterExpression = "1=2";
        }
        if (!IsPostBack)
        {
            cs.SetGridView(gv1, ds1, "编号", 4);
        }
    }
    /// <summary>
    /// 设置预约的日期
    /// </summary>
    void selectday()
    {
        rightdiv_time.Visible = true;
        rightdiv_room.Visible = false;
        right_list.Visible = false;
        sb = new System.Text.StringBuilder();
        foreach (ListItem li in pn_yydate.Items)
        {
            sb.AppendLine("<dl>");
            sb.AppendLine(@"<dt><a href=""?key=" + key + "&date=" + li.Value + @""" ><img src=""images\time.png"" width=""100px"" height=""100px"" alt=""日期"" /><span>" + li.Text + @"</span></a></dt>");
            sb.AppendLine("</dl>");
        }
        sb.AppendLine(@"<div class=""clear""></div>");
        seltime.InnerHtml = sb.ToString();
    }
    /// <summary>
    /// 设置预约的场所
    /// </summary>
    void selectroom()
    {
        rightdiv_time.Visible = false;
        rightdiv_room.Visible = true;
        right_list.Visible = false;
        pn_msg.Text = "预约时间：" + HttpUtility.HtmlEncode(thetime.Value);
        sb = new System.Text.StringBuilder();
        foreach (ListItem li in pn_gldw.Items)
        {
            // Items with an empty value are skipped, so that entry gets no link.
            if (li.Value == "")
            {
                continue;
            }
            sb.AppendLine("<dl>");
            sb.AppendLine(@"<dt><a href=""?key=" + key + "&date=" + pn_yydate.SelectedValue + "&gldw=" + li.Value + @""" ><img src=""images\room.png"" width=""100px"" height=""100px"" alt=""场所"" /><span>" + HttpUtility.HtmlEncode(li.Text) + @"</span></a></dt>");
            sb.AppendLine("</dl>");
        }
        sb.AppendLine(@"<div class=""clear""></div>");
        selroom.InnerHtml = sb.ToString();
    }
    /// <summary>
    /// 展示可预约的设备列表
    /// </summary>
    void selectzy()
    {
        rightdiv_time.Visible = false;
        rightdiv_room.Visible = false;
        pn_msg.Text = "预约时间：" + HttpUtility.HtmlEncode(thetime.Value) + "&nbsp;&nbsp;预约场所：" + HttpUtility.HtmlEncode(pn_gldw.SelectedItem.Text);
        // When zid is present, ShowEdit has already opened right_edit, so the list stays hidden.
        if (Request.QueryString["zid"] != null)
        {
            right_list.Visible = false;
            return;
        }

        right_list.Visible = true;
    }
    protected void gv1_DataBound(object sender, EventArgs e)
    {
        if (!check)
        {
            return;
        }
        if (gv1.Columns[0].Visible == false)
        {
            gv1.Visible = true;
            app_order ao = new app_order();
            ao.ReplaceCol(gv1, 4);
            showdetails.Visible = false;
        }
        else
        {
            gv1.Visible = false;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (GridViewRow gr in gv1.Rows)
            {
                string zid = gr.Cells[1].Text;
                string zmc = gr.Cells[2].Text;
                sb.AppendLine("<dl>");
                // Each link repeats the current date and unit, so the next request opens this
                // resource's form through the zid branch in Page_Load.
                sb.AppendLine(@"<dt><a href=""?key=" + key + "&zid=" + zid + "&date=" + pn_yydate.SelectedValue + "&gldw=" + pn_gldw.SelectedValue + @""" ><img src=""images\computer.png"" width=""80px"" height=""80px"" alt=""设备图标"" /><span>" + zmc + @"</span></a></dt>");
                sb.AppendLine("</dl>");
            }
            sb.AppendLine(@"<div class=""clear""></div>");
            showdetails.Visible = true;
            showdetails.InnerHtml = sb.ToString();
        }
    }
    protected void databind(object sender, EventArgs e)
    {
        gv1.DataBind();
        right_list.Visible = true;
        right_edit.Visible = false;
    }
    protected void pn_back_Click(object sender, EventArgs e)
    {
        right_edit.Visible = false;
        right_list.Visible = true;
        gv1.DataBind();
    }
    protected void gv1_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (!check)
        {
            return;
        }
        ShowEdit(gv1.DataKeys[gv1.SelectedIndex].Values[0].ToString());
    }
    protected void add_Click(object sender, EventArgs e)
    {
        if (!check)
        {
            return;
        }
        // With id 0 the form is shown without any database read, and he_id holds 0.
        ShowEdit(@"0");
    }
    private static string SqlText(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }
    /// <summary>
    /// 显示预约信息
    /// </summary>
    private void ShowEdit(string id)
    {
        right_edit.Visible = true;
        right_list.Visible = false;
        cs.ControlReset(right_edit);
        cs.SetValue(he_id, id);
        if (id != "0")
        {
            object[] objs = dc.DBtopline(@"select gldw, type, bh, mc, ksyrs, szd, kzqip from [zy_list] where id='" + SqlText(id) + "'");
            if (objs.Length > 0)
            {
                // Only bh, mc and szd, at indexes 2, 3 and 5, are displayed.
                cs.SetValue(e_bh, objs[2]);
                cs.SetValue(e_mc, objs[3]);
                cs.SetValue(e_szd, objs[5]);
            }
            else
            {
                e_msg.Text = "指定项数据不存在，请重试";
            }

            #region 获取预约状态

            objs = dc.DBtopline(@"select col1 as [第一节], col2 as [第二节], col3 as [第三节], col4 as [第四节], col5 as [第五节], col6 as [第六节],  col7 as [第七节], col8 as [第八节] from [zy_lock] where zytime='" + SqlText(pn_yydate.SelectedValue) + "' and zyid='" + SqlText(id) + "'");
            if (objs.Length > 0)
            {
                // Slot i of e_yycols maps to column col(i+1); e.g. col2 True clears and disables
                // Items[1], while a False column re-enables its slot and keeps the selection. This
                // expects at least eight items and a boolean in each column.
                for (int i = 0; i < 8; i++)
                {
                    if ((bool)objs[i])
                    {
                        e_yycols.Items[i].Selected = false;
                        e_yycols.Items[i].Enabled = false;
                    }
                    else
                    {
                        e_yycols.Items[i].Enabled = true;
                    }
                }
            }
            else
            {
                // With no lock row for that date, every slot is cleared and enabled.
                for (int i = 0; i < 8; i++)
                {
                    e_yycols.Items[i].Selected = false;
                    e_yycols.Items[i].Enabled = true;
                }
            }

            #endregion
        }
    }
    /// <summary>
    /// 提交预约申请
    /// </summary>
    protected void e_submit_Click(object sender, EventArgs e)
    {
        if (!check)
        {
            return;
        }
        int zyid = cs.GetIntValue(he_id);
        string cols = cs.Get_ChecklistValues(e_yycols);
        if (cols == "")
        {
            e_msg.Text = "请选择预约时段";
            return;
        }
        app_order ao = new app_order();
        string oe = "";
        // When CheckOneOrder returns false, its message arrives through oe and nothing is saved.
        if (!ao.CheckOneOrder(MySession.UserName, pn_yydate.SelectedValue, ref oe))
        {
            e_msg.Text = oe;
            return;
        }
        int yycode = 0;
        // On success SaveOneOrder returns the code through yycode, which is alerted and also shown
        // beside the form; both outcomes are logged with the bh and mc text.
        if (ao.SaveOneOrder(MySession.UserName, pn_yydate.SelectedValue, zyid, cols, ref yycode))
        {
            MyFuncs m = new MyFuncs();
            e_msg.Text = "成功保存信息" + m.Alert(@"预约成功，请记录预约码：" + yycode.ToString());
            e_yycode.Text = yycode.ToString() + " (用于签到，请记录)";
            sl.Save("Suc", cs.GetValue(e_bh) + ", " + cs.GetValue(e_mc));
        }
        else
        {
            e_msg.Text = "保存信息失败，请重试";
            e_yycode.Text = "未分配";
            sl.Save("Err", cs.GetValue(e_bh) + ", " + cs.GetValue(e_mc));
        }
    }
}
