using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Visual;
using Dynamo.Graph.Nodes;
using DynamoServices;
using DSCore;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitMaterial.Visual;
using Orchid.RevitProject.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Document = Autodesk.Revit.DB.Document;
using Asset = Orchid.RevitMaterial.Visual.Asset;
using Texture = Orchid.RevitMaterial.Visual.Texture;
using Color = DSCore.Color;
using Generic = Autodesk.Revit.DB.Visual.Generic;
using SchemaCommon = Autodesk.Revit.DB.Visual.SchemaCommon;

namespace Orchid.RevitMaterial
{
    public class Appearance
    {
        // Constructor

        private Appearance() { }

        // Methods (Query)

        /// <summary>
        /// Access the appearances in a specified document.
        /// </summary>
        /// 
        /// <search>
        /// orchidByMaterialAppearanceInDocument
        /// </search>
        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> InDocument()
        {
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            ElementClassFilter filter = new ElementClassFilter(typeof(AppearanceAssetElement));

            IEnumerable<Revit.Elements.Element> collector = new FilteredElementCollector(doc)
                .WherePasses(filter)
                .Select(x => Orchid.Internals.Convert.ToDynamoType(x));

            return collector.ToList();
        }


        // Methods (Create)

        /// <summary>
        /// Creates a new Appearance in the specified document by looking for it or duplicating it.
        /// </summary>
        /// <param name="appearance">The appearance that is to be duplicated as a part of the process.</param>
        /// <param name="name">Name for the new appearance.</param>
        /// 
        /// <search>
        /// orchidByMaterialAppearanceDuplicate
        /// </search>
        [NodeCategory("Create")]
        public static Revit.Elements.Element Duplicate(
            object appearance,
            [DefaultArgument("null")]string name)
        {
            AppearanceAssetElement dataAppearance = MaterialServices.AppearanceCheck(appearance);
            name = name ?? dataAppearance.Name;

            return MaterialServices.Duplicate(dataAppearance, name);
        }

        [NodeCategory("Create")]
        public static object Create(
            string name,
            Asset asset)
        {
            string transactionName = String.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            AppearanceAssetElement dataAppearance = MaterialServices.AppearanceCheck(name);

            Services.TransactionEnsure(doc, transactionName);
            if (dataAppearance == null)
            {
                dataAppearance = AppearanceAssetElement.Create(doc, name, asset.WrappedType);
            }
            else
            {
                dataAppearance.SetRenderingAsset(asset.WrappedType);
            }
            Services.TransactionClose();

            return Orchid.Internals.Convert.ToDynamoType(dataAppearance);
        }

        [NodeCategory("Create")]
        public static object Create(
            string name,
            string schema)
        {
            string transactionName = String.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            Asset asset = Asset.BySchema(schema, true) as Asset;
            AppearanceAssetElement dataAppearance = MaterialServices.AppearanceCheck(name);

            Services.TransactionEnsure(doc, transactionName);
            if (dataAppearance == null)
            {
                dataAppearance = AppearanceAssetElement.Create(doc, name, asset.WrappedType);
            }
            else
            {
                dataAppearance.SetRenderingAsset(asset.WrappedType);
            }
            Services.TransactionClose();

            return Orchid.Internals.Convert.ToDynamoType(dataAppearance);
        }


        // Methods (Modifier)

        /// <summary>
        /// Modifies an appearance by setting an asset to it.
        /// </summary>
        /// <param name="appearance">The appearance that will be changed.</param>
        /// <param name="asset">The asset that will be assigned to the appearance.</param>
        /// 
        /// <search>
        /// orchidByMaterialAppearanceSetAsset
        /// </search>
        public static Revit.Elements.Element SetAsset(
            object appearance,
            Asset asset)
        {
            string transactionName = String.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            ElementId dataId = MaterialServices.AppearanceIdCheck(appearance);
            AppearanceAssetElement dataAppearance = doc.GetElement(dataId) as AppearanceAssetElement;

            Services.TransactionEnsure(doc, transactionName);
            dataAppearance.SetRenderingAsset(asset.WrappedType);
            Services.TransactionClose();

            return Orchid.Internals.Convert.ToDynamoType(dataId);
        }

        /// <summary>
        /// Changes the metadata of an appearance.
        /// </summary>
        /// <param name="appearance">The appearance that will have its information modified.</param>
        /// <param name="description">Lets you insert a text for a description.</param>
        /// <param name="keyword">Lets you insert a text for a keyword.</param>
        /// 
        /// <search>
        /// orchidByMaterialAppearanceSetInformation
        /// </search>
        public static Revit.Elements.Element SetInformation(
            object appearance,
            [DefaultArgument("null")] string description,
            [DefaultArgument("null")] string keyword)
        {
            string transactionName = String.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            ElementId dataId = MaterialServices.AppearanceIdCheck(appearance);
            AppearanceAssetElement dataAppearance = doc.GetElement(dataId) as AppearanceAssetElement;

            Services.TransactionEnsure(doc, transactionName);
            int variable = 0;
            using (AppearanceAssetEditScope editScope = new AppearanceAssetEditScope(doc))
            {
                Autodesk.Revit.DB.Visual.Asset editAssetModifier = editScope.Start(dataAppearance.Id);

                if (description != null)
                {
                    AssetPropertyString prop = editAssetModifier.FindByName(SchemaCommon.Description) as AssetPropertyString;
                    if (prop.IsValidValue(description))
                    {
                        prop.Value = description;
                    }
                    else
                    {
                        variable += 1;
                    }
                }

                if (keyword != null)
                {
                    AssetPropertyString prop = editAssetModifier.FindByName(SchemaCommon.Keyword) as AssetPropertyString;
                    if (prop.IsValidValue(keyword))
                    {
                        prop.Value = keyword;
                    }
                    else
                    {
                        variable += 1;
                    }
                }

                editScope.Commit(true);
            }
            Services.TransactionClose();

            if (variable != 0)
            {
                throw new Exception(OrchidBase.SchemaNotSupported);
            }

            return Orchid.Internals.Convert.ToDynamoType(dataAppearance);
        }

        /// <summary>
        /// Changes the generic properties of an appearance.
        /// </summary>
        /// <param name="appearance">The appearance that will have its generic part modified.</param>
        /// <param name="color">The base color of the appearance.</param>
        /// <param name="texture">The texture used to modify the color.</param>
        /// <param name="imageFade">The specified value of how opaque the Texture should be.</param>
        /// <param name="glossiness">The texture used to modify how glossy is the surface reflection.</param>
        /// <param name="highlights">The value that indicates if the material will have its reflective highlights.</param>
        /// 
        /// <search>
        /// orchidByMaterialAppearanceSetGeneric
        /// </search>
        public static Revit.Elements.Element SetGeneric(
            object appearance,
            Color color,
            Texture texture,
            double imageFade,
            Texture glossiness,
            bool highlights)
        {
            string transactionName = String.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            ElementId dataId = MaterialServices.AppearanceIdCheck(appearance);
            AppearanceAssetElement dataAppearance = doc.GetElement(dataId) as AppearanceAssetElement;

            double gloss = (double)glossiness.Args[0];
            if (!Services.IsWithin(imageFade, 0, 100) || !Services.IsWithin(gloss, 0, 100))
            {
                throw new Exception(OrchidBase.SchemaNotSupported);
            }

            Services.TransactionEnsure(doc, transactionName);
            using (AppearanceAssetEditScope editScope = new AppearanceAssetEditScope(doc))
            {
                Autodesk.Revit.DB.Visual.Asset editAssetGeneric = editScope.Start(dataAppearance.Id);

                AssetProperty diff = editAssetGeneric.FindByName(Generic.GenericDiffuse);
                Texture.Handler(texture, diff);
                AssetPropertyDoubleArray4d diffColor = diff as AssetPropertyDoubleArray4d;
                diffColor.SetValueAsColor(MaterialServices.ColorCheck(color));

                AssetPropertyDouble diffImFade = editAssetGeneric.FindByName(Generic.GenericDiffuseImageFade) as AssetPropertyDouble;
                diffImFade.Value = imageFade / 100;

                AssetProperty gl = editAssetGeneric.FindByName(Generic.GenericGlossiness);
                Texture.Handler(glossiness, gl);

                AssetPropertyBoolean isMetal = editAssetGeneric.FindByName(Generic.GenericIsMetal) as AssetPropertyBoolean;
                isMetal.Value = highlights;

                editScope.Commit(true);
            }
            Services.TransactionClose();

            return Orchid.Internals.Convert.ToDynamoType(dataAppearance);
        }

        /// <summary>
        /// Changes the reflectivity level of an appearance.
        /// </summary>
        /// <param name="appearance">The appearance that will have its reflectivity changed.</param>
        /// <param name="direct">The percentage value of how reflective the material is, while the observation point is looking straight or parallel to the normal (perpendicular) at the point of observation.</param>
        /// <param name="oblique">The percentage value of how reflective the material is, while the observation point is angled to the point of observation. Varies up to 90 degrees.</param>
        /// 
        /// <search>
        /// orchidByMaterialAppearanceSetReflectivity
        /// </search>
        public static Revit.Elements.Element SetReflectivity(
            object appearance,
            double direct,
            double oblique)
        {
            string transactionName = String.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            ElementId dataId = MaterialServices.AppearanceIdCheck(appearance);
            AppearanceAssetElement dataAppearance = doc.GetElement(dataId) as AppearanceAssetElement;

            if (!Services.IsWithin(direct, 0, 100) || !Services.IsWithin(oblique, 0, 100))
            {
                throw new Exception(OrchidBase.SchemaNotSupported);
            }

            Services.TransactionEnsure(doc, transactionName);
            using (AppearanceAssetEditScope editScope = new AppearanceAssetEditScope(doc))
            {
                Autodesk.Revit.DB.Visual.Asset editAssetGeneric = editScope.Start(dataAppearance.Id);

                AssetPropertyDouble reflDirect = editAssetGeneric.FindByName(Generic.GenericReflectivityAt0deg) as AssetPropertyDouble;
                reflDirect.Value = direct / 100;
                AssetPropertyDouble reflOblique = editAssetGeneric.FindByName(Generic.GenericReflectivityAt90deg) as AssetPropertyDouble;
                reflOblique.Value = oblique / 100;

                editScope.Commit(true);
            }
            Services.TransactionClose();

            return Orchid.Internals.Convert.ToDynamoType(dataAppearance);
        }

        /// <summary>
        /// Changes the transparency parameters of an appearance.
        /// </summary>
        /// <param name="appearance">The appearance that will have its transparency changed.</param>
        /// <param name="amount">The amount indicates how transparent the surface should be.</param>
        /// <param name="texture">The texture used to modify the object's transparency.</param>
        /// <param name="imageFade">Specifies how transparent or how glossy a texture appears over an object surface.</param>
        /// <param name="translucency">The texture used to modify the translucency.</param>
        /// <param name="refraction">If the material is transparent, this value modifies the transparent appearance.</param>
        /// 
        /// <search>
        /// orchidByMaterialAppearanceSetTransparency
        /// </search>
        public static Revit.Elements.Element SetTransparency(
            object appearance,
            double amount,
            Texture texture,
            double imageFade,
            Texture translucency,
            double refraction)
        {
            string transactionName = String.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            ElementId dataId = MaterialServices.AppearanceIdCheck(appearance);
            AppearanceAssetElement dataAppearance = doc.GetElement(dataId) as AppearanceAssetElement;

            double trans = (double)translucency.Args[0];
            if (!Services.IsWithin(amount, 0, 100) || !Services.IsWithin(imageFade, 0, 100) || !Services.IsWithin(trans, 0, 100) || !Services.IsWithin(refraction, 0.01, 5))
            {
                throw new Exception(OrchidBase.SchemaNotSupported);
            }

            Services.TransactionEnsure(doc, transactionName);
            using (AppearanceAssetEditScope editScope = new AppearanceAssetEditScope(doc))
            {
                Autodesk.Revit.DB.Visual.Asset editAssetTransp = editScope.Start(dataAppearance.Id);

                AssetProperty transparency = editAssetTransp.FindByName(Generic.GenericTransparency);
                Texture.Handler(texture, transparency);
                AssetPropertyDouble transpValue = transparency as AssetPropertyDouble;
                transpValue.Value = amount / 100;

                AssetPropertyDouble transpImFade = editAssetTransp.FindByName(Generic.GenericTransparencyImageFade) as AssetPropertyDouble;
                transpImFade.Value = imageFade / 100;

                AssetProperty transluc = editAssetTransp.FindByName(Generic.GenericRefractionTranslucencyWeight);
                Texture.Handler(translucency, transluc);

                AssetPropertyDouble refractIndex = editAssetTransp.FindByName(Generic.GenericRefractionIndex) as AssetPropertyDouble;
                refractIndex.Value = refraction;

                editScope.Commit(true);
            }
            Services.TransactionClose();

            return Orchid.Internals.Convert.ToDynamoType(dataAppearance);
        }

        /// <summary>
        /// Changes the texture for Cutouts of an appearance.
        /// </summary>
        /// <param name="appearance">The appearance that will have its Cutouts changed.</param>
        /// <param name="texture">The texture used to create materials with holes.</param>
        /// 
        /// <search>
        /// orchidByMaterialAppearanceSetCutouts
        /// </search>
        public static Revit.Elements.Element SetCutouts(
            object appearance,
            Texture texture)
        {
            string transactionName = String.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            ElementId dataId = MaterialServices.AppearanceIdCheck(appearance);
            AppearanceAssetElement dataAppearance = doc.GetElement(dataId) as AppearanceAssetElement;

            Services.TransactionEnsure(doc, transactionName);
            using (AppearanceAssetEditScope editScope = new AppearanceAssetEditScope(doc))
            {
                Autodesk.Revit.DB.Visual.Asset editAssetCutouts = editScope.Start(dataAppearance.Id);

                AssetProperty cutOps = editAssetCutouts.FindByName(Generic.GenericCutoutOpacity);
                Texture.Handler(texture, cutOps);

                editScope.Commit(true);
            }
            Services.TransactionClose();

            return Orchid.Internals.Convert.ToDynamoType(dataAppearance);
        }

        /// <summary>
        /// Changes the glowing features of an appearance.
        /// </summary>
        /// <param name="appearance">The appearance that will have its Self-Illumination changed.</param>
        /// <param name="texture">The texture used to create luminous effects in the object.</param>
        /// <param name="luminance">The value that makes the object glow as it was an emissive source of light.</param>
        /// <param name="colorTemperature">The value that changes the color of the Self-Illumination.</param>
        /// 
        /// <search>
        /// orchidByMaterialAppearanceSetSelfIllumination
        /// </search>
        public static Revit.Elements.Element SetSelfIllumination(
            object appearance,
            Texture texture,
            double luminance,
            double colorTemperature)
        {
            string transactionName = String.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            ElementId dataId = MaterialServices.AppearanceIdCheck(appearance);
            AppearanceAssetElement dataAppearance = doc.GetElement(dataId) as AppearanceAssetElement;

            Services.TransactionEnsure(doc, transactionName);
            using (AppearanceAssetEditScope editScope = new AppearanceAssetEditScope(doc))
            {
                Autodesk.Revit.DB.Visual.Asset editAssetIllum = editScope.Start(dataAppearance.Id);

                AssetProperty map = editAssetIllum.FindByName(Generic.GenericSelfIllumFilterMap);
                Texture.Handler(texture, map);

                AssetPropertyDouble lum = editAssetIllum.FindByName(Generic.GenericSelfIllumLuminance) as AssetPropertyDouble;
                lum.Value = luminance;

                AssetPropertyDouble temp = editAssetIllum.FindByName(Generic.GenericSelfIllumColorTemperature) as AssetPropertyDouble;
                temp.Value = colorTemperature;

                editScope.Commit(true);
            }
            Services.TransactionClose();

            return Orchid.Internals.Convert.ToDynamoType(dataAppearance);
        }

        /// <summary>
        /// Changes the bump texture and amount of an appearance.
        /// </summary>
        /// <param name="appearance">The appearance that will have its Bump effect changed.</param>
        /// <param name="texture">The texture used to create the Bump effect of the material.</param>
        /// <param name="amount">Controls how strong is the Bump effect.</param>
        /// 
        /// <search>
        /// orchidByMaterialAppearanceSetBump
        /// </search>
        public static Revit.Elements.Element SetBump(
            object appearance,
            Texture texture,
            Texture amount)
        {
            string transactionName = String.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            ElementId dataId = MaterialServices.AppearanceIdCheck(appearance);
            AppearanceAssetElement dataAppearance = doc.GetElement(dataId) as AppearanceAssetElement;

            double amo = (double)amount.Args[0];
            if (!Services.IsWithin(amo, -1000, 1000))
            {
                throw new Exception(OrchidBase.SchemaNotSupported);
            }

            Services.TransactionEnsure(doc, transactionName);
            using (AppearanceAssetEditScope editScope = new AppearanceAssetEditScope(doc))
            {
                Autodesk.Revit.DB.Visual.Asset editAssetBump = editScope.Start(dataAppearance.Id);

                AssetProperty map = editAssetBump.FindByName(Generic.GenericBumpMap);
                Texture.Handler(texture, map);

                AssetProperty bmAmount = editAssetBump.FindByName(Generic.GenericBumpAmount);
                Texture.Handler(amount, bmAmount);

                editScope.Commit(true);
            }
            Services.TransactionClose();

            return Orchid.Internals.Convert.ToDynamoType(dataAppearance);
        }

        /// <summary>
        /// Changes the color that tints an appearance.
        /// </summary>
        /// <param name="appearance">The appearance that will have its Tint changed.</param>
        /// <param name="color">The color used to manipulate the base color of the object.</param>
        /// 
        /// <search>
        /// orchidByMaterialAppearanceSetTint
        /// </search>
        public static Revit.Elements.Element SetTint(
            object appearance,
            Color color)
        {
            string transactionName = String.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            ElementId dataId = MaterialServices.AppearanceIdCheck(appearance);
            AppearanceAssetElement dataAppearance = doc.GetElement(dataId) as AppearanceAssetElement;

            Services.TransactionEnsure(doc, transactionName);
            using (AppearanceAssetEditScope editScope = new AppearanceAssetEditScope(doc))
            {
                Autodesk.Revit.DB.Visual.Asset editAssetTint = editScope.Start(dataAppearance.Id);

                AssetPropertyBoolean tintT = editAssetTint.FindByName("common_Tint_toggle") as AssetPropertyBoolean;
                tintT.Value = true;

                AssetPropertyDoubleArray4d tintC = editAssetTint.FindByName("common_Tint_color") as AssetPropertyDoubleArray4d;
                tintC.SetValueAsColor(MaterialServices.ColorCheck(color));

                editScope.Commit(true);
            }
            Services.TransactionClose();

            return Orchid.Internals.Convert.ToDynamoType(dataAppearance);
        }


        // Methods (Getter)

        /// <summary>
        /// Access an appearance in a specified document by its name.
        /// </summary>
        /// 
        /// <search>
        /// orchidByMaterialAppearanceByName
        /// </search>
        [NodeCategory("Query")]
        public static Revit.Elements.Element ByName(
            string name)
        {
            ElementId dataId = MaterialServices.AppearanceIdCheck(name);
            return Orchid.Internals.Convert.ToDynamoType(dataId);
        }

        /// <summary>
        /// Access the Asset information of an Appearance.
        /// </summary>
        /// 
        /// <search>
        /// orchidByMaterialAppearanceGetAsset
        /// </search>
        [NodeCategory("Query")]
        public static Asset GetAsset(
            object appearance)
        {
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            ElementId dataId = MaterialServices.AppearanceIdCheck(appearance);
            AppearanceAssetElement dataAppearance = doc.GetElement(dataId) as AppearanceAssetElement;

            return new Asset(dataAppearance.GetRenderingAsset());
        }

        /// <summary>
        /// Access the appearance metadata in a specified document.
        /// </summary>
        /// 
        /// <search>
        /// orchidByMaterialAppearanceGetInformation
        /// </search>
        [NodeCategory("Query"), MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, Object> GetInformation(
            object appearance)
        {
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            ElementId dataId = MaterialServices.AppearanceIdCheck(appearance);
            AppearanceAssetElement dataAppearance = doc.GetElement(dataId) as AppearanceAssetElement;

            Autodesk.Revit.DB.Visual.Asset assetApp = dataAppearance.GetRenderingAsset();
            AssetPropertyString description = assetApp.FindByName(SchemaCommon.Description) as AssetPropertyString;
            String valueDescription = description == null ? null : description.Value;
            AssetPropertyString keyword = assetApp.FindByName(SchemaCommon.Keyword) as AssetPropertyString;
            String valueKeyword = keyword == null ? null : keyword.Value;

            return new Dictionary<string, Object>
            {
                { "d0", valueDescription },
                { "d1", valueKeyword }
            };
        }
    }
}
