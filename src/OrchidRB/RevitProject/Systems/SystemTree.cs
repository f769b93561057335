using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

using Orchid.Notifications;
using Convert = Orchid.Internals.Convert;

namespace Orchid.Extension
{
    /// <summary>
    /// The tree of a mechanical system: its elements as they follow one another through their connectors,
    /// from the handling unit out to the ends of the network.
    /// </summary>
    public class SystemTree
    {
        #region Fields

        private readonly Document document;

        private readonly MechanicalSystem system;

        private readonly FamilyInstance handlingUnit;

        private TreeNode root;

        #endregion Fields

        #region InitConstructor

        internal SystemTree(Document document, MechanicalSystem system, FamilyInstance handlingUnit)
        {
            this.document = document;
            this.system = system ?? throw new Exception(OrchidBase.InvalidType);
            this.handlingUnit = handlingUnit ?? system.BaseEquipment ?? throw new Exception(OrchidBase.ElementNotFound);
        }

        #endregion InitConstructor

        #region Traversal

        /// <summary>
        /// Builds the tree: from the handling unit, each element's connectors in the system lead to the elements joined to them.
        /// </summary>
        internal void Traverse()
        {
            var visited = new HashSet<ElementId> { handlingUnit.Id };
            root = new TreeNode(handlingUnit, null);

            var stack = new Stack<TreeNode>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                TreeNode node = stack.Pop();
                var next = new List<TreeNode>();
                foreach (Connector connector in Connectors(node.Element).Where(x => x.MEPSystem?.Id == system.Id))
                {
                    foreach (Connector joined in connector.AllRefs)
                    {
                        Element owner = joined.Owner;
                        if (owner == null || joined.MEPSystem?.Id != system.Id || !visited.Add(owner.Id))
                            continue;

                        var child = new TreeNode(owner, node);
                        node.Children.Add(child);
                        next.Add(child);
                    }
                }

                // Depth first, children in the order found.
                for (int i = next.Count - 1; i >= 0; i--)
                    stack.Push(next[i]);
            }
        }

        private static IEnumerable<Connector> Connectors(Element element)
        {
            ConnectorManager manager = element is MEPCurve curve ? curve.ConnectorManager
                : element is FamilyInstance instance ? instance.MEPModel?.ConnectorManager
                : null;

            return manager == null ? Enumerable.Empty<Connector>() : manager.Connectors.OfType<Connector>();
        }

        private IEnumerable<TreeNode> Nodes()
        {
            var stack = new Stack<TreeNode>();
            if (root != null) stack.Push(root);
            while (stack.Count > 0)
            {
                TreeNode node = stack.Pop();
                yield return node;
                for (int i = node.Children.Count - 1; i >= 0; i--)
                    stack.Push(node.Children[i]);
            }
        }

        // The nodes from the handling unit down to an end node.
        private List<TreeNode> Path(Element endNode)
        {
            TreeNode node = Nodes().FirstOrDefault(x => x.Element.Id == endNode?.Id)
                ?? throw new Exception(OrchidBase.ElementNotFound);

            var path = new List<TreeNode>();
            for (; node != null; node = node.Parent)
                path.Insert(0, node);

            return path;
        }

        #endregion Traversal

        #region Queries

        /// <summary>
        /// All elements of the tree, each after the one it follows.
        /// </summary>
        internal IEnumerable GetAllNodes()
        {
            return Nodes().Select(x => Convert.ToDynamoType(x.Element)).ToList();
        }

        /// <summary>
        /// The branches from the handling unit to an end node: the path split after each element where the network divides.
        /// </summary>
        internal IEnumerable GetBranch(Element endNode)
        {
            var branches = new List<List<Revit.Elements.Element>>();
            var branch = new List<Revit.Elements.Element>();
            foreach (TreeNode node in Path(endNode))
            {
                branch.Add(Convert.ToDynamoType(node.Element));
                if (node.Children.Count > 1)
                {
                    branches.Add(branch);
                    branch = new List<Revit.Elements.Element>();
                }
            }

            if (branch.Count > 0)
                branches.Add(branch);

            return branches;
        }

        /// <summary>
        /// The elements traversed from the handling unit to an end node, in order.
        /// </summary>
        internal IEnumerable GetBranchComponents(Element endNode)
        {
            return Path(endNode).Select(x => Convert.ToDynamoType(x.Element)).ToList();
        }

        /// <summary>
        /// Writes the tree to an XML file: one nested Node element per element.
        /// </summary>
        internal void DumpIntoXML(string path)
        {
            var settings = new XmlWriterSettings { Indent = true };
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                writer.WriteStartElement("SystemTree");
                writer.WriteAttributeString("System", system.Name);
                writer.WriteAttributeString("Document", document.Title);
                if (root != null)
                    Write(writer, root);
                writer.WriteEndElement();
            }
        }

        private static void Write(XmlWriter writer, TreeNode node)
        {
            writer.WriteStartElement("Node");
            writer.WriteAttributeString("Id", node.Element.Id.ToString());
            writer.WriteAttributeString("Name", node.Element.Name ?? string.Empty);
            writer.WriteAttributeString("Category", node.Element.Category?.Name ?? string.Empty);
            foreach (TreeNode child in node.Children)
                Write(writer, child);
            writer.WriteEndElement();
        }

        #endregion Queries

        [IsVisibleInDynamoLibrary(false)]
        public override string ToString()
        {
            return $"SystemTree(System = {system.Name}, Nodes = {Nodes().Count()})";
        }

        private class TreeNode
        {
            internal TreeNode(Element element, TreeNode parent)
            {
                Element = element;
                Parent = parent;
            }

            internal Element Element { get; }

            internal TreeNode Parent { get; }

            internal List<TreeNode> Children { get; } = new List<TreeNode>();
        }
    }
}
