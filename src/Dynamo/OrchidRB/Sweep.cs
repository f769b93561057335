/*
 * Collects all hosted sweep elements in the current project document and returns them as a list of
 * Dynamo elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dynamo.Graph.Nodes;
using Autodesk.DesignScript.Runtime;
using DB = Autodesk.Revit.DB;
using Revit.Elements;
using Orchid.Notifications;
using Orchid.RevitProject.Common;
using static Orchid.Internals.Constants;
using C = Orchid.Internals.Convert;


namespace Orchid.RevitProject.Elements
{
    public class Sweep
    {
        private Sweep() { }

        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> InDocument()
        {
            var document = Document.InitProjectDocument();
            // The false argument leaves the filter uninverted, so the collector keeps hosted
            // sweeps rather than excluding them.
            var sweepFilter = new DB.ElementClassFilter(typeof(DB.HostedSweep), false);
            var sweeps = new DB.FilteredElementCollector(document).WherePasses(sweepFilter);

            // Convert to Dynamo type ASAP.
            var converted = (from DB.Element x in sweeps select x.Id into x select C.ToDynamoType(x)).ToList();

            return converted;
        }
    }
}
