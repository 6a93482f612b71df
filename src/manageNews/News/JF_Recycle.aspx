<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_Recycle" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="top_menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>回收站</title>
<script type="text/javascript">
function CheckAll(box) {
	var boxes = document.getElementsByName("delid");
	for (var i = 0; i < boxes.length; i++) boxes[i].checked = box.checked;
}
function Operation() {
	var boxes = document.getElementsByName("delid");
	for (var i = 0; i < boxes.length; i++)
		if (boxes[i].checked) return confirm("确定对选中的新闻执行此操作吗？彻底删除后不能恢复。");
	alert("请先选择新闻");
	return false;
}
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<p>回收站</p>
<table border="1">
	<tr><th><input type="checkbox" onclick="CheckAll(this)"></th><th>标题</th><th>审核</th><th>评论</th><th>录入者</th><th>录入时间</th><th>操作</th></tr>
<asp:Repeater id="list_delnews" runat="server">
	<ItemTemplate>
	<tr>
		<td><input type="checkbox" name="delid" value="<%# DataBinder.Eval(Container.DataItem, "NewsID") %>"></td>
		<td><font color="<%# DataBinder.Eval(Container.DataItem, "TitleColor") %>"><%# DataBinder.Eval(Container.DataItem, "Title") %></font></td>
		<td><%# (bool)DataBinder.Eval(Container.DataItem, "Auditing") ? "已审核" : "未审核" %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "ReviewCount") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "InputUser") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "InputDate") %></td>
		<td><a href="JF_EditNews.aspx?CategoryID=<%# DataBinder.Eval(Container.DataItem, "CategoryID") %>&NewsID=<%# DataBinder.Eval(Container.DataItem, "NewsID") %>&FromUrl=JF_Recycle.aspx" target="_blank">查看并还原</a></td>
	</tr>
	</ItemTemplate>
</asp:Repeater>
</table>
<p>
	<select name="exe">
		<option value="resume">还原</option>
		<option value="del">彻底删除</option>
	</select>
	<asp:Button id="n_exe" runat="server" Text="执行" />
</p>
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" />
</form>
</body>
</html>
