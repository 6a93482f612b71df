<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_Main" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="top_menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>管理首页</title>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<table>
	<tr><td>新闻总数</td><td><asp:Label id="NewsCount" runat="server" /></td></tr>
	<tr><td>栏目总数</td><td><asp:Label id="CatCount" runat="server" /></td></tr>
	<tr><td>登录次数</td><td><asp:Label id="LogCount" runat="server" /></td></tr>
	<tr><td>登录失败次数</td><td><asp:Label id="ErrLogCount" runat="server" /></td></tr>
</table>
<table>
	<tr><td colspan="5">最近10次登录</td></tr>
	<tr><td>用户名</td><td>登录IP</td><td>操作系统</td><td>登录时间</td><td>结果</td></tr>
<asp:Repeater id="list_log" runat="server">
<ItemTemplate>
	<tr><td><%# DataBinder.Eval(Container.DataItem, "UserName") %></td><td><%# DataBinder.Eval(Container.DataItem, "LoginIP") %></td><td><%# DataBinder.Eval(Container.DataItem, "OS") %></td><td><%# DataBinder.Eval(Container.DataItem, "DateAndTime") %></td><td><%# (bool)DataBinder.Eval(Container.DataItem, "IsError") ? "失败" : "成功" %></td></tr>
</ItemTemplate>
</asp:Repeater>
</table>
<div><asp:Label id="SystemInfo" runat="server" /></div>
<div><asp:Label id="Contact" runat="server" /></div>
</body>
</html>
