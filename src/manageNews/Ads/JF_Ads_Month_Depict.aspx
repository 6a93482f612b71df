<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Ads.JF_Ads_Month_Depict" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>按月统计</title>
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
<asp:RadioButton id="Spec" runat="server" GroupName="range" Text="指定时间(按年)" /> 从 <asp:TextBox id="stime" runat="server" Columns="10" /> 到 <asp:TextBox id="etime" runat="server" Columns="10" />
<asp:RadioButton id="CurrentYear" runat="server" GroupName="range" Text="本年" />
<asp:Button id="submit" runat="server" Text="查询" /></p>
<p>展示次数</p>
<table border="1" width="600">
	<asp:Repeater id="list_month_show" runat="server">
	<ItemTemplate>
	<tr><td width="60"><%# DataBinder.Eval(Container.DataItem, "month") %>月</td><td width="80"><%# DataBinder.Eval(Container.DataItem, "total") %></td><td><div style="background:#36c;width:<%# DataBinder.Eval(Container.DataItem, "width") %>%">&nbsp;</div></td></tr>
	</ItemTemplate>
	</asp:Repeater>
</table>
<p>点击次数</p>
<table border="1" width="600">
	<asp:Repeater id="list_month_click" runat="server">
	<ItemTemplate>
	<tr><td width="60"><%# DataBinder.Eval(Container.DataItem, "month") %>月</td><td width="80"><%# DataBinder.Eval(Container.DataItem, "total") %></td><td><div style="background:#36c;width:<%# DataBinder.Eval(Container.DataItem, "width") %>%">&nbsp;</div></td></tr>
	</ItemTemplate>
	</asp:Repeater>
</table>
<p>点击率</p>
<table border="1" width="600">
	<asp:Repeater id="list_month_average" runat="server">
	<ItemTemplate>
	<tr><td width="60"><%# DataBinder.Eval(Container.DataItem, "month") %>月</td><td width="80"><%# DataBinder.Eval(Container.DataItem, "total") %></td><td><div style="background:#36c;width:<%# DataBinder.Eval(Container.DataItem, "width") %>%">&nbsp;</div></td></tr>
	</ItemTemplate>
	</asp:Repeater>
</table>
</form>
</body>
</html>
