<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.User.JF_EditMyinfo" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="Top_Menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>修改我的资料</title>
<script>
function CheckUser(){
	if (document.getElementById('UserPwd').value != document.getElementById('con_UserPwd').value) { alert('两次输入的密码不一致'); return false; }
	return true;
}
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server" onsubmit="return CheckUser()">
<table>
	<tr><td>用户名</td><td><asp:TextBox id="UserName" runat="server" /></td></tr>
	<tr><td>新密码</td><td><asp:TextBox id="UserPwd" runat="server" TextMode="Password" /> <asp:Label id="modifypwd" runat="server">不修改请留空</asp:Label></td></tr>
	<tr><td>确认密码</td><td><asp:TextBox id="con_UserPwd" runat="server" TextMode="Password" /></td></tr>
	<tr><td>昵称</td><td><asp:TextBox id="NickName" runat="server" /></td></tr>
	<tr><td colspan="2"><asp:Button id="u_modify" runat="server" Text="修改" /></td></tr>
</table>
</form>
</body>
</html>
