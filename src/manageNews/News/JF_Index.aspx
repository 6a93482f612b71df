<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_Index" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="top_menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>网站首页</title>
<script>
function chkIndex()
{
	if (document.getElementById("IndexPath").value == "")
	{
		alert("请填写首页路径！");
		return false;
	}
	return true;
}
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><td>网站根目录</td><td><asp:Label id="d_ip" runat="server" /></td></tr>
	<tr><td>首页路径</td><td><asp:TextBox id="IndexPath" runat="server" Columns="60" /> 默认：<asp:Label id="default_indexpath" runat="server" /> <asp:Label id="chkmsg" runat="server" ForeColor="Red" /></td></tr>
	<tr><td>首页模板</td><td><asp:TextBox id="IndexTemplet" runat="server" TextMode="MultiLine" Rows="20" Columns="80" /></td></tr>
	<tr><td>自动更新</td><td><asp:CheckBox id="AutoUpdate" runat="server" Text="添加新闻时自动更新首页" /></td></tr>
	<tr><td colspan="2"><asp:Button id="i_modify" runat="server" Text="保存并更新首页" /></td></tr>
</table>
</form>
</body>
</html>
