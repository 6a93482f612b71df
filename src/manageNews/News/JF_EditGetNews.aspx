<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.JF_EditGetNews" %>
<%@ Register TagPrefix="uc1" TagName="top_menu" Src="top_menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>采集规则</title>
<script>
function chkGetNews(type){
	if(document.getElementById('Title').value==''){alert('请填写规则名称');return false;}
	if(document.getElementById('CategoryID').value==''){alert('请选择栏目');return false;}
	if(document.getElementById('ListUrl').value==''){alert('请填写列表地址');return false;}
	if(type=='modify')return confirm('确定修改这个采集规则吗?');
	return true;
}
</script>
</head>
<body>
<uc1:top_menu id="top_menu" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><td>规则名称</td><td><asp:TextBox id="Title" runat="server" Columns="50" /></td></tr>
	<tr><td>录入栏目</td><td><asp:DropDownList id="CategoryID" runat="server" /></td></tr>
	<tr><td>采集数量</td><td><asp:TextBox id="GetCount" runat="server" Text="10" Columns="5" /></td></tr>
	<tr><td>远程图片</td><td><asp:DropDownList id="FolderID" runat="server" /></td></tr>
	<tr><td>选项</td><td><asp:CheckBox id="Auditing" runat="server" Text="直接审核" /> <asp:CheckBox id="IsOver" runat="server" Text="不略过重复标题" /></td></tr>
	<tr><td>网页编码</td><td><asp:DropDownList id="CharSet" runat="server">
		<asp:ListItem Value="gb2312">gb2312</asp:ListItem>
		<asp:ListItem Value="utf-8">utf-8</asp:ListItem>
		<asp:ListItem Value="big5">big5</asp:ListItem>
	</asp:DropDownList></td></tr>
	<tr><td>列表地址</td><td><asp:TextBox id="ListUrl" runat="server" Columns="60" /></td></tr>
	<tr><td>列表下一页开始</td><td><asp:TextBox id="SNextPage" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
	<tr><td>列表下一页结束</td><td><asp:TextBox id="ENextPage" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
	<tr><td>新闻链接开始</td><td><asp:TextBox id="SNewsUrl" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
	<tr><td>新闻链接结束</td><td><asp:TextBox id="ENewsUrl" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
	<tr><td>标题开始</td><td><asp:TextBox id="STitle" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
	<tr><td>标题结束</td><td><asp:TextBox id="ETitle" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
	<tr><td>正文开始</td><td><asp:TextBox id="SContent" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
	<tr><td>正文结束</td><td><asp:TextBox id="EContent" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
	<tr><td>作者开始</td><td><asp:TextBox id="SAuthor" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
	<tr><td>作者结束</td><td><asp:TextBox id="EAuthor" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
	<tr><td>来源开始</td><td><asp:TextBox id="SSource" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
	<tr><td>来源结束</td><td><asp:TextBox id="ESource" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
	<tr><td>正文下一页开始</td><td><asp:TextBox id="SNewsNextPage" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
	<tr><td>正文下一页结束</td><td><asp:TextBox id="ENewsNextPage" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
	<tr><td>广告(每行一个)</td><td><asp:TextBox id="SAd" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
	<tr><td>替换为(每行一个)</td><td><asp:TextBox id="EAd" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
	<tr><td>备注</td><td><asp:TextBox id="Remark" runat="server" Columns="60" /></td></tr>
	<tr><td colspan="2"><asp:Button id="g_add" runat="server" Text="添加规则" /> <asp:Button id="g_modify" runat="server" Text="修改规则" />
		<a href="JF_GetNews.aspx">返回</a></td></tr>
</table>
</form>
</body>
</html>
