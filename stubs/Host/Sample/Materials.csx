// Materials and appearance assets: each line is a node wired the way a Dynamo graph wires it, each Watch a Watch node.
using Orchid.RevitMaterial;
using Orchid.RevitMaterial.Visual;
using ElementMaterial = Orchid.RevitProject.Elements.Material;

// A node that fails shows its message as Dynamo's node warning.
object Warn(Func<object> node) { try { return node(); } catch (Exception e) { return $"Warning: {(e.InnerException ?? e).Message}"; } }

// 1. Materials
Watch(Material.InDocument());
var brick = Watch(Material.Create("Brick"));
Watch(Material.Create("Brick"));
Watch(Material.SetClass("Brick", "Masonry"));
Watch(Material.SetCategory(brick, "Masonry"));
Watch(new object[] { Material.GetClass("Brick"), Material.GetCategory("Brick") });
Watch(Material.Duplicate("Concrete", null));
Watch(Material.Duplicate("Concrete", "Precast"));
Watch(Material.SetAppearance("Brick", "Concrete Appearance"));
Watch(Material.SetPhysical("Brick", "Structural", "Steel"));
Watch(Material.SetThermal("Brick", "Thermal", "Steel"));
Watch(Material.Properties("Brick"));
Watch(Material.Properties("Steel"));
Watch(Material.Appearance("Concrete"));
Watch(Material.Physical("Concrete"));
Watch(Material.Thermal("Concrete"));
Watch(Material.Thermal("Steel"));
Watch(Material.PropertyParameter("Concrete"));
Watch(Material.Parameter("Concrete"));
Watch(Material.Density("Concrete"));
Watch(Material.Density("Steel"));
Watch(Warn(() => Material.Duplicate("Marble", "Marble copy")));
Watch(Material.Purge(null));
Watch(Material.InDocument(null));

// 2. Material quantities of elements
var walls = new List<Revit.Elements.Element> { Revit.Elements.ElementSelector.ByElementId(401), Revit.Elements.ElementSelector.ByElementId(402) };
Watch(ElementMaterial.Quantity(walls));
Watch(ElementMaterial.SumByElement(walls));
var concreteAndPaint = new List<Revit.Elements.Element> { Revit.Elements.ElementSelector.ByElementId(901), Revit.Elements.ElementSelector.ByElementId(903) };
Watch(ElementMaterial.Sum(concreteAndPaint));
Watch(ElementMaterial.Density(concreteAndPaint));
Watch(ElementMaterial.Quantity(new List<Revit.Elements.Element> { Revit.Elements.ElementSelector.ByElementId(311) }));

// 3. Appearance assets
Watch(Appearance.InDocument());
Watch(Asset.ByCategory("Default Generic"));
Watch(Warn(() => Asset.ByCategory("Marble")));
Watch(Asset.BySchema("GenericSchema", false));
var red = DSCore.Color.ByARGB(255, 200, 30, 30);
Watch(Appearance.Create("Brick Appearance", "GenericSchema"));
Watch(Appearance.Create("Glass copy", Asset.ByCategory("Glass")));
Watch(Appearance.Duplicate("Concrete Appearance", null));
Watch(Appearance.SetInformation("Brick Appearance", "common brick", "brick, masonry"));
Watch(Appearance.GetInformation("Brick Appearance"));
var image = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "brick.png");
Watch(Appearance.SetGeneric("Brick Appearance", red, Texture.Image(image), 80, Texture.Slider(30), false));
Watch(Warn(() => Appearance.SetGeneric("Brick Appearance", red, Texture.Image(image), 180, Texture.Slider(30), false)));
Watch(Appearance.SetReflectivity("Brick Appearance", 20, 60));
Watch(Appearance.SetTransparency("Brick Appearance", 10, Texture.Checker(), 50, Texture.Slider(5), 1.5));
Watch(Appearance.SetCutouts("Brick Appearance", Texture.Tiles()));
Watch(Appearance.SetSelfIllumination("Brick Appearance", Texture.Color(red), 100, 3000));
Watch(Appearance.SetBump("Brick Appearance", Texture.Noise(), Texture.Slider(40)));
Watch(Appearance.SetTint("Brick Appearance", red));
Watch(Appearance.SetCutouts("Brick Appearance", Texture.Remove()));
var brickAsset = Appearance.GetAsset("Brick Appearance").WrappedType;
Watch(new[] { "generic_diffuse", "generic_diffuse_image_fade", "generic_glossiness", "generic_reflectivity_at_90deg", "generic_transparency", "generic_bump_amount", "common_Tint_color", "generic_cutout_opacity" }
    .Select(name => (object)brickAsset.FindByName(name)).Select(p => p switch
    {
        Autodesk.Revit.DB.Visual.AssetPropertyDoubleArray4d c => $"{c.Name} = {c.GetValueAsColor()}" + (c.GetSingleConnectedAsset() is { } t ? $" + {t.Name}" : ""),
        Autodesk.Revit.DB.Visual.AssetPropertyDouble d => $"{d.Name} = {d.Value}" + (d.GetSingleConnectedAsset() is { } t ? $" + {t.Name}" : ""),
        _ => "?"
    }));
Watch((brickAsset.FindByName("generic_diffuse").GetSingleConnectedAsset().FindByName("unifiedbitmap_Bitmap") as Autodesk.Revit.DB.Visual.AssetPropertyString).Value);
Watch(Appearance.SetAsset("Brick Appearance", Asset.ByCategory("Concrete")));
Watch(Appearance.GetInformation("Brick Appearance"));
Watch(Appearance.ByName("Generic"));

// 4. Older appearance asset nodes
Watch(AppearanceAsset.All());
var stone = Watch(AppearanceAsset.Create("Stone", "GenericSchema"));
Watch(AppearanceAsset.Create("Stone", "GenericSchema"));
Watch(AppearanceAsset.Duplicate(stone, "Stone Dark"));
Watch(AppearanceAsset.Duplicate(stone, "Stone Dark"));
Watch(AppearanceAsset.SetInformation(stone, "granite", "stone, paving"));
Watch(AppearanceAsset.GetInformation("Stone (appearance)"));
Watch(AppearanceAsset.SetGeneric(stone, DSCore.Color.ByARGB(255, 90, 90, 100)));
Watch(AppearanceAsset.SetBump(stone, System.IO.Path.Combine(System.IO.Path.GetTempPath(), "stone-bump.png")));
var stoneBump = ((Autodesk.Revit.DB.AppearanceAssetElement)((Revit.Elements.Element)stone).InternalElement).GetRenderingAsset().FindByName("generic_bump_map").GetSingleConnectedAsset();
Watch((stoneBump.FindByName("unifiedbitmap_Bitmap") as Autodesk.Revit.DB.Visual.AssetPropertyString).Value);
Watch(AppearanceAsset.All());

// 3. Appearance assets (purge)
Watch(Material.SetAppearance("Concrete", "Brick Appearance"));
Watch(Asset.Purge(null));
Watch(Appearance.InDocument());
