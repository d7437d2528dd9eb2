<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ASP/ShowContent.cs" Inherits="ASP.ShowContent" MasterPageFile="~/MasterPage.master" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div id="M_right" runat="server">
        <h2>公告资讯</h2>
        <div id="right_show_list" runat="server"></div>
        <div id="right_show_contents" runat="server"></div>
    </div>
</asp:Content>
