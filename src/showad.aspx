<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.showad" %>
