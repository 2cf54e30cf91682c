/*
 * Drives the scheduler's back-office tree. Folders opens the tree app and follows the root node's
 * source to the page listing Week, Day, Hour and Settings, and Folder and CreateTask follow a
 * folder node's source or create link from there. CreateTask is also the first step SchedulerTests
 * takes before saving a task's fields. Tests use GUID names so tasks left by other tests or runs
 * don't match.
 */
using System;
using System.Linq;
using Xunit;

namespace TaskScheduler.Tests
{
    public class TreeTests
    {
        static Page Folders()
        {
            Page root = Page.Open("tree.aspx?app=taskScheduler");
            return Page.Open(root.Node("Task Scheduler")["source"]);
        }

        public static Page Folder(string name)
        {
            return Page.Open(Folders().Node(name)["source"]);
        }

        /// <summary>
        /// Creates a task from the folder's menu; gives the page the create dialog opens
        /// </summary>
        public static Page CreateTask(string folder, string name)
        {
            // The dialog's response is the new task's edit page, whose URL holds scheduledtaskid,
            // as the Day test asserts.
            return Page.Open(Folders().Node(folder)["create"]).Post("name", name);
        }

        [Fact]
        public void BackOfficeShowsTheRootWithWeekDayHourAndSettings()
        {
            Page backOffice = Page.Open("default.aspx");
            Assert.Contains("<frame name=\"tree\" src=\"tree.aspx?app=taskScheduler\" />", backOffice.Html);
            Assert.Contains("<frame name=\"right\"", backOffice.Html);

            Page folders = Folders();
            // Four nodes: the three folders and Settings.
            Assert.Equal(4, folders.Nodes().Count);
            foreach (string folder in new[] { "Week", "Day", "Hour" })
                Assert.Equal(new[] { "source", "create" }, folders.Node(folder).Keys);
            // Settings has a single entry, an action link, instead of source and create.
            Assert.Equal("javascript:openTaskUrl('/umbraco/plugins/TaskScheduler/Pages/Settings.aspx');", folders.Node("Settings").Single().Value);
            Assert.Contains("function openTaskUrl(url)", folders.Html);
        }

        [Fact]
        public void TaskCreatedUnderDayOpensItsPageAndIsListedUnderDayInNameOrder()
        {
            string prefix = Guid.NewGuid().ToString("N");
            // The b task is created first, so the order check shows sorting by name, not by
            // creation.
            Page page = CreateTask("Day", prefix + "-b");
            CreateTask("Day", prefix + "-a");

            Assert.StartsWith("/umbraco/plugins/TaskScheduler/Pages/ScheduleTask.aspx?scheduledtaskid=", page.Url.PathAndQuery);
            Assert.Equal(prefix + "-b", page.Value("TaskNameTextBox"));
            Assert.Equal("day", page.Value("ExecuteEveryRadioList"));

            Page day = Folder("Day");
            Assert.Equal("javascript:openScheduleUrl('" + page.Url.PathAndQuery + "');", day.Node(prefix + "-b")["action"]);
            Assert.True(day.Nodes().FindIndex(n => n.Contains(prefix + "-a")) < day.Nodes().FindIndex(n => n.Contains(prefix + "-b")));
            Assert.Null(Folder("Week").Node(prefix + "-b"));
        }

        [Fact]
        public void DeletedTaskIsGoneFromItsFolder()
        {
            string name = Guid.NewGuid().ToString("N");
            CreateTask("Hour", name);

            Page dialog = Page.Open(Folder("Hour").Node(name)["delete"]);
            Assert.Contains("Delete " + name + "?", dialog.Html);
            // Posting the confirm dialog with no fields carries out the delete.
            dialog.Post();

            Assert.Null(Folder("Hour").Node(name));
        }
    }
}
