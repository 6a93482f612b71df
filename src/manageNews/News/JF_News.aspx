<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_News" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>网站管理系统</title>
</head>
<frameset cols="200,*">
	<frame name="menu" src="JF_News_Menu.aspx">
	<frame name="main" src="JF_Main.aspx">
</frameset>
</html>
