<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Category.JF_SelectTemplet" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>选择模板</title>
</head>
<body>
<form id="Form1" method="post" runat="server">
选择模板：<asp:DropDownList id="Templet" runat="server" />
<asp:Button id="t_select" runat="server" Text="确定" />
</form>
</body>
</html>
