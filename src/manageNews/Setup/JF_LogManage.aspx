<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Setup.JF_LogManage" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="Top_Menu.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>登录日志</title>
<script>
function Del(){ return confirm('确定删除日志吗?'); }
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<div>用户 <asp:DropDownList id="list_user" runat="server" /> <asp:Button id="l_sel" runat="server" Text="查看" /></div>
<table>
	<tr><th></th><th>用户名</th><th>登录IP</th><th>操作系统</th><th>登录失败</th><th>错误密码</th><th>时间</th></tr>
<asp:Repeater id="list_log" runat="server"><ItemTemplate>
	<tr><td><input type="checkbox" name="delid" value="<%# DataBinder.Eval(Container.DataItem, "lid") %>"></td>
		<td><%# DataBinder.Eval(Container.DataItem, "UserName") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "LoginIP") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "OS") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "IsError") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "ErrorPwd") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "DateAndTime") %></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<asp:Button id="l_del" runat="server" Text="删除选中" /> <asp:Button id="l_delall" runat="server" Text="删除全部" />
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" UrlPaging="true" />
</form>
</body>
</html>
