using Autodesk.Revit.DB;
using DynamoUnits = Autodesk.DesignScript.Geometry;
using Revit.Elements;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using System.Linq;
using SystemIO = System.IO;
using static Orchid.RevitProject.Common.Document;

namespace Orchid.RevitProject.Systems.Networks
{
    /// <summary>
    /// Internal, so this type is not visible outside this assembly; the private constructor also
    /// prevents subclassing.
    /// </summary>
    internal class PipeType
    {
        /// <summary>
        /// Do not remove this, private constructor to prevent users from creating a new instance of this object in Dynamo
        /// </summary>
        private PipeType()
        {
            //Intentionally left blank
        }
    }
}
