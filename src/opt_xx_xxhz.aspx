<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="bg_xxgl_zzhk.aspx.cs" Inherits="opt_xxhz" MasterPageFile="~/MasterPage.master" %>

<asp:Content ContentPlaceHolderID="MainContent" runat="Server">
    <div id="right_list" runat="server">
        <p><img src="<%= userpicurl %>" alt="照片" /></p>
        <table id="table_userinf_stu" runat="server">
            <tr><td>学号</td><td><asp:Label ID="inf_xh" runat="server"></asp:Label></td></tr>
            <tr><td>姓名</td><td><asp:Label ID="inf_xm" runat="server"></asp:Label></td></tr>
            <tr><td>性别</td><td><asp:Label ID="inf_xb" runat="server"></asp:Label></td></tr>
            <tr><td>民族</td><td><asp:Label ID="inf_mz" runat="server"></asp:Label></td></tr>
            <tr><td>出生日期</td><td><asp:Label ID="inf_csrq" runat="server"></asp:Label></td></tr>
            <tr><td>身份证号</td><td><asp:Label ID="inf_sfzh" runat="server"></asp:Label></td></tr>
            <tr><td>政治面貌</td><td><asp:Label ID="inf_zzmm" runat="server"></asp:Label></td></tr>
            <tr><td>籍贯</td><td><asp:Label ID="inf_jg" runat="server"></asp:Label></td></tr>
            <tr><td>层次</td><td><asp:Label ID="inf_cc" runat="server"></asp:Label></td></tr>
            <tr><td>单位</td><td><asp:Label ID="inf_dw" runat="server"></asp:Label></td></tr>
            <tr><td>宿舍</td><td><asp:Label ID="inf_ss" runat="server"></asp:Label></td></tr>
            <tr><td>联系方式</td><td><asp:Label ID="inf_lxfs" runat="server"></asp:Label></td></tr>
            <tr><td>QQ</td><td><asp:Label ID="inf_qq" runat="server"></asp:Label></td></tr>
            <tr><td>电子邮箱</td><td><asp:Label ID="inf_email" runat="server"></asp:Label></td></tr>
            <tr><td>邮政编码</td><td><asp:Label ID="inf_yzbm" runat="server"></asp:Label></td></tr>
            <tr><td>邮寄地址</td><td><asp:Label ID="inf_yjdz" runat="server"></asp:Label></td></tr>
            <tr><td>班主任</td><td><asp:Label ID="inf_bzr" runat="server"></asp:Label></td></tr>
            <tr><td>班主任电话</td><td><asp:Label ID="inf_bzrdh" runat="server"></asp:Label></td></tr>
        </table>
    </div>
</asp:Content>
