<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Ads.JF_Main" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>广告统计</title>
</head>
<body>
<table border="1">
	<tr><td></td><td>展示次数</td><td>点击次数</td><td>点击率</td></tr>
	<tr><td>今日</td><td><asp:Label id="TodayShow" runat="server" /></td><td><asp:Label id="TodayClick" runat="server" /></td><td><asp:Label id="TodayAverage" runat="server">0%</asp:Label></td></tr>
	<tr><td>本月</td><td><asp:Label id="MonthShow" runat="server" /></td><td><asp:Label id="MonthClick" runat="server" /></td><td><asp:Label id="MonthAverage" runat="server">0%</asp:Label></td></tr>
	<tr><td>全部</td><td><asp:Label id="AllShow" runat="server" /></td><td><asp:Label id="AllClick" runat="server" /></td><td><asp:Label id="AllAverage" runat="server">0%</asp:Label></td></tr>
</table>
</body>
</html>
