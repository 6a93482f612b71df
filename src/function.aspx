<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.function" %>
