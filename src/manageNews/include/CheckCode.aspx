<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.Include.CheckCode" %>
