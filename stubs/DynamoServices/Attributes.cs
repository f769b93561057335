// Stand-in for Dynamo's DynamoServices: the attributes a zero-touch library puts on its nodes.
// Dynamo reads them to build its library; here they only have to exist with Orchid's call forms.
using System;

namespace Autodesk.DesignScript.Runtime
{
    /// <summary>The default value of a node input, written as Dynamo code ("null", "2", "[ null ]").</summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class DefaultArgumentAttribute : Attribute
    {
        public DefaultArgumentAttribute(string argument) { }
    }

    /// <summary>The output ports of a node that returns a dictionary.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MultiReturnAttribute : Attribute
    {
        public MultiReturnAttribute(params string[] keys) { }
    }

    /// <summary>Hides a type or member from Dynamo's library.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class IsVisibleInDynamoLibraryAttribute : Attribute
    {
        public IsVisibleInDynamoLibraryAttribute(bool visible) { }
    }

    /// <summary>Marks a node that may run again on a timer.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CanUpdatePeriodicallyAttribute : Attribute
    {
        public CanUpdatePeriodicallyAttribute(bool canUpdatePeriodically) { }
    }

    /// <summary>Lets Dynamo hand back a single item where the node returned a list of one.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class AllowRankReductionAttribute : Attribute
    {
    }
}

namespace DynamoServices
{
    /// <summary>Marks a node whose elements Dynamo binds to it between runs; held here so that the namespace Orchid imports exists.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class RegisterForTraceAttribute : Attribute
    {
    }
}
