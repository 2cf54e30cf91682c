// Stand-in for Umbraco 4: umbraco.BusinessLogic (Application, Log, User), its actions and umbraco.interfaces.
using System;
using System.Configuration;
using System.IO;
using System.Web;
using umbraco.DataLayer;

namespace umbraco.BusinessLogic
{
    public static class Application
    {
        /// <summary>
        /// The site's database, as its umbracoDbDSN app setting says
        /// </summary>
        public static ISqlHelper SqlHelper
        {
            get { return new MySqlHelper(ConfigurationManager.AppSettings["umbracoDbDSN"]); }
        }
    }

    public enum LogTypes
    {
        Error
    }

    public static class Log
    {
        static readonly object _sync = new object();

        /// <summary>
        /// Writes an entry, as one line, to the site's log file
        /// </summary>
        public static void Add(LogTypes type, int nodeId, string comment)
        {
            string line = string.Format("{0:s}\t{1}\t{2}\t{3}{4}", DateTime.Now, type, nodeId, comment.Replace(Environment.NewLine, " "), Environment.NewLine);
            // Unlike Umbraco, whose Log stores entries in its umbracoLog table, this stub appends
            // them to a file.
            lock (_sync)
                File.AppendAllText(Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data/umbraco.log"), line);
        }
    }

    /// <summary>
    /// Sign-in is not rebuilt: every request is the one back-office user, whose address is a setting of the site
    /// </summary>
    public class User
    {
        public int Id { get; private set; }
        public string Email { get; private set; }

        public static User GetCurrent()
        {
            return new User() { Id = 0, Email = ConfigurationManager.AppSettings["umbracoUserEmail"] };
        }
    }
}

namespace umbraco.BusinessLogic.Actions
{
    public class ActionNew : umbraco.interfaces.IAction
    {
        public static readonly ActionNew Instance = new ActionNew();
        public string Alias { get { return "create"; } }
    }

    public class ActionDelete : umbraco.interfaces.IAction
    {
        public static readonly ActionDelete Instance = new ActionDelete();
        public string Alias { get { return "delete"; } }
    }
}

namespace umbraco.interfaces
{
    /// <summary>
    /// A menu entry; its alias names the back-office dialog that carries it out
    /// </summary>
    public interface IAction
    {
        string Alias { get; }
    }

    public interface ITask
    {
        string Alias { get; set; }
        int ParentID { get; set; }
        int TypeID { get; set; }
        int UserId { set; }
        bool Save();
        bool Delete();
    }

    public interface ITaskReturnUrl
    {
        string ReturnUrl { get; }
    }
}
