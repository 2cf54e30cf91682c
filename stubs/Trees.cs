// Stand-in for Umbraco 4's back-office trees (umbraco.cms.presentation.Trees): a tree renders its nodes into an
// XmlTree, which the stand-in's tree page (/umbraco/tree.aspx) shows.
using System.Collections.Generic;
using System.Text;
using System.Web;
using umbraco.BusinessLogic.Actions;
using umbraco.interfaces;

namespace umbraco.cms.presentation.Trees
{
    public enum TreeDialogModes
    {
        none
    }

    public abstract class BaseTree
    {
        public BaseTree(string application)
        {
            app = application;
            id = -1;
        }

        public string app { get; set; }
        public int id { get; set; }
        public string TreeAlias { get; set; }
        public string NodeKey { get; set; }

        /// <summary>
        /// The root node, made with the tree's title and its own source and handed to CreateRootNode
        /// </summary>
        public XmlTreeNode GetRootNode(string title)
        {
            XmlTreeNode rootNode = XmlTreeNode.Create(this);
            rootNode.Text = title;
            rootNode.Source = new TreeService(id, TreeAlias, true, false, TreeDialogModes.none, app, string.Empty).GetServiceUrl();
            CreateRootNode(ref rootNode);
            return rootNode;
        }

        protected abstract void CreateRootNode(ref XmlTreeNode rootNode);
        public abstract void Render(ref XmlTree tree);
        public abstract void RenderJS(ref StringBuilder Javascript);
    }

    public class XmlTree
    {
        public List<XmlTreeNode> treeCollection = new List<XmlTreeNode>();

        public void Add(XmlTreeNode node)
        {
            treeCollection.Add(node);
        }
    }

    public class XmlTreeNode
    {
        public string NodeID { get; set; }
        public string Text { get; set; }
        public string Action { get; set; }
        public string Source { get; set; }
        public string Icon { get; set; }
        public string OpenIcon { get; set; }
        public string NodeType { get; set; }
        public List<IAction> Menu { get; private set; }

        /// <summary>
        /// A new node, with the host's default menu: create and delete
        /// </summary>
        public static XmlTreeNode Create(BaseTree tree)
        {
            XmlTreeNode node = new XmlTreeNode();
            node.Menu = new List<IAction>() { ActionNew.Instance, ActionDelete.Instance };
            return node;
        }
    }

    public class TreeService
    {
        readonly string _url;

        public TreeService(int id, string treeType, bool showContextMenu, bool isDialog, TreeDialogModes dialogMode, string app, string nodeKey)
        {
            _url = string.Format("{0}/tree.aspx?id={1}&treeType={2}&contextMenu={3}&isDialog={4}&dialogMode={5}&app={6}&nodeKey={7}",
                GlobalSettings.Path, id, HttpUtility.UrlEncode(treeType), showContextMenu, isDialog, dialogMode, HttpUtility.UrlEncode(app), HttpUtility.UrlEncode(nodeKey));
        }

        /// <summary>
        /// The address of the back office's tree page for these values
        /// </summary>
        public string GetServiceUrl()
        {
            return _url;
        }
    }
}
