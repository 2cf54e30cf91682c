<%@ WebHandler Language="C#" Class="TaskScheduler.Handlers.ScheduledTaskHandler" %>
