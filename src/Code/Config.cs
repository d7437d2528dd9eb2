/*
 * Exposes settings from Web.config, reading them again on every property access, so nothing is
 * cached here.
 */
using System;
using System.Configuration;

/// <summary>
/// 系统配置（取自 Web.config）
/// </summary>
public class Config
{
    public static string Constr
    {
        // Reads the connection string named constr; SqlDatacns copies it when each instance is
        // created.
        get { return ConfigurationManager.ConnectionStrings["constr"].ConnectionString; }
    }

    public static string Sysname { get { return ConfigurationManager.AppSettings["Sysname"]; } }

    public static string Sysvers { get { return ConfigurationManager.AppSettings["Sysvers"]; } }

    public static string Unitinf { get { return ConfigurationManager.AppSettings["Unitinf"]; } }

    public static string SiteName { get { return ConfigurationManager.AppSettings["SiteName"]; } }

    public static string RandUpFolder { get { return ConfigurationManager.AppSettings["RandUpFolder"]; } }

    /// <summary>
    /// A missing setting converts to 0, and text that is not an integer throws FormatException.
    /// </summary>
    public static int MaxErrTimes { get { return Convert.ToInt32(ConfigurationManager.AppSettings["MaxErrTimes"]); } }
}
