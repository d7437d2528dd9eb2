/*
 * Lets the signed-in user view and edit their own profile through a Userinf_Com built from
 * MySession.UserID on each request. The first request copies uc's fields into the form.
 * clk_save_Click checks the required fields and then saves in separate steps: the email through
 * Update, an optional .jpg photo through app_userpic, the identity fields through Update_Sfinf and
 * the contact fields through Update_Lxinf. Each of the last three logs success or failure.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class opt_xx_jbxx : System.Web.UI.Page { 
    private SystemLogs Syslog = new SystemLogs();
    public Userinf_Com uc;
    bool check;

	protected void Page_Load(object sender, EventArgs e){
        check = MySession.CheckKey();
        if (!check) return;
        e_message.Text = "";
        // It is built before the IsPostBack check, so clk_save_Click can compare against the
        // stored values.
        uc = new Userinf_Com(MySession.UserID);
        if (!IsPostBack) {
            ControlSetting cs = new ControlSetting();            
            //个人信息
            xm.Text = uc.xm;
            xb.SelectedValue = uc.xb;
            cs.SetDropList(mz, "select code as id, name as code,name from code_mz order by id", uc.mz);    
            jg.Text = uc.jg;
            // A single fixed choice.
            cs.SetDropList(zjlx, new string[] { "居民身份证" }, uc.zjlx);
            sfzh.Text = uc.sfzh;
            csrq.Text = uc.csrq;
            cs.SetDropList(zzmm, "select code as id, name as code,name from code_zzmm order by id", uc.zzmm);
            email.Text = uc.email;
            // Only the label changes for userkind "sir".
            if (uc.userkind == "sir") msg_ssdz.InnerText = "办公地址";
            cs.SetDropList(xq, ComSqlStr.xq, uc.xq);
            yddh.Text = uc.yddh;
            yddhs.Text = uc.yddhs;
            ss.Text = uc.ss;
            qq.Text = uc.qq;
            yjdz.Text = uc.yjdz;
            yzbm.Text = uc.yzbm;
            if (!string.IsNullOrEmpty(uc.picurl)) {
                picmsg.Text = "<a href='" + uc.picurl + "' target='_blank'>查看照片</a>";
            } else {
                picmsg.Text = "尚未上传照片";
            }
        }
    }
    
    protected void clk_save_Click(object sender, EventArgs e) {      
        if (!check) return;
        // If a required field is empty, it returns before anything is saved.
        if (xm.Text == "" || sfzh.Text == "" || mz.SelectedValue == "" || yddh.Text == "" || email.Text == "") {            
            e_message.Text = "姓名、身体证号、民族、移动电话、电子邮箱等信息极为重要，不能为空";
            return;
        }
        //修改邮箱
        if (uc.email != email.Text) {
            // The email is saved only when it changed, and logged only on success.
            uc.email = email.Text;
            if (uc.Update()) Syslog.Save("Edit", "[lxxx] 修改用户邮箱地址成功 [ID]" + uc.userid);
        }
        //上传头像
        if (picupload.HasFile) {
            FileExc fex = new FileExc();          
            // A non-.jpg file returns here, so the identity and contact fields are not saved
            // either.
            if (!fex.CheckFileType(picupload.FileName, ".jpg.")) {
                picmsg.Text = "头像文件只支持.jpg格式";
                return;
            }
            app_userpic app = new app_userpic(uc.userid);
            fex.ChildFolder = app.picchildfolder;
            if (fex.Upload(picupload)) {
                // The old file is removed only after the new upload succeeds; the stored name is
                // FileID plus FileType.
                app.DeleteOldFile();
                app.SaveToDb(fex.FileID + fex.FileType);
                picmsg.Text = "照片已经成功上传 <a href='" + uc.picurl + "' target='_blank'>查看照片</a>";
                Syslog.Save("Edit", "[sfxx] 上传照片成功 [ID]" + uc.picfilename);
            } else {
                picmsg.Text = "照片上传失败，请重试";
                Syslog.Save("Err", "[sfxx] 上传照片失败 [ID]" + uc.picfilename);
            }
        }
        //保存信息                       
        uc.xm = xm.Text;
        uc.xb = xb.SelectedValue;
        uc.mz = mz.SelectedValue;
        uc.jg = jg.Text;
        uc.zjlx = zjlx.SelectedValue;
        uc.sfzh = sfzh.Text;
        uc.csrq = csrq.Text;
        uc.zzmm = zzmm.SelectedValue;
        if (uc.Update_Sfinf()) {
            e_message.Text = "身份信息已经成功保存";
            Syslog.Save("Edit", "[sfxx] 编辑用户身份信息成功 [ID]" + uc.userid);
        } else {
            e_message.Text = "保存身份信息失败，请重试";
            Syslog.Save("Err", "[sfxx] 编辑用户身份信息失败 [ID]" + uc.userid);
        }
        //保存联系信息
        uc.xq = xq.SelectedValue;
        uc.yddh = yddh.Text;
        uc.yddhs = yddhs.Text;
        uc.ss = ss.Text;
        uc.qq = qq.Text;
        uc.yjdz = yjdz.Text;
        uc.yzbm = yzbm.Text;
        if (uc.Update_Lxinf()) {
            // The contact result is appended with +=, so both outcomes show.
            e_message.Text += " 联系信息已经成功保存";
            Syslog.Save("Edit", "[lxxx] 编辑用户联系信息成功 [ID]" + uc.userid);
        } else {
            e_message.Text += " 保存联系信息失败，请重试";
            Syslog.Save("Err", "[lxxx] 编辑用户联系信息失败 [ID]" + uc.userid);
        }
    }
}
