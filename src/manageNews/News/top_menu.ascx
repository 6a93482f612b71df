<%@ Control Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.News.Top_Menu" %>
<div>
<a href="/manageNews/News/JF_Main.aspx">管理首页</a> |
<a href="/manageNews/News/JF_TodayNews.aspx">今日新闻</a> |
<a href="/manageNews/News/JF_AllNotAuditNews.aspx">未审核新闻</a> |
<a href="/manageNews/News/JF_Review.aspx">评论管理</a> |
<a href="/manageNews/News/JF_Recycle.aspx">回收站</a> |
<a href="/manageNews/News/JF_Index.aspx">网站首页</a> |
<a href="/manageNews/News/JF_SCategory.aspx">专题管理</a> |
<a href="/manageNews/News/JF_GetNews.aspx">新闻采集</a>
</div>
