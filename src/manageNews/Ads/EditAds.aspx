<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Ads.JF_EditAds" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>修改广告</title>
</head>
<body>
<form id="Form1" method="post" runat="server">
<table>
	<tr><td>名称</td><td><asp:TextBox id="AdsName" runat="server" /></td></tr>
	<tr><td>类型</td><td><asp:RadioButtonList id="AdsType" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="pic">图片</asp:ListItem><asp:ListItem Value="flash">Flash</asp:ListItem></asp:RadioButtonList></td></tr>
	<tr><td>文件地址</td><td><asp:TextBox id="MediaUrl" runat="server" /></td></tr>
	<tr><td>链接地址</td><td><asp:TextBox id="ObjUrl" runat="server" /></td></tr>
	<tr><td>宽</td><td><asp:TextBox id="Width" runat="server" /></td></tr>
	<tr><td>高</td><td><asp:TextBox id="Height" runat="server" /></td></tr>
	<tr><td>说明</td><td><asp:TextBox id="Remark" runat="server" /></td></tr>
	<tr><td colspan="2"><asp:Button id="Ads_modify" runat="server" Text="修改" /></td></tr>
</table>
</form>
</body>
</html>
