<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="bg_jxgl_zycsgl.aspx.cs" Inherits="opt_jx_zycsgl" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <p><asp:Label ID="msg_panel" runat="server" CssClass="msgstr"></asp:Label></p>
    <div id="right_list" runat="server">
        <div>
        新增单位：代码
            <asp:TextBox ID="pn_dwcode" runat="server"></asp:TextBox>
        名称
            <asp:TextBox ID="pn_dwname" runat="server"></asp:TextBox>
            <asp:LinkButton ID="pn_adddw" runat="server" OnClick="pn_adddw_Click">新增</asp:LinkButton>
        </div>
        <asp:GridView ID="gv1" runat="server" DataSourceID="ds1" CellPadding="4"
            OnDataBound="gv1_DataBound" OnRowDeleting="gv1_RowDeleting"
            OnSelectedIndexChanged="gv1_SelectedIndexChanged">
            <Columns>
                <asp:CommandField ButtonType="Link" ShowSelectButton="True" SelectText="编辑"
                    ShowDeleteButton="True" DeleteText="删除" />
            </Columns>
        </asp:GridView>
        <div class="dv_space">
            共 <asp:Label ID="recordcount" runat="server"></asp:Label> 项数据
        </div>
    </div>
    <div id="right_edit" runat="server" visible="false">
        <asp:Label ID="e_msg" runat="server" CssClass="msgstr"></asp:Label>
        <asp:HiddenField ID="he_id" runat="server" />
        <asp:HiddenField ID="formtoken" runat="server" />
        <fieldset>
        <ol>
            <li><asp:Label runat="server" AssociatedControlID="e_csid">单位代码</asp:Label>
                <asp:TextBox ID="e_csid" runat="server" ReadOnly="True"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_csmc">单位名称</asp:Label>
                <asp:TextBox ID="e_csmc" runat="server"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_zby">值班员</asp:Label>
                <asp:TextBox ID="e_zby" runat="server"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_zbydh">联系电话</asp:Label>
                <asp:TextBox ID="e_zbydh" runat="server"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_autosh">自动审核</asp:Label>
                <asp:CheckBox ID="e_autosh" runat="server" />
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_times">闭馆日期</asp:Label>
                <asp:CheckBoxList ID="e_times" runat="server" RepeatDirection="Horizontal" RepeatColumns="7">
                </asp:CheckBoxList>
            </li>
            <li><asp:Button ID="e_submit" runat="server" Text="保 存" OnClick="e_submit_Click" CssClass="a_command" />
                <asp:LinkButton ID="pn_back" runat="server" OnClick="pn_back_Click">返回列表</asp:LinkButton>
            </li>
        </ol>
        </fieldset>
    </div>
    <asp:SqlDataSource ID="ds1" runat="server"></asp:SqlDataSource>
</asp:Content>
