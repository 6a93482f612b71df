<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Setup.JF_EditFolder" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="Top_Menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>上传文件夹</title>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><td>文件夹标题</td><td><asp:TextBox id="FolderTitle" runat="server" Columns="30" /></td></tr>
	<tr><td>文件夹名称</td><td><asp:TextBox id="FolderName" runat="server" Columns="30" /></td></tr>
	<tr><td>所在路径</td><td><asp:TextBox id="FolderPath" runat="server" Columns="60" /></td></tr>
	<tr><td>访问地址</td><td><asp:TextBox id="WebUrl" runat="server" Columns="60" /></td></tr>
	<tr><td colspan="2"><asp:Button id="f_add" runat="server" Text="添加" /> <asp:Button id="f_modify" runat="server" Text="修改" />
		<asp:Label id="chkmsg" runat="server" ForeColor="Red" Visible="false" /></td></tr>
</table>
</form>
</body>
</html>
