<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.add_review" %>
