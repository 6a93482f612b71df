<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Ads.JF_Category" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>广告类别</title>
<script>
function chkAdsCategory(){
	if(document.getElementById('CategoryName').value==''){alert('请输入类别名称');return false;}
	return true;
}
function Modify(){return chkAdsCategory();}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<table border="1">
	<tr><td>类别ID</td><td>类别名称</td><td>宽</td><td>高</td><td>说明</td><td>广告数</td><td>操作</td></tr>
	<asp:Repeater id="list_vote" runat="server">
	<ItemTemplate>
	<tr><td><%# DataBinder.Eval(Container.DataItem, "AdsCategoryID") %></td>
		<td><a href="JF_AdsManage.aspx?AdsCategoryID=<%# DataBinder.Eval(Container.DataItem, "AdsCategoryID") %>"><%# DataBinder.Eval(Container.DataItem, "CategoryName") %></a></td>
		<td><%# DataBinder.Eval(Container.DataItem, "Width") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "Height") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "Remark") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "AdsCount") %></td>
		<td><a href="JF_Category.aspx?action=modify&AdsCategoryID=<%# DataBinder.Eval(Container.DataItem, "AdsCategoryID") %>">修改</a>
			<a href="JF_Category.aspx?action=del&AdsCategoryID=<%# DataBinder.Eval(Container.DataItem, "AdsCategoryID") %>" onclick="return confirm('删除类别将同时删除其广告及统计，确定吗?')">删除</a></td></tr>
	</ItemTemplate>
	</asp:Repeater>
</table>
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" UrlPaging="true" />
<table>
	<tr><td colspan="2"><asp:Label id="Title" runat="server">添加类别</asp:Label></td></tr>
	<tr><td>类别名称</td><td><asp:TextBox id="CategoryName" runat="server" /></td></tr>
	<tr><td>宽</td><td><asp:TextBox id="Width" runat="server" /></td></tr>
	<tr><td>高</td><td><asp:TextBox id="Height" runat="server" /></td></tr>
	<tr><td>说明</td><td><asp:TextBox id="Remark" runat="server" /></td></tr>
	<tr><td colspan="2"><asp:DropDownList id="remotecode" runat="server" Visible="false" />
		<asp:Button id="a_add" runat="server" Text="添加" /> <asp:Button id="a_modify" runat="server" Text="修改" Visible="false" /></td></tr>
</table>
</form>
</body>
</html>
