<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Setup.JF_UploadFile" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>上传文件</title>
<script>
function chkCreateSmallImg(){
	document.getElementById('tr_thumb2').style.display = document.getElementById('CreateSmallImg').checked ? '' : 'none';
}
function setcount(){
	var n = parseInt(document.getElementById('upcount').value) || 1, html = '';
	for (var i = 1; i <= n; i++) html += '<input type="file" name="upfile' + i + '"><br>';
	document.getElementById('files').innerHTML = html;
}
</script>
</head>
<body>
<form id="Form1" method="post" enctype="multipart/form-data" runat="server">
<table>
	<tr id="tr_currentpath"><td>上传目录</td><td><asp:DropDownList id="FolderID" runat="server" /></td></tr>
	<tr id="tr_currentpath1"><td></td><td><asp:CheckBox id="NotReName" runat="server" Text="不重命名文件" /></td></tr>
	<tr><td id="td_txt">上传个数 <asp:TextBox id="upcount" runat="server" Columns="3" Text="1" /></td>
		<td id="td_input"><input type="button" value="设定" onclick="setcount()"></td>
		<td id="CreateImg" style="display:none">上传一个文件</td></tr>
	<tr id="tr_thumb1"><td></td><td><asp:CheckBox id="CreateSmallImg" runat="server" Text="生成缩略图" /></td></tr>
	<tr id="tr_thumb2"><td>缩略图大小</td><td>宽 <asp:TextBox id="ThumbWidth" runat="server" Columns="4" /> 高 <asp:TextBox id="ThumbHeight" runat="server" Columns="4" /></td></tr>
	<tr><td>文件</td><td><div id="files"><input type="file" name="upfile1"></div></td></tr>
	<tr><td colspan="2"><asp:Button id="f_upfile" runat="server" Text="上传" /> <asp:Label id="chkmsg" runat="server" ForeColor="Red" /></td></tr>
</table>
</form>
<%= script %>
</body>
</html>
