<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="jx_zxgl.aspx.cs" MasterPageFile="~/MasterPage.master" Inherits="opt_jx_zxgl" Culture="auto" EnableEventValidation="false" MaintainScrollPositionOnPostback="true" meta:resourcekey="PageResource1" UICulture="auto" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    管理机构
        <asp:DropDownList ID="pn_gldw" runat="server" CssClass="x120" AutoPostBack="True" OnSelectedIndexChanged="databind" 
                meta:resourcekey="pn_gldwResource1">
        </asp:DropDownList>
    预约时段
        <asp:DropDownList ID="pn_yydate" runat="server" CssClass="x120" AutoPostBack="True" OnSelectedIndexChanged="databind" 
                meta:resourcekey="pn_yydateResource1">
        </asp:DropDownList>
    <asp:Label ID="Label1" runat="server" 
                    Text="此处显示满足预约条件的资源编号和名称；<br/>此外，已完成预约的账号和签到情况也可见" 
                    meta:resourcekey="Label1Resource1"></asp:Label>

    <div id="right_list" runat="server">
    <div id="right_exp" runat="server">
    <asp:Label ID="msg_panel" runat="server" meta:resourcekey="msg_panelResource1"></asp:Label>

         <asp:GridView ID="gv1" runat="server" AutoGenerateColumns="False" 
                             AllowPaging="true" CellPadding="4" DataSourceID="ds1" 
            ondatabound="gv1_DataBound" DataKeyNames="编号" EnableModelValidation="True" 
                             meta:resourcekey="gv1Resource1">
                             <Columns>
                                 <asp:CommandField ButtonType="Image" 
                                     SelectImageUrl="/img/view.gif" ShowSelectButton="True" 
                                     meta:resourcekey="CommandFieldResource1" />
                             </Columns>
        </asp:GridView>
        <div class="dv_space">
            共 <asp:Label ID="recordcount" runat="server" meta:resourcekey="recordcountResource1"></asp:Label>
            项数据
            <asp:Button runat="server" Text="首页" CommandName="Page" 
                 CommandArgument="first"  OnClick="databind" 
                meta:resourcekey="Button11Resource1"  />
            <asp:Button runat="server" Text="上页" CommandName="Page" 
                 CommandArgument="prev"  OnClick="databind" 
                meta:resourcekey="Button22Resource1"  />
            <asp:Button runat="server" Text="下页" CommandName="Page" 
                 CommandArgument="next"  OnClick="databind" 
                meta:resourcekey="Button33Resource1"  />
            <asp:Button runat="server" Text="末页" CommandName="Page" 
                 CommandArgument="last" OnClick="databind" 
                meta:resourcekey="Button44Resource1"  />
        </div>
    </div>
    </div>
        <asp:SqlDataSource ID="ds1" runat="server"></asp:SqlDataSource>
</asp:Content>
