<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Ads.JF_Ads_Hour_Depict" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>按小时统计</title>
</head>
<body>
<form id="Form1" method="post" runat="server">
<p>广告：<asp:Label id="AdsName" runat="server" /></p>
<p><a href="JF_AdsDepict.aspx?AdsID=<%= AdsID %>&AdsCategoryID=<%= AdsCategoryID %>">概况</a> |
<a href="JF_Ads_Day_Depict.aspx?AdsID=<%= AdsID %>&AdsCategoryID=<%= AdsCategoryID %>">按日</a> |
<a href="JF_Ads_Hour_Depict.aspx?AdsID=<%= AdsID %>&AdsCategoryID=<%= AdsCategoryID %>">按小时</a> |
<a href="JF_Ads_Month_Depict.aspx?AdsID=<%= AdsID %>&AdsCategoryID=<%= AdsCategoryID %>">按月</a> |
<a href="JF_Ads_IP_Depict.aspx?AdsID=<%= AdsID %>&AdsCategoryID=<%= AdsCategoryID %>">按IP</a> |
<a href="JF_AdsManage.aspx?AdsCategoryID=<%= AdsCategoryID %>">返回</a></p>
<p><asp:RadioButton id="All" runat="server" GroupName="range" Checked="true" Text="全部" />
<asp:RadioButton id="Spec" runat="server" GroupName="range" Text="指定日期" /> 从 <asp:TextBox id="stime" runat="server" Columns="10" /> 到 <asp:TextBox id="etime" runat="server" Columns="10" />
<asp:RadioButton id="Today" runat="server" GroupName="range" Text="今日" />
<asp:Button id="submit" runat="server" Text="查询" /></p>
<asp:Label id="AllShowCount" runat="server" /><asp:Label id="AllClickCount" runat="server" /><asp:Label id="AllAverageClick" runat="server" /><asp:Label id="TodayShowCount" runat="server" /><asp:Label id="TodayClickCount" runat="server" /><asp:Label id="TodayAverageClick" runat="server" />
<p>展示次数</p>
<table border="1" width="600">
	<asp:Repeater id="list_hour_show" runat="server">
	<ItemTemplate>
	<tr><td width="60"><%# DataBinder.Eval(Container.DataItem, "hour") %>时</td><td width="80"><%# DataBinder.Eval(Container.DataItem, "total") %></td><td><div style="background:#36c;width:<%# DataBinder.Eval(Container.DataItem, "width") %>%">&nbsp;</div></td></tr>
	</ItemTemplate>
	</asp:Repeater>
</table>
<p>点击次数</p>
<table border="1" width="600">
	<asp:Repeater id="list_hour_click" runat="server">
	<ItemTemplate>
	<tr><td width="60"><%# DataBinder.Eval(Container.DataItem, "hour") %>时</td><td width="80"><%# DataBinder.Eval(Container.DataItem, "total") %></td><td><div style="background:#36c;width:<%# DataBinder.Eval(Container.DataItem, "width") %>%">&nbsp;</div></td></tr>
	</ItemTemplate>
	</asp:Repeater>
</table>
<p>点击率</p>
<table border="1" width="600">
	<asp:Repeater id="list_hour_average" runat="server">
	<ItemTemplate>
	<tr><td width="60"><%# DataBinder.Eval(Container.DataItem, "hour") %>时</td><td width="80"><%# DataBinder.Eval(Container.DataItem, "total") %></td><td><div style="background:#36c;width:<%# DataBinder.Eval(Container.DataItem, "width") %>%">&nbsp;</div></td></tr>
	</ItemTemplate>
	</asp:Repeater>
</table>
</form>
</body>
</html>
