/*
 * Code-behind for the settings page that edits the three values report mails are built from:
 * sender address, subject and body template, kept in the plugin's XML config file. The first load
 * reads them into text boxes; the save button writes the same elements back and saves the file to
 * its mapped disk path, reporting success or failure in a speech bubble. The file's path is
 * resolved under GlobalSettings.Path on each use.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using umbraco.cms.presentation.Trees;
using System.Xml;
using System.IO;
using umbraco.uicontrols;
using TaskScheduler.Helpers;

namespace TaskScheduler
{
    public class Settings : umbraco.BasePages.UmbracoEnsuredPage
	{
		MenuImageButton _buttonSave;

        /// <summary>
        /// Relative to GlobalSettings.Path; SchedulerConfig reads the same relative path, so values
        /// saved here are what the next scheduler run mails with.
        /// </summary>
        const string CONFIGFILE = "/plugins/TaskScheduler/config/TaskScheduler.Config";

        protected umbraco.uicontrols.UmbracoPanel UmbracoPanel;
        protected umbraco.uicontrols.Pane Pane1;
        protected umbraco.uicontrols.PropertyPanel EmailFromAdressPropertyPanel;
        protected System.Web.UI.WebControls.TextBox EmailFromAdressTextBox;
        protected umbraco.uicontrols.PropertyPanel EmaillSubjectPropertyPanel;
        protected System.Web.UI.WebControls.TextBox EmaillSubjectTextbox;
        protected umbraco.uicontrols.PropertyPanel EmailBodyPropertyPanel;
        protected umbraco.uicontrols.PropertyPanel PropertyPanel1;
        protected System.Web.UI.WebControls.TextBox EmailBodyTextBox;

	    /// <summary>
	    /// The save button is created in Init so its Click handler is attached before postback
	    /// events are raised.
	    /// </summary>
	    protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

            _buttonSave = UmbracoPanel.Menu.NewImageButton();
			_buttonSave.Click += new System.Web.UI.ImageClickEventHandler(_buttonSave_Click);
			_buttonSave.AlternateText = "Save";
			_buttonSave.ImageUrl = umbraco.GlobalSettings.Path + "/images/editor/save.gif";

            UmbracoPanel.hasMenu = true;
			UmbracoPanel.Text = "TaskScheduler 1.0";
		}

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Only on first load; on postback the text boxes keep the submitted text, which the
            // save handler writes back.
            if (!Page.IsPostBack)
            {
                XmlDocument doc = umbraco.xmlHelper.OpenAsXmlDocument(this.ConfigLocation);
                EmailFromAdressTextBox.Text = umbraco.xmlHelper.GetNodeValue(doc.SelectSingleNode("//schedulerFromAdress"));
                EmaillSubjectTextbox.Text = umbraco.xmlHelper.GetNodeValue(doc.SelectSingleNode("//schedulerSubject"));
                EmailBodyTextBox.Text = umbraco.xmlHelper.GetNodeValue(doc.SelectSingleNode("//schedulerTemplate"));
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        /// <summary>
        /// Reopens the file instead of building a new one, so only these three elements change and
        /// the rest of the file stays as it was. Any failure, such as a missing element making
        /// SelectSingleNode return null or the file not being writable, shows the error bubble
        /// instead of throwing.
        /// </summary>
        private void _buttonSave_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            try
            {
                XmlDocument doc = umbraco.xmlHelper.OpenAsXmlDocument(this.ConfigLocation);
                doc.SelectSingleNode("//schedulerFromAdress").InnerText = EmailFromAdressTextBox.Text;
                doc.SelectSingleNode("//schedulerSubject").InnerText = EmaillSubjectTextbox.Text;
                doc.SelectSingleNode("//schedulerTemplate").InnerText = EmailBodyTextBox.Text;
                // Save needs a physical file path, so the same virtual path that was opened is
                // mapped through Server.MapPath.
                doc.Save(Server.MapPath(this.ConfigLocation));
                speechBubble(umbraco.BasePages.BasePage.speechBubbleIcon.save, "Settings", "Settings are saved");
            }
            catch
            {
                speechBubble(umbraco.BasePages.BasePage.speechBubbleIcon.error, "Setting", "Error during save");
            }
        }

        /// <summary>
        /// E.g. with GlobalSettings.Path "/umbraco" in an application at "/", this gives
        /// "/umbraco/plugins/TaskScheduler/config/TaskScheduler.Config".
        /// </summary>
        private string ConfigLocation
        {
            get
            {
                return UrlHelper.MakeUrlAbsolute(CONFIGFILE);
            }
        }
	}
}
