/*
 * Lists the saved tasks of one frequency folder in the backoffice tree. The folder's node key,
 * "0", "1" or "2" as set by TaskScheduleTree, is turned into an ExecuteOptions name and passed to
 * the data layer; every returned task becomes a leaf whose click runs openScheduleUrl, loading the
 * task's edit page in the right-hand frame.
 */
using System;
using System.Text;
using System.Xml.XPath;
using System.Collections.Generic;
using umbraco.cms.presentation.Trees;
using umbraco.BusinessLogic;
using umbraco.BusinessLogic.Actions;
using TaskScheduler.DAL;
using TaskScheduler.Helpers;

namespace TaskScheduler.Trees
{
    public class ScheduledTaskTree : TaskSchedulerBaseTree
    {
        public ScheduledTaskTree(string application) : base(application) { }

        protected override void CreateRootNode(ref XmlTreeNode rootNode)
        {
            rootNode.Icon = ".sprTreeFolder";
            rootNode.OpenIcon = ".sprTreeFolder_o";
            rootNode.NodeType = this.TreeAlias;
            rootNode.NodeID = "init";
        }

        public override void RenderJS(ref StringBuilder Javascript)
        {
            base.RenderJS(ref Javascript);
            Javascript.Append(@"function openScheduleUrl(url){
                                parent.right.document.location.href = url;
                                }");
        }

        public override void Render(ref XmlTree tree)
        {
            // int.Parse throws when NodeKey is not a number, and a number with no enum member
            // makes GetName return null.
            string type = Enum.GetName(typeof(ExecuteOptions), int.Parse(this.NodeKey));
            List<TaskScheduler.DAL.Types.ScheduledTaskType> savedItems = ScheduledTask.GetSavedItemsForMenu(type);

            foreach (var task in savedItems)
            {
                string icon = "../editor/calendar.gif";
                XmlTreeNode xNode = XmlTreeNode.Create(this);
                xNode.NodeID = task.ScheduledTaskId.ToString();
                xNode.NodeType = "ScheduledTasks";
                xNode.Text = task.Taskname;
                // The edit page reads this scheduledtaskid query value when its view state holds
                // no id.
                xNode.Action = "javascript:openScheduleUrl('" + string.Format("{0}?scheduledtaskid={1}", UrlHelper.MakeUrlAbsolute("/plugins/TaskScheduler/Pages/ScheduleTask.aspx"), xNode.NodeID) + "');";
                xNode.Icon = icon;
                xNode.OpenIcon = icon;
                tree.Add(xNode);
            }

        }

    }
}
