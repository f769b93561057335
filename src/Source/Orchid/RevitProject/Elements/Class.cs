/*
 * Two query nodes: one looks up a type in the RevitAPI assembly by name, the other gives a type's
 * short name.
 */
using System;
using Dynamo.Graph.Nodes;

namespace Orchid.RevitProject.Elements
{
    public class Class
    {
        private Class()
        { }

        [NodeCategory("Query")]
        public static Type ByName(string name)
        {
            var assembly = Revit.Runtime.Util.AssemblyByName("RevitAPI");
            // The name is looked up only in the RevitAPI assembly.
            var classType = Revit.Runtime.Util.TypeByName(name, assembly);
            return classType;
        }

        /// <summary>
        /// Gives Type.Name, without the namespace; a null argument throws.
        /// </summary>
        [NodeCategory("Query")]
        public static string Name(Type @class) => @class.Name;
    }
}
