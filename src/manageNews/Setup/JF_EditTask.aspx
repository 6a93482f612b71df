<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Setup.JF_EditTask" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="Top_Menu.ascx" %>
<%@ Import Namespace="SelnoVex" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>定时任务</title>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<asp:Panel id="permission" runat="server">
<table>
	<tr><td>任务类型</td><td>
		<input type="checkbox" name="TaskType" value="News" <%= selcat(TaskType, "News") %>>新闻
		<input type="checkbox" name="TaskType" value="Review" <%= selcat(TaskType, "Review") %>>评论
		<input type="checkbox" name="TaskType" value="IndexCategory" <%= selcat(TaskType, "IndexCategory") %>>栏目首页
		<input type="checkbox" name="TaskType" value="SubCategory" <%= selcat(TaskType, "SubCategory") %>>栏目分页
		<input type="checkbox" name="TaskType" value="SiteIndex" <%= selcat(TaskType, "SiteIndex") %>>网站首页
		<input type="checkbox" name="TaskType" value="Subject" <%= selcat(TaskType, "Subject") %>>专题
		<input type="checkbox" name="TaskType" value="PrivateJS" <%= selcat(TaskType, "PrivateJS") %>>自定义JS
	</td></tr>
	<tr><td>执行时间</td><td><asp:DropDownList id="TaskTime" runat="server">
		<asp:ListItem Value="00">00 点</asp:ListItem>
		<asp:ListItem Value="01">01 点</asp:ListItem>
		<asp:ListItem Value="02">02 点</asp:ListItem>
		<asp:ListItem Value="03">03 点</asp:ListItem>
		<asp:ListItem Value="04">04 点</asp:ListItem>
		<asp:ListItem Value="05">05 点</asp:ListItem>
		<asp:ListItem Value="06">06 点</asp:ListItem>
		<asp:ListItem Value="07">07 点</asp:ListItem>
		<asp:ListItem Value="08">08 点</asp:ListItem>
		<asp:ListItem Value="09">09 点</asp:ListItem>
		<asp:ListItem Value="10">10 点</asp:ListItem>
		<asp:ListItem Value="11">11 点</asp:ListItem>
		<asp:ListItem Value="12">12 点</asp:ListItem>
		<asp:ListItem Value="13">13 点</asp:ListItem>
		<asp:ListItem Value="14">14 点</asp:ListItem>
		<asp:ListItem Value="15">15 点</asp:ListItem>
		<asp:ListItem Value="16">16 点</asp:ListItem>
		<asp:ListItem Value="17">17 点</asp:ListItem>
		<asp:ListItem Value="18">18 点</asp:ListItem>
		<asp:ListItem Value="19">19 点</asp:ListItem>
		<asp:ListItem Value="20">20 点</asp:ListItem>
		<asp:ListItem Value="21">21 点</asp:ListItem>
		<asp:ListItem Value="22">22 点</asp:ListItem>
		<asp:ListItem Value="23">23 点</asp:ListItem>
	</asp:DropDownList> (每天此时执行)</td></tr>
	<tr><td valign="top">栏目</td><td>
<asp:Repeater id="list_category" runat="server">
<ItemTemplate>
		<%# inc.list_category_space(DataBinder.Eval(Container.DataItem, "CompriseCategoryCount").ToString()) %><input type="checkbox" name="CategoryID" value="<%# DataBinder.Eval(Container.DataItem, "CategoryID") %>" <%# selcat(TCategoryID, DataBinder.Eval(Container.DataItem, "CategoryID").ToString()) %>><%# inc.list_category_first(DataBinder.Eval(Container.DataItem, "CategoryName").ToString(), DataBinder.Eval(Container.DataItem, "CompriseCategoryCount").ToString()) %><br>
</ItemTemplate>
</asp:Repeater>
	</td></tr>
	<tr><td colspan="2"><asp:Button id="btn_TaskAdd" runat="server" Text="添加任务" /><asp:Button id="btn_TaskModify" runat="server" Text="修改任务" Visible="false" /></td></tr>
</table>
</asp:Panel>
</form>
</body>
</html>
