/*
 * Produces the MD5 hex digest that Userinf compares with stored passwords.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 字符串编码
/// </summary>
public class StrCoding
{
    /// <summary>
    /// MD5 摘要（UTF-8，小写十六进制）
    /// </summary>
    public string get_MD5Str(string str)
    {
        using (MD5 md5 = MD5.Create())
        {
            // A null input hashes like an empty string, and the result is 32 lowercase hex
            // characters.
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str ?? ""));
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }
    }
}
