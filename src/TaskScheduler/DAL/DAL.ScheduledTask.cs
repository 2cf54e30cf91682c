/*
 * Reads and writes rows of the TS_ScheduledTask table through Umbraco's Application.SqlHelper and
 * maps them to ScheduledTaskType objects. Saving first checks whether a row with the object's id
 * exists. It then either inserts a row and takes the identity the database generates, or
 * overwrites every stored column of that row. Readers load a single task, a lightweight list for a
 * menu filtered by ExecuteEvery value, and the tasks whose schedule matches the database server's
 * current minute. That last reader loads each match in full through the single-task reader. All
 * values are passed as query parameters.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;
using umbraco.BusinessLogic;
using umbraco.DataLayer;
using TaskScheduler.DAL.Types;
using TaskScheduler.Helpers;
using System.Web.Hosting;

namespace TaskScheduler.DAL
{
    class ScheduledTask
    {

        /// <summary>
        /// The id on the passed object decides the path. If no row carries that id, a new row is
        /// inserted and the object's ScheduledTaskId is replaced with the generated identity.
        /// Otherwise every stored field of the existing row is overwritten. The same instance is
        /// returned in both cases.
        /// </summary>
        public static ScheduledTaskType SaveScheduledTask(ScheduledTaskType scheduledTask)
        {
            if (!RecordExists(scheduledTask.ScheduledTaskId))
                return InsertScheduledTask(scheduledTask);
            else
                return UpdateScheduledTask(scheduledTask);
        }
        /// <summary>
        /// Counts matching rows rather than selecting one, so the result is true for any count
        /// above zero and false when the id is absent.
        /// </summary>
        public static bool RecordExists(int scheduledTaskId)
        {
            // count rows in the scheduledTask table
            int RecordCount;
            RecordCount = Application.SqlHelper.ExecuteScalar<int>(
               "Select count(*) FROM  TS_ScheduledTask WHERE ScheduledTaskId = @ScheduledTaskId "
               , Application.SqlHelper.CreateParameter("@ScheduledTaskId", scheduledTaskId));
            return (RecordCount > 0);
        }

        /// <summary>
        /// Fills a fresh ScheduledTaskType from the first matching row only. If no row has this id,
        /// the object comes back with its default field values rather than null, so a null check
        /// cannot detect a missing task.
        /// </summary>
        public static ScheduledTaskType GetScheduledTask(int scheduledTaskId)
        {
            ScheduledTaskType tmpScheduledTask = new ScheduledTaskType();
            IRecordsReader rdr;

            rdr = Application.SqlHelper.ExecuteReader("SELECT *" +
                                                      " FROM TS_ScheduledTask where ScheduledTaskId =  @ScheduledTaskId "
                                                     , Application.SqlHelper.CreateParameter("@ScheduledTaskId", scheduledTaskId));
            using (rdr)
            {
                if (rdr.Read())
                {

                    // Column and property names differ in places: ScheduledTaskName feeds Taskname
                    // and NotifyEmailAddress feeds TaskNotifier. The insert, update and menu
                    // queries use the same pairing.
                    tmpScheduledTask.ExecuteDays = rdr.GetString("ExecuteDays");
                    tmpScheduledTask.ExecuteHour = rdr.GetInt("ExecuteHour");
                    tmpScheduledTask.ExecuteMinute = rdr.GetInt("ExecuteMinute");
                    tmpScheduledTask.ExecuteEvery = rdr.GetString("ExecuteEvery");
                    tmpScheduledTask.ScheduledTaskId = rdr.GetInt("ScheduledTaskId");
                    tmpScheduledTask.Taskname = rdr.GetString("ScheduledTaskName");
                    tmpScheduledTask.TaskNotifier = rdr.GetString("NotifyEmailAddress");
                    tmpScheduledTask.RunTaskAs = rdr.GetInt("RunTaskAs");
                    tmpScheduledTask.TaskUrl = rdr.GetString("TaskUrl");
                    tmpScheduledTask.UseOutputInReport = rdr.GetBoolean("UseOutputInReport");

                };
            }

            return tmpScheduledTask;
        }

        private static ScheduledTaskType InsertScheduledTask(ScheduledTaskType scheduledTask)
        {
            // The INSERT and a SELECT of scope_identity() run as one batch, so the scalar result
            // is the identity generated by this insert in the current scope, cast to int. It is
            // written back onto the passed object, which is changed in place and returned.
            // ScheduledTaskId itself is not sent, so the database assigns it.
            scheduledTask.ScheduledTaskId = Application.SqlHelper.ExecuteScalar<int>("INSERT INTO TS_ScheduledTask " +
                                                                                      " ( ScheduledTaskName, NotifyEmailAddress" +
                                                                                      ",ExecuteEvery,ExecuteDays,ExecuteHour,ExecuteMinute,RunTaskAs,TaskUrl" + 
                                                                                      ", UseOutputInReport) " +
                                                                                       " VALUES " +
                                                                                       " ( @ScheduledTaskName, @NotifyEmailAddress"+
                                                                                       ",@ExecuteEvery,@ExecuteDays,@ExecuteHour,@ExecuteMinute,@RunTaskAs, @TaskUrl"+
                                                                                       ", @UseOutputInReport);"+ 
                                                                                       "SELECT CAST(scope_identity() AS int); "
                                                                                       , Application.SqlHelper.CreateParameter("@ScheduledTaskName", scheduledTask.Taskname)
                                                                                       , Application.SqlHelper.CreateParameter("@NotifyEmailAddress", scheduledTask.TaskNotifier)
                                                                                       , Application.SqlHelper.CreateParameter("@ExecuteEvery", scheduledTask.ExecuteEvery)
                                                                                       , Application.SqlHelper.CreateParameter("@ExecuteDays", scheduledTask.ExecuteDays)
                                                                                       , Application.SqlHelper.CreateParameter("@ExecuteHour", scheduledTask.ExecuteHour)
                                                                                       , Application.SqlHelper.CreateParameter("@ExecuteMinute", scheduledTask.ExecuteMinute)
                                                                                       , Application.SqlHelper.CreateParameter("@RunTaskAs", scheduledTask.RunTaskAs)
                                                                                       , Application.SqlHelper.CreateParameter("@TaskUrl", scheduledTask.TaskUrl)
                                                                                       , Application.SqlHelper.CreateParameter("@UseOutputInReport", scheduledTask.UseOutputInReport)
                                                                                       );
            return scheduledTask;
        }


        /// <summary>
        /// Writes every editable column of the row whose id matches. If no such row exists, the
        /// statement changes nothing and the object is still returned unchanged.
        /// SaveScheduledTask's existence check is what sends new tasks to the insert path instead.
        /// </summary>
        private static ScheduledTaskType UpdateScheduledTask(ScheduledTaskType scheduledTask)
        {
            Application.SqlHelper.ExecuteNonQuery("Update TS_ScheduledTask " +
                                                   " SET ScheduledTaskName = @ScheduledTaskName" +
                                                   ", NotifyEmailAddress = @NotifyEmailAddress" +
                                                   ", ExecuteEvery = @ExecuteEvery" +
                                                   ", ExecuteDays = @ExecuteDays" +
                                                   ",ExecuteHour = @ExecuteHour" +
                                                   ",ExecuteMinute = @ExecuteMinute" +
                                                   ", RunTaskAs = @RunTaskAs" +
                                                   ", TaskUrl =@TaskUrl "+
                                                   ", UseOutputInReport = @UseOutputInReport "+
                                                   " where ScheduledTaskId =  @ScheduledTaskId "
                                                   , Application.SqlHelper.CreateParameter("@ScheduledTaskId", scheduledTask.ScheduledTaskId)
                                                   , Application.SqlHelper.CreateParameter("@ScheduledTaskName", scheduledTask.Taskname)
                                                   , Application.SqlHelper.CreateParameter("@NotifyEmailAddress", scheduledTask.TaskNotifier)
                                                   , Application.SqlHelper.CreateParameter("@ExecuteEvery", scheduledTask.ExecuteEvery)
                                                   , Application.SqlHelper.CreateParameter("@ExecuteDays", scheduledTask.ExecuteDays)
                                                   , Application.SqlHelper.CreateParameter("@ExecuteHour", scheduledTask.ExecuteHour)
                                                   , Application.SqlHelper.CreateParameter("@ExecuteMinute", scheduledTask.ExecuteMinute)
                                                   , Application.SqlHelper.CreateParameter("@RunTaskAs", scheduledTask.RunTaskAs)
                                                   , Application.SqlHelper.CreateParameter("@TaskUrl", scheduledTask.TaskUrl)
                                                   , Application.SqlHelper.CreateParameter("@UseOutputInReport", scheduledTask.UseOutputInReport)
                                                   );

            return scheduledTask;
        }

        /// <summary>
        /// Loads only the id, ExecuteEvery and name of each task whose ExecuteEvery equals the
        /// given string, ordered by name. The other properties of each returned object keep their
        /// defaults, and an option that matches no row yields an empty list.
        /// </summary>
        internal static List<ScheduledTaskType> GetSavedItemsForMenu(string executeOption)
        {
            List<ScheduledTaskType> tmpList = new List<ScheduledTaskType>();

            IRecordsReader rdr;

            rdr = Application.SqlHelper.ExecuteReader("SELECT ScheduledTaskId,ExecuteEvery,  ScheduledTaskName" +
                                                      " FROM TS_ScheduledTask Where ExecuteEvery = @ExecuteEvery ORDER BY ScheduledTaskName"
                                                    , Application.SqlHelper.CreateParameter("@ExecuteEvery", executeOption));
            using (rdr)
            {
                while (rdr.Read())
                {
                    tmpList.Add(new ScheduledTaskType()
                    {
                        ScheduledTaskId = rdr.GetInt("ScheduledTaskId"),
                        ExecuteEvery = rdr.GetString("ExecuteEvery"),
                        Taskname = rdr.GetString("ScheduledTaskName")

                    });
                }
            }

            return tmpList;

        }

        /// <summary>
        /// Selects the ids of tasks due in the current minute of the database server's clock. A
        /// 'week' task matches when ExecuteDays contains the single-digit weekday number from
        /// DATEPART(dw) and the hour and minute equal ExecuteHour and ExecuteMinute. A 'day' task
        /// needs only the hour and minute to match. An 'hour' task matches whenever the minute is
        /// 0. For example, at 14:30 on weekday 3, a weekly task with ExecuteDays "135", hour 14 and
        /// minute 30 is selected because "135" contains "3".
        /// </summary>
        internal static List<ScheduledTaskType> GetItemsForExecution()
        {

            List<ScheduledTaskType> tmpList = new List<ScheduledTaskType>();


            using (IRecordsReader rdr = Application.SqlHelper.ExecuteReader(
                                                     "SELECT ScheduledTaskId" +                                                     
                                                      " FROM TS_ScheduledTask where "+
                                                      "(executeevery = 'week' AND (ExecuteDays) like '%' + Cast(DATEPART(dw, GETDATE()) as varchar(1))   + '%' "+ 
                                                      "AND DATEPART(hh, GETDATE()) = ExecuteHour "+
                                                      "AND DATEPART(mi, GETDATE()) = ExecuteMinute) "+
                                                      "or"+
                                                      "(executeevery = 'day' "+
                                                      "AND DATEPART(hh, GETDATE()) = ExecuteHour "+
                                                      "AND DATEPART(mi, GETDATE()) = ExecuteMinute) "+
                                                      "or"+
                                                      "(executeevery = 'hour' "+
                                                      "AND DATEPART(mi, GETDATE()) = 0)"
                                                    ))
            {
                while (rdr.Read())
                {
                    // Each selected id is loaded in full with GetScheduledTask, which runs one
                    // further query per match while this reader is still open.
                    tmpList.Add(GetScheduledTask(rdr.GetInt("ScheduledTaskId")));
                }
            }
            return tmpList;

        }

        /// <summary>
        /// Removes the row with this id. An id with no row deletes nothing, and the DELETE
        /// statement itself does not fail in that case.
        /// </summary>
        public static void DeleteItem(int scheduledTaskId)
        {
            Application.SqlHelper.ExecuteNonQuery("DELETE FROM TS_ScheduledTask "+
                                                  " WHERE " +
                                                  " ScheduledTaskId = @ScheduledTaskId"
                                                 , Application.SqlHelper.CreateParameter("@ScheduledTaskId", scheduledTaskId)
                                                 );
        }

    }
}
