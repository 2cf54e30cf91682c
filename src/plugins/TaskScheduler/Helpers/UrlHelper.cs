/*
 * Builds URLs for the plugin: ResolveURL turns "~/…" or "/…" paths into full http URLs on the
 * current request's host, and MakeUrlAbsolute roots a plugin path under GlobalSettings.Path and
 * returns it as an absolute virtual path.
 */
using System;
using System.Web;

namespace TaskScheduler.Helpers
{
    public static class UrlHelper
    {
        public static string ResolveURL(string url)
        {
            if (url.StartsWith("~") || url.StartsWith("/"))
            {
                if (VirtualPathUtility.IsAppRelative(url))
                    url = VirtualPathUtility.ToAbsolute(url);

                if (VirtualPathUtility.IsAbsolute(url))
                {
                    string host = string.Format("http://{0}", HttpContext.Current.Request.ServerVariables["HTTP_HOST"]);
                    url = string.Format("{0}{1}", host, url);
                }
            }
            return url;
        }

        public static string MakeUrlAbsolute(string url)
        {
            return VirtualPathUtility.ToAbsolute(umbraco.GlobalSettings.Path + url);
        }
    }
}
