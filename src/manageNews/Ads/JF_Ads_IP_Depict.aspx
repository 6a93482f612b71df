<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Ads.JF_Ads_IP_Depict" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>按IP统计</title>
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
<table border="1" width="600">
	<tr><td>IP</td><td>展示次数</td><td></td></tr>
	<asp:Repeater id="list_ip" runat="server">
	<ItemTemplate>
	<tr><td><%# DataBinder.Eval(Container.DataItem, "AccessIP") %></td><td><%# DataBinder.Eval(Container.DataItem, "total") %></td><td><div style="background:#36c;width:<%# Convert.ToInt32(DataBinder.Eval(Container.DataItem, "total")) * 100 / maxtotal %>%">&nbsp;</div></td></tr>
	</ItemTemplate>
	</asp:Repeater>
</table>
</form>
</body>
</html>
