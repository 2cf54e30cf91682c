<%@ Page Language="C#" Inherits="TaskScheduler.ScheduleTask" %>
<html>
<head runat="server">
    <title>Scheduled task</title>
</head>
<body>
    <form id="ScheduleTaskForm" runat="server">
    <umb:UmbracoPanel ID="ScheduledTaskPanel" runat="server">
        <asp:ValidationSummary ID="ScheduleValSum" runat="server" />
        <asp:HiddenField ID="importIDHiddenField" runat="server" />
        <umb:Pane ID="TaskNamePane" runat="server">
            <umb:PropertyPanel ID="TaskNamePanel" runat="server" Text="Name">
                <asp:TextBox ID="TaskNameTextBox" runat="server" />
                <asp:RequiredFieldValidator ID="TaskNameValidator" runat="server" ControlToValidate="TaskNameTextBox" ErrorMessage="Enter a name" Text="*" />
            </umb:PropertyPanel>
        </umb:Pane>
        <umb:Pane ID="UrlNamePane" runat="server">
            <umb:PropertyPanel ID="UrlNamePanel" runat="server" Text="Url">
                <asp:TextBox ID="UrlNameTextBox" runat="server" />
                <asp:RequiredFieldValidator ID="UrlNameValidator" runat="server" ControlToValidate="UrlNameTextBox" ErrorMessage="Enter a url" Text="*" />
            </umb:PropertyPanel>
            <umb:PropertyPanel ID="IncludeOuputPanel" runat="server" Text="Include output in report">
                <asp:CheckBox ID="IncludeOuput" runat="server" />
            </umb:PropertyPanel>
        </umb:Pane>
        <umb:Pane ID="NotifyPane" runat="server">
            <umb:PropertyPanel ID="NotifyPanel" runat="server" Text="Notify">
                <asp:TextBox ID="NotifyTextbox" runat="server" />
                <asp:RegularExpressionValidator ID="NotifyAdressValidator" runat="server" ControlToValidate="NotifyTextbox" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Enter a valid e-mail address" Text="*" />
            </umb:PropertyPanel>
        </umb:Pane>
        <umb:Pane ID="ExecuteEveryPane" runat="server">
            <umb:PropertyPanel ID="ExecuteEveryPanel" runat="server" Text="Execute every">
                <asp:RadioButtonList ID="ExecuteEveryRadioList" runat="server" AutoPostBack="true" />
            </umb:PropertyPanel>
        </umb:Pane>
        <umb:Pane ID="DaysPane" runat="server">
            <umb:PropertyPanel ID="DaysProperties" runat="server" Text="Days">
                <asp:CheckBoxList ID="DaysCheckboxList" runat="server" />
                <asp:CustomValidator ID="DaysValidator" runat="server" OnServerValidate="DaysValidator_Validate" ErrorMessage="Select at least one day" Text="*" />
            </umb:PropertyPanel>
        </umb:Pane>
        <umb:Pane ID="TimePane" runat="server">
            <umb:PropertyPanel ID="TimePanel" runat="server" Text="Time">
                <asp:DropDownList ID="HourDropdown" runat="server" /> :
                <asp:DropDownList ID="MinuteDropdown" runat="server" />
            </umb:PropertyPanel>
        </umb:Pane>
    </umb:UmbracoPanel>
    </form>
</body>
</html>
