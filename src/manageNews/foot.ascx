<%@ Control Language="C#" AutoEventWireup="false" Inherits="SelnoVex.manageNews.foot" %>
<div><asp:Label id="copyinfo" runat="server" /></div>
