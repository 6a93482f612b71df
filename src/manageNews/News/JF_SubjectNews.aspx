<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_SubjectNews" %>
<%@ Register TagPrefix="uc1" TagName="top_menu" Src="top_menu.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>专题新闻</title>
<script>
function Del(){
	var boxes=document.getElementsByName('delid'),n=0;
	for(var i=0;i<boxes.length;i++)if(boxes[i].checked)n++;
	if(n==0){alert('请选择新闻');return false;}
	return confirm('确定将所选新闻移出这个专题吗?');
}
</script>
</head>
<body>
<uc1:top_menu id="top_menu" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><th>选择</th><th>编号</th><th>标题</th><th>录入时间</th><th>审核</th><th>评论</th></tr>
<asp:Repeater id="list_news" runat="server">
<ItemTemplate>
	<tr>
		<td><input type="checkbox" name="delid" value="<%# DataBinder.Eval(Container.DataItem, "NewsID") %>"></td>
		<td><%# DataBinder.Eval(Container.DataItem, "NewsID") %></td>
		<td><font color="<%# DataBinder.Eval(Container.DataItem, "TitleColor") %>"><%# DataBinder.Eval(Container.DataItem, "Title") %></font></td>
		<td><%# DataBinder.Eval(Container.DataItem, "InputDate") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "Auditing") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "ReviewCount") %></td>
	</tr>
</ItemTemplate>
</asp:Repeater>
</table>
<asp:Button id="n_exe" runat="server" Text="移出专题" />
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" />
</form>
</body>
</html>
