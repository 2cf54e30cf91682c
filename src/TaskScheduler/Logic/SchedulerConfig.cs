/*
 * Reads the report mail's sender address, subject and body template from the plugin's XML config
 * file under GlobalSettings.Path, once per instance; if one of the three elements is missing,
 * SelectSingleNode returns null and the constructor throws.
 */
using umbraco;
using System.IO;
using System.Xml;


namespace TaskScheduler.Logic {
    internal class SchedulerConfig {
        public SchedulerConfig() {
            XmlDocument umbracoSettings = xmlHelper.OpenAsXmlDocument(umbraco.GlobalSettings.Path + "/plugins/TaskScheduler/config/TaskScheduler.Config");
		    SchedulerFromAdress = umbracoSettings.SelectSingleNode("//schedulerFromAdress").InnerText;
            SchedulerSubject = umbracoSettings.SelectSingleNode("//schedulerSubject").InnerText;
            SchedulerTemplate = umbracoSettings.SelectSingleNode("//schedulerTemplate").InnerText;
            umbracoSettings = null;
        }

        public string SchedulerFromAdress { get; set; }
        public string SchedulerSubject { get; set; }
        public string SchedulerTemplate { get; set; }
    }
}
