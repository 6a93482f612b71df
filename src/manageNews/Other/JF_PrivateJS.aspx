<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Other.JF_PrivateJS" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="../Top_Menu.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>自定义JS</title>
<script>
function chkPrivateJS()
{
	if (document.getElementById("JSTitle").value == "" || document.getElementById("JSFileName").value == "")
	{
		alert("请填写JS名称和文件名！");
		return false;
	}
	return true;
}
function chkPrivateJSSetup()
{
	if (document.getElementById("PrivateJSDirPath").value == "" || document.getElementById("PrivateJSWebUrl").value == "")
	{
		alert("请填写文件夹路径和访问地址！");
		return false;
	}
	return true;
}
function drop2text(obj, value)
{
	obj.value = value;
}
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><td>选择</td><td>名称</td><td>文件名</td><td>操作</td></tr>
<asp:Repeater id="list_privatejs" runat="server">
<ItemTemplate>
	<tr>
		<td><input type="checkbox" name="delid" value="<%# DataBinder.Eval(Container.DataItem, "pid") %>"></td>
		<td><%# DataBinder.Eval(Container.DataItem, "JSTitle") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "JSFileName") %>.js</td>
		<td><a href="JF_PrivateJS.aspx?action=modify&pid=<%# DataBinder.Eval(Container.DataItem, "pid") %>">修改</a></td>
	</tr>
</ItemTemplate>
</asp:Repeater>
</table>
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" />
<div>所选JS：<select name="exe"><option value="update">重新生成</option><option value="del">删除</option></select> <asp:Button id="p_exe" runat="server" Text="执行" /></div>
<div>调用代码：<asp:DropDownList id="CodeJSTitle" runat="server" /><br><asp:TextBox id="RemoteCode" runat="server" TextMode="MultiLine" Rows="2" Columns="80" /></div>
<asp:Panel id="add" runat="server">
<table>
	<tr><td colspan="2"><asp:Label id="state" runat="server" Text="添加自定义JS" /></td></tr>
	<tr><td>JS名称</td><td><asp:TextBox id="JSTitle" runat="server" Columns="40" /></td></tr>
	<tr><td>JS文件名</td><td><asp:TextBox id="JSFileName" runat="server" Columns="40" />.js</td></tr>
	<tr><td>JS内容</td><td><asp:TextBox id="JSContent" runat="server" TextMode="MultiLine" Rows="12" Columns="80" /></td></tr>
	<tr><td colspan="2"><asp:Button id="p_add" runat="server" Text="添加" /><asp:Button id="p_modify" runat="server" Text="修改" Visible="false" /></td></tr>
</table>
</asp:Panel>
<asp:Panel id="modify" runat="server">
<table>
	<tr><td colspan="2">参数设置</td></tr>
	<tr><td>文件夹路径</td><td><asp:TextBox id="PrivateJSDirPath" runat="server" Columns="60" /> <asp:Label id="ExamplesDirPath" runat="server" /></td></tr>
	<tr><td>访问地址</td><td><asp:TextBox id="PrivateJSWebUrl" runat="server" Columns="60" /> <asp:Label id="ExamplesWebUrl" runat="server" /></td></tr>
	<tr><td colspan="2"><asp:Button id="p_btn_setup" runat="server" Text="保存设置" /></td></tr>
</table>
</asp:Panel>
</form>
</body>
</html>
