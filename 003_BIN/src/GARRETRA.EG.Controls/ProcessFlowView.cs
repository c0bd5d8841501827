/*
 * Shows a project's process flows as a two-level tree. AddProject stores the project and rebuilds
 * at once. Flush clears the tree and adds one node per container, with child nodes for the
 * container's elements except links. RemoveProject drops the project and empties the tree.
 */
using System.Windows.Forms;
using GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.Controls
{
    /// <summary>Shows the process flows of a project as a tree: each flow with the elements on it.</summary>
    public class ProcessFlowView : UserControl
    {
        private readonly TreeView _tree = new TreeView();
        private ProjectCollection _project;

        public ProcessFlowView()
        {
            // The tree fills the whole control.
            _tree.Dock = DockStyle.Fill;
            Controls.Add(_tree);
        }

        public void AddProject(ProjectCollection project)
        {
            _project = project;
            // Without this rebuild, the tree would keep showing the previous project until Flush
            // is called.
            Flush();
        }

        /// <summary>Brings the view up to date with the project.</summary>
        public void Flush()
        {
            // BeginUpdate and EndUpdate stop the tree repainting for every node added.
            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            if (_project != null)
            {
                foreach (ContainerElement container in _project.ContainerList)
                {
                    // Each node's key is the element ID and its text is the label.
                    TreeNode flow = _tree.Nodes.Add(container.ID, container.Label);
                    foreach (Element e in _project.GetElementsInContainer(container))
                    {
                        // Links are connections between elements and get no node.
                        if (!(e is Link))
                        {
                            flow.Nodes.Add(e.ID, e.Label);
                        }
                    }
                }
            }
            _tree.EndUpdate();
        }

        public void RemoveProject()
        {
            _project = null;
            // After this, Flush leaves the tree empty until a project is added again.
            _tree.Nodes.Clear();
        }
    }
}
