/*
 * Looks up Revit API types by name for Dynamo graphs. ByName searches the assembly that
 * RevitRuntimeUtil finds for "RevitAPI", and Name returns a type's short name without its
 * namespace.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using RevitUIUtil=Revit.UI.Util;
using RevitRuntimeUtil=Revit.Runtime.Util;

using Dynamo.Graph.Nodes;

using Orchid.Notifications;

using Orchid.AdeskApp;
using Orchid.RevitProject.Common;
using Orchid.Internals;

namespace Orchid.RevitProject.Elements
{
    public class Types
    {
        private Types(){}

        [NodeCategory("Query")]
        public static Type ByName(string name)
        {
            var assembly = RevitRuntimeUtil.AssemblyByName("RevitAPI");
            return RevitRuntimeUtil.TypeByName(name, assembly);
        }

        [NodeCategory("Query")]
        public static string Name(Type type)
        {
            return type.Name;
        }
    }
}
