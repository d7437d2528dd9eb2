<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="jx_plyy.aspx.cs" MasterPageFile="~/MasterPage.master" Inherits="opt_jx_plyy" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <asp:Label ID="e_msg" runat="server" CssClass="msgstr"></asp:Label>
    <div id="right_edit" runat="server">
        <fieldset>
        <ol>
            <li><asp:Label runat="server" AssociatedControlID="e_yydate">预约日期</asp:Label>
                <asp:DropDownList ID="e_yydate" runat="server" CssClass="x120">
                </asp:DropDownList>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_yycols">预约时段</asp:Label>
                <asp:CheckBoxList ID="e_yycols" runat="server" RepeatDirection="Horizontal">
                    <asp:ListItem Value="1">第一节</asp:ListItem>
                    <asp:ListItem Value="2">第二节</asp:ListItem>
                    <asp:ListItem Value="3">第三节</asp:ListItem>
                    <asp:ListItem Value="4">第四节</asp:ListItem>
                    <asp:ListItem Value="5">第五节</asp:ListItem>
                    <asp:ListItem Value="6">第六节</asp:ListItem>
                    <asp:ListItem Value="7">第七节</asp:ListItem>
                    <asp:ListItem Value="8">第八节</asp:ListItem>
                </asp:CheckBoxList>
                <asp:Label ID="e_yycode" runat="server"></asp:Label>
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
            CellPadding="4" OnDataBound="gv2_DataBound">
        </asp:GridView>
        <div class="dv_space">
            共 <asp:Label ID="rc2" runat="server"></asp:Label> 项数据
        </div>
    </div>
    <asp:SqlDataSource ID="ds2" runat="server"></asp:SqlDataSource>
</asp:Content>
