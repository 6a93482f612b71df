<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.User.JF_User" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="Top_Menu.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>用户管理</title>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><th>用户名</th><th>昵称</th><th>管理员</th><th>登录次数</th><th>登录失败次数</th><th>操作</th></tr>
<asp:Repeater id="list_user" runat="server"><ItemTemplate>
	<tr><td><%# DataBinder.Eval(Container.DataItem, "UserName") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "NickName") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "IsAdmin") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "LogCount") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "ErrLogCount") %></td>
		<td><a href="JF_EditUser.aspx?UserID=<%# DataBinder.Eval(Container.DataItem, "UserID") %>">修改</a>
			<button name="UserID" value="<%# DataBinder.Eval(Container.DataItem, "UserID") %>" onclick="return confirm('确定删除此用户吗?')">删除</button></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" UrlPaging="true" />
</form>
</body>
</html>
