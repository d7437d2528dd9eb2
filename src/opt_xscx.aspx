<%@ Page Language="C#" AutoEventWireup="true" Inherits="ASP.opt_xscx" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div id="right_list" runat="server">
    所在院系
        <asp:DropDownList ID="sc_yx" runat="server" AutoPostBack="True">
        </asp:DropDownList>
    姓名
        <asp:TextBox ID="sc_value" runat="server"></asp:TextBox>
        <asp:Button ID="sc_submit" runat="server" Text="查 询" />
        <asp:LinkButton ID="export" runat="server" OnClick="export_Click">导出</asp:LinkButton>
        <asp:Label ID="sysmsg" runat="server" CssClass="msgstr"></asp:Label>

        <div id="stulist" runat="server"></div>

        <asp:GridView ID="gv1" runat="server" DataSourceID="ds1" AutoGenerateColumns="False" 
            CellPadding="4" OnSelectedIndexChanging="RowSelect" OnDataBound="gv1_DataBound">
            <Columns>
                <asp:CommandField ButtonType="Link" ShowSelectButton="True" SelectText="查看" />
                <asp:BoundField DataField="院系" HeaderText="院系" />
                <asp:BoundField DataField="学号" HeaderText="学号" />
                <asp:BoundField DataField="姓名" HeaderText="姓名" />
                <asp:BoundField DataField="性别" HeaderText="性别" />
                <asp:BoundField DataField="民族" HeaderText="民族" />
                <asp:BoundField DataField="联系方式" HeaderText="联系方式" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="ds1" runat="server"></asp:SqlDataSource>
        <div class="dv_space">
            共 <asp:Label ID="recordcount" runat="server"></asp:Label> 项数据
        </div>
    </div>
</asp:Content>
