<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Category.JF_EditTemplet" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="../Top_Menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>编辑模板</title>
<script>
function chkTemplet() {
	if (document.getElementById('Title').value == '' || document.getElementById('Templet').value == '') {
		alert('模板的标题、模板内容不能为空');
		return false;
	}
	return true;
}
function Modify() { return confirm('确定要修改该模板吗?'); }
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><td>模板名称</td><td><asp:TextBox id="Title" runat="server" Columns="40" /></td></tr>
	<tr><td>模板类型</td><td><asp:DropDownList id="TempletType" runat="server">
		<asp:ListItem Value="栏目首页模板">栏目首页模板</asp:ListItem>
		<asp:ListItem Value="栏目分页模板">栏目分页模板</asp:ListItem>
		<asp:ListItem Value="新闻模板">新闻模板</asp:ListItem>
	</asp:DropDownList></td></tr>
	<tr><td>模板内容</td><td><asp:TextBox id="Templet" runat="server" TextMode="MultiLine" Columns="80" Rows="20" /></td></tr>
	<tr><td>备注</td><td><asp:TextBox id="Remark" runat="server" Columns="40" /></td></tr>
	<tr><td colspan="2"><asp:Button id="t_add" runat="server" Text="添加" /> <asp:Button id="t_modify" runat="server" Text="修改" /></td></tr>
</table>
</form>
</body>
</html>
