/*
 * Returns the members of a Revit assembly instance as Dynamo elements, either as one list or
 * passed through SingleOrSeveral when condense is true.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using static Orchid.Internals.Services;
using Converter = Orchid.Internals.Convert;

namespace Orchid.RevitProject.Elements
{
    public class Assembly
    {
        private Assembly() { }
        #region Query
        [NodeCategory("Query")]
        public static object Members(Revit.Elements.Element assembly, bool condense = true)
        {
            var element = assembly.InternalElement as AssemblyInstance;
            var document = element.Document;

            // Each member id is turned into a Dynamo element by the converter; the result is lazy
            // until SingleOrSeveral or ToList enumerates it.
            var members = ((AssemblyInstance)element).GetMemberIds().Select(x => Converter.ToDynamoType(x));

            return condense ? SingleOrSeveral(members) : members.ToList();
        }
        #endregion
    }
}
