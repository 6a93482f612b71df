<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_GetNews" %>
<%@ Register TagPrefix="uc1" TagName="top_menu" Src="top_menu.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>新闻采集</title>
</head>
<body>
<uc1:top_menu id="top_menu" runat="server" />
<form id="Form1" method="post" runat="server">
<a href="JF_EditGetNews.aspx?gid=0">添加采集规则</a>
<table>
	<tr><th>编号</th><th>规则名称</th><th>列表地址</th><th>备注</th><th>操作</th></tr>
<asp:Repeater id="list_getnews" runat="server">
<ItemTemplate>
	<tr>
		<td><%# DataBinder.Eval(Container.DataItem, "gid") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "Title") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "ListUrl") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "Remark") %></td>
		<td><a href="JF_GetListNews.aspx?gid=<%# DataBinder.Eval(Container.DataItem, "gid") %>">采集</a>
			<a href="JF_EditGetNews.aspx?gid=<%# DataBinder.Eval(Container.DataItem, "gid") %>">修改</a>
			<a href="JF_GetNews.aspx?gid=<%# DataBinder.Eval(Container.DataItem, "gid") %>" onclick="return confirm('确定删除这个采集规则吗?');">删除</a></td>
	</tr>
</ItemTemplate>
</asp:Repeater>
</table>
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" />
</form>
</body>
</html>
