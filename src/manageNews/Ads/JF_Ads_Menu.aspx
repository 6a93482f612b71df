<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Ads.JF_Ads_Menu" %>
<%@ Register TagPrefix="uc1" TagName="top" Src="../top.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>广告管理菜单</title>
</head>
<body>
<uc1:top id="top1" runat="server" />
<script src="../images/Tree/tree.js"></script>
<script>
folderTree.add(1,-1,'广告管理','main.aspx','','main');
folderTree.add(2,1,'广告统计','main.aspx','','main');
folderTree.add(3,1,'广告类别','JF_Category.aspx','','main');
folderTree.add(4,1,'获取代码','GetAdsCode.aspx','','main');
<%= treetxt %>folderTree.draw();
</script>
</body>
</html>
