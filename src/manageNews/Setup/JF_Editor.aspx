<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Setup.JF_Editor" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="Top_Menu.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>编辑管理</title>
<script>
function chkEditor(){
	var e = document.getElementById('EditorName') || document.getElementById('m_EditorName');
	if (e.value == '') { alert('请输入编辑名称'); return false; }
	return true;
}
function Operation(){ return confirm('确定删除选中的编辑吗?'); }
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<asp:Panel id="ep_add" runat="server">添加编辑 <asp:TextBox id="EditorName" runat="server" /> <asp:Button id="e_add" runat="server" Text="添加" /></asp:Panel>
<asp:Panel id="ep_modify" runat="server" Visible="false">修改编辑 <asp:TextBox id="m_EditorName" runat="server" /> <asp:Button id="e_modify" runat="server" Text="修改" /></asp:Panel>
<table>
	<tr><th></th><th>编辑名称</th></tr>
<asp:Repeater id="list_editor" runat="server"><ItemTemplate>
	<tr><td><input type="checkbox" name="delid" value="<%# DataBinder.Eval(Container.DataItem, "id") %>"></td>
		<td><a href="JF_Editor.aspx?id=<%# DataBinder.Eval(Container.DataItem, "id") %>"><%# DataBinder.Eval(Container.DataItem, "EditorName") %></a></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<asp:Button id="e_del" runat="server" Text="删除选中" />
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" UrlPaging="true" />
</form>
</body>
</html>
