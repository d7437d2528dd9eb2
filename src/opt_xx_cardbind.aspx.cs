/*
 * Shows the cardno query value, cut to 16 characters, and the session user name, and picks the
 * message by whether a card number was given.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class opt_xx_cardbind : System.Web.UI.Page { 
    bool check; 
    
    protected void Page_Load(object sender, EventArgs e){
        check = MySession.CheckKey();
        if (!check) return;
        string cardno = Request.QueryString["cardno"];
        if (!string.IsNullOrEmpty(cardno)) {
            // Values longer than 16 characters keep only their first 16.
            if (cardno.Length > 16) cardno = cardno.Substring(0, 16);
            e_cardno.Text = cardno;
        }
        e_username.Text = MySession.UserName; 
        if (string.IsNullOrEmpty(cardno)) {
            e_msg.Text = "请在一体机刷卡标志处读取卡片信息";
        } else {
            e_msg.Text = "卡片绑定成功，下次您可以直接刷卡登录";
        }
    }
}
