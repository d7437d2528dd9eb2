<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ASP/opt_xx_zyyy.cs" Inherits="ASP.opt_xx_zyyy" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div>
    管理单位
        <asp:DropDownList ID="pn_gldw" runat="server" AutoPostBack="True" OnSelectedIndexChanged="databind">
        </asp:DropDownList>
    预约日期
        <asp:DropDownList ID="pn_yydate" runat="server" AutoPostBack="True" OnSelectedIndexChanged="databind">
        </asp:DropDownList>
        <asp:LinkButton ID="pn_showmyorder" runat="server" OnClick="Pn_Showmyorder_Click">我的预约</asp:LinkButton>
        <asp:LinkButton ID="pn_back" runat="server" OnClick="pn_back_Click">返回资源列表</asp:LinkButton>
    </div>
    <p><asp:Label ID="msg_panel" runat="server" CssClass="msgstr"></asp:Label></p>
    <div id="right_list" runat="server">
        <div id="showdetails" runat="server"></div>
        <asp:GridView ID="gv1" runat="server" DataSourceID="ds1" CellPadding="4"
            OnSelectedIndexChanged="gv1_SelectedIndexChanged" OnDataBound="gv1_DataBound">
            <Columns>
                <asp:CommandField ButtonType="Link" ShowSelectButton="True" SelectText="预约" />
            </Columns>
        </asp:GridView>
        <div class="dv_space">
            共 <asp:Label ID="recordcount" runat="server"></asp:Label> 项数据
        </div>
    </div>
    <div id="right_edit" runat="server" visible="false">
        <asp:Label ID="e_msg" runat="server" CssClass="msgstr"></asp:Label>
        <asp:HiddenField ID="he_id" runat="server" />
        <fieldset>
        <ol>
            <li><asp:Label runat="server" AssociatedControlID="e_bh">资源编号</asp:Label>
                <asp:TextBox ID="e_bh" runat="server" ReadOnly="True"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_mc">资源名称</asp:Label>
                <asp:TextBox ID="e_mc" runat="server" ReadOnly="True"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_szd">所在地</asp:Label>
                <asp:TextBox ID="e_szd" runat="server" ReadOnly="True"></asp:TextBox>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_yycols">预约时段</asp:Label>
                <asp:CheckBoxList ID="e_yycols" runat="server" RepeatDirection="Horizontal">
                    <asp:ListItem Value="1">上午</asp:ListItem>
                    <asp:ListItem Value="2">下午</asp:ListItem>
                    <asp:ListItem Value="3">晚上</asp:ListItem>
                </asp:CheckBoxList>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_yycode">预约码</asp:Label>
                <asp:Label ID="e_yycode" runat="server"></asp:Label>
            </li>
            <li><asp:Button ID="e_submit" runat="server" Text="提交预约" OnClick="e_submit_Click" CssClass="a_command" />
            </li>
        </ol>
        </fieldset>
    </div>
    <asp:SqlDataSource ID="ds1" runat="server"></asp:SqlDataSource>
</asp:Content>
