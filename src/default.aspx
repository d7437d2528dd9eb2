<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ASP/_Default.cs" Inherits="ASP._Default" MasterPageFile="~/MasterPage.master" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <h2>公告资讯</h2>
    <div id="post" runat="server"></div>
    <p><a href="showcontent.aspx">更多公告</a></p>
</asp:Content>
