<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Ads.JF_GetAdsCode" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>获取广告代码</title>
<script>
function drop2text(box,value){box.value=value;}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<table>
	<tr><td colspan="2"><asp:Label id="Title" runat="server">获取广告代码</asp:Label></td></tr>
	<tr><td>广告类别</td><td><asp:DropDownList id="category" runat="server" /></td></tr>
	<tr><td>代码</td><td><asp:TextBox id="code" runat="server" TextMode="MultiLine" Rows="4" Columns="60" /></td></tr>
</table>
</form>
</body>
</html>
