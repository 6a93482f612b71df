<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_GetListNews" %>
<%@ Register TagPrefix="uc1" TagName="top_menu" Src="top_menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>采集新闻列表</title>
<script>
function SelectAll(box){
	var boxes=document.getElementsByName('url');
	for(var i=0;i<boxes.length;i++)boxes[i].checked=box.checked;
}
</script>
</head>
<body>
<uc1:top_menu id="top_menu" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><th><input type="checkbox" onclick="SelectAll(this)"></th><th>标题</th><th>地址</th><th>操作</th></tr>
<asp:Repeater id="list_getnews" runat="server">
<ItemTemplate>
	<tr>
		<td><input type="checkbox" name="url" value="<%# DataBinder.Eval(Container.DataItem, "Url") %>" checked></td>
		<td><a href="<%# DataBinder.Eval(Container.DataItem, "Url") %>" target="_blank"><%# DataBinder.Eval(Container.DataItem, "Title") %></a></td>
		<td><%# DataBinder.Eval(Container.DataItem, "Url") %></td>
		<td><a href="JF_EditNews.aspx?NewsUrl=<%# Server.UrlEncode((string)DataBinder.Eval(Container.DataItem, "Url")) %>&gid=<%# gid %>" target="_blank">编辑后录入</a>
			<a href="JF_EditGetTxt.aspx?NewsUrl=<%# Server.UrlEncode((string)DataBinder.Eval(Container.DataItem, "Url")) %>&gid=<%# gid %>" target="_blank">按正则录入</a></td>
	</tr>
</ItemTemplate>
</asp:Repeater>
</table>
<asp:Repeater id="list_news" runat="server" />
<asp:DropDownList id="category" runat="server" Visible="false" />
<asp:Button id="n_input" runat="server" Text="录入所选新闻" />
<a href="JF_GetNews.aspx">返回</a>
</form>
</body>
</html>
