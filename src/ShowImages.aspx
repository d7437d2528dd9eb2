<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ShowImages.cs" Inherits="ShowImages" MasterPageFile="~/MasterPage.master" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <h3>图片展示</h3>
</asp:Content>
