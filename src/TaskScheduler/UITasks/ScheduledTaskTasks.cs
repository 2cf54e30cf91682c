/*
 * Handles the backoffice New and Delete actions for scheduled tasks. Save creates a task holding
 * only a name and a frequency taken from the parent folder, then sets ReturnUrl to its edit page
 * so the user can fill in the rest; Delete removes the task whose id arrives in ParentID.
 */
using System;
using TaskScheduler.DAL;
using TaskScheduler.Helpers;

namespace TaskScheduler.UITasks {
    public class ScheduledTaskTasks : umbraco.interfaces.ITaskReturnUrl, umbraco.interfaces.ITask
    {
        protected int _userId;

        public string Alias
        {
            get;
            set;
        }

        public int ParentID
        {
            get;
            set;
        }

        public int TypeID
        {
            get;
            set;
        }


        public int UserId
        {
            set
            {
                _userId = 0;
            }
        }

        protected string _returnUrl = string.Empty;
        public string ReturnUrl
        {
            get
            {
                return _returnUrl;
            }
        }

        public bool Delete()
        {
            // ParentID carries the id of the task to delete; true is returned once DeleteItem
            // returns.
            ScheduledTask.DeleteItem(this.ParentID);
            return true;
        }

        public bool Save()
        {
            int execute = ParentID;

            // A ParentID of -1 is treated as 0; otherwise the parent folder's key picks the
            // frequency, e.g. a task created in the folder keyed "1" gets the ExecuteOptions name
            // for 1.
            if (execute == -1)
                execute = 0;

            DAL.Types.ScheduledTaskType scheduledTask = new DAL.Types.ScheduledTaskType();
            scheduledTask.ExecuteEvery = Enum.GetName(typeof(ExecuteOptions), execute);
            scheduledTask.Taskname = Alias;

            scheduledTask = ScheduledTask.SaveScheduledTask(scheduledTask);

            // ReturnUrl sends the user to the edit page for the new id, where the URL, notifier
            // and schedule are filled in.
            _returnUrl = string.Format("{0}/plugins/TaskScheduler/Pages/ScheduleTask.aspx?scheduledtaskid={1}", umbraco.GlobalSettings.Path, scheduledTask.ScheduledTaskId);
          
            return true;
        }
    }
}
