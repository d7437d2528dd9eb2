<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="opt_jx_zygl.aspx.cs" Inherits="opt_jx_zygl" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div id="right_list" runat="server">
    管理单位
        <asp:DropDownList ID="pn_gldw" runat="server" AutoPostBack="True" OnSelectedIndexChanged="databind">
        </asp:DropDownList>
    资源类型
        <asp:DropDownList ID="pn_lx" runat="server" AutoPostBack="True" OnSelectedIndexChanged="databind">
        </asp:DropDownList>
        <asp:LinkButton ID="add" runat="server" OnClick="add_Click">新增资源</asp:LinkButton>
        <asp:LinkButton ID="pn_import" runat="server" OnClick="pn_import_Click">批量导入</asp:LinkButton>
        <asp:LinkButton ID="pn_export" runat="server" OnClick="pn_export_Click">导出</asp:LinkButton>
        <asp:Label ID="msg_panel" runat="server" CssClass="msgstr"></asp:Label>

        <asp:GridView ID="gv1" runat="server" DataSourceID="ds1" CellPadding="4" 
            OnSelectedIndexChanged="gv1_SelectedIndexChanged" OnRowDeleting="gv1_RowDeleting" 
            OnDataBound="gv1_DataBound">
            <Columns>
                <asp:CommandField ButtonType="Link" ShowSelectButton="True" SelectText="编辑" 
                    ShowDeleteButton="True" DeleteText="删除" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="ds1" runat="server"></asp:SqlDataSource>
        <div class="dv_space">
            共 <asp:Label ID="recordcount" runat="server"></asp:Label> 项数据
        </div>
    </div>

    <div id="right_edit" runat="server" visible="false">
        <asp:HiddenField ID="he_id" runat="server" />
        <asp:HiddenField ID="formtoken" runat="server" />
        <fieldset>
        <ol>
            <li><asp:Label ID="e_msg" runat="server" CssClass="msgstr"></asp:Label>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_gldw">管理单位</asp:Label>
                <asp:DropDownList ID="e_gldw" runat="server">
                </asp:DropDownList>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_type">资源类型</asp:Label>
                <asp:DropDownList ID="e_type" runat="server">
                </asp:DropDownList>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_bh">设备编号</asp:Label>
                <asp:TextBox ID="e_bh" runat="server"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_mc">名称</asp:Label>
                <asp:TextBox ID="e_mc" runat="server"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_ksyrs">同时容纳人数</asp:Label>
                <asp:TextBox ID="e_ksyrs" runat="server"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_szd">所在地</asp:Label>
                <asp:TextBox ID="e_szd" runat="server"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_kzqip">控制器IP</asp:Label>
                <asp:TextBox ID="e_kzqip" runat="server"></asp:TextBox>
            </li>
            <li><asp:CheckBox ID="e_isopen" runat="server" Text="可约" />
            </li>
            <li><asp:Button ID="e_submit" runat="server" Text="保 存" 
                    OnClick="e_submit_Click" CssClass="a_command" />
                <asp:LinkButton ID="pn_back" runat="server" OnClick="pn_back_Click">返回列表</asp:LinkButton>
            </li>
        </ol>
        </fieldset>
    </div>
</asp:Content>
