<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="bg_jxgl_yysp.aspx.cs" Inherits="opt_jx_yysp" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div>
    管理单位
        <asp:DropDownList ID="pn_gldw" runat="server" AutoPostBack="True" OnSelectedIndexChanged="databind">
        </asp:DropDownList>
    预约日期
        <asp:DropDownList ID="pn_yydate" runat="server" AutoPostBack="True" OnSelectedIndexChanged="databind">
        </asp:DropDownList>
    </div>
    <p><asp:Label ID="msg_panel" runat="server" CssClass="msgstr"></asp:Label></p>
    <div id="right_list" runat="server">
        <asp:GridView ID="gv1" runat="server" DataSourceID="ds1" CellPadding="4"
            OnDataBound="gv1_DataBound" OnRowDeleting="gv1_RowDeleting"
            OnSelectedIndexChanged="gv1_SelectedIndexChanged">
            <Columns>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:CheckBox ID="sel_all" runat="server" AutoPostBack="True" OnCheckedChanged="sel_all_CheckedChanged" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <asp:CheckBox ID="sel" runat="server" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ButtonType="Link" ShowSelectButton="True" SelectText="切换审核"
                    ShowDeleteButton="True" DeleteText="删除" />
            </Columns>
        </asp:GridView>
        <div class="dv_space">
            选中项
            <asp:DropDownList ID="sel_ex" runat="server">
                <asp:ListItem Value="">请选择</asp:ListItem>
                <asp:ListItem Value="sh">批量审核</asp:ListItem>
                <asp:ListItem Value="nsh">取消审核</asp:ListItem>
                <asp:ListItem Value="del">批量删除</asp:ListItem>
            </asp:DropDownList>
            <asp:Button ID="sel_submit" runat="server" Text="执 行" OnClick="sel_submit_Click" CssClass="a_command" />
            共 <asp:Label ID="recordcount" runat="server"></asp:Label> 项数据
        </div>
    </div>
    <asp:SqlDataSource ID="ds1" runat="server"></asp:SqlDataSource>
</asp:Content>
