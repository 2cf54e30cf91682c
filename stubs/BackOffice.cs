// Stand-in for Umbraco 4's back office: the few pages that show the registered trees and run the tasks of
// their menus, and the scheduled calls of the site's scheduled task URL.
using System;
using System.Configuration;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Xml;
using umbraco.BusinessLogic;
using umbraco.cms.presentation.Trees;
using umbraco.interfaces;

namespace umbraco.presentation
{
    public abstract class BackOfficePage : Page
    {
        /// <summary>
        /// The trees and the node types' tasks, as a package install registers them
        /// </summary>
        protected static XmlDocument Registrations
        {
            // Unlike Umbraco 4, which keeps its trees in the umbracoAppTree table and the tasks of
            // node types in config/create/UI.xml, this stub reads both from one file, loaded again
            // at every use.
            get { return xmlHelper.OpenAsXmlDocument("~/config/backOffice.config"); }
        }

        /// <summary>
        /// Unlike ASP.NET's Page, whose ProcessRequest runs the page life cycle, this override
        /// writes the whole response itself, so these pages have no controls, view state or
        /// postback events.
        /// </summary>
        public override void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/html";
            context.Response.Write(string.Format("<html><head><title>Umbraco</title></head>{0}</html>", Body(context)));
        }

        protected abstract string Body(HttpContext context);

        protected static object Create(XmlElement registration, params object[] args)
        {
            return Activator.CreateInstance(Type.GetType(registration.GetAttribute("type"), true), args);
        }
    }

    /// <summary>
    /// The back office's first page: the app's tree on the left, and a frame named right beside it
    /// </summary>
    public class DefaultPage : BackOfficePage
    {
        protected override string Body(HttpContext context)
        {
            string app = context.Request["app"] ?? Registrations.SelectSingleNode("/backOffice/tree/@application").Value;
            return string.Format("<frameset cols=\"300,*\"><frame name=\"tree\" src=\"tree.aspx?app={0}\" /><frame name=\"right\" src=\"about:blank\" /></frameset>",
                HttpUtility.UrlEncode(app));
        }
    }

    /// <summary>
    /// Given only app, the root node of each tree shown at the top of that app; given treeType, the nodes that tree renders
    /// </summary>
    public class TreePage : BackOfficePage
    {
        protected override string Body(HttpContext context)
        {
            HttpRequest request = context.Request;
            XmlTree tree = new XmlTree();
            StringBuilder javascript = new StringBuilder();

            bool roots = string.IsNullOrEmpty(request["treeType"]);

            foreach (XmlElement registration in Registrations.SelectNodes("/backOffice/tree"))
            {
                if (registration.GetAttribute("application") != request["app"]
                    || (roots ? registration.GetAttribute("initialize") != "true" : registration.GetAttribute("alias") != request["treeType"]))
                    continue;

                BaseTree t = (BaseTree)Create(registration, request["app"]);
                t.TreeAlias = registration.GetAttribute("alias");
                if (roots)
                {
                    tree.Add(t.GetRootNode(registration.GetAttribute("title")));
                }
                else
                {
                    t.id = int.Parse(request["id"]);
                    t.NodeKey = request["nodeKey"];
                    t.Render(ref tree);
                }
                t.RenderJS(ref javascript);
            }

            StringBuilder body = new StringBuilder();
            body.AppendFormat("<body><script type=\"text/javascript\">{0}</script><ul>", javascript);
            foreach (XmlTreeNode node in tree.treeCollection)
            {
                body.AppendFormat("<li class=\"{0}\">", HttpUtility.HtmlAttributeEncode(node.NodeType));
                if (string.IsNullOrEmpty(node.Action))
                    body.Append(HttpUtility.HtmlEncode(node.Text));
                else
                    body.AppendFormat("<a class=\"action\" href=\"{0}\">{1}</a>", HttpUtility.HtmlAttributeEncode(node.Action), HttpUtility.HtmlEncode(node.Text));
                if (!string.IsNullOrEmpty(node.Source))
                    body.AppendFormat(" <a class=\"source\" href=\"{0}\">+</a>", HttpUtility.HtmlAttributeEncode(node.Source));
                foreach (IAction action in node.Menu)
                {
                    body.AppendFormat(" <a class=\"{0}\" target=\"right\" href=\"{0}.aspx?nodeType={1}&amp;nodeId={2}&amp;nodeName={3}\">{0}</a>", action.Alias,
                        HttpUtility.UrlEncode(node.NodeType), HttpUtility.UrlEncode(node.NodeID), HttpUtility.UrlEncode(node.Text));
                }
                body.Append("</li>");
            }
            return body.Append("</ul></body>").ToString();
        }
    }

    /// <summary>
    /// A menu's dialog: asks, then runs the node type's registered task for the node
    /// </summary>
    public abstract class TaskDialog : BackOfficePage
    {
        protected override string Body(HttpContext context)
        {
            HttpRequest request = context.Request;
            if (request.HttpMethod != "POST")
                return string.Format("<body><form method=\"post\">{0} <input type=\"submit\" value=\"OK\" /></form></body>", Question(request));

            ITask task = (ITask)Create((XmlElement)Registrations.SelectSingleNode(string.Format("/backOffice/nodeType[@alias='{0}']", request["nodeType"])));
            int parentId;
            task.ParentID = int.TryParse(request["nodeId"], out parentId) ? parentId : -1;
            return CarryOut(task, context);
        }

        protected abstract string Question(HttpRequest request);
        protected abstract string CarryOut(ITask task, HttpContext context);
    }

    public class CreateDialog : TaskDialog
    {
        protected override string Question(HttpRequest request)
        {
            return "Name: <input type=\"text\" name=\"name\" />";
        }

        protected override string CarryOut(ITask task, HttpContext context)
        {
            task.Alias = context.Request.Form["name"];
            task.UserId = umbraco.BusinessLogic.User.GetCurrent().Id;
            task.Save();

            ITaskReturnUrl returnUrl = task as ITaskReturnUrl;
            if (returnUrl != null && !string.IsNullOrEmpty(returnUrl.ReturnUrl))
                context.Response.Redirect(returnUrl.ReturnUrl, false);
            return "<body>Created</body>";
        }
    }

    public class DeleteDialog : TaskDialog
    {
        protected override string Question(HttpRequest request)
        {
            return string.Format("Delete {0}?", HttpUtility.HtmlEncode(request["nodeName"]));
        }

        protected override string CarryOut(ITask task, HttpContext context)
        {
            task.Alias = context.Request["nodeName"];
            task.Delete();
            return "<script type=\"text/javascript\">parent.tree.location.reload();</script><body>Deleted</body>";
        }
    }

    /// <summary>
    /// Calls the site's scheduled task URL at its interval from the start on, as Umbraco's scheduled tasks setting does
    /// </summary>
    public class ScheduledTasksModule : IHttpModule
    {
        static readonly object _sync = new object();
        static Timer _timer;

        public void Init(HttpApplication application)
        {
            lock (_sync)
            {
                if (_timer != null)
                    return;
                // Unlike Umbraco 4, which reads its scheduled tasks (each with an alias, interval
                // in seconds and URL) from umbracoSettings.config, this stub takes a single URL
                // and interval from app settings, still counting the interval in seconds.
                int interval = int.Parse(ConfigurationManager.AppSettings["umbracoScheduledTaskInterval"]) * 1000;
                _timer = new Timer(Call, ConfigurationManager.AppSettings["umbracoScheduledTaskUrl"], interval, interval);
            }
        }

        static void Call(object url)
        {
            try
            {
                using (WebClient client = new WebClient())
                    client.DownloadString((string)url);
            }
            catch (Exception ex)
            {
                Log.Add(LogTypes.Error, -1, string.Format("Scheduled task {0}: {1}", url, ex.Message));
            }
        }

        public void Dispose()
        {
        }
    }
}
