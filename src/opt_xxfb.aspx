<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="opt_xxfb.aspx.cs" Inherits="opt_xxfb" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div id="right_xxfb" runat="server">
    一级栏目
        <asp:DropDownList ID="pn_flm" runat="server" AutoPostBack="True" 
            OnSelectedIndexChanged="pn_flm_SelectedIndexChanged">
        </asp:DropDownList>
    二级栏目
        <asp:DropDownList ID="pn_lm" runat="server">
        </asp:DropDownList>
    标题
        <asp:TextBox ID="keyword" runat="server"></asp:TextBox>
        <asp:Button ID="pn_sch" runat="server" Text="查 询" OnClick="pn_sch_Click" />
        <asp:Button ID="Insert" runat="server" Text="新增信息" OnClick="Insert_Click" />
        <asp:Label ID="msg_panel" runat="server" CssClass="msgstr"></asp:Label>

        <asp:GridView ID="gv" runat="server" AutoGenerateColumns="True" AllowPaging="True" 
            CellPadding="4" DataSourceID="ds2" 
            OnRowEditing="gv_RowEditing" OnRowDeleting="gv_RowDeleting" OnDataBound="gv_DataBound">
            <Columns>
                <asp:CommandField ButtonType="Link" ShowEditButton="True" EditText="编辑" 
                    ShowDeleteButton="True" DeleteText="删除" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="ds" runat="server"></asp:SqlDataSource>
        <asp:SqlDataSource ID="ds2" runat="server"></asp:SqlDataSource>
        <div class="dv_space">
            共 <asp:Label ID="recordcount" runat="server"></asp:Label> 项数据
        </div>
    </div>

    <div id="right_edit" runat="server" visible="false">
        <asp:HiddenField ID="e_id" runat="server" />
        <asp:HiddenField ID="e_annexfile" runat="server" />
        <fieldset>
        <ol>
            <li><asp:Label ID="msg_postinf" runat="server" CssClass="msgstr"></asp:Label>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_flm">一级栏目</asp:Label>
                <asp:DropDownList ID="e_flm" runat="server" AutoPostBack="True" 
                    OnSelectedIndexChanged="e_flm_SelectedIndexChanged">
                </asp:DropDownList>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_lm">所属栏目</asp:Label>
                <asp:DropDownList ID="e_lm" runat="server">
                </asp:DropDownList>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_title">标题</asp:Label>
                <asp:TextBox ID="e_title" runat="server" Width="450px"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_contents">内容</asp:Label>
                <asp:TextBox ID="e_contents" runat="server" TextMode="MultiLine" Rows="12" 
                    Width="450px"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_annex">附件</asp:Label>
                <asp:FileUpload ID="e_annex" runat="server" />
                <asp:Label ID="e_annexinf" runat="server"></asp:Label>
                <asp:Button ID="fileclear" runat="server" Text="删除附件" OnClick="fileclear_Click" />
                <asp:Label ID="msg_fileup" runat="server" CssClass="msgstr"></asp:Label>
            </li>
            <li><asp:Button ID="sm_save" runat="server" Text="保存提交" 
                    OnClick="sm_save_Click" CssClass="a_command" />
                <asp:Button ID="Back" runat="server" Text="返 回" 
                    OnClick="Back_Click" CssClass="a_command" />
            </li>
        </ol>
        </fieldset>
    </div>
</asp:Content>
