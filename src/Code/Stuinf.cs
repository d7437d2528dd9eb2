using System;

/// <summary>
/// 学生信息汇总
/// </summary>
public class Stuinf : Userinf_Com
{
    /// <summary>
    /// 当前登录用户
    /// </summary>
    public Stuinf() : this(MySession.UserID)
    {
    }

    public Stuinf(int id) : base(id)
    {
    }

    /// <summary>
    /// 所在单位名称
    /// </summary>
    public string dw
    {
        get { return yxmc; }
    }
}
