<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="opt_xt_hmd.aspx.cs" Inherits="opt_xt_hmd" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div>
        <asp:Button ID="CheckInj" runat="server" Text="检查恶意IP" OnClick="CheckInj_Click" />
        <asp:Button ID="DeleteAll" runat="server" Text="清空黑名单" OnClick="DeleteAll_Click" />
        <asp:Label ID="pn_msg" runat="server" CssClass="msgstr"></asp:Label>
    </div>
    <asp:GridView ID="gv1" runat="server" AutoGenerateColumns="True" AllowPaging="True" 
        CellPadding="4" DataSourceID="ds1" OnSelectedIndexChanged="gv1_SelectedIndexChanged" 
        OnRowDeleting="gv1_RowDeleting" OnDataBound="gv1_DataBound">
        <Columns>
            <asp:CommandField ButtonType="Link" ShowSelectButton="True" SelectText="切换" 
                ShowDeleteButton="True" DeleteText="删除" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource ID="ds1" runat="server"></asp:SqlDataSource>
    <div class="dv_space">
        共 <asp:Label ID="recordcount" runat="server"></asp:Label> 项数据
    </div>
</asp:Content>
