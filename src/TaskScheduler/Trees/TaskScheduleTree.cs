/*
 * Builds the top level of the task scheduler tree: folders for weekly, daily and hourly tasks
 * whose children come from ScheduledTaskTree, then a Settings leaf whose click runs openTaskUrl to
 * load the settings page in the right-hand frame.
 */
using System;
using System.Text;
using System.Xml.XPath;
using umbraco.cms.presentation.Trees;
using umbraco.BusinessLogic;
using umbraco.BusinessLogic.Actions;
using TaskScheduler.DAL;
using TaskScheduler.Helpers;

namespace TaskScheduler.Trees {
    public class TaskScheduleTree : TaskSchedulerBaseTree
    {

        public TaskScheduleTree(string application) : base(application) { }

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
            Javascript.Append(@"function openTaskUrl(url){
                                parent.right.document.location.href = url;
                                }");
        }

        public override void Render(ref XmlTree tree)
        {
            // The keys "0", "1" and "2" become the NodeKey that ScheduledTaskTree turns into an
            // ExecuteOptions name, so each folder label must line up with the enum member at that
            // number.
            RenderSubtree(tree, "ScheduledTaskTree", "ScheduledTasks", "Week", "0");
            RenderSubtree(tree, "ScheduledTaskTree", "ScheduledTasks", "Day", "1");
            RenderSubtree(tree, "ScheduledTaskTree", "ScheduledTasks", "Hour", "2");

            XmlTreeNode xNode = XmlTreeNode.Create(this);

            xNode.NodeID = "TaskScheduleSettings";
            xNode.Text = "Settings";
            xNode.Action = "javascript:openTaskUrl('"+ UrlHelper.MakeUrlAbsolute("/plugins/TaskScheduler/Pages/Settings.aspx") +"');";
            xNode.Icon = "settingDataType.gif";
            xNode.OpenIcon = "settingDataType.gif";
            // With its menu cleared, the Settings leaf offers no context actions, unlike the
            // folders, which offer New.
            xNode.Menu.Clear();

            tree.Add(xNode);
        }
        
    }
}
