/*
 * Shared base for the scheduler's trees. Its RenderSubtree overloads all funnel into one method
 * that adds a folder node whose children are fetched from another tree type through a tree service
 * URL keyed by nodeKey, with New as its only menu action. The empty overrides give subclasses a
 * do-nothing default for root node, rendering and script.
 */
using System.Text;
using System.Xml.XPath;
using umbraco.cms.presentation.Trees;
using umbraco.BusinessLogic;
using umbraco.BusinessLogic.Actions;
using TaskScheduler.DAL;

namespace TaskScheduler.Trees
{
    public class TaskSchedulerBaseTree : BaseTree
    {

        public TaskSchedulerBaseTree(string application) : base(application) { }

        /// <summary>
        /// The shorter overloads default nodeKey to empty and position to 0, which appends.
        /// </summary>
        protected void RenderSubtree(XmlTree tree, string treeType, string nodeType, string text)
        {
            RenderSubtree(tree, treeType, nodeType, text, string.Empty, 0);
        }

        protected void RenderSubtree(XmlTree tree, string treeType, string nodeType, string text, string nodeKey)
        {
            RenderSubtree(tree, treeType, nodeType, text, nodeKey, 0);
        }

        protected void RenderSubtree(XmlTree tree, string treeType, string nodeType, string text, int position)
        {
            RenderSubtree(tree, treeType, nodeType, text, "", position);
        }

        protected void RenderSubtree(XmlTree tree, string treeType, string nodeType, string text, string nodeKey, int position)
        {
            XmlTreeNode xNode = XmlTreeNode.Create(this);
            xNode.NodeID = nodeKey;
            xNode.Text = text;
            xNode.Icon = "folder.gif";
            xNode.OpenIcon = "folder_o.gif";
            xNode.NodeType = nodeType;
            // The children are fetched from the service URL built from treeType and nodeKey, which
            // is how the child tree learns which folder it serves; ScheduledTaskTree parses that
            // key as a frequency.
            umbraco.cms.presentation.Trees.TreeService ts = new umbraco.cms.presentation.Trees.TreeService(id, treeType, true, false, TreeDialogModes.none, app, nodeKey);
            xNode.Source = ts.GetServiceUrl();
            xNode.Menu.Clear();
            xNode.Menu.Add(ActionNew.Instance);

            // Position 0 appends at the end; any other value inserts the folder at that index of
            // the tree collection.
            if (position == 0)
            {
                tree.treeCollection.Add(xNode);
            }
            else
            {
                tree.treeCollection.Insert(position, xNode);
            }
        }

        /// <summary>
        /// The treeType query value, or an empty string when absent, since string.Format writes
        /// null as "".
        /// </summary>
        protected string TreeType
        {
            get
            {
                return string.Format("{0}", System.Web.HttpContext.Current.Request.QueryString["treeType"]);
            }
        }

        protected override void CreateRootNode(ref XmlTreeNode rootNode)
        {
        }
        public override void Render(ref XmlTree tree)
        {
        }

        public override void RenderJS(ref StringBuilder Javascript)
        {
        }
    }
}
