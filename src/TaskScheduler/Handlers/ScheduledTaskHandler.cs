/*
 * Runs the scheduler on each HTTP request: it writes a short plain-text reply, then, within the
 * same request, executes whatever tasks the data layer returns for execution.
 */
using System.Web;

namespace TaskScheduler.Handlers
{
    public class ScheduledTaskHandler : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Write("Task Scheduler");

            Logic.Scheduler s = new Logic.Scheduler();
            s.ExecuteScheduledTasks();
        }

      

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
