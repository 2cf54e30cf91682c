-- The plug-in's table, for SQL Server
CREATE TABLE TS_ScheduledTask (
    ScheduledTaskId int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ScheduledTaskName nvarchar(255) NOT NULL,
    NotifyEmailAddress nvarchar(255) NOT NULL,
    ExecuteEvery nvarchar(10) NOT NULL,
    ExecuteDays nvarchar(20) NOT NULL,
    ExecuteHour int NOT NULL,
    ExecuteMinute int NOT NULL,
    RunTaskAs int NOT NULL,
    TaskUrl nvarchar(1000) NOT NULL,
    UseOutputInReport bit NOT NULL
);
