<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Signin.cs" Inherits="Signin" Culture="auto" UICulture="auto" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
    <title>签到</title>
</head>
<body>
    <form id="form1" runat="server">
    <div>
        <h1><asp:Label ID="msg_sysinf" runat="server"></asp:Label></h1>
        <p><asp:Label ID="msg_unitinf" runat="server"></asp:Label></p>
    </div>
    <div>
        <fieldset>
        <ol>
            <li>设备地址：<asp:Label ID="e_macid" runat="server"></asp:Label></li>
            <li>设备名称：<asp:Label ID="e_macname" runat="server"></asp:Label></li>
            <li>预约账号：<asp:Label ID="e_ordername" runat="server"></asp:Label></li>
            <li><asp:Label runat="server" AssociatedControlID="e_signcode">预约授权码</asp:Label>
                <asp:TextBox ID="e_signcode" runat="server"></asp:TextBox>
            </li>
            <li><asp:Button ID="logon" runat="server" Text="签 到" OnClick="logon_Click" />
                <asp:Button ID="gologin" runat="server" Text="登录系统" OnClick="gologin_Click" />
            </li>
            <li><asp:Label ID="msg_logon" runat="server"></asp:Label></li>
        </ol>
        </fieldset>
    </div>
    </form>
</body>
</html>
