<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.JF_Category" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="../Top_Menu.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>栏目管理</title>
<script>
function Del() { return confirm('确定要删除该栏目及其新闻吗?'); }
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><td>ID</td><td>栏目名称</td><td>目录</td><td>子栏目数</td><td>自动更新</td><td>添加时间</td><td>操作</td></tr>
<asp:Repeater id="list_category" runat="server">
<ItemTemplate>
	<tr>
		<td><%# DataBinder.Eval(Container.DataItem, "CategoryID") %></td>
		<td><%# SelnoVex.inc.list_category_space(DataBinder.Eval(Container.DataItem, "CompriseCategoryCount").ToString()) %><%# SelnoVex.inc.list_category_first(DataBinder.Eval(Container.DataItem, "CategoryName").ToString(), DataBinder.Eval(Container.DataItem, "CompriseCategoryCount").ToString()) %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "CategoryPath") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "SubCategoryCount") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "AutoUpdate") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "CategoryDate") %></td>
		<td><a href="JF_EditCategory.aspx?CategoryID=<%# DataBinder.Eval(Container.DataItem, "CategoryID") %>">修改</a> <%# SelnoVex.inc.del_category(DataBinder.Eval(Container.DataItem, "SubCategoryCount").ToString(), DataBinder.Eval(Container.DataItem, "CategoryID").ToString(), DataBinder.Eval(Container.DataItem, "CategoryParent").ToString()) %></td>
	</tr>
</ItemTemplate>
</asp:Repeater>
</table>
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" />
</form>
</body>
</html>
