<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_Review" %>
<%@ Register TagPrefix="uc1" TagName="top_menu" Src="top_menu.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>评论管理</title>
<script>function Del(){return confirm('确定删除所选新闻的全部评论吗？');}</script>
</head>
<body>
<uc1:top_menu id="top_menu" runat="server" />
<form id="Form1" method="post" runat="server">
<div>
	<asp:TextBox id="keyword" runat="server" />
	<asp:DropDownList id="sort" runat="server">
		<asp:ListItem Value="InputDate">评论时间</asp:ListItem>
		<asp:ListItem Value="ReviewCount">评论数</asp:ListItem>
	</asp:DropDownList>
	<asp:Button id="p_search" runat="server" Text="搜索" />
	<asp:Button id="r_search" runat="server" Text="排序" />
</div>
<table>
	<tr><th>选择</th><th>新闻标题</th><th>评论数</th><th>最后评论时间</th><th>操作</th></tr>
<asp:Repeater id="list_news_review" runat="server">
<ItemTemplate>
	<tr>
		<td><input type="checkbox" name="delid" value="<%# DataBinder.Eval(Container.DataItem, "NewsID") %>"></td>
		<td><a href="<%# getCategory(DataBinder.Eval(Container.DataItem, "CategoryID").ToString(), true) + DataBinder.Eval(Container.DataItem, "DatePath") + "/" + DataBinder.Eval(Container.DataItem, "FileName") + "." + getCategory(DataBinder.Eval(Container.DataItem, "CategoryID").ToString(), false) %>" target="_blank"><%# DataBinder.Eval(Container.DataItem, "Title") %></a></td>
		<td><%# DataBinder.Eval(Container.DataItem, "ReviewCount") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "InputDate") %></td>
		<td><a href="JF_ReviewManage.aspx?NewsID=<%# DataBinder.Eval(Container.DataItem, "NewsID") %>">管理评论</a></td>
	</tr>
</ItemTemplate>
</asp:Repeater>
</table>
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" />
<asp:Button id="delall" runat="server" Text="删除所选新闻的评论" />
</form>
</body>
</html>
