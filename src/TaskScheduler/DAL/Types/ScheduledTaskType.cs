/*
 * Holds one scheduled task as it moves between the data layer, the edit page, the backoffice tree,
 * the New action and the scheduler.
 */
namespace TaskScheduler.DAL.Types
{
    internal class ScheduledTaskType
    {
        public ScheduledTaskType() 
        {
            // Strings start empty rather than null, because the edit page appends day values to
            // ExecuteDays with += and then reads its Length, and SelectControlsHelper calls
            // Contains on it.
            Taskname = string.Empty;
            TaskNotifier = string.Empty;
            ExecuteEvery = string.Empty;
            ExecuteDays = string.Empty;
            TaskUrl = string.Empty;
            UseOutputInReport = false;
        }

        public int ScheduledTaskId { get; set; }
        public string TaskUrl { get; set; }
        public string Taskname { get; set; }
        public string TaskNotifier { get; set; }
        public string ExecuteEvery { get; set; }
        public string ExecuteDays { get; set; }
        public int ExecuteHour { get; set; }
        public int ExecuteMinute { get; set; }
        public int RunTaskAs { get; set; }
        public bool UseOutputInReport { get; set; }
    }
}
