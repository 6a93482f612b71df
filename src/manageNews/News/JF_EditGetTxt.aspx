<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_EditGetTxt" %>
<%@ Register TagPrefix="FCKeditorV2" Namespace="FredCK.FCKeditorV2" Assembly="FredCK.FCKeditorV2" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>采集新闻录入</title>
</head>
<body>
<form id="Form1" method="post" runat="server">
<input type="hidden" name="FolderID" value="<%= FolderID %>">
<table>
	<tr><td>标题</td><td><asp:TextBox id="title" runat="server" Columns="60" />
		<asp:RequiredFieldValidator id="RequiredFieldValidator4" runat="server" ControlToValidate="title" ErrorMessage="请填写标题" /></td></tr>
	<tr><td>副标题</td><td><asp:TextBox id="stitle" runat="server" Columns="60" /></td></tr>
	<tr><td>栏目</td><td><asp:DropDownList id="category" runat="server" /></td></tr>
	<tr><td>作者</td><td><asp:TextBox id="author" runat="server" /></td></tr>
	<tr><td>来源</td><td><asp:TextBox id="source" runat="server" /> <asp:DropDownList id="oSource" runat="server" /></td></tr>
	<tr><td>模板</td><td><asp:DropDownList id="Templet" runat="server" /></td></tr>
	<tr><td>录入时间</td><td><asp:TextBox id="inputdate" runat="server" /></td></tr>
	<tr><td>点击数</td><td><asp:TextBox id="click" runat="server" Text="0" Columns="6" />
		<asp:RegularExpressionValidator id="chkclick" runat="server" ControlToValidate="click" ValidationExpression="\d*" ErrorMessage="点击数只能是数字" /></td></tr>
	<tr><td>关键字</td><td><asp:TextBox id="keyword" runat="server" /></td></tr>
	<tr><td>编辑</td><td><asp:TextBox id="editer" runat="server" /></td></tr>
	<tr><td>选项</td><td><asp:CheckBox id="recommend" runat="server" Text="推荐" /> <asp:CheckBox id="audit" runat="server" Text="审核" /> <asp:CheckBox id="notpage" runat="server" Text="不分页" /></td></tr>
	<tr><td>经销商</td><td><asp:ListBox id="dealer" runat="server" /> <asp:Button id="b_add" runat="server" Text="&gt;" /> <asp:Button id="b_add_all" runat="server" Text="&gt;&gt;" />
		<asp:Button id="b_del" runat="server" Text="&lt;" /> <asp:Button id="b_del_all" runat="server" Text="&lt;&lt;" /> <asp:ListBox id="dealer_list" runat="server" /></td></tr>
	<tr><td>其他</td><td><asp:ListBox id="Listbox1" runat="server" /> <asp:Button id="Button1" runat="server" Text="&gt;" /> <asp:Button id="Button2" runat="server" Text="&gt;&gt;" />
		<asp:Button id="Button3" runat="server" Text="&lt;" /> <asp:Button id="Button4" runat="server" Text="&lt;&lt;" /> <asp:ListBox id="Listbox2" runat="server" /></td></tr>
	<tr><td>内容</td><td><FCKeditorV2:FCKeditor id="content" runat="server" /></td></tr>
	<tr><td colspan="2"><asp:Button id="n_add" runat="server" Text="录入新闻" /></td></tr>
</table>
</form>
</body>
</html>
