<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Setup.JF_UrlManage" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="Top_Menu.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>链接管理</title>
<script>
function chkUrlManage(t){
	var n = document.getElementById(t == 'add' ? 'UrlName' : 'u_UrlName');
	if (n.value == '') { alert('请输入连接名称'); return false; }
	return true;
}
function Operation(){ return confirm('确定删除选中的链接吗?'); }
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<asp:Panel id="ep_add" runat="server">关键字 <asp:TextBox id="UrlName" runat="server" /> 链接地址 <asp:TextBox id="UrlPath" runat="server" Columns="40" /> <asp:Button id="u_add" runat="server" Text="添加" /></asp:Panel>
<asp:Panel id="ep_modify" runat="server" Visible="false">关键字 <asp:TextBox id="u_UrlName" runat="server" /> 链接地址 <asp:TextBox id="u_UrlPath" runat="server" Columns="40" /> <asp:Button id="u_modify" runat="server" Text="修改" /></asp:Panel>
<table>
	<tr><th></th><th>关键字</th><th>链接地址</th></tr>
<asp:Repeater id="list_editor" runat="server"><ItemTemplate>
	<tr><td><input type="checkbox" name="delid" value="<%# DataBinder.Eval(Container.DataItem, "Urlid") %>"></td>
		<td><a href="JF_UrlManage.aspx?urlid=<%# DataBinder.Eval(Container.DataItem, "Urlid") %>"><%# DataBinder.Eval(Container.DataItem, "UrlName") %></a></td>
		<td><%# DataBinder.Eval(Container.DataItem, "UrlPath") %></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<asp:Button id="u_del" runat="server" Text="删除选中" />
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" UrlPaging="true" />
</form>
</body>
</html>
