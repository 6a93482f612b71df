<%@ Application Inherits="SelnoVex.Global" Language="C#" %>
