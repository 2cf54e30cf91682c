// Stand-in for Umbraco 4's back-office pages (umbraco.BasePages): sign-in is not rebuilt, every request
// being the one back-office user; a speech bubble is shown on the page sent back.
using System.Web;
using System.Web.UI;
using umbraco.BusinessLogic;

namespace umbraco.BasePages
{
    public class BasePage : Page
    {
        public enum speechBubbleIcon
        {
            save,
            info,
            error
        }

        public void speechBubble(speechBubbleIcon i, string header, string body)
        {
            Form.Controls.Add(new LiteralControl(string.Format("<div class=\"speechBubble {0}\"><h3>{1}</h3><p>{2}</p></div>",
                i, HttpUtility.HtmlEncode(header), HttpUtility.HtmlEncode(body))));
        }

        public User getUser()
        {
            return umbraco.BusinessLogic.User.GetCurrent();
        }
    }

    public class UmbracoEnsuredPage : BasePage
    {
    }
}
