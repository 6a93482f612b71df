<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_ReviewManage" %>
<%@ Register TagPrefix="uc1" TagName="top_menu" Src="top_menu.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>评论管理</title>
<script>function Del(){return confirm('确定删除所选评论吗？');}</script>
</head>
<body>
<uc1:top_menu id="top_menu" runat="server" />
<form id="Form1" method="post" runat="server">
<div><a href="JF_Review.aspx">返回评论管理</a></div>
<table>
	<tr><th>选择</th><th>评论人</th><th>内容</th><th>IP</th><th>时间</th></tr>
<asp:Repeater id="list_news_review" runat="server">
<ItemTemplate>
	<tr>
		<td><input type="checkbox" name="delid" value="<%# DataBinder.Eval(Container.DataItem, "ReviewID") %>"></td>
		<td><%# DataBinder.Eval(Container.DataItem, "ReviewName") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "ReviewContent") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "FromIP") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "InputDate") %></td>
	</tr>
</ItemTemplate>
</asp:Repeater>
</table>
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" />
<asp:Button id="delall" runat="server" Text="删除所选评论" />
</form>
</body>
</html>
