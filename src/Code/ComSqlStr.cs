/*
 * Holds SQL text for lookup lists. Every query returns a code column, used as the item value, and
 * a name column, used as the display text. ControlSetting.SetDropList and SetCheckList read these
 * two columns.
 */
using System;

/// <summary>
/// 常用下拉列表的查询语句（code 为值，name 为文本）
/// </summary>
public class ComSqlStr
{
    public const string yx = "select code, '[' + code + '] ' + name as name from [code_dw_yx] order by code";

    public const string dwtype = "select code, name from [code_dwtype] order by code";

    public const string xq = "select name as code, name from [code_xiaoqu] order by code";

    /// <summary>
    /// 指定类型的单位
    /// </summary>
    public static string getyx(string type)
    {
        // Single quotes in type are doubled so the value stays inside the SQL literal, and a null
        // type becomes an empty string.
        return "select code, '[' + code + '] ' + name as name from [code_dw_yx] where type='" + (type ?? "").Replace("'", "''") + "' order by code";
    }
}
