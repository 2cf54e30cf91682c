/*
 * Runs each task the data layer returns for execution and mails a report about it. For every task
 * the URL is requested, then the configured mail template has "[#Taskname]" and "[#Output]"
 * replaced and is sent from the configured address to the task's notifier. Errors are caught and
 * logged per task, so one failing task does not stop the rest of the loop.
 */
using System;
using System.Collections.Generic;
using umbraco;
using umbraco.BusinessLogic;
using System.Net;
using System.IO;
using TaskScheduler.DAL.Types;
using TaskScheduler.Helpers;

namespace TaskScheduler.Logic
{
    internal class Scheduler
    {
        public Scheduler()
        {
        }

        public void ExecuteScheduledTasks()
        {
            List<ScheduledTaskType> itemsToBeExecuted  = DAL.ScheduledTask.GetItemsForExecution();
            foreach (ScheduledTaskType scheduledTask in itemsToBeExecuted)
            {
                ExecuteSingleItem(scheduledTask);
            }
        }

        private void ExecuteSingleItem(ScheduledTaskType scheduledTask)
        {
            try
            {
                // The config file is read again for each task, so changes saved on the settings
                // page take effect from the next task onward, and a broken config fails each task
                // separately into the log.
                SchedulerConfig config = new SchedulerConfig();
                string body = config.SchedulerTemplate;

                body = body.Replace("[#Taskname]", scheduledTask.Taskname);
                // Fetching the URL is what runs the task. The output is the response body only
                // when UseOutputInReport is set, otherwise empty; a failed request yields an error
                // message instead, and the mail is still sent.
                body = body.Replace("[#Output]", GetHTTPResult(scheduledTask));

                // HTML mail unless the platform's NotificationDisableHtmlEmail setting is on.
                library.SendMail(config.SchedulerFromAdress, scheduledTask.TaskNotifier, config.SchedulerSubject, body, !umbraco.UmbracoSettings.NotificationDisableHtmlEmail);
            }
            catch (Exception ex)
            {
                Log.Add(LogTypes.Error, -1, string.Format("Exception occured: {0}", ex));
            }
        }

        private string GetHTTPResult(ScheduledTaskType scheduledTask)
        {
            var result = string.Empty;

            try
            {
                HttpWebRequest r = (HttpWebRequest)WebRequest.Create(UrlHelper.ResolveURL(scheduledTask.TaskUrl));
                // Non-success status codes throw here as WebException and land in the catch.
                HttpWebResponse response = (HttpWebResponse)r.GetResponse();


                if (scheduledTask.UseOutputInReport)
                {
                    StreamReader sr = new StreamReader(response.GetResponseStream());
                    result = sr.ReadToEnd();
                }
                response.Close();
            }
            catch (Exception ex)
            {
                // Only the message goes into the mail; the full exception, with its stack trace,
                // goes to the log.
                result = string.Format("Error executing task: {0}, check the logtable for more info", ex.Message);
                Log.Add(LogTypes.Error, -1, string.Format("Error executing task: {0}", ex));
            }
            return result;
        }
        
    }
}
