<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Ads.JF_AdsDepict" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>广告统计概况</title>
</head>
<body>
<p>广告：<asp:Label id="AdsName" runat="server" /></p>
<p><a href="JF_AdsDepict.aspx?AdsID=<%= AdsID %>&AdsCategoryID=<%= AdsCategoryID %>">概况</a> |
<a href="JF_Ads_Day_Depict.aspx?AdsID=<%= AdsID %>&AdsCategoryID=<%= AdsCategoryID %>">按日</a> |
<a href="JF_Ads_Hour_Depict.aspx?AdsID=<%= AdsID %>&AdsCategoryID=<%= AdsCategoryID %>">按小时</a> |
<a href="JF_Ads_Month_Depict.aspx?AdsID=<%= AdsID %>&AdsCategoryID=<%= AdsCategoryID %>">按月</a> |
<a href="JF_Ads_IP_Depict.aspx?AdsID=<%= AdsID %>&AdsCategoryID=<%= AdsCategoryID %>">按IP</a> |
<a href="JF_AdsManage.aspx?AdsCategoryID=<%= AdsCategoryID %>">返回</a></p>
<table border="1">
	<tr><td></td><td>展示次数</td><td>点击次数</td><td>点击率</td></tr>
	<tr><td>今日</td><td><asp:Label id="TodayShowCount" runat="server" /></td><td><asp:Label id="TodayClickCount" runat="server" /></td><td><asp:Label id="TodayAverageClick" runat="server">0%</asp:Label></td></tr>
	<tr><td>本月</td><td><asp:Label id="MonthShowCount" runat="server" /></td><td><asp:Label id="MonthClickCount" runat="server" /></td><td><asp:Label id="MonthAverageClick" runat="server">0%</asp:Label></td></tr>
	<tr><td>全部</td><td><asp:Label id="AllShowCount" runat="server" /></td><td><asp:Label id="AllClickCount" runat="server" /></td><td><asp:Label id="AllAverageClick" runat="server">0%</asp:Label></td></tr>
</table>
</body>
</html>
