// Stand-in for Dynamo's graph: nodes and the workspaces that hold them.
using System;
using System.Collections.Generic;
using Dynamo.Models;

namespace Dynamo.Graph.Nodes
{
    /// <summary>The library sub-category of a node: "Create", "Actions" or "Query".</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Class)]
    public sealed class NodeCategoryAttribute : Attribute
    {
        public NodeCategoryAttribute(string category) { }
    }

    /// <summary>A node placed in a workspace.</summary>
    public class NodeModel
    {
        /// <summary>A library node by its creation name, "Namespace.Class.Method@argument types":
        /// its category is the namespace and class, its name "Class.Method", as Dynamo's library shows them.</summary>
        public NodeModel(string creationName)
        {
            CreationName = creationName;
            var path = creationName.Split('@')[0].Split('.');
            Category = string.Join(".", path, 0, Math.Max(path.Length - 1, 0));
            Name = string.Join(".", path, Math.Max(path.Length - 2, 0), Math.Min(path.Length, 2));
        }

        public string CreationName { get; }

        public string Category { get; }

        public string Name
        {
            get => name;
            set { name = value; IsModified = true; }
        }
        private string name;

        /// <summary>True while the node has changes that are not yet run.</summary>
        public bool IsModified { get; private set; }

        public void ClearDirtyFlag() => IsModified = false;
    }
}

namespace Dynamo.Graph.Workspaces
{
    using Dynamo.Graph.Nodes;

    public interface IWorkspaceModel
    {
        event Action<NodeModel> NodeAdded;
    }

    public class WorkspaceModel : IWorkspaceModel
    {
        public Guid Guid { get; } = Guid.NewGuid();

        public List<NodeModel> Nodes { get; } = new List<NodeModel>();

        public event Action<NodeModel> NodeAdded;

        public void AddAndRegisterNode(NodeModel node)
        {
            Nodes.Add(node);
            NodeAdded?.Invoke(node);
        }
    }

    public class HomeWorkspaceModel : WorkspaceModel
    {
        public RunSettings RunSettings { get; } = new RunSettings();
    }
}
