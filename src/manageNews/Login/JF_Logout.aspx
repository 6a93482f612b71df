<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Login.JF_Logout" %>
