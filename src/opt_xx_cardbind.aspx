<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="opt_xx_cardbind.aspx.cs" Inherits="opt_xx_cardbind" MasterPageFile="~/MasterPage.master" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <fieldset>
    <ol>
        <li>卡号 <asp:Label ID="e_cardno" runat="server"></asp:Label></li>
        <li>账号 <asp:Label ID="e_username" runat="server"></asp:Label></li>
        <li><asp:Label ID="e_msg" runat="server"></asp:Label></li>
    </ol>
    </fieldset>
</asp:Content>
