/*
 * Manages a user's photo through a Userinf_Com loaded once in the constructor. DeleteOldFile
 * removes the stored photo from the photo folder, passing its name without the extension, and
 * SaveToDb writes a new file name to users_stu.
 */
using System;
using System.Data.SqlClient;

/// <summary>
/// 用户照片
/// </summary>
public class app_userpic
{
    public const string PicFolder = "photo";
    public string picchildfolder = PicFolder;
    private Userinf_Com user;

    public app_userpic(int userid)
    {
        user = new Userinf_Com(userid);
    }

    public void DeleteOldFile()
    {
        FileExc fe = new FileExc();
        fe.ChildFolder = picchildfolder;
        fe.DeleteFile(System.IO.Path.GetFileNameWithoutExtension(user.picfilename));
    }

    /// <summary>
    /// 记录照片文件名
    /// </summary>
    public void SaveToDb(string filename)
    {
        user.EnsureStu();
        new SqlDatacns().Exc("update [users_stu] set pic=@pic where id=@id", new SqlParameter("@pic", filename), new SqlParameter("@id", user.userid));
    }
}
