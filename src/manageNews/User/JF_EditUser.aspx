<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.User.JF_EditUser" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="Top_Menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>编辑用户</title>
<script>
function CheckUser(t){
	if (document.getElementById('UserName').value == '') { alert('请输入用户名'); return false; }
	if (t == '1' && document.getElementById('UserPwd').value == '') { alert('请输入密码'); return false; }
	if (document.getElementById('UserPwd').value != document.getElementById('con_UserPwd').value) { alert('两次输入的密码不一致'); return false; }
	return true;
}
function showPermission(show){ document.getElementById('div_permission').style.display = show ? '' : 'none'; }
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><td>用户名</td><td><asp:TextBox id="UserName" runat="server" /></td></tr>
	<tr><td>密码</td><td><asp:TextBox id="UserPwd" runat="server" TextMode="Password" /> <asp:Label id="modifypwd" runat="server">修改时不改密码请留空</asp:Label></td></tr>
	<tr><td>确认密码</td><td><asp:TextBox id="con_UserPwd" runat="server" TextMode="Password" /></td></tr>
	<tr><td>昵称</td><td><asp:TextBox id="NickName" runat="server" /></td></tr>
	<tr><td>新闻审核</td><td><asp:CheckBox id="NewsState" runat="server" Text="发布的新闻直接通过审核" /></td></tr>
	<tr><td>管理员</td><td><input type="radio" name="IsAdmin" value="True" onclick="showPermission(false)" <%= g_IsAdmin == "False" ? "" : "checked" %>>是
		<input type="radio" name="IsAdmin" value="False" onclick="showPermission(true)" <%= selcat(g_IsAdmin, "False") %>>否</td></tr>
</table>
<div id="div_permission" style="<%= style %>">
<asp:Panel id="permission" runat="server">
<table>
	<tr><td>新闻</td><td>
		<input type="checkbox" name="SystemSet" value="news|add" <%= selcat(g_SystemSet, "news|add") %>>添加新闻
		<input type="checkbox" name="SystemSet" value="news|modify" <%= selcat(g_SystemSet, "news|modify") %>>修改新闻
		<input type="checkbox" name="SystemSet" value="news|del" <%= selcat(g_SystemSet, "news|del") %>>删除新闻
		<input type="checkbox" name="SystemSet" value="news|move" <%= selcat(g_SystemSet, "news|move") %>>移动新闻
		<input type="checkbox" name="SystemSet" value="news|auditing" <%= selcat(g_SystemSet, "news|auditing") %>>审核新闻
		<input type="checkbox" name="SystemSet" value="news|rewrite" <%= selcat(g_SystemSet, "news|rewrite") %>>重新生成新闻
		<input type="checkbox" name="SystemSet" value="review|rewrite" <%= selcat(g_SystemSet, "review|rewrite") %>>重新生成评论
		<input type="checkbox" name="SystemSet" value="news|he|modify" <%= selcat(g_SystemSet, "news|he|modify") %>>修改他人新闻
		<input type="checkbox" name="SystemSet" value="news|he|del" <%= selcat(g_SystemSet, "news|he|del") %>>删除他人新闻
		<input type="checkbox" name="SystemSet" value="news|he|move" <%= selcat(g_SystemSet, "news|he|move") %>>移动他人新闻
		<input type="checkbox" name="SystemSet" value="news|he|auditing" <%= selcat(g_SystemSet, "news|he|auditing") %>>审核他人新闻
		<input type="checkbox" name="SystemSet" value="news|today" <%= selcat(g_SystemSet, "news|today") %>>今日更新的新闻
		<input type="checkbox" name="SystemSet" value="news|todaynotauditing" <%= selcat(g_SystemSet, "news|todaynotauditing") %>>今日未审核新闻
		<input type="checkbox" name="SystemSet" value="news|allauditing" <%= selcat(g_SystemSet, "news|allauditing") %>>所有未审核新闻
	</td></tr>
	<tr><td>栏目</td><td>
		<input type="checkbox" name="SystemSet" value="category|add" <%= selcat(g_SystemSet, "category|add") %>>添加栏目
		<input type="checkbox" name="SystemSet" value="category|modify" <%= selcat(g_SystemSet, "category|modify") %>>修改栏目
		<input type="checkbox" name="SystemSet" value="category|del" <%= selcat(g_SystemSet, "category|del") %>>删除栏目
	</td></tr>
	<tr><td>模板</td><td>
		<input type="checkbox" name="SystemSet" value="templet|add" <%= selcat(g_SystemSet, "templet|add") %>>添加模板
		<input type="checkbox" name="SystemSet" value="templet|modify" <%= selcat(g_SystemSet, "templet|modify") %>>修改模板
		<input type="checkbox" name="SystemSet" value="templet|del" <%= selcat(g_SystemSet, "templet|del") %>>删除模板
	</td></tr>
	<tr><td>专题新闻</td><td>
		<input type="checkbox" name="SystemSet" value="subject|add" <%= selcat(g_SystemSet, "subject|add") %>>添加专题新闻
		<input type="checkbox" name="SystemSet" value="subject|modify" <%= selcat(g_SystemSet, "subject|modify") %>>修改专题新闻
		<input type="checkbox" name="SystemSet" value="subject|del" <%= selcat(g_SystemSet, "subject|del") %>>删除专题新闻
		<input type="checkbox" name="SystemSet" value="subject|update" <%= selcat(g_SystemSet, "subject|update") %>>更新专题新闻
		<input type="checkbox" name="SystemSet" value="subject|news" <%= selcat(g_SystemSet, "subject|news") %>>专题新闻列表
		<input type="checkbox" name="SystemSet" value="subject|addcategory" <%= selcat(g_SystemSet, "subject|addcategory") %>>添加专题类别
		<input type="checkbox" name="SystemSet" value="subject|modifycategory" <%= selcat(g_SystemSet, "subject|modifycategory") %>>修改专题类别
		<input type="checkbox" name="SystemSet" value="subject|delcategory" <%= selcat(g_SystemSet, "subject|delcategory") %>>删除专题类别
	</td></tr>
	<tr><td>专题</td><td>
		<input type="checkbox" name="SystemSet" value="specialty|addspecialty" <%= selcat(g_SystemSet, "specialty|addspecialty") %>>添加专题
		<input type="checkbox" name="SystemSet" value="specialty|modifyspecialty" <%= selcat(g_SystemSet, "specialty|modifyspecialty") %>>修改专题
		<input type="checkbox" name="SystemSet" value="specialty|delspecialty" <%= selcat(g_SystemSet, "specialty|delspecialty") %>>删除专题
		<input type="checkbox" name="SystemSet" value="specialty|updatespecialty" <%= selcat(g_SystemSet, "specialty|updatespecialty") %>>更新专题
		<input type="checkbox" name="SystemSet" value="specialty|addcategoryspecialty" <%= selcat(g_SystemSet, "specialty|addcategoryspecialty") %>>添加专题类别
		<input type="checkbox" name="SystemSet" value="specialty|modifycategoryspecialty" <%= selcat(g_SystemSet, "specialty|modifycategoryspecialty") %>>修改专题类别
		<input type="checkbox" name="SystemSet" value="specialty|delcategoryspecialty" <%= selcat(g_SystemSet, "specialty|delcategoryspecialty") %>>删除专题类别
	</td></tr>
	<tr><td>采集</td><td>
		<input type="checkbox" name="SystemSet" value="gather|add" <%= selcat(g_SystemSet, "gather|add") %>>添加采集
		<input type="checkbox" name="SystemSet" value="gather|modify" <%= selcat(g_SystemSet, "gather|modify") %>>修改采集
		<input type="checkbox" name="SystemSet" value="gather|del" <%= selcat(g_SystemSet, "gather|del") %>>删除采集
		<input type="checkbox" name="SystemSet" value="gather|get" <%= selcat(g_SystemSet, "gather|get") %>>采集新闻
	</td></tr>
	<tr><td>广告</td><td>
		<input type="checkbox" name="SystemSet" value="ads|add" <%= selcat(g_SystemSet, "ads|add") %>>添加广告
		<input type="checkbox" name="SystemSet" value="ads|modify" <%= selcat(g_SystemSet, "ads|modify") %>>修改广告
		<input type="checkbox" name="SystemSet" value="ads|del" <%= selcat(g_SystemSet, "ads|del") %>>删除广告
		<input type="checkbox" name="SystemSet" value="ads|show" <%= selcat(g_SystemSet, "ads|show") %>>广告统计
		<input type="checkbox" name="SystemSet" value="ads|addcategory" <%= selcat(g_SystemSet, "ads|addcategory") %>>添加广告类别
		<input type="checkbox" name="SystemSet" value="ads|modifycategory" <%= selcat(g_SystemSet, "ads|modifycategory") %>>修改广告类别
	</td></tr>
	<tr><td>投票</td><td>
		<input type="checkbox" name="SystemSet" value="vote|addvote" <%= selcat(g_SystemSet, "vote|addvote") %>>添加投票
		<input type="checkbox" name="SystemSet" value="vote|modifyvote" <%= selcat(g_SystemSet, "vote|modifyvote") %>>修改投票
		<input type="checkbox" name="SystemSet" value="vote|delvote" <%= selcat(g_SystemSet, "vote|delvote") %>>删除投票
	</td></tr>
	<tr><td>系统</td><td>
		<input type="checkbox" name="SystemSet" value="system|Templet" <%= selcat(g_SystemSet, "system|Templet") %>>批量修改模板
		<input type="checkbox" name="SystemSet" value="system|privatejs" <%= selcat(g_SystemSet, "system|privatejs") %>>自定义JS
		<input type="checkbox" name="SystemSet" value="system|stat" <%= selcat(g_SystemSet, "system|stat") %>>新闻统计
		<input type="checkbox" name="SystemSet" value="system|refurbish" <%= selcat(g_SystemSet, "system|refurbish") %>>刷新新闻
		<input type="checkbox" name="SystemSet" value="system|recycle" <%= selcat(g_SystemSet, "system|recycle") %>>回收站
		<input type="checkbox" name="SystemSet" value="system|review" <%= selcat(g_SystemSet, "system|review") %>>评论管理
		<input type="checkbox" name="SystemSet" value="system|editor" <%= selcat(g_SystemSet, "system|editor") %>>编辑管理
		<input type="checkbox" name="SystemSet" value="system|newssource" <%= selcat(g_SystemSet, "system|newssource") %>>来源管理
		<input type="checkbox" name="SystemSet" value="system|url" <%= selcat(g_SystemSet, "system|url") %>>链接管理
		<input type="checkbox" name="SystemSet" value="system|file" <%= selcat(g_SystemSet, "system|file") %>>文件管理
		<input type="checkbox" name="SystemSet" value="system|log" <%= selcat(g_SystemSet, "system|log") %>>登录日志
		<input type="checkbox" name="SystemSet" value="system|taskmanage" <%= selcat(g_SystemSet, "system|taskmanage") %>>定时任务
	</td></tr>
	<tr><td>其他</td><td>
		<input type="checkbox" name="SystemSet" value="other|config" <%= selcat(g_SystemSet, "other|config") %>>参数设置
		<input type="checkbox" name="SystemSet" value="other|index" <%= selcat(g_SystemSet, "other|index") %>>首页管理
		<input type="checkbox" name="SystemSet" value="user|add" <%= selcat(g_SystemSet, "user|add") %>>添加用户
	</td></tr>
	<tr><td>栏目</td><td>
<asp:Repeater id="list_category" runat="server"><ItemTemplate>
		<div style="padding-left:<%# 20 * Convert.ToInt32(DataBinder.Eval(Container.DataItem, "CompriseCategoryCount")) %>px"><input type="checkbox" name="CategoryID" value="<%# DataBinder.Eval(Container.DataItem, "CategoryID") %>" <%# selcat(g_CategoryID, DataBinder.Eval(Container.DataItem, "CategoryID").ToString()) %>><%# DataBinder.Eval(Container.DataItem, "CategoryName") %></div>
</ItemTemplate></asp:Repeater>
	</td></tr>
</table>
</asp:Panel>
</div>
<asp:Button id="u_add" runat="server" Text="添加" /> <asp:Button id="u_modify" runat="server" Text="修改" />
</form>
</body>
</html>
