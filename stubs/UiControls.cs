// Stand-in for Umbraco 4's umbraco.uicontrols: plain HTML containers for the back-office pages.
using System;
using System.Web;
using System.Web.UI;

namespace umbraco.uicontrols
{
    /// <summary>
    /// A div with the control's id, a caption and the content. Written as it is: Mono's HtmlTextWriter
    /// would indent the text of a multi-line text box inside an indented tag, and so change it.
    /// </summary>
    public class Pane : Control
    {
        protected virtual string Caption
        {
            get { return string.Empty; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"{0}\">{1}", ClientID, Caption);
            RenderChildren(writer);
            writer.Write("</div>");
        }
    }

    public class PropertyPanel : Pane
    {
        public string Text { get; set; }

        protected override string Caption
        {
            get { return string.Format("<label>{0}</label> ", HttpUtility.HtmlEncode(Text)); }
        }
    }

    public class UmbracoPanel : Pane
    {
        public UmbracoPanel()
        {
            Menu = new PanelMenu();
            Controls.Add(Menu);
        }

        public string Text { get; set; }
        public bool hasMenu { get; set; }
        public PanelMenu Menu { get; private set; }

        protected override string Caption
        {
            get { return string.Format("<h2>{0}</h2>", HttpUtility.HtmlEncode(Text)); }
        }

        protected override void OnPreRender(EventArgs e)
        {
            Menu.Visible = hasMenu;
            base.OnPreRender(e);
        }
    }

    /// <summary>
    /// The panel's menu: its buttons are in the page, so their Click is raised on postback
    /// </summary>
    public class PanelMenu : Pane
    {
        public MenuImageButton NewImageButton()
        {
            MenuImageButton button = new MenuImageButton();
            Controls.Add(button);
            return button;
        }
    }

    public class MenuImageButton : System.Web.UI.WebControls.ImageButton
    {
    }
}
