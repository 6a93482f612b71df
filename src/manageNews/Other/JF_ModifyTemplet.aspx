<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Other.JF_ModifyTemplet" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="../Top_Menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>修改模板</title>
<script>
function chkModifyTemplet() {
	var s = document.getElementById('souText');
	if (s && s.value == '') { alert('请填写要查找的内容'); return false; }
	return confirm('确定要修改模板吗?');
}
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><td>模板类型</td><td><asp:DropDownList id="TempletType" runat="server">
		<asp:ListItem Value="OhterTemplet">模板管理中的模板</asp:ListItem>
		<asp:ListItem Value="CategoryIndexTemplet">栏目首页模板</asp:ListItem>
		<asp:ListItem Value="CategorySubPageTemplet">栏目分页模板</asp:ListItem>
		<asp:ListItem Value="NewsTemplet">新闻模板</asp:ListItem>
	</asp:DropDownList></td></tr>
	<tr><td>栏目</td><td>
<asp:Repeater id="list_category" runat="server">
<ItemTemplate>
		<div><%# SelnoVex.inc.list_category_space(DataBinder.Eval(Container.DataItem, "CompriseCategoryCount").ToString()) %><input type="checkbox" name="categoryid" value="<%# DataBinder.Eval(Container.DataItem, "CategoryID") %>"><%# DataBinder.Eval(Container.DataItem, "CategoryName") %></div>
</ItemTemplate>
</asp:Repeater>
	</td></tr>
	<tr><td>查找</td><td><asp:TextBox id="souText" runat="server" TextMode="MultiLine" Columns="60" Rows="4" /></td></tr>
	<tr><td>替换为</td><td><asp:TextBox id="objText" runat="server" TextMode="MultiLine" Columns="60" Rows="4" /></td></tr>
	<tr><td></td><td><asp:CheckBox id="all" runat="server" AutoPostBack="true" Text="用替换内容覆盖整个模板" /></td></tr>
	<tr><td colspan="2"><asp:Button id="t_submit" runat="server" Text="修改" /></td></tr>
</table>
</form>
</body>
</html>
