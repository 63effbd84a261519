namespace ValvaVel.Silverlight.Controls
{
    using System.Collections.Generic;

    /// <summary>
    /// A node that represents all data structures
    /// </summary>
    public class TreeNodeContext
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeNodeContext"/> class.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="data">The data.</param>
        public TreeNodeContext(int level, object data)
        {
            this.Level = level;
            this.Data = data;
            this.ChildItems = new List<TreeNodeContext>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the data.
        /// </summary>
        public object Data { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this node is expanded or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is expanded; otherwise, <c>false</c>.
        /// </value>
        public bool IsExpanded { get; set; }

        /// <summary>
        /// Gets the node level, used to determine how much to indent the node.
        /// </summary>
        /// <value>The node indentation level.</value>
        public int Level { get; private set; }

        /// <summary>
        /// Gets the child items of this node.
        /// </summary>
        /// <value>The child items.</value>
        public List<TreeNodeContext> ChildItems { get; private set; }

        /// <summary>
        /// Gets the amount of children in this node and all sub nodes.
        /// </summary>
        public int ChildrenCount
        {
            get
            {
                // Recomputed on every read by walking the whole subtree, so the cost grows with
                // the subtree size.
                return GetChildCount(this);
            }
        }
        #endregion

        /// <summary>
        /// Gets the child count.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns></returns>
        private static int GetChildCount(TreeNodeContext node)
        {
            // Counts every descendant at every depth. Collapsed nodes have empty ChildItems, so
            // this also equals the number of flattened rows under the node. Example: one child
            // that has two children of its own gives 3.
            if (node.ChildItems == null || node.ChildItems.Count == 0)
            {
                return 0;
            }

            int count = 0;
            foreach (TreeNodeContext context in node.ChildItems)
            {
                count += GetChildCount(context);
                count++;
            }

            return count;
        }

    }
}
