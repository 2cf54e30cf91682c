// Stand-in for Umbraco 4: the site-wide helpers TaskScheduler calls (umbraco.GlobalSettings,
// umbraco.UmbracoSettings, umbraco.xmlHelper, umbraco.library).
using System;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Web;
using System.Web.Hosting;
using System.Xml;

namespace umbraco
{
    public static class GlobalSettings
    {
        /// <summary>
        /// The back office's virtual folder
        /// </summary>
        public static string Path
        {
            get { return "/umbraco"; }
        }
    }

    public static class UmbracoSettings
    {
        public static bool NotificationDisableHtmlEmail
        {
            get { return ConfigurationManager.AppSettings["umbracoNotificationDisableHtmlEmail"] == "true"; }
        }
    }

    public static class xmlHelper
    {
        /// <summary>
        /// Opens the XML file at a virtual path of the site
        /// </summary>
        public static XmlDocument OpenAsXmlDocument(string filePath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(HostingEnvironment.MapPath(filePath));
            return doc;
        }

        public static string GetNodeValue(XmlNode n)
        {
            return n.InnerText;
        }
    }

    public static class library
    {
        /// <summary>
        /// Sends a mail as the site's system.net/mailSettings say; Mono's SmtpClient does not apply
        /// the delivery method and pickup folder of that section by itself.
        /// </summary>
        public static void SendMail(string fromMail, string toMail, string subject, string body, bool isHtml)
        {
            MailMessage message = new MailMessage(fromMail, toMail, subject, body);
            message.IsBodyHtml = isHtml;

            SmtpSection section = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            SmtpClient client = new SmtpClient();
            client.DeliveryMethod = section.DeliveryMethod;
            if (section.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                client.PickupDirectoryLocation = System.IO.Path.Combine(HttpRuntime.AppDomainAppPath, section.SpecifiedPickupDirectory.PickupDirectoryLocation);
            client.Send(message);
        }
    }
}
