<%@ Control Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Top_Menu" %>
<div>
<a href="/manageNews/Category/JF_Category.aspx">栏目管理</a> |
<a href="/manageNews/Category/JF_EditCategory.aspx">添加栏目</a> |
<a href="/manageNews/Category/JF_Templet.aspx">模板管理</a> |
<a href="/manageNews/Category/JF_EditTemplet.aspx">添加模板</a> |
<a href="/manageNews/Other/JF_ModifyTemplet.aspx">修改模板</a> |
<a href="/manageNews/Other/JF_PrivateJS.aspx">自定义JS</a> |
<a href="/manageNews/Other/JF_Stat.aspx">新闻统计</a> |
<a href="/manageNews/Other/JF_Vote.aspx">投票管理</a>
</div>
