<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_SNewsMain" %>
<%@ Register TagPrefix="uc1" TagName="top_menu" Src="top_menu.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>专题管理</title>
<script>
function Operation(){
	var boxes=document.getElementsByName('delid'),n=0;
	for(var i=0;i<boxes.length;i++)if(boxes[i].checked)n++;
	if(n==0){alert('请选择专题');return false;}
	return confirm('确定执行所选操作吗?');
}
</script>
</head>
<body>
<uc1:top_menu id="top_menu" runat="server" />
<form id="Form1" method="post" runat="server">
<a href="JF_EditSNews.aspx?SpecialtyID=<%= SpecialtyID %>">添加专题</a>
<table>
	<tr><th>选择</th><th>编号</th><th>专题名称</th><th>文件</th><th>编辑</th><th>操作</th></tr>
<asp:Repeater id="list_snews" runat="server">
<ItemTemplate>
	<tr>
		<td><input type="checkbox" name="delid" value="<%# DataBinder.Eval(Container.DataItem, "SpecialtyNewsID") %>"></td>
		<td><%# DataBinder.Eval(Container.DataItem, "SpecialtyNewsID") %></td>
		<td><a href="<%# DataBinder.Eval(Container.DataItem, "WebPath") %><%# DataBinder.Eval(Container.DataItem, "FileName") %>.<%# DataBinder.Eval(Container.DataItem, "FileExt") %>" target="_blank"><%# DataBinder.Eval(Container.DataItem, "Title") %></a></td>
		<td><%# DataBinder.Eval(Container.DataItem, "FileName") %>.<%# DataBinder.Eval(Container.DataItem, "FileExt") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "Editer") %></td>
		<td><a href="JF_EditSNews.aspx?action=modify&SpecialtyID=<%# DataBinder.Eval(Container.DataItem, "SpecialtyID") %>&SpecialtyNewsID=<%# DataBinder.Eval(Container.DataItem, "SpecialtyNewsID") %>">修改</a>
			<a href="JF_SubjectNews.aspx?SpecialtyNewsID=<%# DataBinder.Eval(Container.DataItem, "SpecialtyNewsID") %>">专题新闻</a>
			<a href="JF_SNewsMain.aspx?action=del&SpecialtyID=<%# DataBinder.Eval(Container.DataItem, "SpecialtyID") %>&SpecialtyNewsID=<%# DataBinder.Eval(Container.DataItem, "SpecialtyNewsID") %>" onclick="return confirm('确定删除这个专题吗?');">删除</a></td>
	</tr>
</ItemTemplate>
</asp:Repeater>
</table>
<select name="exe"><option value="rewrite">重新生成</option><option value="del">删除</option></select>
<asp:Button id="s_exe" runat="server" Text="执行" />
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" />
</form>
</body>
</html>
