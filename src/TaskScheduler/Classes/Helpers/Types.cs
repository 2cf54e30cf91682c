/*
 * Enumerates scheduling periods: Unknown is -1, and Week, Day and Hour are 0, 1 and 2.
 */
namespace TaskScheduler.Helpers
{
      enum ExecuteOptions
    {
        Unknown = -1,
        Week =0,
        Day,
        Hour
    }
}
