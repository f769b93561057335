/*
 * Holds only a private constructor, so the class can't be instantiated and offers no nodes.
 */
using Autodesk.Revit.DB;
using DynamoUnits = Autodesk.DesignScript.Geometry;
using Revit.Elements;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using SystemIO = System.IO;
using static Orchid.RevitProject.Common.Document;

namespace Orchid.RevitProject.Systems.Networks
{
    public class ConduitType
    {
        private ConduitType()
        {
            //Intentionally left blank
        }
    }
}
