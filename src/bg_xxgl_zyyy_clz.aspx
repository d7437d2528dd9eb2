<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="bg_xxgl_zyyy_clz.aspx.cs" Inherits="opt_xx_newzyyy" MasterPageFile="~/MasterPage.master" Culture="auto" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div id="right_exp" runat="server">
    管理单位
        <asp:DropDownList ID="pn_gldw" runat="server" AutoPostBack="True" OnSelectedIndexChanged="databind">
        </asp:DropDownList>
    预约日期
        <asp:DropDownList ID="pn_yydate" runat="server" AutoPostBack="True" OnSelectedIndexChanged="databind">
        </asp:DropDownList>
        <asp:HiddenField ID="thetime" runat="server" />
        <asp:HiddenField ID="theplace" runat="server" />
        <p><asp:Label ID="pn_msg" runat="server"></asp:Label></p>
        <p><asp:Label ID="msg_panel" runat="server" CssClass="msgstr"></asp:Label></p>
    </div>
    <div id="rightdiv_time" runat="server">
        请选择预约日期
        <div id="seltime" runat="server"></div>
    </div>
    <div id="rightdiv_room" runat="server" visible="false">
        请选择预约场所
        <div id="selroom" runat="server"></div>
    </div>
    <div id="right_list" runat="server" visible="false">
        <div id="showdetails" runat="server"></div>
        <asp:GridView ID="gv1" runat="server" DataSourceID="ds1" CellPadding="4"
            OnSelectedIndexChanged="gv1_SelectedIndexChanged" OnDataBound="gv1_DataBound">
            <Columns>
                <asp:CommandField ButtonType="Link" ShowSelectButton="True" SelectText="预约" />
            </Columns>
        </asp:GridView>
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
                    <asp:ListItem Value="1">第一节</asp:ListItem>
                    <asp:ListItem Value="2">第二节</asp:ListItem>
                    <asp:ListItem Value="3">第三节</asp:ListItem>
                    <asp:ListItem Value="4">第四节</asp:ListItem>
                    <asp:ListItem Value="5">第五节</asp:ListItem>
                    <asp:ListItem Value="6">第六节</asp:ListItem>
                    <asp:ListItem Value="7">第七节</asp:ListItem>
                    <asp:ListItem Value="8">第八节</asp:ListItem>
                </asp:CheckBoxList>
            </li>
            <li><asp:Label runat="server" AssociatedControlID="e_yycode">预约码</asp:Label>
                <asp:Label ID="e_yycode" runat="server"></asp:Label>
            </li>
            <li><asp:Button ID="e_submit" runat="server" Text="提交预约" OnClick="e_submit_Click" CssClass="a_command" />
                <asp:LinkButton ID="pn_back" runat="server" OnClick="pn_back_Click">返回列表</asp:LinkButton>
            </li>
        </ol>
        </fieldset>
    </div>
    <asp:SqlDataSource ID="ds1" runat="server"></asp:SqlDataSource>
</asp:Content>
