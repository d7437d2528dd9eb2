<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="opt_xt_yhgl.cs" Inherits="opt_xt_yhgl" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div id="right_list" runat="server">
    用户类型
        <asp:DropDownList ID="list_userkind" runat="server" AutoPostBack="True" 
            OnSelectedIndexChanged="list_userkind_SelectedIndexChanged">
        </asp:DropDownList>
    角色
        <asp:DropDownList ID="list_role" runat="server">
        </asp:DropDownList>
    单位
        <asp:DropDownList ID="yx" runat="server">
        </asp:DropDownList>
    学/工号
        <asp:TextBox ID="sc_bh" runat="server" Width="100px"></asp:TextBox>
    姓名
        <asp:TextBox ID="sc_xm" runat="server" Width="80px"></asp:TextBox>
        <asp:Button ID="sc_submit" runat="server" Text="查 询" OnClick="databind" />
        <asp:Label ID="msg_panel" runat="server" CssClass="msgstr"></asp:Label>

        <asp:GridView ID="gv1" runat="server" AutoGenerateColumns="True" AllowPaging="True" 
            CellPadding="4" DataSourceID="ds1" OnRowEditing="gv1_RowEditing" 
            OnRowDeleting="gv1_RowDeleting" OnDataBound="gv1_DataBound">
            <Columns>
                <asp:CommandField ButtonType="Link" ShowEditButton="True" EditText="编辑" 
                    ShowDeleteButton="True" DeleteText="删除" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="ds1" runat="server"></asp:SqlDataSource>
        <div class="dv_space">
            共 <asp:Label ID="recordcount" runat="server"></asp:Label> 项数据
        </div>
    </div>

    <div id="right_edit" runat="server" visible="false">
        <asp:HiddenField ID="usid" runat="server" />
        <fieldset>
        <ol>
            <li><asp:Label ID="msg_reg" runat="server" CssClass="msgstr"></asp:Label>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_usname">用户名</asp:Label>
                <asp:TextBox ID="e_usname" runat="server" CssClass="required"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_newpsw">新密码(若无需修改请留空)</asp:Label>
                <asp:TextBox ID="e_newpsw" runat="server" TextMode="Password"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_email">电子邮箱</asp:Label>
                <asp:TextBox ID="e_email" runat="server"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_yhbh">学/工号</asp:Label>
                <asp:TextBox ID="e_yhbh" runat="server"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_dwlx">单位类型</asp:Label>
                <asp:DropDownList ID="e_dwlx" runat="server" AutoPostBack="True" 
                    OnSelectedIndexChanged="e_dwlx_SelectedIndexChanged">
                </asp:DropDownList>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_ssdw">所属单位</asp:Label>
                <asp:DropDownList ID="e_ssdw" runat="server">
                </asp:DropDownList>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_role">角色</asp:Label>
                <asp:DropDownList ID="e_role" runat="server">
                </asp:DropDownList>
            </li>
            <li><asp:Button ID="clk_save" runat="server" Text="保 存" 
                    OnClick="clk_save_Click" CssClass="a_command" />
                <asp:Button ID="Back" runat="server" Text="返 回" 
                    OnClick="Back_Click" CssClass="a_command" />
            </li>
        </ol>
        </fieldset>
    </div>
</asp:Content>
