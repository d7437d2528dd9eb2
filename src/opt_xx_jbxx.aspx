<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="opt_xx_jbxx.aspx.cs" Inherits="opt_xx_jbxx" MasterPageFile="~/MasterPage.master" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <p><asp:Label ID="e_message" runat="server"></asp:Label></p>
    <fieldset>
    <legend>身份信息</legend>
    <ol>
        <li><asp:Label runat="server" AssociatedControlID="xm">姓名</asp:Label>
            <asp:TextBox ID="xm" runat="server"></asp:TextBox>
        </li>
        <li><asp:Label runat="server" AssociatedControlID="xb">性别</asp:Label>
            <asp:DropDownList ID="xb" runat="server">
                <asp:ListItem>男</asp:ListItem>
                <asp:ListItem>女</asp:ListItem>
            </asp:DropDownList>
        </li>
        <li><asp:Label runat="server" AssociatedControlID="mz">民族</asp:Label>
            <asp:DropDownList ID="mz" runat="server"></asp:DropDownList>
        </li>
        <li><asp:Label runat="server" AssociatedControlID="jg">籍贯</asp:Label>
            <asp:TextBox ID="jg" runat="server"></asp:TextBox>
        </li>
        <li><asp:Label runat="server" AssociatedControlID="zjlx">证件类型</asp:Label>
            <asp:DropDownList ID="zjlx" runat="server"></asp:DropDownList>
        </li>
        <li><asp:Label runat="server" AssociatedControlID="sfzh">证件号码</asp:Label>
            <asp:TextBox ID="sfzh" runat="server"></asp:TextBox>
        </li>
        <li><asp:Label runat="server" AssociatedControlID="csrq">出生日期</asp:Label>
            <asp:TextBox ID="csrq" runat="server"></asp:TextBox>
        </li>
        <li><asp:Label runat="server" AssociatedControlID="zzmm">政治面貌</asp:Label>
            <asp:DropDownList ID="zzmm" runat="server"></asp:DropDownList>
        </li>
        <li><asp:Label runat="server" AssociatedControlID="picupload">照片(.jpg)</asp:Label>
            <asp:FileUpload ID="picupload" runat="server" />
            <asp:Label ID="picmsg" runat="server"></asp:Label>
        </li>
    </ol>
    </fieldset>
    <fieldset>
    <legend>联系信息</legend>
    <ol>
        <li><asp:Label runat="server" AssociatedControlID="email">电子邮箱</asp:Label>
            <asp:TextBox ID="email" runat="server"></asp:TextBox>
        </li>
        <li><asp:Label runat="server" AssociatedControlID="xq">校区</asp:Label>
            <asp:DropDownList ID="xq" runat="server"></asp:DropDownList>
        </li>
        <li><asp:Label runat="server" AssociatedControlID="yddh">移动电话</asp:Label>
            <asp:TextBox ID="yddh" runat="server"></asp:TextBox>
        </li>
        <li><asp:Label runat="server" AssociatedControlID="yddhs">短号</asp:Label>
            <asp:TextBox ID="yddhs" runat="server"></asp:TextBox>
        </li>
        <li><span id="msg_ssdz" runat="server">宿舍地址</span>
            <asp:TextBox ID="ss" runat="server"></asp:TextBox>
        </li>
        <li><asp:Label runat="server" AssociatedControlID="qq">QQ</asp:Label>
            <asp:TextBox ID="qq" runat="server"></asp:TextBox>
        </li>
        <li><asp:Label runat="server" AssociatedControlID="yjdz">邮寄地址</asp:Label>
            <asp:TextBox ID="yjdz" runat="server"></asp:TextBox>
        </li>
        <li><asp:Label runat="server" AssociatedControlID="yzbm">邮政编码</asp:Label>
            <asp:TextBox ID="yzbm" runat="server"></asp:TextBox>
        </li>
        <li><asp:Button ID="usinf_submit" runat="server" Text="保 存" OnClick="clk_save_Click" />
        </li>
    </ol>
    </fieldset>
    <p><a href="opt_xx_xxhz.aspx?key=<%= MySession.Key %>">信息汇总</a></p>
</asp:Content>
