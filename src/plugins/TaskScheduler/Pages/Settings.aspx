<%@ Page Language="C#" Inherits="TaskScheduler.Settings" %>
<html>
<head runat="server">
    <title>Task Scheduler settings</title>
</head>
<body>
    <form id="SettingsForm" runat="server">
    <umb:UmbracoPanel ID="UmbracoPanel" runat="server">
        <umb:Pane ID="Pane1" runat="server">
            <umb:PropertyPanel ID="EmailFromAdressPropertyPanel" runat="server" Text="From address">
                <asp:TextBox ID="EmailFromAdressTextBox" runat="server" />
            </umb:PropertyPanel>
            <umb:PropertyPanel ID="EmaillSubjectPropertyPanel" runat="server" Text="Subject">
                <asp:TextBox ID="EmaillSubjectTextbox" runat="server" />
            </umb:PropertyPanel>
            <umb:PropertyPanel ID="EmailBodyPropertyPanel" runat="server" Text="Template">
                <asp:TextBox ID="EmailBodyTextBox" runat="server" TextMode="MultiLine" Rows="15" Columns="80" />
            </umb:PropertyPanel>
            <umb:PropertyPanel ID="PropertyPanel1" runat="server" />
        </umb:Pane>
    </umb:UmbracoPanel>
    </form>
</body>
</html>
