<%@ Page Language="C#" AutoEventWireup="true" Inherits="ASP.opt_jx_tjbb" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div id="right_list" runat="server">
        <asp:LinkButton ID="sc_def" runat="server" OnClick="sc_def_Click">基本统计</asp:LinkButton>
        <asp:LinkButton ID="sc_stat" runat="server" OnClick="sc_stat_Click">登录统计</asp:LinkButton>
        <asp:Label ID="msg_panel" runat="server" CssClass="msgstr"></asp:Label>

        <asp:GridView ID="gv1" runat="server" CellPadding="4">
        </asp:GridView>
        <asp:SqlDataSource ID="ds1" runat="server" ConnectionString="<%$ ConnectionStrings:constr %>"></asp:SqlDataSource>
        <div class="dv_space">
            共 <asp:Label ID="recordcount" runat="server"></asp:Label> 项数据
        </div>
    </div>
</asp:Content>
