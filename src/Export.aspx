<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Export.cs" Inherits="Export" Culture="auto" UICulture="auto" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>数据导出</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2 id="head" runat="server"></h2>
        <asp:GridView ID="gv1" runat="server" CellPadding="4">
        </asp:GridView>
    </form>
</body>
</html>
