<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_SCategory" %>
<%@ Register TagPrefix="uc1" TagName="top_menu" Src="top_menu.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>专题类别管理</title>
<script>
function Modify(){return confirm('确定修改这个专题类别吗?');}
</script>
</head>
<body>
<uc1:top_menu id="top_menu" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><td colspan="2"><asp:Label id="Title" runat="server">添加类别</asp:Label></td></tr>
	<tr><td>类别名称</td><td><asp:TextBox id="CategoryName" runat="server" /></td></tr>
	<tr><td>文件夹名称</td><td><asp:TextBox id="DirName" runat="server" AutoPostBack="true" /></td></tr>
	<tr><td>文件夹路径</td><td><asp:TextBox id="DirPath" runat="server" Columns="50" /></td></tr>
	<tr><td>访问地址</td><td><asp:TextBox id="WebPath" runat="server" Columns="50" /></td></tr>
	<tr><td>文件扩展名</td><td><asp:TextBox id="FileExt" runat="server" Text="htm" /></td></tr>
	<tr><td>备注</td><td><asp:TextBox id="Remark" runat="server" Columns="50" /></td></tr>
	<tr><td colspan="2"><asp:Button id="s_add" runat="server" Text="添加类别" /> <asp:Button id="s_modify" runat="server" Text="修改类别" Visible="false" /></td></tr>
</table>
<table>
	<tr><th>编号</th><th>类别名称</th><th>文件夹</th><th>访问地址</th><th>备注</th><th>操作</th></tr>
<asp:Repeater id="list_specialty" runat="server">
<ItemTemplate>
	<tr>
		<td><%# DataBinder.Eval(Container.DataItem, "SpecialtyID") %></td>
		<td><a href="JF_SNewsMain.aspx?SpecialtyID=<%# DataBinder.Eval(Container.DataItem, "SpecialtyID") %>"><%# DataBinder.Eval(Container.DataItem, "SpecialtyName") %></a></td>
		<td><%# DataBinder.Eval(Container.DataItem, "DirPath") %><%# DataBinder.Eval(Container.DataItem, "DirName") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "WebPath") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "Remark") %></td>
		<td><a href="JF_SCategory.aspx?action=modify&SpecialtyID=<%# DataBinder.Eval(Container.DataItem, "SpecialtyID") %>">修改</a>
			<a href="JF_SCategory.aspx?action=del&SpecialtyID=<%# DataBinder.Eval(Container.DataItem, "SpecialtyID") %>" onclick="return confirm('删除类别将同时删除其中的专题，确定删除吗?');">删除</a></td>
	</tr>
</ItemTemplate>
</asp:Repeater>
</table>
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" />
</form>
</body>
</html>
