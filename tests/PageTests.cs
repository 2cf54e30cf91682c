/*
 * Tests the task scheduler's pages against the live site through Page, one test at a time. Most
 * tests get a task from TreeTests.CreateTask, edit it on its schedule page, save it by clicking
 * the image button, then reopen the same address and compare the values read back. Validation is
 * checked by making a valid save first and then a refused one, so that the stored values can be
 * compared. The settings test edits the real config file and writes the original text back
 * whatever the outcome.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace TaskScheduler.Tests
{
    public class PageTests
    {
        [Fact]
        public void WeeklyTaskIsSavedAndShownWhenReopened()
        {
            Page page = TreeTests.CreateTask("Week", "weekly");
            Assert.Equal("weekly", page.Value("TaskNameTextBox"));

            // DaysCheckboxList$0 and $2 are ticked with values 2 and 4, while $1 keeps whatever
            // the page showed.
            Page saved = page.Save("TaskNameTextBox", "Weekly report", "UrlNameTextBox", "/umbraco/default.aspx", "NotifyTextbox", "weekly@example.com",
                "IncludeOuput", "on", "DaysCheckboxList$0", "2", "DaysCheckboxList$2", "4", "HourDropdown", "13", "MinuteDropdown", "45");
            Assert.Contains("Scheduled task Weekly report Saved", saved.Html);

            Page reopened = Page.Open(page.Url.ToString());
            Assert.Equal("Weekly report", reopened.Value("TaskNameTextBox"));
            Assert.Equal("/umbraco/default.aspx", reopened.Value("UrlNameTextBox"));
            Assert.Equal("weekly@example.com", reopened.Value("NotifyTextbox"));
            Assert.Equal("on", reopened.Value("IncludeOuput"));
            Assert.Equal("week", reopened.Value("ExecuteEveryRadioList"));
            Assert.Equal("2", reopened.Value("DaysCheckboxList$0"));
            // Null here means $1 comes back unticked, so only the two posted days were stored.
            Assert.Null(reopened.Value("DaysCheckboxList$1"));
            Assert.Equal("4", reopened.Value("DaysCheckboxList$2"));
            Assert.Equal("13", reopened.Value("HourDropdown"));
            Assert.Equal("45", reopened.Value("MinuteDropdown"));
        }

        [Fact]
        public void DailyTaskHidesTheDaysAndHourlyTaskTheTime()
        {
            Page page = TreeTests.CreateTask("Week", "every");
            Assert.True(page.Shows("DaysCheckboxList") && page.Shows("HourDropdown"));

            // Naming the radio list item in __EVENTTARGET copies the auto postback a browser's
            // script would make. This redraws the page for the new choice without saving it.
            Page daily = page.Post("ExecuteEveryRadioList", "day", "__EVENTTARGET", "ExecuteEveryRadioList_1");
            Assert.False(daily.Shows("DaysCheckboxList"));
            Assert.True(daily.Shows("HourDropdown"));

            Page hourly = daily.Post("ExecuteEveryRadioList", "hour", "__EVENTTARGET", "ExecuteEveryRadioList_2");
            Assert.False(hourly.Shows("HourDropdown"));
            Assert.Contains("Saved", hourly.Save("UrlNameTextBox", "/").Html);
            // Reopening by address shows that the last choice made by postback reached the store
            // with the save.
            Assert.Equal("hour", Page.Open(page.Url.ToString()).Value("ExecuteEveryRadioList"));
        }

        [Theory]
        [InlineData("TaskNameTextBox", "", "Enter a name")]
        [InlineData("NotifyTextbox", "not an address", "Enter a valid e-mail address")]
        [InlineData("DaysCheckboxList$0", null, "Select at least one day")]
        public void InvalidTaskIsRefusedWithTheValidatorsMessageAndNotStored(string field, string value, string message)
        {
            // The valid save first leaves a stored state for the refused save to be compared
            // against.
            Page page = TreeTests.CreateTask("Week", "valid").Save("UrlNameTextBox", "/", "DaysCheckboxList$0", "2");
            Assert.Contains("Saved", page.Html);

            // A null value, as in the day row, unticks the only ticked day; 7 is added to every
            // refused save as a marker.
            Page refused = page.Save(field, value, "HourDropdown", "7");
            Assert.Contains(message, refused.Html);
            Assert.DoesNotContain("Saved", refused.Html);

            Page reopened = Page.Open(page.Url.ToString());
            // page holds the values after the valid save, so the refused value must not replace
            // them.
            Assert.Equal(page.Value(field), reopened.Value(field));
            // 0 is the hour the valid save kept, so the marker hour 7 from the refused save was
            // not stored.
            Assert.Equal("0", reopened.Value("HourDropdown"));
        }

        [Fact]
        public void NewTaskOffersTheBackOfficeUsersAddressAndIsStoredOnceWhenSavedTwice()
        {
            Page page = Page.Open("plugins/TaskScheduler/Pages/ScheduleTask.aspx");
            // The address is expected to come from the single back-office user, whose Email is the
            // umbracoUserEmail app setting.
            Assert.Equal("admin@example.com", page.Value("NotifyTextbox"));

            string name = Guid.NewGuid().ToString("N");
            // The second Save posts the page returned by the first. A fresh GUID name keeps the
            // Single check from counting tasks left in the shared database by earlier runs.
            page.Save("TaskNameTextBox", name, "UrlNameTextBox", "/", "DaysCheckboxList$0", "2").Save();
            Assert.Single(TreeTests.Folder("Week").Nodes(), node => node.Contains(name));
        }

        [Fact]
        public void SettingsPageShowsAndSavesTheConfigFile()
        {
            string file = Path.Combine(Page.SiteFolder, "umbraco/plugins/TaskScheduler/config/TaskScheduler.Config");
            // The site has one settings file, so its text is kept here and written back in finally
            // even when an assertion fails.
            string original = File.ReadAllText(file);
            try
            {
                XmlDocument config = new XmlDocument();
                config.Load(file);
                Page settings = Page.Open("plugins/TaskScheduler/Pages/Settings.aspx");
                Assert.Equal(config.SelectSingleNode("//schedulerFromAdress").InnerText, settings.Value("EmailFromAdressTextBox"));
                Assert.Equal(config.SelectSingleNode("//schedulerSubject").InnerText, settings.Value("EmaillSubjectTextbox"));
                Assert.Equal(config.SelectSingleNode("//schedulerTemplate").InnerText, settings.Value("EmailBodyTextBox"));

                // The body contains markup, to check that it returns from the file as the same
                // text.
                Page saved = settings.Save("EmailFromAdressTextBox", "reports@example.com", "EmaillSubjectTextbox", "Nightly", "EmailBodyTextBox", "<p>[#Taskname]</p>");
                Assert.Contains("Settings are saved", saved.Html);

                config.Load(file);
                Assert.Equal("reports@example.com", config.SelectSingleNode("//schedulerFromAdress").InnerText);
                Assert.Equal("Nightly", config.SelectSingleNode("//schedulerSubject").InnerText);
                Assert.Equal("<p>[#Taskname]</p>", config.SelectSingleNode("//schedulerTemplate").InnerText);
            }
            finally
            {
                File.WriteAllText(file, original);
            }
        }
    }
}
