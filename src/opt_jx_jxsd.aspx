<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="opt_jx_jxsd.aspx.cs" Inherits="opt_jx_jxsd" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div id="right_list" runat="server">
        <asp:LinkButton ID="add" runat="server" OnClick="add_Click">新增学期</asp:LinkButton>
        <asp:Label ID="msg_panel" runat="server" CssClass="msgstr"></asp:Label>

        <asp:GridView ID="gv1" runat="server" DataSourceID="ds1" DataKeyNames="code" 
            AutoGenerateColumns="False" CellPadding="4" 
            OnSelectedIndexChanged="gv1_SelectedIndexChanged" OnRowDeleting="gv1_RowDeleting" 
            OnDataBound="gv1_DataBound">
            <Columns>
                <asp:CommandField ButtonType="Link" ShowSelectButton="True" SelectText="编辑" 
                    ShowDeleteButton="True" DeleteText="删除" />
                <asp:BoundField DataField="code" HeaderText="学期代码" />
                <asp:BoundField DataField="name" HeaderText="学期名称" />
                <asp:CheckBoxField DataField="iskkxq" HeaderText="当前学期" />
                <asp:BoundField DataField="weeks" HeaderText="周数" />
                <asp:BoundField DataField="xqstr" HeaderText="开始日期" />
                <asp:BoundField DataField="xqend" HeaderText="结束日期" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="ds1" runat="server"></asp:SqlDataSource>
        <div class="dv_space">
            共 <asp:Label ID="recordcount" runat="server"></asp:Label> 项数据
        </div>
    </div>

    <div id="right_edit" runat="server" visible="false">
        <asp:HiddenField ID="he_xqdm" runat="server" />
        <fieldset>
        <ol>
            <li><asp:Label ID="e_msg" runat="server" CssClass="msgstr"></asp:Label>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_xqdm">学期代码</asp:Label>
                <asp:TextBox ID="e_xqdm" runat="server"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_xqmc">学期名称</asp:Label>
                <asp:TextBox ID="e_xqmc" runat="server"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_weeks">周数</asp:Label>
                <asp:TextBox ID="e_weeks" runat="server"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_xksj_str">开始日期</asp:Label>
                <asp:TextBox ID="e_xksj_str" runat="server"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_xksj_end">结束日期</asp:Label>
                <asp:TextBox ID="e_xksj_end" runat="server"></asp:TextBox>
            </li>
            <li><asp:CheckBox ID="e_iskkxq" runat="server" Text="当前学期" />
            </li>
            <li><asp:Button ID="e_submit" runat="server" Text="保 存" 
                    OnClick="e_submit_Click" CssClass="a_command" />
                <asp:LinkButton ID="pn_back" runat="server" OnClick="pn_back_Click">返回列表</asp:LinkButton>
            </li>
        </ol>
        </fieldset>
    </div>
</asp:Content>
