<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Setup.JF_FromManage" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="Top_Menu.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>来源管理</title>
<script>
function chkFromManage(t){
	var n = document.getElementById(t == 'add' ? 'FromName' : 'f_FromName');
	if (n.value == '') { alert('请输入来源名称'); return false; }
	return true;
}
function Operation(){ return confirm('确定删除选中的来源吗?'); }
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<asp:Panel id="ep_add" runat="server">来源名称 <asp:TextBox id="FromName" runat="server" /> 来源地址 <asp:TextBox id="FromPath" runat="server" Columns="40" /> <asp:Button id="f_add" runat="server" Text="添加" /></asp:Panel>
<asp:Panel id="ep_modify" runat="server" Visible="false">来源名称 <asp:TextBox id="f_FromName" runat="server" /> 来源地址 <asp:TextBox id="f_FromPath" runat="server" Columns="40" /> <asp:Button id="f_modify" runat="server" Text="修改" /></asp:Panel>
<table>
	<tr><th></th><th>来源名称</th><th>来源地址</th></tr>
<asp:Repeater id="list_editor" runat="server"><ItemTemplate>
	<tr><td><input type="checkbox" name="delid" value="<%# DataBinder.Eval(Container.DataItem, "FromID") %>"></td>
		<td><a href="JF_FromManage.aspx?FromID=<%# DataBinder.Eval(Container.DataItem, "FromID") %>"><%# DataBinder.Eval(Container.DataItem, "FromName") %></a></td>
		<td><%# DataBinder.Eval(Container.DataItem, "FromPath") %></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<asp:Button id="f_del" runat="server" Text="删除选中" />
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" UrlPaging="true" />
</form>
</body>
</html>
