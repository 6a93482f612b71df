<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_EditNews" %>
<%@ Register TagPrefix="FCKeditorV2" Namespace="FredCK.FCKeditorV2" Assembly="FredCK.FCKeditorV2" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="top_menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>新闻编辑</title>
<script type="text/javascript">
function drop2text(box, text) { box.value = text; }
function CheckNewsTitle() {
	var on = document.getElementById("TitleNews").checked;
	document.getElementById("tab_content").style.display = on ? "none" : "";
	document.getElementById("tr_objurl").style.display = on ? "" : "none";
	document.getElementById("tr_templet").style.display = on ? "none" : "";
	document.getElementById("td_notpage").style.display = on ? "none" : "";
	return true;
}
function CheckMorePro() {
	var on = document.getElementById("MorePro").checked;
	document.getElementById("tab_subject").style.display = on ? "" : "none";
	document.getElementById("tr_rate").style.display = on ? "" : "none";
	return true;
}
function chkNews(type) {
	if (document.getElementById("title").value == "") { alert("请填写新闻标题"); return false; }
	if (document.getElementById("TitleNews").checked && document.getElementById("objurl").value == "") { alert("请填写标题新闻的链接地址"); return false; }
	return true;
}
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<input type="hidden" name="TitleColor" value="<%= TitleColor %>">
<input type="hidden" name="sTitleColor" value="<%= sTitleColor %>">
<input type="hidden" name="r_filename" value="<%= r_filename %>">
<input type="hidden" name="r_datepath" value="<%= r_datepath %>">
<table>
	<tr><td colspan="2">栏目：<%= Server.HtmlEncode(CategoryName) %> <a href="JF_News_Main.aspx?CategoryID=<%= CategoryID %>&CategoryName=<%= Server.UrlEncode(CategoryName) %>">返回新闻列表</a></td></tr>
	<tr id="getcategory" style="display:none"><td>采集到栏目</td><td><asp:DropDownList id="rCategory" runat="server" /></td></tr>
	<tr><td>标题</td><td><asp:TextBox id="title" runat="server" Columns="60" /></td></tr>
	<tr><td>副标题</td><td><asp:TextBox id="stitle" runat="server" Columns="60" /></td></tr>
	<tr><td>标题新闻</td><td><asp:CheckBox id="TitleNews" runat="server" Text="只显示标题，链接到下面的地址" /></td></tr>
	<tr id="tr_objurl" style="display:none"><td>链接地址</td><td><asp:TextBox id="objurl" runat="server" Columns="60" /></td></tr>
</table>
<table id="tab_content">
	<tr><td>内容（分页用 [JF:Page]）</td></tr>
	<tr><td><FCKeditorV2:FCKeditor id="Content" runat="server" /></td></tr>
</table>
<table>
	<tr><td>作者</td><td><asp:TextBox id="author" runat="server" /></td></tr>
	<tr><td>来源</td><td><asp:TextBox id="source" runat="server" /> <asp:DropDownList id="oSource" runat="server" /></td></tr>
	<tr><td>编辑</td><td><asp:TextBox id="editer" runat="server" /> <asp:DropDownList id="oEditor" runat="server" /></td></tr>
	<tr><td>关键字</td><td><asp:TextBox id="keyword" runat="server" /> （多个用 | 分开）</td></tr>
	<tr><td>录入时间</td><td><asp:TextBox id="inputdate" runat="server" /></td></tr>
	<tr><td>点击数</td><td><asp:TextBox id="click" runat="server" Text="0" Columns="6" /></td></tr>
	<tr id="tr_templet"><td>模板</td><td><asp:DropDownList id="Templet" runat="server" /></td></tr>
	<tr><td>图片</td><td><asp:TextBox id="picpath" runat="server" Columns="50" /> <asp:DropDownList id="p_unit_list" runat="server" /> （缩略图 <%= ThumbWidth %>×<%= ThumbHeight %>）</td></tr>
	<tr><td>图片说明</td><td><asp:TextBox id="depict" runat="server" Columns="50" /></td></tr>
	<tr><td>属性</td><td>
		<asp:CheckBox id="audit" runat="server" Text="已审核" />
		<asp:CheckBox id="recommend" runat="server" Text="推荐" />
		<span id="td_notpage"><asp:CheckBox id="notpage" runat="server" Text="不分页" /></span>
		<asp:CheckBox id="MorePro" runat="server" Text="更多属性" />
	</td></tr>
	<tr id="tr_rate" style="display:none"><td>等级</td><td>
		<asp:ListBox id="list_NewsRateNot" runat="server" SelectionMode="Multiple" Rows="5">
			<asp:ListItem Value=",1">一级</asp:ListItem>
			<asp:ListItem Value=",2">二级</asp:ListItem>
			<asp:ListItem Value=",3">三级</asp:ListItem>
			<asp:ListItem Value=",4">四级</asp:ListItem>
			<asp:ListItem Value=",5">五级</asp:ListItem>
			<asp:ListItem Value=",6">六级</asp:ListItem>
			<asp:ListItem Value=",7">七级</asp:ListItem>
			<asp:ListItem Value=",8">八级</asp:ListItem>
			<asp:ListItem Value=",9">九级</asp:ListItem>
		</asp:ListBox>
		<asp:Button id="btn_RateAdd" runat="server" Text="&gt;" />
		<asp:Button id="btn_RateAddAll" runat="server" Text="&gt;&gt;" />
		<asp:Button id="btn_RateDel" runat="server" Text="&lt;" />
		<asp:Button id="btn_RateDelAll" runat="server" Text="&lt;&lt;" />
		<asp:ListBox id="list_NewsRateSelect" runat="server" SelectionMode="Multiple" Rows="5" />
	</td></tr>
</table>
<table id="tab_subject" style="display:none">
	<tr><td>专题</td><td>
		<asp:ListBox id="List_NotSubject" runat="server" SelectionMode="Multiple" Rows="5" />
		<asp:Button id="a1" runat="server" Text="&gt;" />
		<asp:Button id="a2" runat="server" Text="&gt;&gt;" />
		<asp:Button id="b1" runat="server" Text="&lt;" />
		<asp:Button id="b2" runat="server" Text="&lt;&lt;" />
		<asp:ListBox id="List_YesSubject" runat="server" SelectionMode="Multiple" Rows="5" />
	</td></tr>
</table>
<p><asp:Button id="n_add" runat="server" Text="添加新闻" /> <asp:Button id="n_modify" runat="server" Text="修改新闻" /></p>
<%= script %>
</form>
</body>
</html>
