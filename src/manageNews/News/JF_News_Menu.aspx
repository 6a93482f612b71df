<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_News_Menu" %>
<%@ Register TagPrefix="uc1" TagName="top" Src="../top.ascx" %>
<%@ Register TagPrefix="uc1" TagName="foot" Src="../foot.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>新闻管理菜单</title>
</head>
<body>
<uc1:top id="Top1" runat="server" />
<script src="../images/Tree/tree.js"></script>
<script>
<%= treetxt %>folderTree.draw();
</script>
<uc1:foot id="Foot1" runat="server" />
</body>
</html>
