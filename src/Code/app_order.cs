/*
 * Books resources by date and numbered period, using the tables zy_orders, zy_lock and zy_dwlock
 * through SqlDatacns. Days builds the date items that fill the booking drop-down and the checkbox
 * list of unit closing days; SaveOrderDates rewrites those closing days one date at a time.
 * CheckOneOrder checks the date and the one-booking-per-day rule, and SaveOneOrder does not repeat
 * those checks. SaveOneOrder parses the period list, creates or reads the resource's zy_lock row
 * for that day, refuses the booking if any requested period is already set, inserts the order, and
 * only then sets the lock columns. DeleteOneOrder reads the order back to clear the same columns,
 * and Sign marks today's matching unsigned order at a terminal as signed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

/// <summary>
/// 资源预约：可约日期、时段占用、预约的保存与删除、签到
/// 时段以 ", 1, 3" 形式记录，第 n 时段对应 zy_lock 的 coln 列
/// </summary>
public class app_order
{
    public string[] types = { "PC终端", "多媒体教室", "实验室", "会议室" };
    private static readonly string[] PeriodNames = { "第一节", "第二节", "第三节", "第四节", "第五节", "第六节", "第七节", "第八节" };
    /// <summary>
    /// Number of days, counting today, offered in the closing-day checkbox list; SetOrderDates for
    /// a DropDownList takes its own count instead.
    /// </summary>
    private const int LockDays = 14;
    private SqlDatacns dc = new SqlDatacns();

    private static IEnumerable<ListItem> Days(int days)
    {
        for (int i = 0; i < days; i++)
        {
            DateTime d = DateTime.Today.AddDays(i);
            // The item text adds the Chinese weekday name, while the value is plain yyyy-MM-dd;
            // that value is what the queries compare against zytime.
            yield return new ListItem(d.ToString("yyyy-MM-dd ddd", new System.Globalization.CultureInfo("zh-CN")), d.ToString("yyyy-MM-dd"));
        }
    }

    /// <summary>
    /// 自今天起 days 天的可约日期
    /// </summary>
    public void SetOrderDates(DropDownList ddl, int days)
    {
        ddl.Items.Clear();
        foreach (ListItem li in Days(days))
            ddl.Items.Add(li);
    }

    /// <summary>
    /// 管理单位今后的日期，选中其闭馆日
    /// </summary>
    public void SetOrderDates(CheckBoxList cbl, string dw)
    {
        cbl.Items.Clear();
        foreach (ListItem li in Days(LockDays))
        {
            // Runs one count query per date, and ticks the item when a closing row exists for this
            // unit and date.
            li.Selected = (int)dc.Scl("select count(*) from [zy_dwlock] where zydw=@dw and zytime=@t", new SqlParameter("@dw", dw), new SqlParameter("@t", li.Value)) > 0;
            cbl.Items.Add(li);
        }
    }

    /// <summary>
    /// 保存管理单位的闭馆日
    /// </summary>
    public void SaveOrderDates(CheckBoxList cbl, string dw)
    {
        foreach (ListItem li in cbl.Items)
        {
            // Deleting first and then inserting only ticked dates leaves at most one row per unit
            // and date, and unticking a date removes its row. Dates that are not in the list are
            // not touched.
            dc.Exc("delete from [zy_dwlock] where zydw=@dw and zytime=@t", new SqlParameter("@dw", dw), new SqlParameter("@t", li.Value));
            if (li.Selected)
                dc.Exc("insert into [zy_dwlock] (zydw, zytime) values (@dw, @t)", new SqlParameter("@dw", dw), new SqlParameter("@t", li.Value));
        }
    }

    /// <summary>
    /// Parses a period list into distinct numbers from 1 to 8, in first-seen order. For example, ",
    /// 3, 9, x, 3" splits into "", "3", "9", "x" and "3", and gives [3]; a null or empty string
    /// gives an empty list.
    /// </summary>
    private static List<int> Periods(string cols)
    {
        List<int> list = new List<int>();
        int n;
        foreach (string s in (cols ?? "").Split(','))
            if (int.TryParse(s.Trim(), out n) && n >= 1 && n <= PeriodNames.Length && !list.Contains(n))
                list.Add(n);
        return list;
    }

    /// <summary>
    /// 把表格第 col 列的时段代码换成时段名称
    /// </summary>
    public void ReplaceCol(GridView gv, int col)
    {
        foreach (GridViewRow r in gv.Rows)
        {
            List<string> names = new List<string>();
            // Codes that do not parse or fall outside 1 to 8 are dropped, so such a cell ends up
            // empty.
            foreach (int n in Periods(r.Cells[col].Text))
                names.Add(PeriodNames[n - 1]);
            // For example, ", 1, 3" becomes the first and third period names joined by ", ".
            r.Cells[col].Text = string.Join(", ", names);
        }
    }

    /// <summary>
    /// 检查用户能否在该日预约：日期须在今天及以后，每人每天限一次
    /// </summary>
    public bool CheckOneOrder(string username, string date, ref string error)
    {
        DateTime d;
        // Today is allowed and only earlier days are refused. The string is parsed with the
        // current culture.
        if (!DateTime.TryParse(date, out d) || d < DateTime.Today)
        {
            error = "预约日期有误，请重新选择";
            return false;
        }
        // An existing order for this user on this date, for any resource, blocks the new one.
        if ((int)dc.Scl("select count(*) from [zy_orders] where username=@u and zytime=@t", new SqlParameter("@u", username), new SqlParameter("@t", date)) > 0)
        {
            error = "您当日已有预约，每人每天限预约一次";
            return false;
        }
        return true;
    }

    /// <summary>
    /// 保存预约并生成预约码
    /// </summary>
    public bool SaveOneOrder(string username, string date, int zyid, string cols, ref int code)
    {
        // Random.Next excludes its upper bound, so the code always has six digits, from 100000 to
        // 999999.
        code = new Random().Next(100000, 1000000);
        return SaveOneOrder(username, date, zyid, cols, code);
    }

    /// <summary>
    /// 以指定预约码保存预约并占用时段；时段已被占用或资源不存在时返回 false
    /// </summary>
    public bool SaveOneOrder(string username, string date, int zyid, string cols, int code)
    {
        List<int> ps = Periods(cols);
        // isautosh comes from the resource's managing unit. The result is null when the resource
        // or its unit row is missing, and then nothing is written.
        object autosh = dc.Scl("select d.isautosh from [zy_list] l join [zy_dw] d on d.code=l.gldw where l.id=@id", new SqlParameter("@id", zyid));
        if (ps.Count == 0 || autosh == null)
            return false;
        object[] locked = dc.DBtopline("select col1, col2, col3, col4, col5, col6, col7, col8 from [zy_lock] where zyid=@id and zytime=@t", new SqlParameter("@id", zyid), new SqlParameter("@t", date));
        // The first booking of a resource on a day creates its lock row and skips the conflict
        // check; later bookings test the requested columns instead.
        if (locked.Length == 0)
            dc.Exc("insert into [zy_lock] (zyid, zytime) values (@id, @t)", new SqlParameter("@id", zyid), new SqlParameter("@t", date));
        else
            foreach (int n in ps)
                if ((bool)locked[n - 1])
                    return false;
        // The order keeps cols exactly as given, not the parsed list, and issh copies the unit's
        // auto-approve flag. If no row is inserted, the method returns false, and a lock row
        // created above stays in place.
        if (dc.Exc("insert into [zy_orders] (zyid, username, zytime, yycols, yycode, issh, signed, addtime) values (@id, @u, @t, @cols, @code, @issh, 0, @now)",
            new SqlParameter("@id", zyid), new SqlParameter("@u", username), new SqlParameter("@t", date), new SqlParameter("@cols", cols),
            new SqlParameter("@code", code.ToString()), new SqlParameter("@issh", autosh), new SqlParameter("@now", DateTime.Now)) == 0)
            return false;
        // Locks are set only after the order row exists, so a failed insert leaves no period
        // marked.
        SetLock(zyid, date, ps, true);
        return true;
    }

    /// <summary>
    /// n always comes from Periods, so the column name is always one of col1 to col8; each period
    /// costs one UPDATE.
    /// </summary>
    private void SetLock(int zyid, string date, List<int> ps, bool value)
    {
        foreach (int n in ps)
            dc.Exc("update [zy_lock] set col" + n + "=@v where zyid=@id and zytime=@t", new SqlParameter("@v", value), new SqlParameter("@id", zyid), new SqlParameter("@t", date));
    }

    /// <summary>
    /// 删除预约并释放其时段
    /// </summary>
    public bool DeleteOneOrder(int id)
    {
        // The order is read before it is deleted so that its resource, date and periods are still
        // known for releasing the locks.
        object[] o = dc.DBtopline("select zyid, zytime, yycols from [zy_orders] where id=@id", new SqlParameter("@id", id));
        // A missing order, or a delete that affects no rows, returns false and leaves the locks
        // unchanged.
        if (o.Length == 0 || dc.Exc("delete from [zy_orders] where id=@id", new SqlParameter("@id", id)) == 0)
            return false;
        // SaveOneOrder refuses periods that are already set, so these columns were set by this
        // order, and clearing them frees only its periods.
        SetLock((int)o[0], o[1].ToString(), Periods(o[2].ToString()), false);
        return true;
    }

    /// <summary>
    /// 终端签到：今日该终端资源上预约码相符且未签到的预约记为已签到
    /// </summary>
    public void Sign(string ip, string key, string code, ref string msg)
    {
        if (!new Com_CheckIP().CheckIP(ip, key))
        {
            msg = "终端未登记或密钥错误，不能签到";
            return;
        }
        // Matches on the terminal IP stored on the resource, today's date as yyyy-MM-dd, the
        // trimmed code and the unsigned state, so an order can be signed only once, and only on
        // its own day.
        object id = dc.Scl("select o.id from [zy_orders] o join [zy_list] l on l.id=o.zyid where l.kzqip=@ip and o.zytime=@t and o.yycode=@code and o.signed=0",
            new SqlParameter("@ip", ip), new SqlParameter("@t", DateTime.Today.ToString("yyyy-MM-dd")), new SqlParameter("@code", (code ?? "").Trim()));
        // Success is reported only when the update actually changed a row.
        if (id != null && dc.Exc("update [zy_orders] set signed=1 where id=@id", new SqlParameter("@id", id)) > 0)
            msg = "签到成功";
        else
            msg = "预约码错误或已签到，签到失败";
    }
}
