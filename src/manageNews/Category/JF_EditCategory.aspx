<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Category.JF_EditCategory" %>
<%@ Register TagPrefix="uc1" TagName="Top_Menu" Src="../Top_Menu.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
<title>编辑栏目</title>
<script>
function Modify() { return confirm('确定要修改该栏目吗?'); }
function SelectTemplet(t) { window.open('JF_SelectTemplet.aspx?TempletType=' + t, 'SelectTemplet', 'width=400,height=150'); return false; }
</script>
</head>
<body>
<uc1:Top_Menu id="Top_Menu1" runat="server" />
<form id="Form1" method="post" runat="server">
<table>
	<tr><td>栏目名称</td><td><asp:TextBox id="CategoryName" runat="server" /><asp:RequiredFieldValidator id="cn" runat="server" ControlToValidate="CategoryName" ErrorMessage="请填写栏目名称" /></td></tr>
	<tr><td>上级栏目</td><td><asp:DropDownList id="ParentID" runat="server" AutoPostBack="true" /><asp:RequiredFieldValidator id="pid" runat="server" ControlToValidate="ParentID" ErrorMessage="请选择上级栏目" /></td></tr>
	<tr><td>目录名</td><td><asp:TextBox id="CategoryPath" runat="server" AutoPostBack="true" /><asp:RequiredFieldValidator id="cp" runat="server" ControlToValidate="CategoryPath" ErrorMessage="请填写目录名" /></td></tr>
	<tr><td>物理目录</td><td><asp:TextBox id="CategoryDir" runat="server" Columns="60" /><asp:RequiredFieldValidator id="cdir" runat="server" ControlToValidate="CategoryDir" ErrorMessage="请填写物理目录" /><asp:CustomValidator id="checkdir" runat="server" /></td></tr>
	<tr><td>栏目域名</td><td><asp:TextBox id="CategoryDomain" runat="server" Columns="60" /><asp:RequiredFieldValidator id="cd" runat="server" ControlToValidate="CategoryDomain" ErrorMessage="请填写栏目域名" /></td></tr>
	<tr><td>文件扩展名</td><td><asp:TextBox id="FileExt" runat="server" Text="html" /><asp:RequiredFieldValidator id="fe" runat="server" ControlToValidate="FileExt" ErrorMessage="请填写文件扩展名" /><asp:RegularExpressionValidator id="Regularexpressionvalidator1" runat="server" ControlToValidate="FileExt" ValidationExpression="\w+" ErrorMessage="扩展名只能是字母或数字" /></td></tr>
	<tr><td>每页新闻数</td><td><asp:TextBox id="PageSize" runat="server" Text="20" /><asp:RequiredFieldValidator id="ps" runat="server" ControlToValidate="PageSize" ErrorMessage="请填写每页新闻数" /><asp:RegularExpressionValidator id="chkps" runat="server" ControlToValidate="PageSize" ValidationExpression="\d+" ErrorMessage="必须是数字" /></td></tr>
	<tr><td>缩略图</td><td>宽<asp:TextBox id="ThumbWidth" runat="server" Text="120" Columns="5" /><asp:RequiredFieldValidator id="Requiredfieldvalidator2" runat="server" ControlToValidate="ThumbWidth" ErrorMessage="请填写宽度" /><asp:RegularExpressionValidator id="w" runat="server" ControlToValidate="ThumbWidth" ValidationExpression="\d+" ErrorMessage="必须是数字" />
		高<asp:TextBox id="ThumbHeight" runat="server" Text="90" Columns="5" /><asp:RequiredFieldValidator id="Requiredfieldvalidator3" runat="server" ControlToValidate="ThumbHeight" ErrorMessage="请填写高度" /><asp:RegularExpressionValidator id="h" runat="server" ControlToValidate="ThumbHeight" ValidationExpression="\d+" ErrorMessage="必须是数字" /></td></tr>
	<tr><td>新闻选项</td><td><asp:CheckBox id="MarkReview" runat="server" Text="允许评论" /> <asp:CheckBox id="MarkIndex" runat="server" Text="首页显示" /></td></tr>
	<tr><td>日期目录附加字符</td><td><asp:TextBox id="DateNameInd" runat="server" Columns="10" /><asp:DropDownList id="DateNameInd_Pos" runat="server"><asp:ListItem Value="1">加在前面</asp:ListItem><asp:ListItem Value="2">加在后面</asp:ListItem></asp:DropDownList></td></tr>
	<tr><td>文件名附加字符</td><td><asp:TextBox id="FileNameInd" runat="server" Columns="10" /><asp:DropDownList id="FileNameInd_Pos" runat="server"><asp:ListItem Value="1">加在前面</asp:ListItem><asp:ListItem Value="2">加在后面</asp:ListItem></asp:DropDownList></td></tr>
	<tr><td>栏目首页模板 <a href="#" onclick="return SelectTemplet('CatIndex')">选择</a></td><td><asp:TextBox id="CategoryIndexTemplet" runat="server" TextMode="MultiLine" Columns="80" Rows="8" /></td></tr>
	<tr><td>栏目分页模板 <a href="#" onclick="return SelectTemplet('CatSub')">选择</a></td><td><asp:TextBox id="CategorySubPageTemplet" runat="server" TextMode="MultiLine" Columns="80" Rows="8" /></td></tr>
	<tr><td>新闻模板 <a href="#" onclick="return SelectTemplet('News')">选择</a></td><td><asp:TextBox id="NewsTemplet" runat="server" TextMode="MultiLine" Columns="80" Rows="8" /></td></tr>
	<tr><td>栏目导航</td><td><asp:TextBox id="CatNavigation" runat="server" TextMode="MultiLine" Columns="80" Rows="2" /></td></tr>
	<tr><td>新闻导航</td><td><asp:TextBox id="NewsNavigation" runat="server" TextMode="MultiLine" Columns="80" Rows="2" /></td></tr>
	<tr><td>选项</td><td><asp:CheckBox id="AutoUpdate" runat="server" Text="自动更新" /> <asp:CheckBox id="UpdateSubCategory" runat="server" Text="模板应用到所有子栏目" /></td></tr>
	<tr><td colspan="2"><asp:Button id="add" runat="server" Text="添加" /> <asp:Button id="modify" runat="server" Text="修改" /></td></tr>
</table>
<asp:TextBox id="Textbox2" runat="server" Visible="false" /><asp:TextBox id="TextBox4" runat="server" Visible="false" /><asp:TextBox id="TextBox5" runat="server" Visible="false" />
</form>
</body>
</html>
