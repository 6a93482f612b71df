<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Category.JF_Templet" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="../Top_Menu.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>模板管理</title>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><td>ID</td><td>模板名称</td><td>模板类型</td><td>备注</td><td>操作</td></tr>
<asp:Repeater id="list_templet" runat="server">
<ItemTemplate>
	<tr>
		<td><%# DataBinder.Eval(Container.DataItem, "tid") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "title") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "TempletType") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "remark") %></td>
		<td><a href="JF_EditTemplet.aspx?tid=<%# DataBinder.Eval(Container.DataItem, "tid") %>">修改</a> <a href="JF_Templet.aspx?tid=<%# DataBinder.Eval(Container.DataItem, "tid") %>" onclick="return confirm('确定要删除该模板吗?')">删除</a></td>
	</tr>
</ItemTemplate>
</asp:Repeater>
</table>
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" />
</form>
</body>
</html>
