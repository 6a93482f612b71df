<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Other.JF_Stat" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="../Top_Menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>新闻统计</title>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><td>统计项目</td><td><asp:DropDownList id="Otype" runat="server">
		<asp:ListItem Value="Author">作者</asp:ListItem>
		<asp:ListItem Value="Editer">编辑</asp:ListItem>
		<asp:ListItem Value="Source">来源</asp:ListItem>
		<asp:ListItem Value="InputUser">录入者</asp:ListItem>
		<asp:ListItem Value="CategoryID">栏目</asp:ListItem>
		<asp:ListItem Value="KeyWord">关键字</asp:ListItem>
		<asp:ListItem Value="DatePath">日期目录</asp:ListItem>
	</asp:DropDownList></td></tr>
	<tr><td>栏目</td><td><asp:DropDownList id="Category" runat="server" /></td></tr>
	<tr><td>日期</td><td>从 <asp:TextBox id="stime" runat="server" Columns="12" /> 到 <asp:TextBox id="etime" runat="server" Columns="12" /> <asp:CheckBox id="AllDate" runat="server" Text="所有日期" /></td></tr>
	<tr><td colspan="2"><asp:Button id="s_submit" runat="server" Text="统计" /></td></tr>
</table>
<table>
	<tr><td>项目</td><td>新闻数</td></tr>
<asp:Repeater id="list_stat" runat="server">
<ItemTemplate>
	<tr><td><%# DataBinder.Eval(Container.DataItem, "otype") %></td><td><%# DataBinder.Eval(Container.DataItem, "total") %></td></tr>
</ItemTemplate>
</asp:Repeater>
</table>
</form>
</body>
</html>
