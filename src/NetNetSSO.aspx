<%@ Page Language="C#" Src="NetNetSSO.aspx.cs" Inherits="NetNetSSO" %>
<html>
<head runat="server"></head>
<body>
    <form id="frmApplicationError" runat="server">
        <asp:Label ID="lblMesssage" runat="server" />
    </form>
</body>
</html>
