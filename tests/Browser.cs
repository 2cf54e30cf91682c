/*
 * Drives the running site over HTTP the way a browser would, for the tests. Open sends a GET, and
 * Send fails the test on any status that is not a success and keeps the final address and the
 * HTML. Post rebuilds the values a browser would submit from that HTML (Form), overrides some of
 * them and posts to the form's action, and Save adds an image button's click to such a post. Node
 * and Nodes read the tree page's list items. A page must be opened first, since every other member
 * reads its Url and Html.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

// The site keeps one database and one settings file: tests take their turns
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TaskScheduler.Tests
{
    /// <summary>
    /// A page of the running site, read and posted back as a browser does
    /// </summary>
    public class Page
    {
        public const string BackOffice = "http://127.0.0.1/umbraco/";
        /// <summary>
        /// When the variable is unset this is null, and Path.Combine with it throws in any test
        /// that uses it.
        /// </summary>
        public static readonly string SiteFolder = Environment.GetEnvironmentVariable("TASKSCHEDULER_SITE");
        /// <summary>
        /// One client is shared by all tests; its default handler follows redirects, so a page's
        /// Url is the address the site finally answered from.
        /// </summary>
        static readonly HttpClient Client = new HttpClient();

        public Uri Url { get; private set; }
        public string Html { get; private set; }

        public static Page Open(string url)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, new Uri(new Uri(BackOffice), HttpUtility.HtmlDecode(url))));
        }

        static Page Send(HttpRequestMessage request)
        {
            HttpResponseMessage response = Client.SendAsync(request).Result;
            Assert.True(response.IsSuccessStatusCode, response.RequestMessage.RequestUri + ": " + response.StatusCode);
            return new Page() { Url = response.RequestMessage.RequestUri, Html = response.Content.ReadAsStringAsync().Result };
        }

        /// <summary>
        /// The form's values as a browser would post them, with the fields the page shows changed (a null value leaves one out)
        /// </summary>
        public Page Post(params string[] nameValues)
        {
            Dictionary<string, string> fields = Form();
            // The arguments are name, value pairs; an odd count throws at nameValues[i + 1].
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                fields.Remove(nameValues[i]);
                // A field is added only when the page has a control of that name. The part before
                // a dot is the name checked, so "btn.x" needs name="btn". A null value just
                // removes the field, which for a checkbox means unticking it.
                if (nameValues[i + 1] != null && Html.Contains("name=\"" + nameValues[i].Split('.')[0] + "\""))
                    fields.Add(nameValues[i], nameValues[i + 1]);
            }
            Match action = Regex.Match(Html, "<form method=\"post\" action=\"([^\"]*)\"");
            // Without an action attribute the form posts back to the page's own address; a
            // relative action is decoded and resolved against it.
            Uri target = action.Success ? new Uri(Url, HttpUtility.HtmlDecode(action.Groups[1].Value)) : Url;
            return Send(new HttpRequestMessage(HttpMethod.Post, target) { Content = new FormUrlEncodedContent(fields) });
        }

        /// <summary>
        /// Clicks the page's save button
        /// </summary>
        public Page Save(params string[] nameValues)
        {
            string button = Regex.Match(Html, "<input type=\"image\" name=\"([^\"]*)\"").Groups[1].Value;
            // A browser posts an image button's click as name.x and name.y coordinates, which is
            // how ASP.NET tells which button was clicked.
            return Post(nameValues.Concat(new[] { button + ".x", "1", button + ".y", "1" }).ToArray());
        }

        public Dictionary<string, string> Form()
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, "<input ([^>]*)>"))
            {
                Dictionary<string, string> a = Attributes(input.Groups[1].Value);
                // a["type"] is always present because Attributes defaults it to "text". Submit and
                // image inputs are left out because a browser sends them only when clicked; Save
                // adds that click itself.
                if (!a.ContainsKey("name") || a["type"] == "image" || a["type"] == "submit")
                    continue;
                if (a["type"] != "checkbox" && a["type"] != "radio")
                    fields[a["name"]] = a.ContainsKey("value") ? a["value"] : "";
                else if (a.ContainsKey("checked"))
                    fields[a["name"]] = a.ContainsKey("value") ? a["value"] : "on";
            }
            foreach (Match select in Regex.Matches(Html, "<select name=\"([^\"]*)\".*?</select>", RegexOptions.Singleline))
            {
                // with none selected, a browser posts the first option
                Match option = Regex.Match(select.Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                // Only options written exactly as selected="selected" value="…" count as chosen.
                fields[select.Groups[1].Value] = (option.Success ? option : Regex.Match(select.Value, "<option value=\"([^\"]*)\"")).Groups[1].Value;
            }
            foreach (Match area in Regex.Matches(Html, "<textarea [^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                fields[area.Groups[1].Value] = Regex.Replace(HttpUtility.HtmlDecode(area.Groups[2].Value), "^\r?\n", "");
            return fields;
        }

        public string Value(string name)
        {
            string value;
            // Null means the form would not post the field, for example an unticked checkbox.
            return Form().TryGetValue(name, out value) ? value : null;
        }

        public bool Shows(string id)
        {
            // Controls the server hides are not rendered at all, so their id is missing from the
            // HTML.
            return Html.Contains("id=\"" + id + "\"");
        }

        /// <summary>
        /// The links of the tree node with this text, by class: action, source, create, delete
        /// </summary>
        public Dictionary<string, string> Node(string text)
        {
            foreach (string node in Nodes())
            {
                // Links of class source, create and delete are removed along with their text, and
                // then every other tag is stripped, so "<a class="action" …>Week</a> <a
                // class="source" …>+</a>" compares as "Week". The result maps each link's class to
                // its decoded href, and a class that appears twice throws.
                if (Regex.Replace(node, "<a class=\"(source|create|delete)\".*?</a>|<[^>]*>", "").Trim() == text)
                    return Regex.Matches(node, "<a class=\"(\\w+)\"[^>]*? href=\"([^\"]*)\"").Cast<Match>()
                        .ToDictionary(m => m.Groups[1].Value, m => HttpUtility.HtmlDecode(m.Groups[2].Value));
            }
            return null;
        }

        public List<string> Nodes()
        {
            // Without Singleline, '.' stops at a newline, so only list items written on one line
            // are found.
            return Regex.Matches(Html, "<li class=\"[^\"]*\">(.*?)</li>").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
        }

        static Dictionary<string, string> Attributes(string tag)
        {
            // Only name="value" attributes are read; [\w$] admits ASP.NET names such as
            // DaysCheckboxList$0. An attribute without a quoted value is missed, and a repeated
            // one throws.
            Dictionary<string, string> a = Regex.Matches(tag, "([\\w$]+)=\"([^\"]*)\"").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => HttpUtility.HtmlDecode(m.Groups[2].Value));
            if (!a.ContainsKey("type"))
                a["type"] = "text";
            return a;
        }
    }
}
