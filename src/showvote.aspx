<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.showvote" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>投票结果</title>
</head>
<body>
<form id="Form1" method="post" runat="server">
<h3><%= Title %></h3>
<table>
<asp:Repeater id="list_vote" runat="server">
<ItemTemplate>
	<tr>
		<td><%# DataBinder.Eval(Container.DataItem, "VoteOper") %></td>
		<td><div style="background:#36c;height:10px;width:<%# maxcount == 0 ? 0 : Convert.ToInt32(DataBinder.Eval(Container.DataItem, "StatCount")) * 200 / maxcount %>px"></div></td>
		<td><%# DataBinder.Eval(Container.DataItem, "StatCount") %></td>
	</tr>
</ItemTemplate>
</asp:Repeater>
</table>
<p>总票数：<asp:Label id="Total" runat="server" /></p>
</form>
</body>
</html>
