<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_TodayNotAuditNews" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="top_menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>今日未审核新闻</title>
<script type="text/javascript">
function CheckAll(box) {
	var boxes = document.getElementsByName("delid");
	for (var i = 0; i < boxes.length; i++) boxes[i].checked = box.checked;
}
function Operation() {
	var boxes = document.getElementsByName("delid");
	for (var i = 0; i < boxes.length; i++)
		if (boxes[i].checked) return confirm("确定对选中的新闻执行此操作吗？");
	alert("请先选择新闻");
	return false;
}
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<p>今日未审核新闻</p>
<p>
	<asp:DropDownList id="Field" runat="server">
		<asp:ListItem Value="Title">标题</asp:ListItem>
		<asp:ListItem Value="Content">内容</asp:ListItem>
		<asp:ListItem Value="InputUser">录入者</asp:ListItem>
		<asp:ListItem Value="All">全部</asp:ListItem>
		<asp:ListItem Value="InputDate">录入时间</asp:ListItem>
	</asp:DropDownList>
	<asp:TextBox id="key" runat="server" />
	<asp:Button id="p_search" runat="server" Text="搜索" />
</p>
<table border="1">
	<tr><th><input type="checkbox" onclick="CheckAll(this)"></th><th>标题</th><th>栏目</th><th>审核</th><th>推荐</th><th>评论</th><th>录入者</th><th>录入时间</th><th>操作</th></tr>
<asp:Repeater id="list_news" runat="server">
	<ItemTemplate>
	<tr>
		<td><input type="checkbox" name="delid" value="<%# DataBinder.Eval(Container.DataItem, "NewsID") %>"></td>
		<td><a href="<%# (bool)DataBinder.Eval(Container.DataItem, "TitleNews") ? DataBinder.Eval(Container.DataItem, "ObjUrl") : getCategory((string)DataBinder.Eval(Container.DataItem, "CategoryID"), true) + DataBinder.Eval(Container.DataItem, "DatePath") + "/" + DataBinder.Eval(Container.DataItem, "FileName") + "." + getCategory((string)DataBinder.Eval(Container.DataItem, "CategoryID"), false) %>" target="_blank"><font color="<%# DataBinder.Eval(Container.DataItem, "TitleColor") %>"><%# DataBinder.Eval(Container.DataItem, "Title") %></font></a></td>
		<td><%# getCategoryName((string)DataBinder.Eval(Container.DataItem, "CategoryID")) %></td>
		<td><%# (bool)DataBinder.Eval(Container.DataItem, "Auditing") ? "已审核" : "未审核" %></td>
		<td><%# (bool)DataBinder.Eval(Container.DataItem, "Recommend") ? "推荐" : "" %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "ReviewCount") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "InputUser") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "InputDate") %></td>
		<td><a href="JF_EditNews.aspx?CategoryID=<%# DataBinder.Eval(Container.DataItem, "CategoryID") %>&CategoryName=<%# Server.UrlEncode(getCategoryName((string)DataBinder.Eval(Container.DataItem, "CategoryID"))) %>&NewsID=<%# DataBinder.Eval(Container.DataItem, "NewsID") %>&FromUrl=JF_TodayNotAuditNews.aspx">修改</a></td>
	</tr>
	</ItemTemplate>
</asp:Repeater>
</table>
<p>
	<select name="exe">
		<option value="audit">审核</option>
		<option value="deaudit">取消审核</option>
		<option value="recommend">推荐</option>
		<option value="unrecommend">取消推荐</option>
		<option value="del">删除到回收站</option>
		<option value="move">转移到</option>
		<option value="recrnews">重新生成新闻</option>
		<option value="recrreview">重新生成评论</option>
	</select>
	<asp:DropDownList id="category" runat="server" />
	<asp:Button id="n_exe" runat="server" Text="执行" />
</p>
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" />
</form>
</body>
</html>
