<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ASP/opt_xx_myinfor.cs" Inherits="ASP.opt_xx_myinfor" MasterPageFile="~/MasterPage.master" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <p>
        <asp:Label ID="xx_usn" runat="server"></asp:Label>
        <asp:Label ID="xx_xm" runat="server"></asp:Label>
        <asp:Label ID="xx_tel" runat="server"></asp:Label>
        <asp:Label ID="xx_email" runat="server"></asp:Label>
        <asp:Label ID="xx_dw" runat="server"></asp:Label>
    </p>
    <div id="right_list" runat="server">
        <h3>我的预约（共 <asp:Label ID="recordcount" runat="server"></asp:Label> 条）</h3>
        <asp:GridView ID="gv1" runat="server" DataSourceID="ds1" DataKeyNames="编号"
            OnDataBound="gv1_DataBound" OnRowDeleting="gv1_RowDeleting">
            <Columns>
                <asp:CommandField ButtonType="Link" ShowDeleteButton="True" DeleteText="取消" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="ds1" runat="server" />
    </div>
    <h3>公告资讯</h3>
    <div id="post" runat="server"></div>
</asp:Content>
