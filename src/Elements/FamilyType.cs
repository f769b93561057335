using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Common;
using Revit.GeometryConversion;
using Application = Revit.Application;
using Color = DSCore.Color;
using Convert = Orchid.Internals.Convert;
using Element = Revit.Elements.Element;

namespace Orchid.RevitProject.Elements
{
    public class FamilyType
    {
        private FamilyType()
        {
        }

        /// <summary>
        ///     Retrieve all the family symbols in a Revit project.
        /// </summary>
        /// <returns name="FamilyTypes">All family types in a Revit project.</returns>
        /// <returns name="Categories">The categories used by all family types in Document.
        /// This list is ordered in the same order as the FamilyTypes.</returns>
        /// <search>revitproject,revit,project,revitq,query,qtr,quick,cat,filter,revt,revit,family,symbol,type,list</search>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> InDocument()
        {
            var doc = Common.Document.InitProjectDocument();
            var filter = new ElementClassFilter(typeof(FamilySymbol));
            var collector = new FilteredElementCollector(doc).WherePasses(filter);
            var indiItems = new List<Revit.Elements.Element>();
            var simCategories = new List<Revit.Elements.Category>();
            foreach (FamilySymbol familyType in collector)
            {
                var dynamoType = Convert.ToDynamoType(familyType);
                indiItems.Add(dynamoType);
                simCategories.Add(dynamoType.GetCategory);
            }
            var catNames = simCategories.Select(x => x.Name);
            var combinedLists = catNames.Cast<object>().Zip(indiItems.Cast<object>(), (key, item) => new { key, item });
            var query = 
                from m in combinedLists
                group m by m.key into x
                select x.Select(y => y.item).ToList();
            var names = (from x in simCategories
                group x by x.Name
                into grp
                select grp.First()).ToList();

            return new Dictionary<string, object>
            {
                { "d0", query.ToList() },
                { "d1", names }
            };
        }

        /// <summary>
        /// Find a project family symbol by name.
        /// </summary>
        /// <param name="document">The Document in which to search for the name, if no document is
        /// given, the current project document will be used.</param>
        /// <param name="name">The name of the family symbol to find in the project.</param>
        /// <returns name="FamilyType">The found family type.</returns>
        [NodeCategory("Query")]
        public static Revit.Elements.Element ByName([DefaultArgument("null")] Application.Document document, string name)
        {
            var doc = Common.Document.InitProjectDocument(document);
            Revit.Elements.Element returnFamilyType = null;
            try
            {
                var filter = new ElementClassFilter(typeof(FamilySymbol));
                returnFamilyType = new FilteredElementCollector(doc).WherePasses(filter).OfType<FamilySymbol>().Where(x => x.Name == name)
                    .Select(x => (Convert.ToDynamoType(x))).FirstOrDefault();
            }
            catch (NullReferenceException)
            {
                throw new Exception(OrchidBase.FamilyNotFound);
            }

            return returnFamilyType;
        }

        /// <summary>
        /// Return all family types in the document for the given category.
        /// </summary>
        /// <param name="name">The name of the category to find in the project (eg: Windows, Ceilings, Text).</param>
        /// <param name="condense">If true you will get a flat list using lacing along the first input.
        /// If false you will get a nested list which matches your input.</param>
        /// <returns name="FamilyTypes">A list of all the family types of the given category.</returns>
        [NodeCategory("Query")]
        public static object ByCategory(object category, bool condense = true)
        {
            var doc = Common.Document.InitProjectDocument();
            string name = null;
            if (category is string)
            {
                name = (string)category;
            }
            else
            {
                var dynamoCategory = category as Revit.Elements.Category;
                name = dynamoCategory.Name;
            }

            var filter = new ElementClassFilter(typeof(FamilySymbol));
            var typeList = new FilteredElementCollector(doc).WherePasses(filter)
                .Where(x => x.Category.Name == name)
                .Select(x => (Convert.ToDynamoType(x)));

            return condense ? Services.SingleOrSeveral(typeList) : typeList.ToList();
        }

        /// <summary>
        ///     Edit family families by activating the associated family documents.
        /// </summary>
        /// <param name="familyType">The family type to edit, associated Revit family document
        /// will be opened for interactive editing.</param>
        /// <param name="condense">If true you will get a flat list using lacing along the first input.
        /// If false you will get a nested list which matches your input.</param>
        /// <returns name="Document">The family document for editing.</returns>
        /// <search>revitproject,revit,project,revitq,query,qtr,quick,revt,revit,family,symbol,type,edit</search>
        public static object Edit(List<Revit.Elements.FamilyType> familyType, bool condense = true)
        {
            var familyTypes = familyType.Select(x => ((Revit.Elements.Element)x).InternalElement as FamilySymbol);
            var doc = familyTypes.FirstOrDefault().Document;
            Services.KillTransactionManager();

            var docs = familyTypes.Select(x => doc.EditFamily(x.Family))
                .Select(x => Convert.ToDynamoType(x));

            return condense ? Services.SingleOrSeveral(docs) : docs;
        }

        /// <summary>
        ///     Determine if a project family symbol has any type of associated parameters.
        /// </summary>
        /// <returns name="Boolean">True if the family type has associated parameters which are bound to external parameters.</returns>
        /// <search>revitproject,revit,project,revitq,query,qtr,quick,cat,filter,revt,revit,family,symbol,type,associated,parameters</search>
        [NodeCategory("Query")]
        public static bool HasAssociated(Revit.Elements.FamilyType familyType)
        {
            var familySymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var doc = familySymbol.Document;
            Services.KillTransactionManager();
            var flag = false;
            try
            {
                var edoc = doc.EditFamily(familySymbol.Family);
                var famPars = edoc.FamilyManager.Parameters;

                foreach (FamilyParameter par in famPars)
                {
                    var associatedParameters = par.AssociatedParameters;

                    if (associatedParameters.Size > 0)
                    {
                        flag = true;
                    }
                }
                edoc.Dispose();
            }
            catch (Exception)
            {
            }
            return flag;
        }

        private static void VerifyIsLightingFixtures(FamilySymbol familyType)
        {
            if (familyType.Category.Id.IntegerValue != (int)BuiltInCategory.OST_LightingFixtures)
            {
                throw new Exception(OrchidBase.NotLightFamily);
            }
        }

        private static Autodesk.Revit.DB.Lighting.LightType GetLightData(FamilySymbol familyType)
        {
            VerifyIsLightingFixtures(familyType);
            var doc = familyType.Document;
            var lightType = Autodesk.Revit.DB.Lighting.LightType.GetLightType(doc, familyType.Id);
            return lightType;
        }

        /// <summary>
        ///     Return the light dimming color of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <returns name="">The light dimming color.</returns>
        [NodeCategory("Query")]
        public static string GetLightDimmingColor(Revit.Elements.FamilyType familyType)
        {
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var lightType = GetLightData(famSymbol);
            return lightType.DimmingColor.ToString();
        }

        /// <summary>
        ///     Return the light color filter of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <returns name="Color">The light color filter.</returns>
        [NodeCategory("Query")]
        public static Color GetLightColorFilter(Revit.Elements.FamilyType familyType)
        {
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var lightType = GetLightData(famSymbol);
            return Convert.ToDynamoType(lightType.ColorFilter);
        }

        /// <summary>
        ///     Return the light shape style of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <returns name="Style">Type of shape and defined dimensions.</returns>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GetLightShape(Revit.Elements.FamilyType familyType)
        {
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var lightType = GetLightData(famSymbol);
            var lightShape = lightType.GetLightShape();
            var items = new List<object>();
            var values = new List<object>();
            if (lightShape is Autodesk.Revit.DB.Lighting.PointLightShape)
            {
                items.Add("Point");
                values.Add(null);
            }
            else if (lightShape is Autodesk.Revit.DB.Lighting.LineLightShape)
            {
                items.Add("Line");
                var lightLine = lightShape as Autodesk.Revit.DB.Lighting.LineLightShape;
                values.Add(lightLine.EmitLength);
            }
            else if (lightShape is Autodesk.Revit.DB.Lighting.RectangleLightShape)
            {
                items.Add("Rectangle");
                var lightRect = lightShape as Autodesk.Revit.DB.Lighting.RectangleLightShape;
                values.Add(new object[] { lightRect.EmitWidth, lightRect.EmitLength });
            }
            else
            {
                items.Add("Circle");
                var lightCircle = lightShape as Autodesk.Revit.DB.Lighting.CircleLightShape;
                values.Add(lightCircle.EmitDiameter);
            }

            return new Dictionary<string, object>
            {
                { "d0", items },
                { "d1", values }
            };
        }

        /// <summary>
        ///     Return the light distribution of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <returns name="Style">Type of distribution and defined dimensions.</returns>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GetLightDistribution(Revit.Elements.FamilyType familyType)
        {
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var lightType = GetLightData(famSymbol);
            var lightShape = lightType.GetLightDistribution();
            var items = new List<object>();
            var values = new List<object>();
            if (lightShape is Autodesk.Revit.DB.Lighting.SphericalLightDistribution)
            {
                items.Add("Spherical");
                values.Add(null);
            }
            else if (lightShape is Autodesk.Revit.DB.Lighting.HemisphericalLightDistribution)
            {
                items.Add("Hemispherical");
                values.Add(null);
            }
            else if (lightShape is Autodesk.Revit.DB.Lighting.SpotLightDistribution)
            {
                items.Add("Spot");
                var spotLight = lightShape as Autodesk.Revit.DB.Lighting.SpotLightDistribution;
                var beam = Math.Round(spotLight.SpotBeamAngle.ToDegrees(), 4);
                var field = Math.Round(spotLight.SpotFieldAngle.ToDegrees(), 4);
                var tilt = Math.Round(spotLight.TiltAngle.ToDegrees(), 4);
                values.Add(new object[] { beam, field, tilt });
            }
            else
            {
                items.Add("PhotometricWeb");
                var ies = lightShape as Autodesk.Revit.DB.Lighting.PhotometricWebLightDistribution;
                var tilt = Math.Round(ies.TiltAngle.ToDegrees(), 4);
                values.Add(new object[] { ies.PhotometricWebFile, tilt });
            }

            return new Dictionary<string, object>
            {
                { "d0", items },
                { "d1", values }
            };
        }

        /// <summary>
        ///     Return the initial color of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <returns name="Style">Defined custom color or preset temperatures.</returns>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GetLightColor(Revit.Elements.FamilyType familyType)
        {
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var lightType = GetLightData(famSymbol);
            var initialColor = lightType.GetInitialColor();
            var items = new List<object>();
            var values = new List<object>();
            if (initialColor is Autodesk.Revit.DB.Lighting.PresetInitialColor)
            {
                items.Add("PresetColor");
                var preSet = initialColor as Autodesk.Revit.DB.Lighting.PresetInitialColor;
                values.Add(new object[] { preSet.TemperatureValue, preSet.Preset });
            }
            else
            {
                items.Add("CustomColor");
                var custom = initialColor as Autodesk.Revit.DB.Lighting.CustomInitialColor;
                values.Add(custom.Temperature);
            }
            return new Dictionary<string, object>
            {
                { "d0", items },
                { "d1", values }
            };
        }

        /// <summary>
        ///     Return the initial intensity of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <returns name="Style">Defined flux, luminous or illuminance intensity.</returns>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GetLightIntensity(Revit.Elements.FamilyType familyType)
        {
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var lightType = GetLightData(famSymbol);
            var initialIntensity = lightType.GetInitialIntensity();
            var items = new List<object>();
            var values = new List<object>();
            if (initialIntensity is Autodesk.Revit.DB.Lighting.InitialFluxIntensity)
            {
                items.Add("Flux");
                var flux = initialIntensity as Autodesk.Revit.DB.Lighting.InitialFluxIntensity;
                values.Add(flux.Flux);
            }
            else if (initialIntensity is Autodesk.Revit.DB.Lighting.InitialLuminousIntensity)
            {
                items.Add("Luminous");
                var luminous = initialIntensity as Autodesk.Revit.DB.Lighting.InitialLuminousIntensity;
                values.Add(luminous.Luminosity);
            }
            else if (initialIntensity is Autodesk.Revit.DB.Lighting.InitialIlluminanceIntensity)
            {
                items.Add("Illuminance");
                var illuminance = initialIntensity as Autodesk.Revit.DB.Lighting.InitialIlluminanceIntensity;
                var distance = illuminance.Distance * Specimens.FromInternalUnits("Length", ConvertBy.SpecType);
                values.Add(new object[]{illuminance.Illuminance, distance });
            }
            else
            {
                items.Add("Wattage");
                var wattage = initialIntensity as Autodesk.Revit.DB.Lighting.InitialWattageIntensity;
                values.Add(new object[] { wattage.Wattage, wattage.Efficacy });
            }

            return new Dictionary<string, object>
            {
                { "d0", items },
                { "d1", values }
            };
        }

        /// <summary>
        ///     Return the loss factor of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <returns name="Style">Defined by value or multipliers.</returns>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GetLightLossFactor(Revit.Elements.FamilyType familyType)
        {
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var lightType = GetLightData(famSymbol);
            var lossFactor = lightType.GetLossFactor();
            var items = new List<object>();
            var values = new List<object>();
            if (lossFactor is Autodesk.Revit.DB.Lighting.BasicLossFactor)
            {
                items.Add("Basic");
                var basic = lossFactor as Autodesk.Revit.DB.Lighting.BasicLossFactor;
                values.Add(basic.LossFactorValue);
            }
            else
            {
                items.Add("Advanced");
                var advanced = lossFactor as Autodesk.Revit.DB.Lighting.AdvancedLossFactor;
                values.Add(new object[]
                {
                    advanced.TemperatureLossFactor, advanced.VoltageLossFactor, advanced.BallastLossFactor,
                    advanced.LampTiltLossFactor, advanced.SurfaceDepreciationLossFactor,
                    advanced.LampLumenDepreciation, advanced.LuminaireDirtDepreciation, advanced.LossFactorValue
                });
            }

            return new Dictionary<string, object>
            {
                { "d0", items },
                { "d1", values }
            };
        }

        /// <summary>
        ///     Return the light dimming color of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <param name="color">Dimming color of the light element.</param>
        /// <returns name="">The light dimming color.</returns>
        public static Revit.Elements.FamilyType SetLightDimmingColor(Revit.Elements.FamilyType familyType,
            [DefaultArgument("Util.Def(\"LightDimmingColor.None\")")]
            object color)
        {
            var build = string.Format("{0}.{1}", MethodInfo.GetCurrentMethod().DeclaringType.Name,
                MethodInfo.GetCurrentMethod().Name);
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var doc = famSymbol.Document;
            var lightType = GetLightData(famSymbol);
            var dimming = (Autodesk.Revit.DB.Lighting.LightDimmingColor)Services.ParseToEnum(
                typeof(Autodesk.Revit.DB.Lighting.LightDimmingColor), color);
            Services.TransactionEnsure(doc, build);
            lightType.DimmingColor = dimming;
            Services.TransactionClose();

            return familyType;
        }

        /// <summary>
        ///     Return the light color filter of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <param name="color">The target color.</param>
        /// <returns name="Color">The light color filter.</returns>
        public static Revit.Elements.FamilyType SetLightColorFilter(Revit.Elements.FamilyType familyType,
            [DefaultArgument("Color.ByARGB(0, 255, 255, 255)")]
            Color color)
        {
            var build = string.Format("{0}.{1}", MethodInfo.GetCurrentMethod().DeclaringType.Name,
                MethodInfo.GetCurrentMethod().Name);
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var lightType = GetLightData(famSymbol);
            var doc = famSymbol.Document;
            var filter = new Autodesk.Revit.DB.Color(color.Red, color.Green, color.Blue);
            Services.TransactionEnsure(doc, build);
            lightType.ColorFilter = filter;
            Services.TransactionClose();

            return familyType;
        }

        /// <summary>
        ///     Return the light shape style of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <param name="style">Defined shape type of the light element.</param>
        /// <returns name="Style">Type of shape and defined dimensions.</returns>
        public static Revit.Elements.FamilyType SetLightShape(Revit.Elements.FamilyType familyType, [DefaultArgument("Util.Def(\"LightShapeStyle.Point\")")]
            object style)
        {
            var build = string.Format("{0}.{1}", MethodInfo.GetCurrentMethod().DeclaringType.Name,
                MethodInfo.GetCurrentMethod().Name);
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var doc = famSymbol.Document;
            var lightType = GetLightData(famSymbol);
            var shapeStyle = (Autodesk.Revit.DB.Lighting.LightShapeStyle)Services.ParseToEnum(
                typeof(Autodesk.Revit.DB.Lighting.LightShapeStyle), style);

            Services.TransactionClose();
            var edoc = doc.EditFamily(famSymbol.Family);
            Services.TransactionEnsure(edoc, "FamilyType.Edit");
            var family = Autodesk.Revit.DB.Lighting.LightFamily.GetLightFamily(edoc);
            family.SetLightShapeStyle(shapeStyle);
            Services.TransactionClose();
            edoc.LoadFamily(doc, new FamilyOption());
            Services.TransactionEnsure(doc, build);

            if (shapeStyle == Autodesk.Revit.DB.Lighting.LightShapeStyle.Point)
            {
                var point = new Autodesk.Revit.DB.Lighting.PointLightShape();
                lightType.SetLightShape(point);
            }
            else if (shapeStyle == Autodesk.Revit.DB.Lighting.LightShapeStyle.Line)
            {
                var line = new Autodesk.Revit.DB.Lighting.LineLightShape();
                lightType.SetLightShape(line);
            }
            else if (shapeStyle == Autodesk.Revit.DB.Lighting.LightShapeStyle.Rectangle)
            {
                var rectangle = new Autodesk.Revit.DB.Lighting.RectangleLightShape();
                lightType.SetLightShape(rectangle);
            }
            else
            {
                var circle = new Autodesk.Revit.DB.Lighting.CircleLightShape();
                lightType.SetLightShape(circle);
            }

            Services.TransactionClose();
            edoc.Close(false);
            return familyType;
        }

        /// <summary>
        ///     Return the light distribution of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <param name="style">Define style of distribution of the light element.</param>
        /// <returns name="Style">Type of distribution and defined dimensions.</returns>
        public static Revit.Elements.FamilyType SetLightDistribution(Revit.Elements.FamilyType familyType, 
            [DefaultArgument("Util.Def(\"LightDistributionStyle.Spherical\")")]
            object style)
        {
            var build = string.Format("{0}.{1}", MethodInfo.GetCurrentMethod().DeclaringType.Name,
                MethodInfo.GetCurrentMethod().Name);
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var doc = famSymbol.Document;
            var lightType = GetLightData(famSymbol);
            var distributionStyle =
                (Autodesk.Revit.DB.Lighting.LightDistributionStyle)Services.ParseToEnum(
                    typeof(Autodesk.Revit.DB.Lighting.LightDistributionStyle), style);

            Services.TransactionClose();
            var edoc = doc.EditFamily(famSymbol.Family);
            Services.TransactionEnsure(edoc, "FamilyType.Edit");
            var family = Autodesk.Revit.DB.Lighting.LightFamily.GetLightFamily(edoc);
            family.SetLightDistributionStyle(distributionStyle);
            Services.TransactionClose();
            edoc.LoadFamily(doc, new FamilyOption());
            Services.TransactionEnsure(doc, build);

            if (distributionStyle == Autodesk.Revit.DB.Lighting.LightDistributionStyle.Spherical)
            {
                var spherical = new Autodesk.Revit.DB.Lighting.SphericalLightDistribution();
                lightType.SetLightDistribution(spherical);
            }
            else if (distributionStyle == Autodesk.Revit.DB.Lighting.LightDistributionStyle.Hemispherical)
            {
                var hemisphere = new Autodesk.Revit.DB.Lighting.HemisphericalLightDistribution();
                lightType.SetLightDistribution(hemisphere);
            }
            else if (distributionStyle == Autodesk.Revit.DB.Lighting.LightDistributionStyle.Spot)
            {
                var spot = new Autodesk.Revit.DB.Lighting.SpotLightDistribution();
                lightType.SetLightDistribution(spot);
            }
            else
            {
                var currentTilt = lightType.GetLightDistribution() as Autodesk.Revit.DB.Lighting.PhotometricWebLightDistribution;
                var webFile = new Autodesk.Revit.DB.Lighting.PhotometricWebLightDistribution(currentTilt);
                lightType.SetLightDistribution(webFile);
            }

            Services.TransactionClose();
            edoc.Close(false);
            return familyType;
        }

        /// <summary>
        ///     Return the initial color of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <param name="style">Define style of the color of the light element.</param>
        /// <param name="color">Set white balance color of light source.</param>
        /// <param name="value">Input custom temperature value.</param>
        /// <returns name="Style">Defined custom color or preset temperatures.</returns>
        public static Revit.Elements.FamilyType SetLightColor(Revit.Elements.FamilyType familyType, 
            [DefaultArgument("Util.Dif(\"InitialColor.PresetColor\")")]
            object style, [DefaultArgument("Util.Def(\"ColorPreset.FluorescentWarm\")")]
            object color, double value = 3200)
        {
            var build = string.Format("{0}.{1}", MethodInfo.GetCurrentMethod().DeclaringType.Name,
                MethodInfo.GetCurrentMethod().Name);
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var doc = famSymbol.Document;
            var lightType = GetLightData(famSymbol);
            var initialColor = (Orchid.RevitProject.Elements.InitialColor)Services.ParseToEnum(typeof(Orchid.RevitProject.Elements.InitialColor), style);
            var systemColor =
                (Autodesk.Revit.DB.Lighting.ColorPreset)Services.ParseToEnum(
                    typeof(Autodesk.Revit.DB.Lighting.ColorPreset), color);
            Services.TransactionEnsure(doc, build);

            if (initialColor == Orchid.RevitProject.Elements.InitialColor.PresetColor)
            {
                var preset = new Autodesk.Revit.DB.Lighting.PresetInitialColor(systemColor);
                lightType.SetInitialColor(preset);
            }
            else
            {
                var custom = new Autodesk.Revit.DB.Lighting.CustomInitialColor(value);
                lightType.SetInitialColor(custom);
            }

            Services.TransactionClose();
            return familyType;
        }

        /// <summary>
        ///     Return the initial intensity of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <param name="style">Define style of the intensity of the light element.</param>
        /// <param name="valueA">A primary value of the light element.</param>
        /// <param name="valueB">An immediately known value of the light element.</param>
        /// <returns name="Style">Defined flux, luminous or illuminance intensity.</returns>
        public static Revit.Elements.FamilyType SetLightIntensity(Revit.Elements.FamilyType familyType, 
            [DefaultArgument("Util.Dif(\"InitialIntensity.Flux\")")]
            object style, double valueA = 1380, double valueB = 0)
        {
            var build = string.Format("{0}.{1}", MethodInfo.GetCurrentMethod().DeclaringType.Name,
                MethodInfo.GetCurrentMethod().Name);
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var doc = famSymbol.Document;
            var lightType = GetLightData(famSymbol);
            var initialIntensity = (InitialIntensity)Services.ParseToEnum(typeof(InitialIntensity), style);
            Services.TransactionEnsure(doc, build);

            if (initialIntensity == InitialIntensity.Flux)
            {
                var flux = new Autodesk.Revit.DB.Lighting.InitialFluxIntensity(valueA);
                lightType.SetInitialIntensity(flux);
            }
            else if (initialIntensity == InitialIntensity.Luminous)
            {
                var luminous = new Autodesk.Revit.DB.Lighting.InitialLuminousIntensity(valueA);
                lightType.SetInitialIntensity(luminous);
            }
            else if (initialIntensity == InitialIntensity.Illuminance)
            {
                valueB *= Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
                var illuminance = new Autodesk.Revit.DB.Lighting.InitialIlluminanceIntensity(valueB, valueA);
                lightType.SetInitialIntensity(illuminance);
            }
            else
            {
                var wattage = new Autodesk.Revit.DB.Lighting.InitialWattageIntensity(valueB, valueA);
                lightType.SetInitialIntensity(wattage);
            }

            Services.TransactionClose();
            return familyType;
        }

        /// <summary>
        ///     Return the loss factor of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <param name="style">Define style of the intensity of the light element.</param>
        /// <param name="value">Custom value of the entire light element.</param>
        /// <param name="temperature">Impact factor of the temperature change.</param>
        /// <param name="voltage">Impact factor of the voltage change.</param>
        /// <param name="ballast">Impact factor of the ballast change.</param>
        /// <param name="tilt">Impact factor of the tilt change.</param>
        /// <param name="surface">Impact factor of the surface change.</param>
        /// <param name="lumen">Impact factor of the lumen depreciation.</param>
        /// <param name="luminaire">Impact factor of the luminaire change.</param>
        /// <returns name="Style">Defined by value or multipliers.</returns>
        public static Revit.Elements.FamilyType SetLightLossFactor(Revit.Elements.FamilyType familyType, 
            [DefaultArgument("Util.Dif(\"LossFactor.Basic\")")]
            object style,
            double value = 1.75, double temperature = 1, double voltage = 1, double ballast = 1, double tilt = 1,
            double surface = 1, double lumen = 1, double luminaire = 1)
        {
            var build = string.Format("{0}.{1}", MethodInfo.GetCurrentMethod().DeclaringType.Name,
                MethodInfo.GetCurrentMethod().Name);
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var doc = famSymbol.Document;
            var lightType = GetLightData(famSymbol);
            var factorStyle = (LossFactor)Services.ParseToEnum(typeof(LossFactor), style);
            Services.TransactionEnsure(doc, build);

            if (factorStyle == LossFactor.Basic)
            {
                var basic = new Autodesk.Revit.DB.Lighting.BasicLossFactor(value);
                lightType.SetLossFactor(basic);
            }
            else
            {
                var advanced = new Autodesk.Revit.DB.Lighting.AdvancedLossFactor(ballast, lumen, tilt, luminaire, surface,
                    temperature, voltage);
                lightType.SetLossFactor(advanced);
            }

            Services.TransactionClose();
            return familyType;
        }

        /// <summary>
        ///     Return the initial preset color of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <param name="color">Set white balance color of light source.</param>
        /// <returns name="Style">Defined custom color or preset temperatures.</returns>
        public static Revit.Elements.FamilyType SetLightPresetColor(Revit.Elements.FamilyType familyType,
            [DefaultArgument("Util.Def(\"ColorPreset.FluorescentWarm\")")]
            object color)
        {
            var build = string.Format("{0}.{1}", MethodInfo.GetCurrentMethod().DeclaringType.Name,
                MethodInfo.GetCurrentMethod().Name);
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var doc = famSymbol.Document;
            var lightType = GetLightData(famSymbol);
            var systemColor =
                (Autodesk.Revit.DB.Lighting.ColorPreset)Services.ParseToEnum(
                    typeof(Autodesk.Revit.DB.Lighting.ColorPreset), color);
            Services.TransactionEnsure(doc, build);
            var preset = new Autodesk.Revit.DB.Lighting.PresetInitialColor(systemColor);
            lightType.SetInitialColor(preset);
            Services.TransactionClose();
            return familyType;
        }

        /// <summary>
        ///     Return the initial custom color of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <param name="value">Input custom temperature value.</param>
        /// <returns name="Style">Defined custom color or preset temperatures.</returns>
        public static Revit.Elements.FamilyType SetLightCustomColor(Revit.Elements.FamilyType familyType, double value = 3200)
        {
            var build = string.Format("{0}.{1}", MethodInfo.GetCurrentMethod().DeclaringType.Name,
                MethodInfo.GetCurrentMethod().Name);
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var doc = famSymbol.Document;
            var lightType = GetLightData(famSymbol);
            Services.TransactionEnsure(doc, build);
            var custom = new Autodesk.Revit.DB.Lighting.CustomInitialColor(value);
            lightType.SetInitialColor(custom);
            Services.TransactionClose();
            return familyType;
        }

        /// <summary>
        ///     Return the initial flux intensity of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <param name="value">Input a custom flux value.</param>
        /// <returns name="Style">Defined flux.</returns>
        public static Revit.Elements.FamilyType SetLightFluxIntensity(Revit.Elements.FamilyType familyType, double value = 1380)
        {
            var build = string.Format("{0}.{1}", MethodInfo.GetCurrentMethod().DeclaringType.Name,
                MethodInfo.GetCurrentMethod().Name);
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var doc = famSymbol.Document;
            var lightType = GetLightData(famSymbol);
            Services.TransactionEnsure(doc, build);
            var flux = new Autodesk.Revit.DB.Lighting.InitialFluxIntensity(value);
            lightType.SetInitialIntensity(flux);
            Services.TransactionClose();
            return familyType;
        }

        /// <summary>
        ///     Return the initial luminous intensity of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <param name="value">Input a custom luminous intensity value.</param>
        /// <returns name="Style">Defined luminous.</returns>
        public static Revit.Elements.FamilyType SetLightLuminousIntensity(Revit.Elements.FamilyType familyType, double value = 109.82)
        {
            var build = string.Format("{0}.{1}", MethodInfo.GetCurrentMethod().DeclaringType.Name,
                MethodInfo.GetCurrentMethod().Name);
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var doc = famSymbol.Document;
            var lightType = GetLightData(famSymbol);
            Services.TransactionEnsure(doc, build);
            var luminous = new Autodesk.Revit.DB.Lighting.InitialLuminousIntensity(value);
            lightType.SetInitialIntensity(luminous);
            Services.TransactionClose();
            return familyType;
        }

        /// <summary>
        ///     Return the initial illuminance intensity of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <param name="illuminance">Input a custom illuminance value.</param>
        /// <param name="distance">Input a custom distance value.</param>
        /// <returns name="Style">Defined illuminance.</returns>
        public static Revit.Elements.FamilyType SetLightIlluminanceIntensity(Revit.Elements.FamilyType familyType, double illuminance = 11.82, double distance = 3048)
        {
            var build = string.Format("{0}.{1}", MethodInfo.GetCurrentMethod().DeclaringType.Name,
                MethodInfo.GetCurrentMethod().Name);
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var doc = famSymbol.Document;
            var lightType = GetLightData(famSymbol);
            distance *= Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
            Services.TransactionEnsure(doc, build);
            var luminance = new Autodesk.Revit.DB.Lighting.InitialIlluminanceIntensity(distance, illuminance);
            lightType.SetInitialIntensity(luminance);
            Services.TransactionClose();
            return familyType;
        }

        /// <summary>
        ///     Return the initial wattage intensity of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <param name="wattage">Input a custom wattage value.</param>
        /// <param name="efficacy">Input a custom efficacy value.</param>
        /// <returns name="Style">Defined wattage.</returns>
        public static Revit.Elements.FamilyType SetLightWattageIntensity(Revit.Elements.FamilyType familyType, double wattage = 9.29, double efficacy = 148.54)
        {
            var build = string.Format("{0}.{1}", MethodInfo.GetCurrentMethod().DeclaringType.Name,
                MethodInfo.GetCurrentMethod().Name);
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var doc = famSymbol.Document;
            var lightType = GetLightData(famSymbol);
            Services.TransactionEnsure(doc, build);
            var wattageIntensity = new Autodesk.Revit.DB.Lighting.InitialWattageIntensity(efficacy, wattage);
            lightType.SetInitialIntensity(wattageIntensity);
            Services.TransactionClose();
            return familyType;
        }

        /// <summary>
        ///     Return the basic loss factor of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <param name="value">Custom value of the entire light element.</param>
        /// <returns name="Style">Defined by value or multipliers.</returns>
        public static Revit.Elements.FamilyType SetBasicLossFactor(Revit.Elements.FamilyType familyType, double value = 1.75)
        {
            var build = string.Format("{0}.{1}", MethodInfo.GetCurrentMethod().DeclaringType.Name,
                MethodInfo.GetCurrentMethod().Name);
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var doc = famSymbol.Document;
            var lightType = GetLightData(famSymbol);
            Services.TransactionEnsure(doc, build);
            var basic = new Autodesk.Revit.DB.Lighting.BasicLossFactor(value);
            lightType.SetLossFactor(basic);
            Services.TransactionClose();
            return familyType;
        }

        /// <summary>
        ///     Return the advanced loss factor of the light element.
        /// </summary>
        /// <param name="familyType">The family type.</param>
        /// <param name="temperature">Impact factor of the temperature change.</param>
        /// <param name="voltage">Impact factor of the voltage change.</param>
        /// <param name="ballast">Impact factor of the ballast change.</param>
        /// <param name="tilt">Impact factor of the tilt change.</param>
        /// <param name="surface">Impact factor of the surface change.</param>
        /// <param name="lumen">Impact factor of the lumen depreciation.</param>
        /// <param name="luminaire">Impact factor of the luminaire change.</param>
        /// <returns name="Style">Defined by value or multipliers.</returns>
        public static Revit.Elements.FamilyType SetAdvancedLossFactor(Revit.Elements.FamilyType familyType, double temperature = 1, double voltage = 1, double ballast = 1, double tilt = 1,
            double surface = 1, double lumen = 1, double luminaire = 1)
        {
            var build = string.Format("{0}.{1}", MethodInfo.GetCurrentMethod().DeclaringType.Name,
                MethodInfo.GetCurrentMethod().Name);
            var famSymbol = ((Revit.Elements.Element)familyType).InternalElement as FamilySymbol;
            var doc = famSymbol.Document;
            var lightType = GetLightData(famSymbol);
            Services.TransactionEnsure(doc, build);
            var advanced = new Autodesk.Revit.DB.Lighting.AdvancedLossFactor(ballast, lumen, tilt, luminaire, surface,
                temperature, voltage);
            lightType.SetLossFactor(advanced);
            Services.TransactionClose();
            return familyType;
        }
    }
}
