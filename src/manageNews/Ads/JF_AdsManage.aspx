<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Ads.JF_AdsManage" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>广告管理</title>
<script>
function chkAds(){
	if(document.getElementById('AdsName').value==''){alert('请输入广告名称');return false;}
	if(document.getElementById('MediaUrl').value==''){alert('请输入广告文件地址');return false;}
	return true;
}
function Del(){return confirm('确定删除选中的广告及其统计吗?');}
function win(url){window.open(url,'','width=500,height=400,scrollbars=yes');}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<p>广告列表</p>
<table border="1">
	<tr><td>ID</td><td>名称</td><td>类型</td><td>状态</td><td>排期</td><td>操作</td><td>统计</td></tr>
	<asp:Repeater id="list_ads" runat="server">
	<ItemTemplate>
	<tr><td><%# DataBinder.Eval(Container.DataItem, "AdsID") %></td>
		<td><a href="<%# DataBinder.Eval(Container.DataItem, "ObjUrl") %>" target="_blank"><%# DataBinder.Eval(Container.DataItem, "AdsName") %></a></td>
		<td><%# DataBinder.Eval(Container.DataItem, "AdsType") %></td>
		<td><%# Convert.ToBoolean(DataBinder.Eval(Container.DataItem, "AdsState")) ? "播放中 <a href=\"JF_AdsManage.aspx?AdsCategoryID=" + AdsCategoryID + "&action=stop&AdsID=" + DataBinder.Eval(Container.DataItem, "AdsID") + "\">停止</a>" : "已停止 <a href=\"JF_AdsManage.aspx?AdsCategoryID=" + AdsCategoryID + "&action=start&AdsID=" + DataBinder.Eval(Container.DataItem, "AdsID") + "\">开始</a>" %></td>
		<td><%# DataBinder.Eval(Container.DataItem, "Arranged") %> <a href="javascript:win('JF_AdsCovert.aspx?AdsID=<%# DataBinder.Eval(Container.DataItem, "AdsID") %>')">排期</a></td>
		<td><a href="javascript:win('EditAds.aspx?AdsID=<%# DataBinder.Eval(Container.DataItem, "AdsID") %>')">修改</a></td>
		<td><a href="JF_AdsDepict.aspx?AdsID=<%# DataBinder.Eval(Container.DataItem, "AdsID") %>&AdsCategoryID=<%# DataBinder.Eval(Container.DataItem, "AdsCategoryID") %>">概况</a>
			<a href="JF_Ads_Day_Depict.aspx?AdsID=<%# DataBinder.Eval(Container.DataItem, "AdsID") %>&AdsCategoryID=<%# DataBinder.Eval(Container.DataItem, "AdsCategoryID") %>">日</a>
			<a href="JF_Ads_Hour_Depict.aspx?AdsID=<%# DataBinder.Eval(Container.DataItem, "AdsID") %>&AdsCategoryID=<%# DataBinder.Eval(Container.DataItem, "AdsCategoryID") %>">时</a>
			<a href="JF_Ads_Month_Depict.aspx?AdsID=<%# DataBinder.Eval(Container.DataItem, "AdsID") %>&AdsCategoryID=<%# DataBinder.Eval(Container.DataItem, "AdsCategoryID") %>">月</a>
			<a href="JF_Ads_IP_Depict.aspx?AdsID=<%# DataBinder.Eval(Container.DataItem, "AdsID") %>&AdsCategoryID=<%# DataBinder.Eval(Container.DataItem, "AdsCategoryID") %>">IP</a></td></tr>
	</ItemTemplate>
	</asp:Repeater>
</table>
<p>显示比例</p>
<table border="1">
	<tr><td>名称</td><td>比例</td><td>剩余</td></tr>
	<asp:Repeater id="list_ads_set" runat="server">
	<ItemTemplate>
	<tr><td><%# DataBinder.Eval(Container.DataItem, "AdsName") %><input type="hidden" name="SP_AdsID" value="<%# DataBinder.Eval(Container.DataItem, "AdsID") %>"></td>
		<td><input type="text" name="SProportion" size="4" value="<%# DataBinder.Eval(Container.DataItem, "SProportion") %>"></td>
		<td><%# DataBinder.Eval(Container.DataItem, "CurrentSCount") %></td></tr>
	</ItemTemplate>
	</asp:Repeater>
</table>
<asp:Button id="setok" runat="server" Text="设定比例" />
<p>播放条件</p>
<table border="1">
	<tr><td>名称</td><td>限制展示次数</td><td>限制点击次数</td></tr>
	<asp:Repeater id="list_ads_condition" runat="server">
	<ItemTemplate>
	<tr><td><%# DataBinder.Eval(Container.DataItem, "AdsName") %><input type="hidden" name="Condition_AdsID" value="<%# DataBinder.Eval(Container.DataItem, "AdsID") %>"></td>
		<td><input type="checkbox" name="ShowState-<%# DataBinder.Eval(Container.DataItem, "AdsID") %>" value="true" <%# Convert.ToBoolean(DataBinder.Eval(Container.DataItem, "ShowState")) ? "checked" : "" %>>
			<input type="text" name="ShowCount-<%# DataBinder.Eval(Container.DataItem, "AdsID") %>" size="6" value="<%# DataBinder.Eval(Container.DataItem, "ShowCount") %>"></td>
		<td><input type="checkbox" name="ClickState-<%# DataBinder.Eval(Container.DataItem, "AdsID") %>" value="true" <%# Convert.ToBoolean(DataBinder.Eval(Container.DataItem, "ClickState")) ? "checked" : "" %>>
			<input type="text" name="ClickCount-<%# DataBinder.Eval(Container.DataItem, "AdsID") %>" size="6" value="<%# DataBinder.Eval(Container.DataItem, "ClickCount") %>"></td></tr>
	</ItemTemplate>
	</asp:Repeater>
</table>
<asp:Button id="Condition_OK" runat="server" Text="设定条件" />
<p>重复访问过滤(分钟)</p>
<table border="1">
	<tr><td>名称</td><td>展示按IP过滤</td><td>点击按IP过滤</td></tr>
	<asp:Repeater id="list_ads_count" runat="server">
	<ItemTemplate>
	<tr><td><%# DataBinder.Eval(Container.DataItem, "AdsName") %><input type="hidden" name="Count_AdsID" value="<%# DataBinder.Eval(Container.DataItem, "AdsID") %>"></td>
		<td><input type="checkbox" name="ShowFiltrationIP-<%# DataBinder.Eval(Container.DataItem, "AdsID") %>" value="true" <%# Convert.ToBoolean(DataBinder.Eval(Container.DataItem, "ShowFiltrationIP")) ? "checked" : "" %>>
			<input type="text" name="ShowTime-<%# DataBinder.Eval(Container.DataItem, "AdsID") %>" size="6" value="<%# DataBinder.Eval(Container.DataItem, "ShowTime") %>"></td>
		<td><input type="checkbox" name="ClickFiltrationIP-<%# DataBinder.Eval(Container.DataItem, "AdsID") %>" value="true" <%# Convert.ToBoolean(DataBinder.Eval(Container.DataItem, "ClickFiltrationIP")) ? "checked" : "" %>>
			<input type="text" name="ClickTime-<%# DataBinder.Eval(Container.DataItem, "AdsID") %>" size="6" value="<%# DataBinder.Eval(Container.DataItem, "ClickTime") %>"></td></tr>
	</ItemTemplate>
	</asp:Repeater>
</table>
<asp:Button id="Count_OK" runat="server" Text="设定过滤" />
<p>删除广告</p>
<table border="1">
	<asp:Repeater id="list_ads_operation" runat="server">
	<ItemTemplate>
	<tr><td><input type="checkbox" name="Operation_AdsID" value="<%# DataBinder.Eval(Container.DataItem, "AdsID") %>"></td><td><%# DataBinder.Eval(Container.DataItem, "AdsName") %></td></tr>
	</ItemTemplate>
	</asp:Repeater>
</table>
<asp:Button id="Operation_OK" runat="server" Text="删除选中" />
<p>添加广告</p>
<table>
	<tr><td>名称</td><td><asp:TextBox id="AdsName" runat="server" /></td></tr>
	<tr><td>类型</td><td><asp:RadioButtonList id="AdsType" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="pic" Selected="True">图片</asp:ListItem><asp:ListItem Value="flash">Flash</asp:ListItem></asp:RadioButtonList></td></tr>
	<tr><td>文件地址</td><td><asp:TextBox id="MediaUrl" runat="server" /></td></tr>
	<tr><td>链接地址</td><td><asp:TextBox id="ObjUrl" runat="server" /></td></tr>
	<tr><td>宽</td><td><asp:TextBox id="Width" runat="server" /></td></tr>
	<tr><td>高</td><td><asp:TextBox id="Height" runat="server" /></td></tr>
	<tr><td>说明</td><td><asp:TextBox id="Remark" runat="server" /></td></tr>
	<tr><td colspan="2"><asp:Button id="Ads_add" runat="server" Text="添加广告" /><asp:Button id="modify" runat="server" Text="修改" Visible="false" /><asp:Button id="add" runat="server" Text="添加" Visible="false" /></td></tr>
</table>
</form>
</body>
</html>
