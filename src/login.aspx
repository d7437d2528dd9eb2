<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="login.cs" Inherits="login" Culture="auto" UICulture="auto" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
    <title></title>
</head>
<body>
<form id="form1" runat="server">
    <div id="header">
        <h1><asp:Label ID="msg_sysinf" runat="server"></asp:Label></h1>
        <p><asp:Label ID="msg_unitinf" runat="server"></asp:Label></p>
        <p><a href="default.aspx">首页</a></p>
    </div>
    <fieldset>
    <ol>
        <li><asp:Label runat="server" AssociatedControlID="log_username">账号</asp:Label>
            <asp:TextBox ID="log_username" runat="server"></asp:TextBox>
        </li>
        <li><asp:Label runat="server" AssociatedControlID="log_password">密码</asp:Label>
            <asp:TextBox ID="log_password" runat="server" TextMode="Password"></asp:TextBox>
        </li>
        <li><asp:Button ID="logon" runat="server" Text="登录" OnClick="logon_Click" />
            <asp:Button ID="logon2" runat="server" Text="找回密码" OnClick="logon2_Click" CausesValidation="False" />
        </li>
        <li><asp:Label ID="msg_logon" runat="server"></asp:Label></li>
    </ol>
    </fieldset>
</form>
</body>
</html>
