<%@ Control Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.User.Top_Menu" %>
<div>
<a href="/manageNews/User/JF_User.aspx">用户列表</a> |
<a href="/manageNews/User/JF_EditUser.aspx">添加用户</a> |
<a href="/manageNews/User/JF_EditMyinfo.aspx">修改我的资料</a>
</div>
