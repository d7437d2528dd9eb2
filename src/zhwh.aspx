<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="zhwh.aspx.cs" Inherits="opt_zhwh" MasterPageFile="~/MasterPage.master" meta:resourcekey="PageResource1" MaintainScrollPositionOnPostback="true" Culture="auto" UICulture="auto" EnableEventValidation="false" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <p><asp:Label ID="msg_Edit" runat="server" meta:resourcekey="msg_EditResource1"></asp:Label></p>
    <div id="right_edit" runat="server">
        <fieldset>
        <ol>
            <li><asp:Label runat="server" AssociatedControlID="userinf">当前账号</asp:Label>
            <asp:Label ID="userinf" runat="server" meta:resourcekey="userinfResource1"></asp:Label>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="usname">用户名前缀</asp:Label>
            <asp:TextBox ID="usname" runat="server" Enabled="False" CssClass="note" 
                    ToolTip="以学号为前缀，后跟随机数字，如需个性化设置可修改用户名，但必须保证唯一性" 
                    meta:resourcekey="usnameResource1"></asp:TextBox>
            </li>
            <li>
            <div id="undiv" runat="server">
            <asp:Label runat="server" AssociatedControlID="psw_old">旧密码</asp:Label>
            <asp:TextBox ID="psw_old" runat="server" meta:resourcekey="psw_oldResource1"></asp:TextBox>
            <asp:RequiredFieldValidator 
                    CssClass="msgstr" ID="rv_op"  runat="server" 
                    ErrorMessage="*请输入原始密码" ControlToValidate="psw_old" Display="Dynamic" 
                    meta:resourcekey="rv_opResource1">*</asp:RequiredFieldValidator>
            </div>
            </li>
            <li>
                <asp:Label runat="server" 
                    AssociatedControlID="psw_new">新密码(若无需修改请留空)</asp:Label>
                <asp:TextBox ID="psw_new" runat="server" TextMode="Password" 
                    meta:resourcekey="psw_newResource1"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" 
                    AssociatedControlID="psw_new2">确认密码</asp:Label>
                <asp:TextBox ID="psw_new2" runat="server" CssClass="note" 
                    TextMode="Password" ToolTip="必须与上面的密码字段输入一致" 
                    meta:resourcekey="psw_new2Resource1"></asp:TextBox>
             <asp:CompareValidator ID="rv_password" runat="server" CssClass="msgstr" 
                    ErrorMessage="* 输入密码不一致" Display="Dynamic" ControlToCompare="psw_new" 
                    ControlToValidate="psw_new2" meta:resourcekey="rv_passwordResource1">*</asp:CompareValidator>
            </li>
            <li><asp:Label runat="server" 
                    AssociatedControlID="email">预留邮箱</asp:Label>
                <asp:TextBox ID="email" runat="server" CssClass="required" 
                    meta:resourcekey="emailResource1"></asp:TextBox>
                <asp:RequiredFieldValidator 
                    CssClass="msgstr" ID="rv_ml1" runat="server" ErrorMessage="*邮箱地址" 
                    ControlToValidate="email" Display="Dynamic" 
                    meta:resourcekey="rv_ml1Resource1">*</asp:RequiredFieldValidator>
                <asp:RegularExpressionValidator ID="rv_ml2" runat="server" 
                    ErrorMessage="*错误的邮箱格式" ControlToValidate="email" 
                    ValidationExpression="^(([\w\-]+)|(([\-_\.]+)){1})([0-9-a-zA-Z.]*)@((([0-9a-zA-Z]+(-[0-9a-zA-Z]+)*)\.)+([a-zA-Z0-9]*[-]{0,1}[a-zA-Z0-9])+|((192\.168(\.(([1]?[0-9]{0,2})|[2](([0-4][0-9]?)|([5][0-5]?)))){2})|((127.0.0\.1))))$" 
                    CssClass="msgstr" Display="Dynamic" 
                    meta:resourcekey="rv_ml2Resource1">*</asp:RegularExpressionValidator>
            </li>
            <li><asp:Button ID="usinf_submit" runat="server" Text="保 存"  
                    OnClick="clk_save_Click" CssClass="a_command" 
                    meta:resourcekey="usinf_submitResource1" />
            </li>
        </ol>
    </fieldset>
    </div>
</asp:Content>
