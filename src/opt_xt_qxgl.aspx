<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="opt_xt_qxgl.aspx.cs" Inherits="opt_xt_qxgl" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div>
    用户角色
        <asp:DropDownList ID="pn_roles" runat="server">
        </asp:DropDownList>
    操作
        <asp:DropDownList ID="sel_ex" runat="server">
            <asp:ListItem Value="add">授予</asp:ListItem>
            <asp:ListItem Value="move">收回</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="sel_submit" runat="server" Text="提 交" OnClick="sel_submit_Click" />
        <asp:Label ID="msg_panel" runat="server" CssClass="msgstr"></asp:Label>
    </div>
    <asp:GridView ID="gv1" runat="server" AutoGenerateColumns="True" CellPadding="3" 
        DataSourceID="ds1">
        <Columns>
            <asp:TemplateField>
                <HeaderTemplate>
                    <asp:CheckBox ID="sel_all" runat="server" AutoPostBack="True" 
                        OnCheckedChanged="sel_all_CheckedChanged" />
                </HeaderTemplate>
                <ItemTemplate>
                    <asp:CheckBox ID="sel" runat="server" />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource ID="ds1" runat="server"></asp:SqlDataSource>
    <div class="dv_space">
        共 <asp:Label ID="recordcount" runat="server"></asp:Label> 项数据
    </div>
</asp:Content>
