<%@ Control Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.top" %>
<div>当前用户：<asp:Label id="NickName" runat="server" /></div>
<div>
<a href="/manageNews/News/JF_News.aspx" target="_top">新闻管理</a> |
<a href="/manageNews/Category/JF_Category.aspx" target="main">栏目管理</a> |
<a href="/manageNews/Ads/JF_Ads.aspx" target="_top">广告管理</a> |
<a href="/manageNews/Setup/JF_Setup.aspx" target="main">系统设置</a> |
<a href="/manageNews/User/JF_User.aspx" target="main">用户管理</a> |
<a href="/manageNews/Login/JF_Logout.aspx" target="_top">退出</a>
</div>
