<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="xx_jjxx.aspx.cs" Inherits="opt_xx_jjxx" MasterPageFile="~/MasterPage.master" meta:resourcekey="PageResource1" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div id="right_edit" runat="server">
    <asp:Label ID="e_message" runat="server" Text="说明：个人基本信息" 
            meta:resourcekey="e_messageResource1"></asp:Label>
        <ul>
        <li>初始密码已设置身份证号码(X请取小写x)，如需修改请采用自助服务</li>
        </ul>

        <fieldset>
        <ol>
             <li><asp:Label runat="server" AssociatedControlID="bh">您的学号</asp:Label>
                 <asp:Label ID="bh" runat="server"  ToolTip=" " meta:resourcekey="bhResource1">学号</asp:Label>
            </li>
            <li><asp:ValidationSummary ID="ValidationSummary1" runat="server" DisplayMode="List" 
                    ForeColor="#CC0000" meta:resourcekey="ValidationSummary1Resource1" />
            </li>
            <li>
            <asp:Label runat="server" AssociatedControlID="xm">您的姓名</asp:Label>
            <asp:TextBox ID="xm" runat="server" CssClass="required" meta:resourcekey="xmResource1"></asp:TextBox>
            <asp:RequiredFieldValidator
            CssClass="msgstr" ID="rv_xm" runat="server" ErrorMessage="*姓名不能为空"
            ControlToValidate="xm" Display="Dynamic" meta:resourcekey="rv_xmResource1">*</asp:RequiredFieldValidator>
            </li>
            <li>
            <asp:Label runat="server" AssociatedControlID="xb">您的性别</asp:Label>
            <asp:DropDownList ID="xb" name="gender" runat="server" CssClass="required" 
                    AppendDataBoundItems="True" meta:resourcekey="xbResource1">
                        <asp:ListItem meta:resourcekey="ListItemResource1">男</asp:ListItem>
                        <asp:ListItem meta:resourcekey="ListItemResource2">女</asp:ListItem>
            </asp:DropDownList>
            <asp:RequiredFieldValidator
            CssClass="msgstr" ID="rv_xb" runat="server" ErrorMessage="*请选择性别"
            ControlToValidate="xb" Display="Dynamic" meta:resourcekey="rv_xbResource1">*</asp:RequiredFieldValidator>
            </li>
            <li>
            <asp:Label runat="server" AssociatedControlID="mz">民族</asp:Label>
            <asp:DropDownList ID="mz" name="nation" runat="server" CssClass="required" 
                    AppendDataBoundItems="True" meta:resourcekey="mzResource1">
            </asp:DropDownList>
            <asp:RequiredFieldValidator
            CssClass="msgstr" ID="rv_mz" runat="server" ErrorMessage="*请选择民族" 
                    ControlToValidate="mz" Display="Dynamic" meta:resourcekey="rv_mzResource1">*</asp:RequiredFieldValidator>
            </li>
            <li>
             <asp:Label runat="server" AssociatedControlID="email">电子邮箱</asp:Label>
            <asp:TextBox ID="email" runat="server" CssClass="required" 
                    meta:resourcekey="emailResource1"></asp:TextBox>
            <asp:RequiredFieldValidator
            CssClass="msgstr" ID="rv_ml1" runat="server" ErrorMessage="*邮箱地址" 
                    ControlToValidate="email" Display="Dynamic" 
                    meta:resourcekey="rv_ml1Resource1">*</asp:RequiredFieldValidator>
            <asp:RegularExpressionValidator ID="rv_ml2" runat="server" 
                    ErrorMessage="*错误的邮箱格式" ControlToValidate="email" ValidationExpression="^(([\w\-]+)|(([\-_\.]+)){1})([0-9-a-zA-Z.]*)@((([0-9a-zA-Z]+(-[0-9a-zA-Z]+)*)\.)+([a-zA-Z0-9]*[-]{0,1}[a-zA-Z0-9])+|((192\.168(\.(([1]?[0-9]{0,2})|[2](([0-4][0-9]?)|([5][0-5]?)))){2})|((127.0.0\.1))))$" 
                    CssClass="msgstr" Display="Dynamic" 
                    meta:resourcekey="rv_ml2Resource1">*</asp:RegularExpressionValidator>
             </li>
             <li><asp:Label runat="server" AssociatedControlID="yddh">移动电话</asp:Label>
            <asp:TextBox ID="yddh" runat="server" CssClass="required" 
                    meta:resourcekey="yddhResource1"></asp:TextBox>
            <asp:RequiredFieldValidator
            CssClass="msgstr" ID="rv_sj1" runat="server" ErrorMessage="*移动电话不能为空" 
                    ControlToValidate="yddh" Display="Dynamic" 
                    meta:resourcekey="rv_sj1Resource1">*</asp:RequiredFieldValidator>
            <asp:RegularExpressionValidator ID="rv_sj2" runat="server" 
                    ErrorMessage="*电话号码错误" ControlToValidate="yddh" 
                    ValidationExpression="^[1][3-8]\d{9}$" CssClass="msgstr" Display="Dynamic" 
                    meta:resourcekey="rv_sj2Resource1">*</asp:RegularExpressionValidator> 
             </li>
            <li><asp:Button ID="usinf_submit" runat="server" Text="保 存" 
                    OnClick="clk_save_Click" CssClass="a_command" 
                    meta:resourcekey="usinf_submitResource1" />
            </li>
        </ol>
    </fieldset>
    </div>
</asp:Content>
