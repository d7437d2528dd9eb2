<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="opt_xt_gngl.aspx.cs" Inherits="opt_xt_gngl" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div id="right_list" runat="server">
    一级栏目
        <asp:DropDownList ID="pn_lm" runat="server" AutoPostBack="True" 
            OnSelectedIndexChanged="pn_lm_SelectedIndexChanged">
        </asp:DropDownList>
        <asp:Button ID="add" runat="server" Text="新增栏目" OnClick="add_Click" />
        <asp:Button ID="find" runat="server" Text="查找新功能" OnClick="find_Click" />
        <asp:Label ID="msg_panel" runat="server" CssClass="msgstr"></asp:Label>

        <asp:GridView ID="gv1" runat="server" AutoGenerateColumns="True" AllowPaging="True" 
            CellPadding="4" DataSourceID="ds1" OnRowCommand="gv1_RowCommand" 
            OnRowEditing="gv1_RowEditing" OnRowDeleting="gv1_RowDeleting" OnDataBound="gv1_DataBound">
            <Columns>
                <asp:ButtonField ButtonType="Link" CommandName="Up" Text="上移" />
                <asp:ButtonField ButtonType="Link" CommandName="Down" Text="下移" />
                <asp:CommandField ButtonType="Link" ShowEditButton="True" EditText="编辑" 
                    ShowDeleteButton="True" DeleteText="删除" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="ds1" runat="server">
            <SelectParameters><asp:Parameter Name="flm" /></SelectParameters>
        </asp:SqlDataSource>
        <div class="dv_space">
            共 <asp:Label ID="recordcount" runat="server"></asp:Label> 项数据
        </div>
    </div>

    <div id="right_edit" runat="server" visible="false">
        <asp:HiddenField ID="lmid" runat="server" />
        <fieldset>
        <ol>
            <li><asp:Label ID="sysmsg" runat="server" CssClass="msgstr"></asp:Label>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="lmtitle">栏目名称</asp:Label>
                <asp:TextBox ID="lmtitle" runat="server" CssClass="required"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="lmfid">上级栏目</asp:Label>
                <asp:DropDownList ID="lmfid" runat="server">
                </asp:DropDownList>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="lmtaxis">序号</asp:Label>
                <asp:TextBox ID="lmtaxis" runat="server"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="lmlink">页面</asp:Label>
                <asp:TextBox ID="lmlink" runat="server"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="lmbody">说明</asp:Label>
                <asp:TextBox ID="lmbody" runat="server" TextMode="MultiLine" Rows="3" 
                    Width="450px"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="lmroles">权限</asp:Label>
                <asp:CheckBoxList ID="lmroles" runat="server" RepeatDirection="Horizontal" 
                    RepeatColumns="6">
                </asp:CheckBoxList>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="lmspuser">特定用户</asp:Label>
                <asp:TextBox ID="lmspuser" runat="server"></asp:TextBox>
            </li>
            <li><asp:Button ID="clk_save" runat="server" Text="保 存" 
                    OnClick="clk_save_Click" CssClass="a_command" />
                <asp:Button ID="pn_pre" runat="server" Text="上一条" OnClick="pn_pre_Click" />
                <asp:Button ID="pn_next" runat="server" Text="下一条" OnClick="pn_next_Click" />
                <asp:Button ID="Back" runat="server" Text="返 回" 
                    OnClick="Back_Click" CssClass="a_command" />
            </li>
        </ol>
        </fieldset>
    </div>
</asp:Content>
