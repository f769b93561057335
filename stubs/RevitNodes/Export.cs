// Stand-in for RevitNodes' element wrapper, for Orchid's own wrappers that derive from it (PDFexport): the wrapped element's id.
using System;
using DB = Autodesk.Revit.DB;

namespace Revit.Elements
{
    public abstract partial class Element
    {
        /// <summary>The id of the wrapped element, set by the wrapper when it takes its element.</summary>
        public DB.ElementId InternalElementId { get; set; }

        public string InternalUniqueId { get; set; }

        /// <summary>Runs a wrapper's initialisation.</summary>
        protected void SafeInit(Action init) => init();
    }
}

namespace Revit.GeometryReferences
{
    /// <summary>Dynamo's references to Revit geometry; held here so that the namespace Orchid imports exists.</summary>
    public static partial class ElementFaceReference
    {
    }
}
