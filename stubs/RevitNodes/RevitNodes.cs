// Stand-in for DynamoRevit's RevitNodes and DynamoRevitDS: Dynamo's wrappers of Revit objects and the Dynamo model inside Revit.
namespace Revit.Application
{
    /// <summary>Dynamo's wrapper of a Revit document.</summary>
    public partial class Document
    {
        internal Document(Autodesk.Revit.DB.Document document) { InternalDocument = document; }

        internal Autodesk.Revit.DB.Document InternalDocument { get; }
    }
}

namespace Revit.Elements
{
    /// <summary>Dynamo's wrapper of a Revit element.</summary>
    public abstract partial class Element
    {
        public abstract Autodesk.Revit.DB.Element InternalElement { get; }
    }
}

namespace Dynamo.Applications.Models
{
    /// <summary>The Dynamo model when Dynamo runs inside Revit.</summary>
    public partial class RevitDynamoModel : Dynamo.Models.DynamoModel
    {
    }
}

namespace Dynamo.Applications
{
    /// <summary>Dynamo for Revit's add-in.</summary>
    public static partial class DynamoRevit
    {
        public static Dynamo.Applications.Models.RevitDynamoModel RevitDynamoModel { get; set; }
    }
}
