namespace ASP
{
    /// <summary>
    /// 应用程序类：ASP 目录下的页面以它为 ApplicationInstance 的类型
    /// </summary>
    public class global_asax : System.Web.HttpApplication
    {
    }
}
