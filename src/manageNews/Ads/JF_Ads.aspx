<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Ads.JF_Ads" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>广告管理</title>
</head>
<frameset cols="200,*">
	<frame name="menu" src="JF_Ads_Menu.aspx">
	<frame name="main" src="main.aspx">
	<noframes><body><form id="Form1" method="post" runat="server"><a href="JF_Ads_Menu.aspx">广告管理</a></form></body></noframes>
</frameset>
</html>
