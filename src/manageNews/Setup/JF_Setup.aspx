<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Setup.JF_Setup" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="Top_Menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>参数设置</title>
<script>
function chkWatermarkType(){
	document.getElementById('tr_WordWatermark').style.display = document.getElementById('WordWatermark').checked ? '' : 'none';
	document.getElementById('tr_ImgWatermark').style.display = document.getElementById('ImgWatermark').checked ? '' : 'none';
	return true;
}
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><td>站点域名</td><td><asp:TextBox id="YourDomain" runat="server" Columns="40" /></td></tr>
	<tr><td>注册码</td><td><asp:TextBox id="RegisterNO" runat="server" Columns="40" /></td></tr>
	<tr><td>上传文件大小</td><td><asp:TextBox id="FileSize" runat="server" Columns="8" /> KB</td></tr>
	<tr><td>上传文件类型</td><td><asp:TextBox id="FileType" runat="server" Columns="40" /> (以,分隔)</td></tr>
	<tr><td>图片新闻标志</td><td><asp:TextBox id="PhotoNews" runat="server" Columns="40" /></td></tr>
	<tr><td>过滤字符</td><td><asp:TextBox id="FiltrationWord" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /> (以,分隔)</td></tr>
	<tr><td>远程图片保存目录</td><td><asp:DropDownList id="SaveFid" runat="server" /></td></tr>
	<tr><td>分页字数</td><td><asp:TextBox id="PageWordCount" runat="server" Columns="8" /></td></tr>
	<tr><td>评论页模板</td><td><asp:TextBox id="ReviewTemplet" runat="server" TextMode="MultiLine" Rows="6" Columns="60" /></td></tr>
	<tr><td>新闻页评论模板</td><td><asp:TextBox id="NewsReviewTemplet" runat="server" TextMode="MultiLine" Rows="6" Columns="60" /></td></tr>
	<tr><td>水印类型</td><td>
		<asp:RadioButton id="NotWate" runat="server" GroupName="WatermarkType" Text="不加水印" />
		<asp:RadioButton id="WordWatermark" runat="server" GroupName="WatermarkType" Text="文字水印" />
		<asp:RadioButton id="ImgWatermark" runat="server" GroupName="WatermarkType" Text="图片水印" /></td></tr>
	<tr id="tr_WordWatermark"><td>水印文字</td><td><asp:TextBox id="WatermarkWord" runat="server" Columns="40" /></td></tr>
	<tr id="tr_ImgWatermark"><td>水印图片</td><td><img src="../images/watermark/watermark.gif" alt="水印图片">
		<a href="#" onclick="window.open('JF_UploadFile.aspx?otype=watermark','upload','width=450,height=300');return false;">上传水印图片</a></td></tr>
	<tr><td>文件编码</td><td><asp:DropDownList id="CharSet" runat="server">
		<asp:ListItem Value="utf-8">utf-8</asp:ListItem>
		<asp:ListItem Value="gb2312">gb2312</asp:ListItem>
	</asp:DropDownList></td></tr>
	<tr><td>搜索间隔</td><td><asp:TextBox id="SearchTime" runat="server" Columns="8" /> 秒</td></tr>
	<tr><td>全文索引搜索</td><td><asp:DropDownList id="SearchFullTxt" runat="server">
		<asp:ListItem Value="true">使用</asp:ListItem>
		<asp:ListItem Value="false">不使用</asp:ListItem>
	</asp:DropDownList>
		<asp:Button id="btn_StartFullTxt" runat="server" Text="建立全文索引" />
		<asp:Button id="btn_StopFullTxt" runat="server" Text="删除全文索引" /></td></tr>
	<tr><td colspan="2"><asp:Button id="s_modify" runat="server" Text="保存设置" /></td></tr>
</table>
</form>
<%= script %>
</body>
</html>
