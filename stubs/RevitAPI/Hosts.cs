// Stand-in for Revit's host objects (walls, floors, ceilings, roofs, hosted sweeps), the inserts they host, and the
// pre-2023 structural analytical model: analytical surfaces stated in the model file, their projection, and area loads on them.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    /// <summary>An element that hosts others: its inserts are the family instances whose host it is.</summary>
    public partial class HostObject : Element
    {
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts) =>
            Document.Elements.Values.OfType<FamilyInstance>().Where(x => x.Host == this).Select(x => x.Id).ToList();
    }

    public partial class CeilingAndFloor : HostObject
    {
    }

    public partial class Floor : CeilingAndFloor
    {
    }

    public partial class Ceiling : CeilingAndFloor
    {
    }

    public partial class RoofBase : HostObject
    {
    }

    public partial class FootPrintRoof : RoofBase
    {
    }

    /// <summary>A sweep along the edges of a host: fascias, gutters, slab edges.</summary>
    public partial class HostedSweep : HostObject
    {
    }

    public partial class Gutter : HostedSweep
    {
    }

    public partial class SlabEdge : HostedSweep
    {
    }

    public partial class Element
    {
        /// <summary>The element's analytical model: the analytical element of the model file whose HostId is this element; null when there is none.</summary>
        public AnalyticalModel GetAnalyticalModel() =>
            Document?.Elements.Values.OfType<AnalyticalModel>().FirstOrDefault(x => x.HostId == Id);
    }

    public partial class ElementClassFilter
    {
        private readonly bool inverted;

        public ElementClassFilter(Type type, bool inverted) : this(type) { this.inverted = inverted; }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum SurfaceElementProjectionZ
    {
        CenterOfElement = 0,
        TopOrExterior = 1,
        BottomOrInterior = 2,
        CenterOfCore = 3,
        Auto = 4
    }

    /// <summary>The analytical counterpart of a structural element.</summary>
    public partial class AnalyticalModel : Element
    {
        public ElementId HostId { get; set; } = ElementId.InvalidElementId;
    }

    public partial class AnalyticalModelSurface : AnalyticalModel
    {
        public SurfaceElementProjectionZ ProjectionZ { get; set; } = SurfaceElementProjectionZ.CenterOfElement;
    }

    public partial class AreaLoadType : ElementType
    {
    }

    /// <summary>A uniform area load on a host, by its force vector (internal units).</summary>
    public partial class AreaLoad : Element
    {
        public ElementId HostElementId { get; set; }

        public XYZ ForceVector1 { get; set; }

        public static AreaLoad Create(Document document, Element hostElement, XYZ forceVector, AreaLoadType symbol)
        {
            if (hostElement == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(hostElement));
            if (forceVector == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(forceVector));
            var load = new AreaLoad { Name = symbol?.Name ?? "Area Load", HostElementId = hostElement.Id, ForceVector1 = forceVector };
            document.Add(load);
            load.TypeId = symbol?.Id;
            return load;
        }
    }
}
