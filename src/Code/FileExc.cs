/*
 * Saves, lists and deletes uploaded files under ~/upfiles/, then the RandUpFolder setting, then
 * ChildFolder. ChildFolder must be set before any call, because every path is built from it at
 * call time. Upload fills FileID, FileType and FilePath for the saved file. The other methods find
 * files by FileID alone, with any extension, and accept several IDs joined by commas.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;

/// <summary>
/// 上传文件的保存、列出与删除（~/upfiles/随机目录/子目录/文件编号.扩展名）
/// </summary>
public class FileExc
{
    public string ChildFolder = "";
    public string FileID = "";
    public string FileType = "";
    public string FilePath = "";

    private string WebFolder
    {
        // An empty ChildFolder puts files directly in the random folder.
        get { return "~/upfiles/" + Config.RandUpFolder + "/" + (ChildFolder == "" ? "" : ChildFolder + "/"); }
    }

    private string Folder
    {
        get { return HttpContext.Current.Server.MapPath(WebFolder); }
    }

    /// <summary>
    /// 扩展名是否在允许的列表中，列表形如 ".jpg.png."
    /// </summary>
    public bool CheckFileType(string filename, string types)
    {
        string ext = Path.GetExtension(filename).ToLower();
        // The list must end with a dot. With ".jpg.png.", the name "a.PNG" gives ".png" and
        // matches ".png.", while a name without an extension gives "" and is refused.
        return ext != "" && types.ToLower().Contains(ext + ".");
    }

    public bool Upload(FileUpload fu)
    {
        if (!fu.HasFile)
            return false;
        Directory.CreateDirectory(Folder);
        // The ID is the local time to the millisecond followed by a random number from 1000 to
        // 9998, since Next excludes its upper bound.
        FileID = DateTime.Now.ToString("yyyyMMddHHmmssfff") + new Random().Next(1000, 9999);
        FileType = Path.GetExtension(fu.FileName).ToLower();
        FilePath = Path.Combine(Folder, FileID + FileType);
        fu.SaveAs(FilePath);
        // Success is judged by whether the file exists after SaveAs.
        return File.Exists(FilePath);
    }

    private string[] Find(string id)
    {
        // An empty ID or a missing folder gives no files. GetFileName drops any directory part of
        // the ID, and the pattern matches the ID with any extension.
        return id.Trim() == "" || !Directory.Exists(Folder) ? new string[0] : Directory.GetFiles(Folder, Path.GetFileName(id.Trim()) + ".*");
    }

    /// <summary>
    /// 删除以逗号分隔的文件编号对应的文件
    /// </summary>
    public void DeleteFile(string ids)
    {
        // A null list counts as empty, and empty entries between commas match nothing.
        foreach (string id in (ids ?? "").Split(','))
            foreach (string f in Find(id))
                File.Delete(f);
    }

    /// <summary>
    /// 以逗号分隔的文件编号对应文件的链接
    /// </summary>
    public string FileListStr(string ids)
    {
        StringBuilder sb = new StringBuilder();
        // Each link points at the absolute URL of the folder plus the file name, and opens in a
        // new window.
        foreach (string id in (ids ?? "").Split(','))
            foreach (string f in Find(id))
                sb.Append("<a href=\"" + VirtualPathUtility.ToAbsolute(WebFolder) + Path.GetFileName(f) + "\" target=\"_blank\">" + Path.GetFileName(f) + "</a> ");
        return sb.ToString();
    }
}
