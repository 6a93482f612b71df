<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_EditSNews" %>
<%@ Register TagPrefix="uc1" TagName="top_menu" Src="top_menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>编辑专题</title>
<script>
function chkSubject(){
	if(document.getElementById('title').value==''){alert('请填写专题名称');return false;}
	if(document.getElementById('SubjectFileName').value==''){alert('请填写专题文件名');return false;}
	return true;
}
function Modify(){
	if(document.getElementById('title').value==''){alert('请填写专题名称');return false;}
	return confirm('确定修改这个专题吗?');
}
</script>
</head>
<body>
<uc1:top_menu id="top_menu" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><td>专题名称</td><td><asp:TextBox id="title" runat="server" Columns="50" /></td></tr>
	<tr><td>文件名</td><td><asp:TextBox id="SubjectFileName" runat="server" /></td></tr>
	<tr><td>编辑</td><td><asp:TextBox id="editer" runat="server" /></td></tr>
	<tr><td>专题页模板</td><td><asp:TextBox id="Content" runat="server" TextMode="MultiLine" Rows="20" Columns="80" /><br>
		专题新闻列表: [JF:loop NewsType=ztnews,NewsCount=20]&lt;a href="[JF:NewsPath]"&gt;[JF:Title]&lt;/a&gt;[/JF:loop]</td></tr>
	<tr><td colspan="2"><asp:Button id="n_add" runat="server" Text="添加专题" /> <asp:Button id="n_modify" runat="server" Text="修改专题" Visible="false" />
		<a href="JF_SNewsMain.aspx?SpecialtyID=<%= SpecialtyID %>">返回</a></td></tr>
</table>
</form>
</body>
</html>
