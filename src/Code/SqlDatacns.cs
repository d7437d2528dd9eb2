/*
 * Runs SQL against the constr database, opening a new connection for every call and closing it
 * when the call ends. Scl returns a single value, Exc a row count and DBtopline the first row; dt
 * and ds return filled tables.
 */
using System;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// 数据库访问
/// </summary>
public class SqlDatacns
{
    /// <summary>
    /// Copied from Config when the instance is created, and can be changed per instance before a
    /// call.
    /// </summary>
    public string Constr = Config.Constr;

    private T Run<T>(string sql, SqlParameter[] ps, Func<SqlCommand, T> f)
    {
        using (SqlConnection cn = new SqlConnection(Constr))
        using (SqlCommand cmd = new SqlCommand(sql, cn))
        {
            // The caller's own parameter objects are added, and a SqlParameter can belong to only
            // one command at a time. A parameter that has been used once therefore cannot be
            // passed again; Userinf.Copy makes fresh ones.
            cmd.Parameters.AddRange(ps);
            cn.Open();
            return f(cmd);
        }
    }

    /// <summary>
    /// 返回首行首列，数据库拒绝该语句时为 null
    /// </summary>
    public object Scl(string sql, params SqlParameter[] ps)
    {
        // Only a SqlException becomes null. A query with no rows also gives null from
        // ExecuteScalar, and other exceptions propagate.
        try { return Run(sql, ps, c => c.ExecuteScalar()); }
        catch (SqlException) { return null; }
    }

    /// <summary>
    /// 执行语句，返回影响行数
    /// </summary>
    public int Exc(string sql, params SqlParameter[] ps)
    {
        // Database errors propagate from this method, unlike in Scl.
        return Run(sql, ps, c => c.ExecuteNonQuery());
    }

    /// <summary>
    /// 返回首行各列，无数据时为空数组
    /// </summary>
    public object[] DBtopline(string sql, params SqlParameter[] ps)
    {
        DataTable t = dt(sql, ps);
        return t.Rows.Count > 0 ? t.Rows[0].ItemArray : new object[0];
    }

    public DataTable dt(string sql, params SqlParameter[] ps)
    {
        return ds(sql, ps).Tables[0];
    }

    public DataSet ds(string sql, params SqlParameter[] ps)
    {
        using (SqlDataAdapter da = new SqlDataAdapter(sql, Constr))
        {
            da.SelectCommand.Parameters.AddRange(ps);
            DataSet d = new DataSet();
            // Fill opens and closes the connection itself.
            da.Fill(d);
            return d;
        }
    }

    /// <summary>
    /// 连接随用随关，无需另外关闭
    /// </summary>
    public void Close()
    {
    }
}
