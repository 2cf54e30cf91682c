/*
 * Checks scheduled tasks end to end against a running site. Each test saves tasks through the
 * back-office edit page, then either requests the scheduler handler itself or waits for the host
 * to call it. It then reads the mails the site writes to its pickup folder. Every task gets a
 * fresh notifier address, so MailsTo picks out only that test's mails, whatever other tests or
 * earlier runs left behind. The saved hour and minute come from Now(), so the handler call must
 * land in that same minute for the task to be due.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Xunit;

namespace TaskScheduler.Tests
{
    public class SchedulerTests
    {
        const string Handler = "plugins/TaskScheduler/ScheduledTaskHandler.ashx";

        /// <summary>
        /// Now, with time left in the minute, and not minute 0, when every hourly task is due
        /// </summary>
        static DateTime Now()
        {
            // Stopping at second 45 leaves fifteen seconds to save the task and call the handler
            // before the minute the task was saved for has passed.
            while (DateTime.Now.Second >= 45 || DateTime.Now.Minute == 0)
                Thread.Sleep(1000);
            return DateTime.Now;
        }

        /// <summary>
        /// The days as the edit page numbers them: 1 = Sunday
        /// </summary>
        static string[] Day(DateTime date, int daysLater)
        {
            // Shifts by daysLater with wraparound: a Wednesday (3) with daysLater 0 gives day 4,
            // and a Saturday (6) with daysLater 1 gives 7 % 7 + 1 = 1, Sunday.
            int day = ((int)date.DayOfWeek + daysLater) % 7 + 1;
            // The checkbox index is the day moved by five, so Monday (2) is box 0 and Wednesday
            // (4) is box 2; the pair is a field name followed by its value, as Save takes them.
            return new[] { "DaysCheckboxList$" + (day + 5) % 7, day.ToString() };
        }

        /// <summary>
        /// Saves a task through the back office; gives its notifier, an address of its own
        /// </summary>
        static string SaveTask(string folder, string name, string url, bool output, DateTime at, params string[] nameValues)
        {
            string notifier = Guid.NewGuid().ToString("N") + "@example.com";
            // Fields go as name-value pairs, and a null value leaves the output checkbox unticked;
            // extra pairs, such as those from Day, are appended after the time.
            TreeTests.CreateTask(folder, name).Save(new[] { "UrlNameTextBox", url, "NotifyTextbox", notifier, "IncludeOuput", output ? "on" : null,
                "HourDropdown", at.Hour.ToString(), "MinuteDropdown", at.Minute.ToString() }.Concat(nameValues).ToArray());
            return notifier;
        }

        /// <summary>
        /// The mails in the site's pickup folder to this address: their headers, and their body under "Body"
        /// </summary>
        static List<Dictionary<string, string>> MailsTo(string address)
        {
            List<Dictionary<string, string>> mails = new List<Dictionary<string, string>>();
            foreach (string file in Directory.GetFiles(Path.Combine(Page.SiteFolder, "App_Data/mail")))
            {
                // Splits at the first blank line only, so blank lines inside the body stay in the
                // body.
                string[] parts = File.ReadAllText(file).Split(new[] { "\r\n\r\n" }, 2, StringSplitOptions.None);
                Dictionary<string, string> mail = parts[0].Split(new[] { "\r\n" }, StringSplitOptions.None)
                    .ToDictionary(h => h.Substring(0, h.IndexOf(':')), h => h.Substring(h.IndexOf(':') + 1).Trim());
                mail["Body"] = parts[1].TrimEnd();
                // Exact match on the To header.
                if (mail["To"] == address)
                    mails.Add(mail);
            }
            return mails;
        }

        static string Setting(string name)
        {
            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(Page.SiteFolder, "umbraco/plugins/TaskScheduler/config/TaskScheduler.Config"));
            // Takes the first element of that name anywhere in the config; a missing one throws on
            // InnerText.
            return config.SelectSingleNode("//" + name).InnerText;
        }

        [Theory]
        [InlineData("Week", true)]
        [InlineData("Day", false)]
        public void DueTaskMailsItsNotifierTheTemplateFilledIn(string folder, bool output)
        {
            DateTime now = Now();
            string name = "report " + Guid.NewGuid().ToString("N");
            // Day(now, 0) ticks today's weekday, which a Week task needs to be due.
            string notifier = SaveTask(folder, name, "/umbraco/default.aspx", output, now, Day(now, 0));

            Page.Open(Handler);

            // The mail must already exist when the handler request returns; First throws if none
            // came.
            Dictionary<string, string> mail = MailsTo(notifier).First();
            Assert.Equal(Setting("schedulerFromAdress"), mail["From"]);
            Assert.Equal(Setting("schedulerSubject"), mail["Subject"]);
            Assert.Contains("text/html", mail["Content-Type"]);
            // With output included, the body carries the page the task URL returns, fetched again
            // here to compare.
            string report = output ? Page.Open("default.aspx").Html : "";
            Assert.Equal(Setting("schedulerTemplate").Replace("[#Taskname]", name).Replace("[#Output]", report), mail["Body"]);
        }

        [Fact]
        public void SeveralDueTasksEachMailTheirReport()
        {
            DateTime now = Now();
            string[] notifiers = Enumerable.Range(0, 3).Select(i => SaveTask("Day", "due " + i, "/umbraco/default.aspx", false, now)).ToArray();

            Page.Open(Handler);

            Assert.All(notifiers, notifier => Assert.DoesNotContain("Error executing task", MailsTo(notifier).First()["Body"]));
        }

        [Fact]
        public void TasksNotDueBringNoMail()
        {
            DateTime now = Now();
            // Ticked for tomorrow's weekday, so not due today.
            string weekly = SaveTask("Week", "other day", "/", false, now, Day(now, 1));
            // Now() kept the minute off 0, so by its rule the hourly task is not due.
            string hourly = SaveTask("Hour", "hourly", "/", false, now);

            Page.Open(Handler);

            Assert.Empty(MailsTo(weekly));
            Assert.Empty(MailsTo(hourly));
        }

        [Fact]
        public void UnreachableUrlBringsAnErrorMailAndALogLine()
        {
            string log = Path.Combine(Page.SiteFolder, "App_Data/umbraco.log");
            // Counts error lines in the log, so lines from earlier runs become the baseline rather
            // than passing the test.
            Func<int> errors = () => File.Exists(log) ? File.ReadAllLines(log).Count(l => l.Contains("Error executing task")) : 0;
            int before = errors();
            DateTime now = Now();
            // Port 1 serves as the unreachable URL, and output is on so the error reaches the
            // body.
            string notifier = SaveTask("Day", "unreachable", "http://localhost:1/", true, now);

            Page.Open(Handler);

            Assert.Contains("Error executing task", MailsTo(notifier).First()["Body"]);
            Assert.True(errors() > before);
        }

        [Fact]
        public void HostCallsTheHandlerOnceAMinute()
        {
            // the host calls at a second of its own: within a minute it calls in this minute or the next
            DateTime now = Now();
            string notifier = SaveTask("Day", "this minute", "/", false, now);
            // The second task shares the notifier, so a host call in either minute mails it; at
            // 10:59 the next pair is hour 11, minute 0.
            string[] next = { "NotifyTextbox", notifier, "HourDropdown", now.AddMinutes(1).Hour.ToString(), "MinuteDropdown", now.AddMinutes(1).Minute.ToString() };
            TreeTests.CreateTask("Day", "next minute").Save(new[] { "UrlNameTextBox", "/" }.Concat(next).ToArray());

            Stopwatch waited = Stopwatch.StartNew();
            // 75 seconds covers a whole minute of waiting for the host, plus slack for the mail to
            // be written.
            while (MailsTo(notifier).Count == 0 && waited.Elapsed < TimeSpan.FromSeconds(75))
                Thread.Sleep(1000);
            Assert.NotEmpty(MailsTo(notifier));
        }
    }
}
