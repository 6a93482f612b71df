<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Setup.JF_TaskManage" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="Top_Menu.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>定时任务</title>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<div><a href="JF_EditTask.aspx">添加定时任务</a></div>
<table>
	<tr><td>选择</td><td>任务类型</td><td>执行时间</td><td>栏目</td><td>操作</td></tr>
<asp:Repeater id="list_task" runat="server">
<ItemTemplate>
	<tr>
		<td><input type="checkbox" name="delid" value="<%# DataBinder.Eval(Container.DataItem, "Tid") %>"></td>
		<td><%# e2z(DataBinder.Eval(Container.DataItem, "TaskType").ToString()) %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "TaskTime") %> 点</td>
		<td><%# id2name(DataBinder.Eval(Container.DataItem, "TaskCategoryID").ToString()) %></td>
		<td><a href="JF_EditTask.aspx?tid=<%# DataBinder.Eval(Container.DataItem, "Tid") %>">修改</a></td>
	</tr>
</ItemTemplate>
</asp:Repeater>
</table>
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" />
<div><asp:Button id="btn_TaskDel" runat="server" Text="删除所选任务" /><asp:Button id="btn_taskmodify" runat="server" Text="修改" Visible="false" /></div>
<table>
	<tr><td colspan="2">快速添加</td></tr>
	<tr><td>任务类型</td><td>
		<input type="checkbox" name="TaskType" value="News">新闻
		<input type="checkbox" name="TaskType" value="Review">评论
		<input type="checkbox" name="TaskType" value="IndexCategory">栏目首页
		<input type="checkbox" name="TaskType" value="SubCategory">栏目分页
		<input type="checkbox" name="TaskType" value="SiteIndex">网站首页
		<input type="checkbox" name="TaskType" value="Subject">专题
		<input type="checkbox" name="TaskType" value="PrivateJS">自定义JS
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
	<tr><td>栏目</td><td>
<asp:Repeater id="list_category" runat="server">
<ItemTemplate><input type="checkbox" name="CategoryID" value="<%# DataBinder.Eval(Container.DataItem, "CategoryID") %>"><%# DataBinder.Eval(Container.DataItem, "CategoryName") %> </ItemTemplate>
</asp:Repeater>
<asp:Repeater id="list_editor" runat="server" />
	</td></tr>
	<tr><td colspan="2"><asp:Button id="btn_taskadd" runat="server" Text="添加任务" /></td></tr>
</table>
</form>
</body>
</html>
