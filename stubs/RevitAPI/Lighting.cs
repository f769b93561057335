// Stand-in for Revit's lighting: a lighting family's light shape and distribution styles, and each family type's light source, kept on the type.
using System;
using System.Linq;

namespace Autodesk.Revit.DB.Lighting
{
    public enum LightShapeStyle { Point, Line, Rectangle, Circle }

    public enum LightDistributionStyle { Spherical, Hemispherical, Spot, PhotometricWeb }

    public enum LightDimmingColor { None, Incandescent }

    public enum ColorPreset
    {
        Halogen,
        Incandescent,
        FluorescentCoolWhite,
        FluorescentWarm,
        FluorescentDaylight,
        FluorescentWhite,
        MercuryVapor,
        MetalHalide,
        QuartzHalogen,
        SodiumHighPressure,
        SodiumLowPressure,
        XenonArc
    }

    /// <summary>The light of a lighting family document; each family type holds its light type.</summary>
    public partial class LightFamily : IDisposable
    {
        private readonly Document document;

        private LightFamily(Document document) { this.document = document; }

        private FamilyType[] Types => document.FamilyManager.Types.Cast<FamilyType>().ToArray();

        public static LightFamily GetLightFamily(Document document) => new LightFamily(document);

        public int GetNumberOfLightTypes() => Types.Length;

        public string GetLightTypeName(int index) => Types[index].Name;

        public LightType GetLightType(int index) => Types[index].Light;

        public void SetLightShapeStyle(LightShapeStyle style)
        {
            document.FamilyManager.LightShapeStyle = style;
            foreach (var type in Types) type.Light.SetLightShape(LightShape.Of(style));
        }

        public void SetLightDistributionStyle(LightDistributionStyle style)
        {
            document.FamilyManager.LightDistributionStyle = style;
            foreach (var type in Types) type.Light.SetLightDistribution(LightDistribution.Of(style, type.Light.GetLightDistribution()));
        }

        /// <summary>
        /// Dispose does nothing in this stub, unlike Revit's API objects, whose Dispose releases
        /// the native object they wrap.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>A family type's light source, starting as a new light of the family's styles.</summary>
    public partial class LightType
    {
        private LightShape shape;
        private LightDistribution distribution;
        private InitialColor initialColor = new CustomInitialColor(3200);
        private InitialIntensity initialIntensity = new InitialFluxIntensity(1380);
        private LossFactor lossFactor = new BasicLossFactor(1);

        internal LightType(LightShapeStyle shapeStyle, LightDistributionStyle distributionStyle)
        {
            shape = LightShape.Of(shapeStyle);
            distribution = LightDistribution.Of(distributionStyle, null);
        }

        public LightDimmingColor DimmingColor { get; set; }

        public Color ColorFilter { get; set; } = new Color(255, 255, 255);

        public LightShape GetLightShape() => shape;

        public void SetLightShape(LightShape lightShape) => shape = lightShape;

        public LightDistribution GetLightDistribution() => distribution;

        public void SetLightDistribution(LightDistribution lightDistribution) => distribution = lightDistribution;

        public InitialColor GetInitialColor() => initialColor;

        public void SetInitialColor(InitialColor color) => initialColor = color;

        public InitialIntensity GetInitialIntensity() => initialIntensity;

        public void SetInitialIntensity(InitialIntensity intensity) => initialIntensity = intensity;

        public LossFactor GetLossFactor() => lossFactor;

        public void SetLossFactor(LossFactor factor) => lossFactor = factor;
    }

    public abstract partial class LightShape
    {
        internal static LightShape Of(LightShapeStyle style) => style switch
        {
            LightShapeStyle.Point => new PointLightShape(),
            LightShapeStyle.Line => new LineLightShape(),
            LightShapeStyle.Rectangle => new RectangleLightShape(),
            _ => new CircleLightShape()
        };
    }

    public partial class PointLightShape : LightShape { }

    /// <summary>Emit sizes in feet (Revit's new-shape sizes: 2 ft long, 0.5 ft wide or across).</summary>
    public partial class LineLightShape : LightShape
    {
        public double EmitLength { get; set; } = 2;
    }

    public partial class RectangleLightShape : LightShape
    {
        public double EmitWidth { get; set; } = 0.5;

        public double EmitLength { get; set; } = 2;
    }

    public partial class CircleLightShape : LightShape
    {
        public double EmitDiameter { get; set; } = 0.5;
    }

    public abstract partial class LightDistribution
    {
        internal static LightDistribution Of(LightDistributionStyle style, LightDistribution current) => style switch
        {
            LightDistributionStyle.Spherical => new SphericalLightDistribution(),
            LightDistributionStyle.Hemispherical => new HemisphericalLightDistribution(),
            LightDistributionStyle.Spot => new SpotLightDistribution(),
            _ => new PhotometricWebLightDistribution(current as PhotometricWebLightDistribution)
        };
    }

    public partial class SphericalLightDistribution : LightDistribution { }

    public partial class HemisphericalLightDistribution : LightDistribution { }

    /// <summary>Angles in radians.</summary>
    public partial class SpotLightDistribution : LightDistribution
    {
        public double SpotBeamAngle { get; set; }

        public double SpotFieldAngle { get; set; }

        public double TiltAngle { get; set; }
    }

    public partial class PhotometricWebLightDistribution : LightDistribution
    {
        internal PhotometricWebLightDistribution() { }

        public PhotometricWebLightDistribution(PhotometricWebLightDistribution other)
        {
            PhotometricWebFile = other?.PhotometricWebFile;
            TiltAngle = other?.TiltAngle ?? 0;
        }

        public string PhotometricWebFile { get; set; }

        public double TiltAngle { get; set; }
    }

    public abstract partial class InitialColor { }

    /// <summary>A preset's colour temperature in kelvin.</summary>
    public partial class PresetInitialColor : InitialColor
    {
        private static readonly double[] Kelvin = { 3000, 2800, 4100, 3000, 6500, 3450, 5700, 4000, 3200, 2100, 1800, 6000 };

        public PresetInitialColor(ColorPreset preset) { Preset = preset; }

        public ColorPreset Preset { get; }

        public double TemperatureValue => Kelvin[(int)Preset];
    }

    public partial class CustomInitialColor : InitialColor
    {
        public CustomInitialColor(double temperature) { Temperature = temperature; }

        public double Temperature { get; }
    }

    public abstract partial class InitialIntensity { }

    public partial class InitialFluxIntensity : InitialIntensity
    {
        public InitialFluxIntensity(double flux) { Flux = flux; }

        public double Flux { get; }
    }

    public partial class InitialLuminousIntensity : InitialIntensity
    {
        public InitialLuminousIntensity(double luminosity) { Luminosity = luminosity; }

        public double Luminosity { get; }
    }

    public partial class InitialIlluminanceIntensity : InitialIntensity
    {
        public InitialIlluminanceIntensity(double distance, double illuminance)
        {
            Distance = distance;
            Illuminance = illuminance;
        }

        public double Distance { get; }

        public double Illuminance { get; }
    }

    public partial class InitialWattageIntensity : InitialIntensity
    {
        public InitialWattageIntensity(double efficacy, double wattage)
        {
            Efficacy = efficacy;
            Wattage = wattage;
        }

        public double Efficacy { get; }

        public double Wattage { get; }
    }

    public abstract partial class LossFactor
    {
        public abstract double LossFactorValue { get; }
    }

    public partial class BasicLossFactor : LossFactor
    {
        private readonly double value;

        public BasicLossFactor(double value) { this.value = value; }

        public override double LossFactorValue => value;
    }

    /// <summary>The total is the product of the factors.</summary>
    public partial class AdvancedLossFactor : LossFactor
    {
        public AdvancedLossFactor(double ballastLossFactor, double lampLumenDepreciation, double lampTiltLossFactor, double luminaireDirtDepreciation,
            double surfaceDepreciationLossFactor, double temperatureLossFactor, double voltageLossFactor)
        {
            BallastLossFactor = ballastLossFactor;
            LampLumenDepreciation = lampLumenDepreciation;
            LampTiltLossFactor = lampTiltLossFactor;
            LuminaireDirtDepreciation = luminaireDirtDepreciation;
            SurfaceDepreciationLossFactor = surfaceDepreciationLossFactor;
            TemperatureLossFactor = temperatureLossFactor;
            VoltageLossFactor = voltageLossFactor;
        }

        public double BallastLossFactor { get; }

        public double LampLumenDepreciation { get; }

        public double LampTiltLossFactor { get; }

        public double LuminaireDirtDepreciation { get; }

        public double SurfaceDepreciationLossFactor { get; }

        public double TemperatureLossFactor { get; }

        public double VoltageLossFactor { get; }

        public override double LossFactorValue =>
            BallastLossFactor * LampLumenDepreciation * LampTiltLossFactor * LuminaireDirtDepreciation * SurfaceDepreciationLossFactor * TemperatureLossFactor * VoltageLossFactor;
    }
}

namespace Autodesk.Revit.DB
{
    using Autodesk.Revit.DB.Lighting;

    public partial class FamilyManager
    {
        internal LightShapeStyle LightShapeStyle { get; set; }

        internal LightDistributionStyle LightDistributionStyle { get; set; }
    }

    public partial class FamilyType
    {
        private LightType light;

        internal LightType Light => light ??= new LightType(Document.FamilyManager.LightShapeStyle, Document.FamilyManager.LightDistributionStyle);
    }
}
