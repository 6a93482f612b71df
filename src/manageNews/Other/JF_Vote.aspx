<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Other.JF_Vote" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="../Top_Menu.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="AspNetPager" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>投票管理</title>
<script>
function chkVote(){if(document.getElementById('VoteTitle').value==''){alert('请填写投票标题!');return false;}return true;}
function Modify(){return confirm('确定修改此投票吗？');}
function drop2text(t,v){t.value=v;}
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><th>投票标题</th><th>类型</th><th>添加时间</th><th>总票数</th><th>操作</th></tr>
<asp:Repeater id="list_vote" runat="server">
<ItemTemplate>
	<tr>
		<td><%# DataBinder.Eval(Container.DataItem, "Title") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "Type") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "DateAndTime") %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "CountVote") %></td>
		<td><a href="JF_Vote.aspx?action=modify&VoteClassID=<%# DataBinder.Eval(Container.DataItem, "VoteClassID") %>">修改</a>
			<a href="JF_Vote.aspx?action=del&VoteClassID=<%# DataBinder.Eval(Container.DataItem, "VoteClassID") %>" onclick="return confirm('确定删除此投票吗？');">删除</a></td>
	</tr>
</ItemTemplate>
</asp:Repeater>
</table>
<webdiyer:AspNetPager id="pager" runat="server" PageSize="20" UrlPaging="true" />
<table>
	<tr><td>投票标题</td><td><asp:TextBox id="VoteTitle" runat="server" /></td></tr>
	<tr><td>投票类型</td><td><input type="radio" name="Votetype" value="radio" <%= VoteType == "checkbox" ? "" : "checked" %>>单选 <input type="radio" name="Votetype" value="checkbox" <%= VoteType == "checkbox" ? "checked" : "" %>>多选</td></tr>
</table>
<asp:Panel id="add" runat="server">
<table>
	<tr><td>选项1</td><td><input name="VoteOper"> 票数 <input name="StatCount" value="0" size="5"></td></tr>
	<tr><td>选项2</td><td><input name="VoteOper"> 票数 <input name="StatCount" value="0" size="5"></td></tr>
	<tr><td>选项3</td><td><input name="VoteOper"> 票数 <input name="StatCount" value="0" size="5"></td></tr>
	<tr><td>选项4</td><td><input name="VoteOper"> 票数 <input name="StatCount" value="0" size="5"></td></tr>
	<tr><td>选项5</td><td><input name="VoteOper"> 票数 <input name="StatCount" value="0" size="5"></td></tr>
</table>
<asp:Button id="v_add" runat="server" Text="增加投票" />
</asp:Panel>
<asp:Panel id="modify" runat="server" Visible="false">
<table>
<asp:Repeater id="list_oldoper" runat="server">
<ItemTemplate>
	<tr><td>选项</td><td><input type="hidden" name="OldID" value="<%# DataBinder.Eval(Container.DataItem, "ID") %>"><input name="OldVoteOper" value="<%# DataBinder.Eval(Container.DataItem, "VoteOper") %>"> 票数 <input name="OldStatCount" value="<%# DataBinder.Eval(Container.DataItem, "StatCount") %>" size="5"></td></tr>
</ItemTemplate>
</asp:Repeater>
	<tr><td>新选项</td><td><input name="VoteOper"> 票数 <input name="StatCount" value="0" size="5"></td></tr>
	<tr><td>新选项</td><td><input name="VoteOper"> 票数 <input name="StatCount" value="0" size="5"></td></tr>
</table>
<div>选项内容清空即删除该选项</div>
<asp:Button id="v_modify" runat="server" Text="修改投票" />
</asp:Panel>
<div>调用代码：<asp:DropDownList id="remotecode" runat="server" /></div>
<textarea id="code" name="code" rows="3" cols="80"></textarea>
</form>
</body>
</html>
