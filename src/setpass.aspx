<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="setpass.aspx.cs" Inherits="SetPass" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div id="right_getback" runat="server">
        <fieldset>
        <ol>
            <li><asp:Label runat="server" AssociatedControlID="gb_bh">学号</asp:Label>
                <asp:TextBox ID="gb_bh" runat="server" CssClass="required"></asp:TextBox>
                <asp:RequiredFieldValidator CssClass="msgstr" ID="rfv_xh" runat="server" 
                    ErrorMessage="*学号不能为空" ControlToValidate="gb_bh" Display="Dynamic">*</asp:RequiredFieldValidator>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="gb_xm">姓名</asp:Label>
                <asp:TextBox ID="gb_xm" runat="server" CssClass="required"></asp:TextBox>
                <asp:RequiredFieldValidator CssClass="msgstr" ID="rfv_xm" runat="server" 
                    ErrorMessage="*姓名不能为空" ControlToValidate="gb_xm" Display="Dynamic">*</asp:RequiredFieldValidator>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="gb_sfzh">身份证号</asp:Label>
                <asp:TextBox ID="gb_sfzh" runat="server" CssClass="required"></asp:TextBox>
                <asp:RequiredFieldValidator CssClass="msgstr" ID="rfv_sfzh" runat="server" 
                    ErrorMessage="*身份证号不能为空" ControlToValidate="gb_sfzh" Display="Dynamic">*</asp:RequiredFieldValidator>
            </li>
            <li><asp:Button ID="Getpass" runat="server" Text="验 证" 
                    OnClick="Getpass_Click" CssClass="a_command" />
            </li>
            <li><asp:Label ID="msg_getback" runat="server" CssClass="msgstr"></asp:Label>
            </li>
        </ol>
        </fieldset>
    </div>
    <div id="right_setpass" runat="server" visible="false">
        <fieldset>
        <ol>
            <li><asp:Label runat="server" AssociatedControlID="username">账号</asp:Label>
                <asp:Label ID="username" runat="server"></asp:Label>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="newpass">新密码</asp:Label>
                <asp:TextBox ID="newpass" runat="server" TextMode="Password"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="newpass2">确认密码</asp:Label>
                <asp:TextBox ID="newpass2" runat="server" TextMode="Password"></asp:TextBox>
                <asp:CompareValidator ID="chk_password" runat="server" CssClass="msgstr" 
                    ErrorMessage="* 输入密码不一致" Display="Dynamic" ControlToCompare="newpass" 
                    ControlToValidate="newpass2">*</asp:CompareValidator>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="mailname">预留邮箱</asp:Label>
                <asp:TextBox ID="mailname" runat="server"></asp:TextBox>
                <asp:Label ID="mailsite" runat="server"></asp:Label>
            </li>
            <li><asp:Button ID="Setpass" runat="server" Text="重设密码" 
                    OnClick="Setpass_Click" CssClass="a_command" />
            </li>
            <li><asp:Label ID="msg_setpass" runat="server" CssClass="msgstr"></asp:Label>
                <asp:HiddenField ID="key" runat="server" />
            </li>
        </ol>
        </fieldset>
    </div>
</asp:Content>
