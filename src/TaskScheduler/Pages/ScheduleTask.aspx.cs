/*
 * Code-behind for the page that edits one scheduled task. On first load it fills the frequency,
 * day and time choices, then either loads the task identified by view state or the query string
 * or, for a new task, prefills the notify box with the current user's email. Saving copies the
 * form into a new task object, stores it through the data layer and keeps the returned id in view
 * state, so the next save on the same page sends that id. Pre-render shows the day and time panes
 * according to the chosen frequency.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using umbraco.uicontrols;
using umbraco.BasePages;
using TaskScheduler.DAL;
using TaskScheduler.DAL.Types;
using TaskScheduler.Helpers;

namespace TaskScheduler
{
    public class ScheduleTask : umbraco.BasePages.UmbracoEnsuredPage
    {
        protected umbraco.uicontrols.UmbracoPanel ScheduledTaskPanel;
        protected System.Web.UI.WebControls.ValidationSummary ScheduleValSum;
        protected System.Web.UI.WebControls.HiddenField importIDHiddenField;
        protected umbraco.uicontrols.Pane TaskNamePane;
        protected umbraco.uicontrols.PropertyPanel TaskNamePanel;
        protected System.Web.UI.WebControls.TextBox TaskNameTextBox;
        protected System.Web.UI.WebControls.RequiredFieldValidator TaskNameValidator;
        protected umbraco.uicontrols.Pane UrlNamePane;
        protected umbraco.uicontrols.PropertyPanel UrlNamePanel;
        protected System.Web.UI.WebControls.TextBox UrlNameTextBox;
        protected System.Web.UI.WebControls.RequiredFieldValidator UrlNameValidator;
        protected umbraco.uicontrols.PropertyPanel IncludeOuputPanel;
        protected System.Web.UI.WebControls.CheckBox IncludeOuput;
        protected umbraco.uicontrols.Pane NotifyPane;
        protected umbraco.uicontrols.PropertyPanel NotifyPanel;
        protected System.Web.UI.WebControls.TextBox NotifyTextbox;
        protected System.Web.UI.WebControls.RegularExpressionValidator NotifyAdressValidator;
        protected umbraco.uicontrols.Pane ExecuteEveryPane;
        protected umbraco.uicontrols.PropertyPanel ExecuteEveryPanel;
        protected System.Web.UI.WebControls.RadioButtonList ExecuteEveryRadioList;
        protected umbraco.uicontrols.Pane DaysPane;
        protected umbraco.uicontrols.PropertyPanel DaysProperties;
        protected System.Web.UI.WebControls.CheckBoxList DaysCheckboxList;
        protected System.Web.UI.WebControls.CustomValidator DaysValidator;
        protected umbraco.uicontrols.Pane TimePane;
        protected umbraco.uicontrols.PropertyPanel TimePanel;
        protected System.Web.UI.WebControls.DropDownList HourDropdown;
        protected System.Web.UI.WebControls.DropDownList MinuteDropdown;

        /// <summary>
        /// The save button is added to the panel menu in Init so its Click handler is attached
        /// before postback events are raised.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            umbraco.uicontrols.MenuImageButton _buttonSave;

            _buttonSave = ScheduledTaskPanel.Menu.NewImageButton();
            _buttonSave.Click += new System.Web.UI.ImageClickEventHandler(buttonSave_Click);
            _buttonSave.AlternateText = "Save";
            _buttonSave.ImageUrl = umbraco.GlobalSettings.Path + "/images/editor/save.gif";

            ScheduledTaskPanel.hasMenu = true;

        }

        /// <summary>
        /// Option lists must be filled before InitializeForm: SelectControlsHelper skips values it
        /// cannot find, and assigning a SelectedValue that is not in the radio list throws. On
        /// postbacks none of this runs; the controls keep their items and input from view state.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            SetPageHeader();
            if (!Page.IsPostBack)
            {
                SetExecuteOptions();
                SetScheduleDayOptions();
                SetScheduleTimeOptions();
                InitializeForm();
            }
        }

        /// <summary>
        /// Runs after the click handler, so pane visibility follows the frequency just submitted:
        /// "day" hides the day pane but keeps the time pane, "hour" hides both.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            //Only show the daypane for weekly tasks and the timepane for non-hourly tasks
            DaysPane.Visible = (ExecuteEveryRadioList.SelectedValue == "week");

            TimePane.Visible = (ExecuteEveryRadioList.SelectedValue != "hour");
        }

        /// <summary>
        /// Saves only when every validator on the page has passed. ScheduledTaskId is 0 for a new
        /// task, otherwise the id from view state or the query string.
        /// </summary>
        private void buttonSave_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (Page.IsValid)
            {
                ScheduledTaskType st = new ScheduledTaskType();
                st.ScheduledTaskId = ScheduledTaskId;
                st.Taskname = TaskNameTextBox.Text;
                st.TaskUrl = UrlNameTextBox.Text;
                st.TaskNotifier = NotifyTextbox.Text;
                st.ExecuteEvery = ExecuteEveryRadioList.SelectedValue;
                st.UseOutputInReport = IncludeOuput.Checked;

                // Days are gathered only for weekly tasks, in list order: Monday and Friday ticked
                // gives "2,6," and then "2,6" once the trailing comma is dropped. Other
                // frequencies leave ExecuteDays empty.
                if (st.ExecuteEvery == "week")
                {
                    foreach (ListItem li in DaysCheckboxList.Items)
                    {
                        if (li.Selected)
                        {
                            st.ExecuteDays += string.Format("{0},", li.Value);
                        }
                    }

                    //Remove last comma
                    if (st.ExecuteDays.Length > 0)
                        st.ExecuteDays = st.ExecuteDays.Substring(0, st.ExecuteDays.Length - 1);
                }

                // Hourly tasks keep hour and minute at 0. The dropdowns hold only the numbers 0 to
                // 23 and 0 to 59, so int.Parse gets a plain number here.
                if (st.ExecuteEvery != "hour")
                {
                    st.ExecuteHour = int.Parse(HourDropdown.SelectedValue);
                    st.ExecuteMinute = int.Parse(MinuteDropdown.SelectedValue);
                }

                // The id from the data layer goes into view state, which ScheduledTaskId prefers
                // over the query string, so a new task saved twice on the same page is sent with
                // its new id the second time rather than 0.
                ViewState["scheduledtaskid"] = ScheduledTask.SaveScheduledTask(st).ScheduledTaskId;
                speechBubble(umbraco.BasePages.BasePage.speechBubbleIcon.info, "Url Schedule", string.Format("Scheduled task {0} {1}", st.Taskname, "Saved"));
            }
        }

        /// <summary>
        /// At least one day must be ticked; CheckBoxList.SelectedValue is the value of the first
        /// ticked item, or empty when none is ticked.
        /// </summary>
        protected void DaysValidator_Validate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = DaysCheckboxList.SelectedValue != string.Empty;
        }

        /// <summary>
        /// An id of 0, or one the data layer does not report as existing, is treated as a new task.
        /// </summary>
        private void InitializeForm()
        {
            if (ScheduledTask.RecordExists(ScheduledTaskId))
            {
                ScheduledTaskType st = ScheduledTask.GetScheduledTask(ScheduledTaskId);
                TaskNameTextBox.Text = st.Taskname;
                NotifyTextbox.Text = st.TaskNotifier;
                // Lower-cased to match the radio values "week", "day" and "hour"; a stored value
                // outside these makes this assignment throw.
                ExecuteEveryRadioList.SelectedValue = st.ExecuteEvery.ToLower();
                UrlNameTextBox.Text = st.TaskUrl;
                IncludeOuput.Checked = st.UseOutputInReport;

                // Numbers are matched by their text, e.g. hour 7 becomes "7", the same text the
                // dropdown items were created with, so no zero padding is involved.
                SelectControlsHelper.SetSelectedValues(DaysCheckboxList, st.ExecuteDays);
                SelectControlsHelper.SetSelectedValue(HourDropdown, st.ExecuteHour.ToString());
                SelectControlsHelper.SetSelectedValue(MinuteDropdown, st.ExecuteMinute.ToString());
            }
            else
            {
                //Get current user email
                NotifyTextbox.Text = getUser().Email;
            }
        }

        /// <summary>
        /// Runs on every load, including postbacks.
        /// </summary>
        private void SetPageHeader()
        {
            ScheduledTaskPanel.hasMenu = true;
            ScheduledTaskPanel.Text = "TaskScheduler 1.0";
        }

        private void SetScheduleTimeOptions()
        {
            //Set hours 0-23
            for (int i = 0; i < 24; i++)
                HourDropdown.Items.Add(i.ToString());

            // Minutes are added as "0" to "59" without padding, matching ExecuteMinute.ToString()
            // in InitializeForm; item text doubles as the value.
            for (int i = 0; i < 60; i++)
                MinuteDropdown.Items.Add(i.ToString());
        }

        /// <summary>
        /// The list shows Monday first, but values run from Sunday = 1 to Saturday = 7; these
        /// values are what ExecuteDays stores, e.g. Sunday alone saves "1".
        /// </summary>
        private void SetScheduleDayOptions()
        {
            DaysCheckboxList.Items.Add(new ListItem("Monday", "2"));
            DaysCheckboxList.Items.Add(new ListItem("Tuesday", "3"));
            DaysCheckboxList.Items.Add(new ListItem("Wednesday", "4"));
            DaysCheckboxList.Items.Add(new ListItem("Thursday", "5"));
            DaysCheckboxList.Items.Add(new ListItem("Friday", "6"));
            DaysCheckboxList.Items.Add(new ListItem("Saturday", "7"));
            DaysCheckboxList.Items.Add(new ListItem("Sunday", "1"));
        }

        private void SetExecuteOptions()
        {
            ExecuteEveryRadioList.Items.Add(new ListItem("Week", "week"));
            ExecuteEveryRadioList.Items.Add(new ListItem("Day", "day"));
            ExecuteEveryRadioList.Items.Add(new ListItem("Hour", "hour"));
            // Week is preselected for a new task, so its day pane is shown on first load.
            ExecuteEveryRadioList.SelectedValue = "week";
        }

        /// <summary>
        /// View state wins over the query string; a missing or non-numeric id gives 0, e.g.
        /// "?scheduledtaskid=abc" yields 0 because TryParse fails. string.Format writes a null as
        /// "".
        /// </summary>
        protected int ScheduledTaskId
        {
            get
            {
                string id = string.Format("{0}", ViewState["scheduledtaskid"] ?? Request.QueryString["scheduledtaskid"]);
                int result = 0;
                int.TryParse(id, out result);
                return result;
            }
        }

    }
}
