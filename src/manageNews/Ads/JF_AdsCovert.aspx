<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Ads.JF_AdsCovert" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>广告排期</title>
</head>
<body>
<form id="Form1" method="post" runat="server">
<table>
	<tr><td>排期日期(留空为不排期)</td><td><asp:TextBox id="etime" runat="server" /></td></tr>
	<tr><td colspan="2"><asp:Button id="a_ok" runat="server" Text="确定" /></td></tr>
</table>
</form>
</body>
</html>
