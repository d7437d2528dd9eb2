/*
 * Holds one menu row returned by Com_Navigation.GetNav; zeros and empty strings mean no row
 * matched.
 */
using System;

/// <summary>
/// 一个菜单项
/// </summary>
public class OneNav
{
    public int id;
    public int fid;
    public string title = "";
    public string roles = "";
}
