<%@ Control Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Setup.Top_Menu" %>
<div>
<a href="/manageNews/Setup/JF_Setup.aspx">参数设置</a> |
<a href="/manageNews/Setup/JF_FileManage.aspx">文件管理</a> |
<a href="/manageNews/Setup/JF_Editor.aspx">编辑管理</a> |
<a href="/manageNews/Setup/JF_FromManage.aspx">来源管理</a> |
<a href="/manageNews/Setup/JF_UrlManage.aspx">链接管理</a> |
<a href="/manageNews/Setup/JF_LogManage.aspx">登录日志</a> |
<a href="/manageNews/Setup/JF_TaskManage.aspx">定时任务</a> |
<a href="/manageNews/Setup/JF_RefurNews.aspx">刷新新闻</a>
</div>
