<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="jx_yxsz.aspx.cs" Inherits="opt_yxsz" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" EnableEventValidation="false" MaintainScrollPositionOnPostback="true" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <asp:Panel ID="right_list" runat="server">
    单位类型
        <asp:DropDownList ID="pn_type" runat="server" CssClass="x120">
        </asp:DropDownList>
    所在校区
        <asp:DropDownList ID="pn_fid" runat="server" CssClass="x120">
        </asp:DropDownList>
        <asp:Button ID="pn_search" runat="server" Text="查 询" OnClick="databind" CssClass="x60" />
    <asp:Label ID="msg_panel" runat="server"></asp:Label>
        <asp:LinkButton ID="pn_add" runat="server" OnClick="pn_add_Click">新增单位</asp:LinkButton>
        <asp:LinkButton ID="pn_back" runat="server" OnClick="pn_back_Click">返回列表</asp:LinkButton>

         <asp:GridView ID="gv1" runat="server" AutoGenerateColumns="False" 
                             AllowPaging="true" CellPadding="4" DataSourceID="ds1" 
            OnDataBound="gv1_DataBound" OnSelectedIndexChanged="gv1_SelectedIndexChanged" 
            OnRowDeleting="RowDeleting" DataKeyNames="编号" EnableModelValidation="True">
                             <Columns>
                                 <asp:CommandField ButtonType="Image" 
                                     SelectImageUrl="/img/view.gif" ShowSelectButton="True" 
                                     DeleteImageUrl="/img/delete.gif" ShowDeleteButton="True" />
                             </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="ds1" runat="server"></asp:SqlDataSource>
        <div class="dv_space">
            共 <asp:Label ID="recordcount" runat="server"></asp:Label> 项数据
        </div>
    </asp:Panel>

    <asp:Panel ID="right_edit" runat="server" Visible="False">
        <fieldset>
        <ol>
            <li><asp:CheckBox ID="e_isnew" runat="server" Text="新增" Enabled="False" />
                <asp:Label ID="e_msg" runat="server" CssClass="msgstr"></asp:Label>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_code">单位编号</asp:Label>
                <asp:TextBox ID="e_code" runat="server" CssClass="required"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_name">单位全称</asp:Label>
                <asp:TextBox ID="e_name" runat="server" CssClass="required"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_type">单位类型</asp:Label>
                <asp:DropDownList ID="e_type" runat="server">
                </asp:DropDownList>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_fid">所在校区</asp:Label>
                <asp:TextBox ID="e_fid" runat="server"></asp:TextBox>
            </li>
            <li><asp:Button ID="e_save" runat="server" Text="保 存" 
                    OnClick="e_save_Click" CssClass="a_command" />
            </li>
        </ol>
        </fieldset>
    </asp:Panel>
</asp:Content>
