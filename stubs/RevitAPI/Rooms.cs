// Stand-in for Revit's rooms, spaces and floors: a room's plan is the footprint (x, y) of its stated bounding box, its
// height runs from its level and base offset to its upper limit and limit offset; area, volume, closed shell and boundary
// come from those, and a boundary side is bounded by the wall (or separation line) that runs along it. A level's plan
// circuits, the closed regions rooms are placed in, are stated in the model file as boxes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace Autodesk.Revit.DB
{
    public enum SpatialElementType
    {
        Room = 0,
        Space = 1,
        Area = 2
    }

    public enum SpatialElementBoundaryLocation
    {
        Finish = 0,
        Center = 1,
        CoreBoundary = 2,
        CoreCenter = 3
    }

    public partial class Phase : Element
    {
    }

    public partial class XYZ
    {
        public static XYZ operator *(XYZ a, double d) => a.Multiply(d);
    }

    public partial class SpatialElement
    {
        /// <summary>Revit's default height of a new room above its level, in feet.</summary>
        internal const double DefaultLimitOffset = 8;

        public string Number { get; set; }

        public Level Level => Document?.GetElement(LevelId) as Level;

        public Level UpperLimit { get; set; }

        public double LimitOffset { get; set; } = DefaultLimitOffset;

        public double BaseOffset { get; set; }

        /// <summary>The phase the element is made in, kept as its "Phase" parameter.</summary>
        public Phase Phase
        {
            get => Document?.GetElement(LookupParameter("Phase")?.AsElementId()) as Phase;
            set => SetParameter("Phase", StorageType.ElementId, value?.Id ?? ElementId.InvalidElementId);
        }

        private double Bottom => (Level?.Elevation ?? 0) + BaseOffset;

        private double Top => ((UpperLimit ?? Level)?.Elevation ?? 0) + LimitOffset;

        /// <summary>Placed and bounded: it has a location and a footprint.</summary>
        private bool Bounded => Location != null && BoundingBox?.Min != null && BoundingBox.Max != null;

        public double Area => Bounded ? (BoundingBox.Max.X - BoundingBox.Min.X) * (BoundingBox.Max.Y - BoundingBox.Min.Y) : 0;

        public double UnboundedHeight => Top - Bottom;

        public double Volume => Area * UnboundedHeight;

        /// <summary>The box of the footprint from the bottom to the top.</summary>
        public GeometryElement ClosedShell => !Bounded ? new GeometryElement(Array.Empty<GeometryObject>()) : new GeometryElement(new[]
        {
            new Solid(new[] { new[] { BoundingBox.Min.X, BoundingBox.Min.Y, Bottom, BoundingBox.Max.X, BoundingBox.Max.Y, Top } }, Id)
        });

        internal bool Contains(XYZ point) =>
            Bounded && BoundingBox.Min.X <= point.X && point.X <= BoundingBox.Max.X && BoundingBox.Min.Y <= point.Y && point.Y <= BoundingBox.Max.Y
            && Bottom <= point.Z && point.Z <= Top;

        /// <summary>One loop, the footprint's sides at the bottom, counter-clockwise; each side is bounded by the wall whose
        /// location line runs along it (within half its width), else by a room or space separation line on it. Every boundary
        /// location gives the stated footprint.</summary>
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options)
        {
            if (!Bounded) return new List<IList<BoundarySegment>>();
            var (min, max, z) = (BoundingBox.Min, BoundingBox.Max, Level?.Elevation ?? 0);
            var corners = new[] { new XYZ(min.X, min.Y, z), new XYZ(max.X, min.Y, z), new XYZ(max.X, max.Y, z), new XYZ(min.X, max.Y, z) };
            var sides = corners.Select((c, i) => Line.CreateBound(c, corners[(i + 1) % 4]));
            return new List<IList<BoundarySegment>> { sides.Select(x => new BoundarySegment(x, BoundingElement(x))).ToList() };
        }

        private ElementId BoundingElement(Line side)
        {
            bool Along(Line line, double tolerance)
            {
                var direction = (side.End - side.Start).Normalize();
                var other = line.End - line.Start;
                if (other.CrossProduct(direction).DotProduct(other.CrossProduct(direction)) > 1e-9 * other.DotProduct(other)) return false;
                var offset = line.Start - side.Start;
                var across = offset - direction.Multiply(offset.DotProduct(direction));
                var (a, b) = (offset.DotProduct(direction), (line.End - side.Start).DotProduct(direction));
                var length = (side.End - side.Start).DotProduct(direction);
                return Math.Sqrt(across.X * across.X + across.Y * across.Y) <= tolerance + 1e-6 && Math.Max(a, b) > 1e-6 && Math.Min(a, b) < length - 1e-6;
            }
            var elements = Document?.Elements.Values ?? Enumerable.Empty<Element>();
            var wall = elements.OfType<Wall>().FirstOrDefault(w => w.Location is LocationCurve { Curve: Line line } && Along(line, w.Width / 2));
            var separation = elements.OfType<CurveElement>().FirstOrDefault(c => (c.CurveElementType == CurveElementType.RoomSeparation || c.CurveElementType == CurveElementType.SpaceSeparation)
                && c.Location is LocationCurve { Curve: Line line } && Along(line, 0));
            return wall?.Id ?? separation?.Id ?? ElementId.InvalidElementId;
        }
    }

    public partial class SpatialElementBoundaryOptions
    {
        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; } = SpatialElementBoundaryLocation.Finish;

        public bool StoreFreeBoundaryFaces { get; set; }
    }

    public partial class BoundarySegment
    {
        private readonly Curve curve;

        internal BoundarySegment(Curve curve, ElementId elementId)
        {
            this.curve = curve;
            ElementId = elementId;
        }

        public ElementId ElementId { get; }

        public Curve GetCurve() => curve;
    }

    public partial class GeometryElement
    {
        /// <summary>The box around the solids' boxes.</summary>
        public BoundingBoxXYZ GetBoundingBox()
        {
            var boxes = this.OfType<Solid>().SelectMany(x => x.Boxes).ToList();
            if (boxes.Count == 0) return null;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(boxes.Min(b => b[0]), boxes.Min(b => b[1]), boxes.Min(b => b[2])),
                Max = new XYZ(boxes.Max(b => b[3]), boxes.Max(b => b[4]), boxes.Max(b => b[5]))
            };
        }
    }

    public partial class AreaVolumeSettings
    {
        private readonly Dictionary<SpatialElementType, SpatialElementBoundaryLocation> boundaryLocations = new Dictionary<SpatialElementType, SpatialElementBoundaryLocation>();

        public SpatialElementBoundaryLocation GetSpatialElementBoundaryLocation(SpatialElementType spatialElementType) =>
            boundaryLocations.TryGetValue(spatialElementType, out var location) ? location : SpatialElementBoundaryLocation.Finish;

        public void SetSpatialElementBoundaryLocation(SpatialElementBoundaryLocation spatialElementBoundaryLocation, SpatialElementType spatialElementType) =>
            boundaryLocations[spatialElementType] = spatialElementBoundaryLocation;
    }

    public partial class Level
    {
        /// <summary>The closed regions the level's walls and separation lines make, as boxes whose footprint is the region.</summary>
        public List<BoundingBoxXYZ> PlanCircuits { get; set; } = new List<BoundingBoxXYZ>();
    }

    /// <summary>The plan circuits of a level in a phase.</summary>
    public partial class PlanTopology
    {
        internal PlanTopology(Level level, Phase phase)
        {
            Level = level;
            Circuits = new PlanCircuitSet(level.PlanCircuits.Select(x => new PlanCircuit(level, x)));
        }

        internal Level Level { get; }

        public PlanCircuitSet Circuits { get; }
    }

    public partial class PlanCircuitSet : IEnumerable
    {
        private readonly List<PlanCircuit> circuits;

        internal PlanCircuitSet(IEnumerable<PlanCircuit> circuits) { this.circuits = circuits.ToList(); }

        public IEnumerator GetEnumerator() => circuits.GetEnumerator();
    }

    public partial class PlanCircuit
    {
        internal PlanCircuit(Level level, BoundingBoxXYZ region)
        {
            Level = level;
            Region = region;
        }

        internal Level Level { get; }

        internal BoundingBoxXYZ Region { get; }

        internal bool Holds(XYZ point) =>
            Region.Min.X <= point.X && point.X <= Region.Max.X && Region.Min.Y <= point.Y && point.Y <= Region.Max.Y;

        public double Area => (Region.Max.X - Region.Min.X) * (Region.Max.Y - Region.Min.Y);

        /// <summary>A room of the level stands in the region.</summary>
        public bool IsRoomLocated => Level.Document.Elements.Values.OfType<Architecture.Room>()
            .Any(x => x.LevelId == Level.Id && x.Location is LocationPoint p && Holds(p.Point));
    }

    public partial class Document
    {
        public PlanTopology get_PlanTopology(Level level, Phase phase) => new PlanTopology(level, phase);

        /// <summary>The stand-in's model is always up to date.</summary>
        public void Regenerate() { }
    }

    /// <summary>A room's or space's geometry: its closed shell, each face of it bounded by the element's boundary.</summary>
    public partial class SpatialElementGeometryCalculator
    {
        private readonly Document document;

        public SpatialElementGeometryCalculator(Document document, SpatialElementBoundaryOptions options)
        {
            this.document = document;
        }

        public SpatialElementGeometryResults CalculateSpatialElementGeometry(SpatialElement spatialElement)
        {
            var shell = spatialElement.ClosedShell.OfType<Solid>().FirstOrDefault()
                ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The spatial element is not placed and bounded.");
            return new SpatialElementGeometryResults(shell);
        }
    }

    public enum SubfaceType
    {
        Top = 0,
        Bottom = 1,
        Side = 2
    }

    public partial class SpatialElementGeometryResults
    {
        private readonly Solid solid;

        internal SpatialElementGeometryResults(Solid solid) { this.solid = solid; }

        public Solid GetGeometry() => solid;

        /// <summary>One subface per face: top or bottom when the face looks up or down, else a side.</summary>
        public IList<SpatialElementBoundarySubface> GetBoundaryFaceInfo(Face face)
        {
            var z = face.ComputeNormal(null).Z;
            var type = z > 1 - 1e-9 ? SubfaceType.Top : z < -1 + 1e-9 ? SubfaceType.Bottom : SubfaceType.Side;
            return new List<SpatialElementBoundarySubface> { new SpatialElementBoundarySubface(face, type) };
        }
    }

    public partial class SpatialElementBoundarySubface
    {
        private readonly Face face;

        internal SpatialElementBoundarySubface(Face face, SubfaceType type)
        {
            this.face = face;
            SubfaceType = type;
        }

        public SubfaceType SubfaceType { get; }

        public Face GetSpatialElementFace() => face;
    }

    public partial class Face
    {
        /// <summary>The face's one loop of sides.</summary>
        public IList<CurveLoop> GetEdgesAsCurveLoops()
        {
            var loop = new CurveLoop();
            foreach (var (v, i) in vertices.Select((v, i) => (v, i))) loop.Append(Line.CreateBound(v, vertices[(i + 1) % vertices.Count]));
            return new List<CurveLoop> { loop };
        }
    }

    public partial class HostObject : Element
    {
    }

    public partial class CeilingAndFloor : HostObject
    {
    }

    /// <summary>A floor: its sketch (one or more loops of lines) on a level; its box is the sketch's, a type's thickness below the level (1 ft when unstated).</summary>
    public partial class Floor : CeilingAndFloor
    {
        /// <summary>The loops the floor was made from.</summary>
        internal List<CurveLoop> Sketch { get; set; } = new List<CurveLoop>();

        public static Floor Create(Document document, IList<CurveLoop> profile, ElementId floorTypeId, ElementId levelId)
        {
            if (profile == null || profile.Count == 0 || profile.Any(x => x.Count() < 3)) throw new Autodesk.Revit.Exceptions.ArgumentException("The profile is not a closed loop.");
            if (!(document.GetElement(floorTypeId) is FloorType type)) throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not a floor type's.");
            if (!(document.GetElement(levelId) is Level level)) throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not a level's.");
            var points = profile.SelectMany(x => x).SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList();
            var thickness = type.LookupParameter("FLOOR_ATTR_DEFAULT_THICKNESS_PARAM")?.AsDouble() is double t && t > 0 ? t : 1;
            var floor = new Floor
            {
                Name = type.Name,
                Category = new Category(BuiltInCategory.OST_Floors),
                TypeId = type.Id,
                LevelId = level.Id,
                Sketch = profile.ToList(),
                BoundingBox = new BoundingBoxXYZ
                {
                    Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), level.Elevation - thickness),
                    Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), level.Elevation)
                }
            };
            document.Add(floor);
            return floor;
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class Room
    {
        public bool IsPointInRoom(XYZ point) => Contains(point);
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class Space
    {
        public bool Occupiable { get; set; } = true;

        public bool IsPointInSpace(XYZ point) => Contains(point);
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.DB.Mechanical;

    public partial class Document
    {
        /// <summary>An unplaced room of the phase, numbered after the rooms there are.</summary>
        public Room NewRoom(Phase phase)
        {
            var room = new Room { Name = "Room", Category = new Category(BuiltInCategory.OST_Rooms) };
            document.Add(room);
            room.Number = NextNumber<Room>();
            room.Phase = phase;
            return room;
        }

        /// <summary>Places an unplaced room in a circuit: its level and footprint, its location at the circuit's centre.</summary>
        public Room NewRoom(Room room, PlanCircuit circuit)
        {
            if (room.Location != null) throw new Autodesk.Revit.Exceptions.ArgumentException("The room is already placed.");
            if (circuit.IsRoomLocated) throw new Autodesk.Revit.Exceptions.ArgumentException("The circuit already holds a room.");
            Place(room, circuit.Level, circuit.Region, new XYZ((circuit.Region.Min.X + circuit.Region.Max.X) / 2, (circuit.Region.Min.Y + circuit.Region.Max.Y) / 2, circuit.Level.Elevation));
            return room;
        }

        /// <summary>A space at the point: bounded by the level's circuit that holds the point, else unbounded.</summary>
        public Space NewSpace(Level level, Phase phase, UV point)
        {
            var space = new Space { Name = "Space", Category = new Category(BuiltInCategory.OST_MEPSpaces) };
            document.Add(space);
            space.Number = NextNumber<Space>();
            space.Phase = phase;
            var location = new XYZ(point.U, point.V, level.Elevation);
            var circuit = level.PlanCircuits.FirstOrDefault(x => new PlanCircuit(level, x).Holds(location));
            Place(space, level, circuit, location);
            return space;
        }

        private static void Place(SpatialElement element, Level level, BoundingBoxXYZ region, XYZ location)
        {
            element.LevelId = level.Id;
            element.UpperLimit = level;
            element.Location = new LocationPoint(location);
            if (region != null)
            {
                element.BoundingBox = new BoundingBoxXYZ { Min = new XYZ(region.Min.X, region.Min.Y, level.Elevation), Max = new XYZ(region.Max.X, region.Max.Y, level.Elevation + SpatialElement.DefaultLimitOffset) };
            }
        }

        private string NextNumber<T>() where T : SpatialElement =>
            (document.Elements.Values.OfType<T>().Select(x => int.TryParse(x.Number, out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
