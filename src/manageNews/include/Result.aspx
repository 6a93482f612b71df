<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Include.Result" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>系统检测有错误</title>
</head>
<body>
<table align="center">
	<tr><td colspan="2">系统检测有错误</td></tr>
	<tr><td>错误描述</td><td><asp:Label id="err_depict" runat="server">无</asp:Label></td></tr>
	<tr><td>错误代码</td><td><asp:Label id="err_code" runat="server">无</asp:Label></td></tr>
	<tr><td>错误页面</td><td><asp:Label id="err_url" runat="server" /></td></tr>
</table>
</body>
</html>
