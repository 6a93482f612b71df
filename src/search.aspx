<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.search" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>新闻搜索</title>
</head>
<body>
<form id="Form1" method="post" runat="server">
<div>
	<asp:TextBox id="top_txt" runat="server" />
	<asp:CheckBox id="top_content" runat="server" Text="搜索内容" />
	<asp:Button id="top_btn" runat="server" Text="搜索" />
</div>
<div>共找到 <asp:Label id="Total" runat="server">0</asp:Label> 条，当前 <asp:Label id="CurrentCount" runat="server" />，用时 <asp:Label id="UseTime" runat="server" /> 秒</div>
<table>
<asp:Repeater id="list_news" runat="server">
<ItemTemplate>
	<tr>
		<td><a href="<%# Boolean.Parse(DataBinder.Eval(Container.DataItem, "TitleNews").ToString()) ? DataBinder.Eval(Container.DataItem, "ObjUrl").ToString() : getCategory(DataBinder.Eval(Container.DataItem, "CategoryID").ToString(), true) + DataBinder.Eval(Container.DataItem, "DatePath") + "/" + DataBinder.Eval(Container.DataItem, "FileName") + "." + getCategory(DataBinder.Eval(Container.DataItem, "CategoryID").ToString(), false) %>" target="_blank"><%# DelHtml(DataBinder.Eval(Container.DataItem, "Title").ToString()) %></a></td>
		<td>[<%# getCategoryName(DataBinder.Eval(Container.DataItem, "CategoryID").ToString()) %>]</td>
		<td><%# DataBinder.Eval(Container.DataItem, "InputDate") %></td>
	</tr>
</ItemTemplate>
</asp:Repeater>
</table>
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" />
<div>
	<asp:TextBox id="bot_txt" runat="server" />
	<asp:CheckBox id="bot_content" runat="server" Text="搜索内容" />
	<asp:Button id="bot_btn" runat="server" Text="搜索" />
</div>
<div><asp:Label id="copyinfo" runat="server" /></div>
</form>
</body>
</html>
