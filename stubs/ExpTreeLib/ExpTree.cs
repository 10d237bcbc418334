// Stand-in for the ExpTreeLib folder-tree control, an outside library that no registry serves.
// It keeps only the members the Excel Writer uses: a TreeView of the real file system, rooted at
// the file system's root, whose folders load their sub-folders when they are expanded.
using System;
using System.IO;
using System.Windows.Forms;

namespace ExpTreeLib
{
    /// <summary>A folder shown in the tree.</summary>
    public class CShItem
    {
        public CShItem(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    public class ExpTree : UserControl
    {
        public enum StartDir
        {
            MyComputer
        }

        public delegate void ExpTreeNodeSelectedEventHandler(string SelPath, CShItem Item);

        /// <summary>Raised with the folder's path whenever a folder is selected.</summary>
        public event ExpTreeNodeSelectedEventHandler ExpTreeNodeSelected;

        private readonly TreeView tree = new TreeView();

        public ExpTree()
        {
            tree.Dock = DockStyle.Fill;
            tree.HideSelection = false;
            tree.BeforeExpand += (sender, e) => LoadSubFolders(e.Node);
            tree.AfterSelect += (sender, e) =>
            {
                if (ExpTreeNodeSelected != null)
                    ExpTreeNodeSelected((string)e.Node.Tag, new CShItem((string)e.Node.Tag));
            };
            Controls.Add(tree);
            string root = Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);
            tree.Nodes.Add(FolderNode(root, root));
        }

        public bool AllowFolderRename { get; set; }

        public bool ShowRootLines
        {
            get { return tree.ShowRootLines; }
            set { tree.ShowRootLines = value; }
        }

        public StartDir StartUpDirectory { get; set; }

        /// <summary>The selected folder, or null when none is selected.</summary>
        public CShItem SelectedItem
        {
            get { return tree.SelectedNode == null ? null : new CShItem((string)tree.SelectedNode.Tag); }
        }

        /// <summary>
        /// Opens the tree down to an existing folder and, with selectIt, selects it. A folder that
        /// does not exist throws DirectoryNotFoundException.
        /// </summary>
        public void ExpandANode(string path, bool selectIt)
        {
            string full = Path.GetFullPath(path);
            if (!Directory.Exists(full))
                throw new DirectoryNotFoundException("Folder not found: " + path);
            TreeNode node = tree.Nodes[0];
            string[] names = full.Substring(((string)node.Tag).Length)
                .Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string name in names)
            {
                LoadSubFolders(node);
                node.Expand();
                TreeNode parent = node;
                foreach (TreeNode child in parent.Nodes)
                {
                    if (child.Name == name) node = child;
                }
            }
            if (selectIt) tree.SelectedNode = node;
        }

        /// <summary>Scrolls a folder selected before the control was shown into view.</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (tree.SelectedNode != null) BeginInvoke(new Action(tree.SelectedNode.EnsureVisible));
        }

        private static TreeNode FolderNode(string path, string text)
        {
            TreeNode node = new TreeNode(text);
            node.Name = text;
            node.Tag = path;
            try
            {
                // A placeholder child shows the expand sign until the sub-folders are loaded.
                if (Directory.GetDirectories(path).Length > 0) node.Nodes.Add(new TreeNode());
            }
            catch (Exception)
            {
                // A folder that cannot be read is shown without sub-folders.
            }
            return node;
        }

        private static void LoadSubFolders(TreeNode node)
        {
            if (node.Nodes.Count != 1 || node.Nodes[0].Tag != null) return;
            node.Nodes.Clear();
            string[] folders = Directory.GetDirectories((string)node.Tag);
            Array.Sort(folders, StringComparer.Ordinal);
            foreach (string folder in folders)
            {
                node.Nodes.Add(FolderNode(folder, Path.GetFileName(folder)));
            }
        }
    }
}
