<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ASP/opt_xtrz.cs" Inherits="ASP.opt_xtrz" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div>
    操作
        <asp:DropDownList ID="operation" runat="server">
        </asp:DropDownList>
    页面
        <asp:DropDownList ID="thepage" runat="server">
        </asp:DropDownList>
    记录数
        <asp:DropDownList ID="st_records" runat="server">
            <asp:ListItem Value="0">全部</asp:ListItem>
            <asp:ListItem Value="50">50</asp:ListItem>
            <asp:ListItem Value="100">100</asp:ListItem>
            <asp:ListItem Value="500">500</asp:ListItem>
        </asp:DropDownList>
    </div>
    <div>
    日期
        <asp:TextBox ID="thedate" runat="server"></asp:TextBox>
    IP
        <asp:TextBox ID="ip" runat="server"></asp:TextBox>
    内容
        <asp:TextBox ID="contents" runat="server"></asp:TextBox>
    用户/对象
        <asp:TextBox ID="theobject" runat="server"></asp:TextBox>
        <asp:LinkButton ID="sc_submit" runat="server" OnClick="databind">查 询</asp:LinkButton>
        <asp:LinkButton ID="sc_stat" runat="server" OnClick="sc_stat_Click">登录统计</asp:LinkButton>
    </div>
    <div>
        <asp:Label ID="msg_panel" runat="server" CssClass="msgstr"></asp:Label>
        <asp:Label ID="msg_userinf" runat="server"></asp:Label>
        <asp:LinkButton ID="sc_lookup" runat="server">查看用户</asp:LinkButton>
    </div>

    <div id="right_list" runat="server">
        <asp:GridView ID="gv1" runat="server" AutoGenerateColumns="True" AllowPaging="True" 
            CellPadding="4" DataSourceID="ds1" OnSelectedIndexChanging="gv1_rowselect">
            <Columns>
                <asp:CommandField ButtonType="Link" ShowSelectButton="True" SelectText="选择" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="ds1" runat="server"></asp:SqlDataSource>
    </div>
    <div id="right_stat" runat="server" visible="false">
        <asp:GridView ID="gv2" runat="server" AutoGenerateColumns="True" CellPadding="4">
        </asp:GridView>
        <asp:SqlDataSource ID="ds2" runat="server"></asp:SqlDataSource>
    </div>
    <div class="dv_space">
        共 <asp:Label ID="recordcount" runat="server"></asp:Label> 项数据
    </div>
</asp:Content>
