<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="opt_xt_yhtj.aspx.cs" Inherits="opt_xt_yhtj" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <asp:Label ID="sysmsg" runat="server" CssClass="msgstr"></asp:Label>
    <div>
        <fieldset>
        <ol>
            <li><asp:Label runat="server" AssociatedControlID="add_roles">用户角色</asp:Label>
                <asp:DropDownList ID="add_roles" runat="server">
                </asp:DropDownList>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="add_dw">所属单位</asp:Label>
                <asp:DropDownList ID="add_dw" runat="server">
                </asp:DropDownList>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_file">导入文件</asp:Label>
                <asp:FileUpload ID="e_file" runat="server" />
            </li>
            <li><asp:Label runat="server" AssociatedControlID="add_users">数据列表</asp:Label>
                <div id="gvhead" runat="server"></div>
                <asp:TextBox ID="add_users" runat="server" TextMode="MultiLine" Rows="10" 
                    Width="450px"></asp:TextBox>
            </li>
            <li><asp:Button ID="upload" runat="server" Text="缓 存" 
                    OnClick="upload_Click" CssClass="a_command" />
                <asp:Button ID="addusers" runat="server" Text="提 交" 
                    OnClick="addusers_Click" CssClass="a_command" Visible="False" />
            </li>
        </ol>
        </fieldset>
    </div>
    <div id="add_list" runat="server" visible="false">
        <asp:GridView ID="gv2" runat="server" AutoGenerateColumns="True" ShowHeader="False" 
            CellPadding="4">
        </asp:GridView>
        <div class="dv_space">
            共 <asp:Label ID="rc2" runat="server"></asp:Label> 项数据
        </div>
    </div>
</asp:Content>
