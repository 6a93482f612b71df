<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Setup.JF_RefurNews" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="Top_Menu.ascx" %>
<%@ Import Namespace="SelnoVex" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>刷新新闻</title>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><td>刷新内容</td><td>
		<input type="checkbox" name="retype" value="1" checked>新闻页
		<input type="checkbox" name="retype" value="2">栏目首页
		<input type="checkbox" name="retype" value="3">栏目分页
		<input type="checkbox" name="retype" value="4">网站首页
	</td></tr>
	<tr><td>新闻日期</td><td>从 <input type="text" name="stime" size="12"> 到 <input type="text" name="etime" size="12"> (不填则刷新全部新闻，格式 2006-01-31)</td></tr>
	<tr><td valign="top">栏目</td><td>
<asp:Repeater id="list_category" runat="server">
<ItemTemplate>
		<%# inc.list_category_space(DataBinder.Eval(Container.DataItem, "CompriseCategoryCount").ToString()) %><input type="checkbox" name="categoryid" value="<%# DataBinder.Eval(Container.DataItem, "CategoryID") %>"><%# inc.list_category_first(DataBinder.Eval(Container.DataItem, "CategoryName").ToString(), DataBinder.Eval(Container.DataItem, "CompriseCategoryCount").ToString()) %><br>
</ItemTemplate>
</asp:Repeater>
	</td></tr>
	<tr><td colspan="2"><asp:Button id="s_refurnews" runat="server" Text="开始刷新" /></td></tr>
</table>
</form>
</body>
</html>
