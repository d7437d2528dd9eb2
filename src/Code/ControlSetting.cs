/*
 * Fills and reads Web Forms controls. The list loaders run a query, add a blank first item, and
 * then restore a selection through SetValue, which selects only values present in the list.
 * Multi-selections travel as strings of the form ", a, b": Get_ChecklistValues produces them and
 * SetCheckValues reads them back. SetValue and GetValue convert between controls and strings, so a
 * value read from one control can be written to another. ControlReset clears a whole container
 * tree.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// 控件设置：下拉列表、表格、表单取值与赋值
/// </summary>
public class ControlSetting
{
    /// <summary>
    /// 以查询结果的 code、name 列填充下拉列表，首项为空（全部），保留原选中项
    /// </summary>
    public void SetDropList(DropDownList ddl, string sql)
    {
        // The current selection is read before the items are cleared, so a refill keeps it when
        // the value is still in the new list.
        SetDropList(ddl, sql, ddl.SelectedValue);
    }

    public void SetDropList(DropDownList ddl, string sql, string selected)
    {
        ddl.Items.Clear();
        // The blank item means no choice, so data rows start at index 1.
        ddl.Items.Add(new ListItem("", ""));
        foreach (DataRow r in new SqlDatacns().dt(sql).Rows)
            ddl.Items.Add(new ListItem(r["name"].ToString(), r["code"].ToString()));
        SetValue(ddl, selected);
    }

    public void SetDropList(DropDownList ddl, string[] items)
    {
        SetDropList(ddl, items, "");
    }

    public void SetDropList(DropDownList ddl, string[] items, string selected)
    {
        ddl.Items.Clear();
        ddl.Items.Add(new ListItem("", ""));
        foreach (string s in items)
            ddl.Items.Add(s);
        SetValue(ddl, selected);
    }

    /// <summary>
    /// 以查询结果填充复选列表，选中 ", a, b" 形式列出的值
    /// </summary>
    public void SetCheckList(CheckBoxList cbl, string sql, string selected)
    {
        cbl.Items.Clear();
        foreach (DataRow r in new SqlDatacns().dt(sql).Rows)
            cbl.Items.Add(new ListItem(r["name"].ToString(), r["code"].ToString()));
        SetCheckValues(cbl, selected);
    }

    private void SetCheckValues(CheckBoxList cbl, string selected)
    {
        // Spaces are removed and commas are added at both ends so each value is matched whole. For
        // example, ", a, b" becomes ",,a,b,", which contains ",a," but not ",ab,".
        string list = "," + (selected ?? "").Replace(" ", "") + ",";
        foreach (ListItem li in cbl.Items)
            li.Selected = list.Contains("," + li.Value + ",");
    }

    /// <summary>
    /// 选中项的值，形如 ", a, b"，无选中项时为空
    /// </summary>
    public string Get_ChecklistValues(CheckBoxList cbl)
    {
        // Starts empty and prefixes each selected value with ", ". Selecting a and b therefore
        // yields ", a, b", the form that SetCheckValues and Com_Navigation.CheckPower read.
        string s = "";
        foreach (ListItem li in cbl.Items)
            if (li.Selected)
                s += ", " + li.Value;
        return s;
    }

    public void SetGridView(GridView gv)
    {
        gv.AutoGenerateColumns = true;
        gv.AllowPaging = true;
        gv.PageSize = 20;
    }

    public void SetGridView(GridView gv, SqlDataSource ds, string key, int cellpadding)
    {
        // An empty key means the grid gets no data key names.
        SetGridView(gv, ds, key == "" ? new string[0] : new string[] { key }, cellpadding);
    }

    public void SetGridView(GridView gv, SqlDataSource ds, string[] keys, int cellpadding)
    {
        SetGridView(gv);
        // Only properties are set here; this method does not call DataBind.
        gv.DataSourceID = ds.ID;
        gv.DataKeyNames = keys;
        gv.CellPadding = cellpadding;
    }

    /// <summary>
    /// 以查询结果作为表格数据
    /// </summary>
    public void SetGridView(GridView gv, string sql, string key)
    {
        SetGridView(gv);
        // DataSourceID is cleared because a grid with both DataSourceID and DataSource set throws
        // when it binds. The caller still has to call DataBind.
        gv.DataSourceID = null;
        gv.DataKeyNames = key == "" ? new string[0] : new string[] { key };
        gv.DataSource = new SqlDatacns().dt(sql);
    }

    /// <summary>
    /// 清空容器内的输入控件
    /// </summary>
    public void ControlReset(Control container)
    {
        foreach (Control c in container.Controls)
        {
            // Each input type is cleared in its own way. A RadioButton is handled as a CheckBox
            // because it derives from CheckBox.
            if (c is TextBox) ((TextBox)c).Text = "";
            else if (c is CheckBox) ((CheckBox)c).Checked = false;
            else if (c is HiddenField) ((HiddenField)c).Value = "";
            else if (c is ListControl) ((ListControl)c).ClearSelection();
            // Recursion runs for every child, so inputs inside panels and other nested containers
            // are cleared too.
            ControlReset(c);
        }
    }

    /// <summary>
    /// 给控件赋值，空值（DBNull）视为空串
    /// </summary>
    public void SetValue(Control c, object value)
    {
        // Null and DBNull both become an empty string, and a DateTime keeps only its date, in
        // yyyy-MM-dd form.
        string s = value == null || value is DBNull ? "" : value.ToString();
        if (value is DateTime) s = ((DateTime)value).ToString("yyyy-MM-dd");
        // A CheckBox is checked for "True" (the text GetValue produces) or "1". A list control
        // keeps its old selection when the value is not among its items, which avoids the
        // exception SelectedValue throws for unknown values.
        if (c is TextBox) ((TextBox)c).Text = s;
        else if (c is HiddenField) ((HiddenField)c).Value = s;
        else if (c is Label) ((Label)c).Text = s;
        else if (c is CheckBox) ((CheckBox)c).Checked = s == "True" || s == "1";
        else if (c is ListControl && ((ListControl)c).Items.FindByValue(s) != null) ((ListControl)c).SelectedValue = s;
    }

    public string GetValue(Control c)
    {
        // TextBox input is trimmed; every other control returns its value as stored.
        if (c is TextBox) return ((TextBox)c).Text.Trim();
        if (c is HiddenField) return ((HiddenField)c).Value;
        // Returns "True" or "False", which SetValue accepts back.
        if (c is CheckBox) return ((CheckBox)c).Checked.ToString();
        if (c is ListControl) return ((ListControl)c).SelectedValue;
        if (c is Label) return ((Label)c).Text;
        return "";
    }

    public int GetIntValue(Control c)
    {
        int i;
        // Empty or non-numeric input leaves i at 0, so a result of 0 can also mean no valid
        // number.
        int.TryParse(GetValue(c), out i);
        return i;
    }
}
