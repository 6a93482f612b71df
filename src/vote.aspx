<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelnoVex.vote" %>
function windowOpener(){window.open('','JF_Vote','width=420,height=320,scrollbars=yes');}
var javastr="";
<%= Script %>javastr+="<input type='submit' value='投票'></form>";
document.write(javastr);
