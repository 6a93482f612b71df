<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Login.JF_Login" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>管理登录</title>
</head>
<body>
<form id="Form1" method="post" runat="server">
<table align="center">
	<tr><td>用户名</td><td><asp:TextBox id="UserName" runat="server" /></td></tr>
	<tr><td>密码</td><td><asp:TextBox id="UserPwd" runat="server" TextMode="Password" /></td></tr>
	<tr><td>验证码</td><td><asp:TextBox id="inputcode" runat="server" Columns="6" /> <img src="../include/CheckCode.aspx" alt="验证码"></td></tr>
	<tr><td colspan="2"><asp:Button id="login" runat="server" Text="登录" /> <asp:Label id="chkmsg" runat="server" ForeColor="Red" Visible="false" /></td></tr>
</table>
</form>
</body>
</html>
