<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Setup.JF_FileManage" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="Top_Menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>文件管理</title>
<script>
function Del(){ return confirm('确定删除选中的文件和文件夹吗?'); }
function ReName(name){
	var n = prompt('新文件名', name);
	if (n) location.href = 'JF_FileManage.aspx?fid=<%= fid %>&action=rename&FileName=' + encodeURIComponent(name) + '&NewFileName=' + encodeURIComponent(n);
}
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<div>
	<asp:ImageButton id="UpBtn" runat="server" ImageUrl="../images/file/icons/default.icon.gif" AlternateText="上一级" OnClientClick="location.href='JF_FileManage.aspx?fid=' + upid;return false;" />上一级
	<asp:ImageButton id="RefreshBtn" runat="server" ImageUrl="../images/file/icons/default.icon.gif" AlternateText="刷新" OnClientClick="location.reload();return false;" />刷新
	<asp:ImageButton id="copy" runat="server" ImageUrl="../images/file/icons/default.icon.gif" AlternateText="复制" />复制
	<asp:ImageButton id="cut" runat="server" ImageUrl="../images/file/icons/default.icon.gif" AlternateText="剪切" />剪切
	<asp:ImageButton id="pas" runat="server" ImageUrl="../images/file/icons/default.icon.gif" AlternateText="粘贴" />粘贴
	<asp:ImageButton id="del" runat="server" ImageUrl="../images/file/icons/default.icon.gif" AlternateText="删除" />删除
	当前位置 <asp:TextBox id="CurrentPath" runat="server" Columns="40" ReadOnly="true" />
	<a href="JF_EditFolder.aspx?ParentID=<%= fid %>&path=<%= Server.UrlEncode(path) %>">新建文件夹</a>
	<% if (fid != "0") { %><a href="#" onclick="window.open('JF_UploadFile.aspx?Fid=<%= fid %>','upload','width=450,height=400');return false;">上传文件</a><% } %>
</div>
<script>var upid = '<%= pid %>';</script>
<table>
	<tr><th></th><th></th><th>名称</th><th>大小</th><th>修改时间</th><th>操作</th></tr>
<asp:Repeater id="list_info" runat="server"><ItemTemplate>
	<tr><td><input type="checkbox" name="DelFolderID" value="<%# DataBinder.Eval(Container.DataItem, "Fid") %>"></td>
		<td><img src="../images/file/icons/default.icon.gif" alt="文件夹"></td>
		<td><a href="JF_FileManage.aspx?fid=<%# DataBinder.Eval(Container.DataItem, "Fid") %>"><%# DataBinder.Eval(Container.DataItem, "FolderTitle") %></a> (<%# DataBinder.Eval(Container.DataItem, "FolderName") %>)</td>
		<td></td><td></td>
		<td><a href="JF_EditFolder.aspx?fid=<%# DataBinder.Eval(Container.DataItem, "Fid") %>">修改</a>
			<a href="JF_FileManage.aspx?fid=<%= fid %>&action=del&FolderID=<%# DataBinder.Eval(Container.DataItem, "Fid") %>" onclick="return Del()">删除</a></td></tr>
</ItemTemplate></asp:Repeater>
<asp:Repeater id="list_files" runat="server"><ItemTemplate>
	<tr><td><input type="checkbox" name="DelFileName" value="<%# DataBinder.Eval(Container.DataItem, "FileName") %>"></td>
		<td><img src="<%# GetIcon(DataBinder.Eval(Container.DataItem, "FileExt").ToString()) %>" alt=""></td>
		<td><a href="<%= weburl %><%# DataBinder.Eval(Container.DataItem, "FileName") %>" target="_blank"><%# DataBinder.Eval(Container.DataItem, "FileName") %></a></td>
		<td><%# DataBinder.Eval(Container.DataItem, "FileSize") %> KB</td>
		<td><%# DataBinder.Eval(Container.DataItem, "ModifyLastDate") %></td>
		<td><a href="#" onclick="ReName('<%# DataBinder.Eval(Container.DataItem, "FileName") %>');return false;">改名</a>
			<a href="JF_FileManage.aspx?fid=<%= fid %>&action=del&FileName=<%# Server.UrlEncode(DataBinder.Eval(Container.DataItem, "FileName").ToString()) %>" onclick="return Del()">删除</a></td></tr>
</ItemTemplate></asp:Repeater>
</table>
</form>
</body>
</html>
