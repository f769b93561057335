/*
 * Exercises the material nodes on the sample model opened from Materials.json. The tests cover
 * creating, classing, duplicating and purging materials, reading densities and element material
 * quantities in the document's display units, and building and editing appearance assets through
 * both the current and the older asset nodes. Each test drives the nodes by material name or
 * element id. It then checks the outcome either through the nodes' own getters or, for appearance
 * assets, by reading the underlying Revit rendering asset properties directly. Steps inside a test
 * build on one another, so later assertions depend on earlier calls having changed the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Orchid.RevitMaterial;
using Orchid.RevitMaterial.Visual;
using Xunit;
using DSElement = Revit.Elements.Element;
using ElementMaterial = Orchid.RevitProject.Elements.Material;
using Visual = Autodesk.Revit.DB.Visual;

namespace Orchid.Tests
{
    public class MaterialsTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so Start.Open runs before each test method.
        /// </summary>
        public MaterialsTests() => Start.Open("Materials.json");

        private static DSElement Pick(long id) => Revit.Elements.ElementSelector.ByElementId(id);

        /// <summary>
        /// Unwraps the Revit rendering asset behind a named appearance so tests can inspect raw
        /// properties with FindByName.
        /// </summary>
        private static Visual.Asset RenderingAsset(string appearance) => Appearance.GetAsset(appearance).WrappedType;

        [Fact]
        public void MaterialsAreMadeSetReadAndPurged()
        {
            var brick = (DSElement)Material.Create("Brick");
            // Creating a name that already exists gives back the existing material, so the second
            // call yields the same id instead of a second element.
            Assert.Equal(brick.Id, ((DSElement)Material.Create("Brick")).Id);
            Material.SetClass("Brick", "Masonry");
            Assert.Equal("Masonry", Material.GetClass(brick));
            // With a null new name the copy takes the source name followed by " (1)".
            Assert.Equal("Concrete (1)", Material.Duplicate("Concrete", null).Name);
            Material.SetAppearance("Brick", "Concrete Appearance");
            Material.SetPhysical("Brick", "Structural", "Steel");
            var properties = Material.Properties("Brick");
            // The values come back in a fixed order. After the two setters, the first two entries
            // name the assigned assets and the third stays null because nothing was set there.
            Assert.Equal(new object[] { "Concrete Appearance", "Steel", null }, properties.Values.Select(x => (x as DSElement)?.Name));

            var density = Material.Density("Concrete");
            // Each density key holds a list whose first item is the value in metric display units
            // (kg/m³), here 2400 and 2300.
            Assert.Equal(2400, (double)((List<object>)density["d0"])[0], 6);
            Assert.Equal(2300, (double)((List<object>)density["d1"])[0], 6);
            // In an imperial document the density is in lb/ft³.
            var document = Pick(901).InternalElement.Document;
            document.DisplayUnitSystem = Autodesk.Revit.DB.DisplayUnit.IMPERIAL;
            // Worked value: 2400 × 0.3048³ ≈ 67.960 kg per cubic foot, and 67.960 / 0.45359237 ≈
            // 149.83 lb/ft³.
            Assert.Equal(2400 * 0.3048 * 0.3048 * 0.3048 / 0.45359237, (double)((List<object>)Material.Density("Concrete")["d0"])[0], 6);
            // The element-based density node follows the same display unit system as the
            // material-name node.
            Assert.Equal(2400 * 0.3048 * 0.3048 * 0.3048 / 0.45359237, (double)((List<object>)ElementMaterial.Density(new List<DSElement> { Pick(901) })["d0"])[0], 6);
            // Puts the document back to metric after the imperial checks.
            document.DisplayUnitSystem = Autodesk.Revit.DB.DisplayUnit.METRIC;

            // A material that is not there: the duplicate loop ends with the error instead of trying names forever.
            Assert.ThrowsAny<Exception>(() => Material.Duplicate("Marble", "Marble copy"));

            // A null argument makes the purge work on the whole document. Four unused materials
            // go, and only the two checked on the next line remain.
            Assert.Equal("4 material(s) is deleted!", Material.Purge(null));
            Assert.Equal(new[] { "Concrete", "Paint - White" }, Material.InDocument().Select(x => x.Name));
        }

        [Fact]
        public void ElementMaterialQuantitiesInDisplayUnits()
        {
            var walls = new List<DSElement> { Pick(401), Pick(402) };
            // The result is keyed d0 for materials and d1 for quantities, each holding one list
            // per input wall.
            var quantity = ElementMaterial.Quantity(walls);
            Assert.Equal(new[] { "Paint - White", "Concrete" }, ((List<object>)((List<object>)quantity["d0"])[0]).Cast<DSElement>().Select(x => x.Name));
            // Quantities are rounded to six places because display-unit conversion from internal
            // feet leaves floating-point noise.
            Assert.Equal(new[] { 10.0, 20.0 }, ((List<double>)((List<object>)quantity["d1"])[0]).Select(x => Math.Round(x, 6)));
            Assert.Equal(new[] { 10.0, 30.0 }, ((IEnumerable<double>)ElementMaterial.SumByElement(walls)["d1"]).Select(x => Math.Round(x, 6)));

            var sum = ElementMaterial.Sum(new List<DSElement> { Pick(901) });
            Assert.Equal(2, ((List<object>)((List<object>)sum["d0"])[0]).Count);
            Assert.Equal(30.0, (double)((List<object>)sum["d1"])[0], 6);
            Assert.Equal(6.0, (double)((List<object>)sum["d2"])[0], 6);
        }

        [Fact]
        public void AppearanceAssetsAreMadeFromTheLibraryAndEdited()
        {
            // A library asset found by its category name reports itself as "Asset : <name>".
            // Unknown names below raise a plain Exception with a fixed message.
            Assert.Equal("Asset : Default Generic", Asset.ByCategory("Default Generic").ToString());
            Assert.Equal("The type was not found.", Assert.Throws<Exception>(() => Asset.ByCategory("Marble")).Message);
            Assert.Equal("The type was not found.", Assert.Throws<Exception>(() => Asset.BySchema("GlazingSchema", true)).Message);

            Appearance.Create("Brick Appearance", "GenericSchema");
            Appearance.SetInformation("Brick Appearance", "common brick", "masonry");
            Assert.Equal(new object[] { "common brick", "masonry" }, Appearance.GetInformation("Brick Appearance").Values);

            var red = DSCore.Color.ByARGB(255, 200, 30, 30);
            Appearance.SetGeneric("Brick Appearance", red, Texture.Image("/tmp/brick.png"), 80, Texture.Slider(30), false);
            // The same call with 180 in place of 80 is rejected, so that argument has an upper
            // bound checked by the node.
            Assert.Throws<Exception>(() => Appearance.SetGeneric("Brick Appearance", red, Texture.Image("/tmp/brick.png"), 180, Texture.Slider(30), false));
            Appearance.SetTransparency("Brick Appearance", 10, Texture.Checker(), 50, Texture.Slider(5), 1.5);
            var asset = RenderingAsset("Brick Appearance");
            var diffuse = (Visual.AssetPropertyDoubleArray4d)asset.FindByName("generic_diffuse");
            Assert.Equal("200, 30, 30", diffuse.GetValueAsColor().ToString());
            // The bitmap path sits on the asset connected to the diffuse property, not on the
            // appearance asset itself.
            Assert.Equal("/tmp/brick.png", ((Visual.AssetPropertyString)diffuse.GetSingleConnectedAsset().FindByName("unifiedbitmap_Bitmap")).Value);
            Assert.Equal(0.3, ((Visual.AssetPropertyDouble)asset.FindByName("generic_glossiness")).Value, 9);
            Assert.Equal("CheckerSchema", asset.FindByName("generic_transparency").GetSingleConnectedAsset().Name);

            Material.SetAppearance("Paint - White", "Generic");
            Material.SetAppearance("Concrete", "Brick Appearance");
            // Both appearances were assigned to materials just before the purge, which keeps them
            // in use. They are the only two left afterwards.
            Asset.Purge(null);
            Assert.Equal(new[] { "Generic", "Brick Appearance" }, Appearance.InDocument().Select(x => x.Name));
        }

        [Fact]
        public void OlderAppearanceAssetNodes()
        {
            var stone = AppearanceAsset.Create("Stone", "GenericSchema");
            // The older node names the new element with an " (appearance)" suffix after the given
            // name.
            Assert.Equal("Stone (appearance)", ((DSElement)stone).Name);
            Assert.Equal("Stone Dark", ((DSElement)AppearanceAsset.Duplicate(stone, "Stone Dark")).Name);
            // Duplicating onto a name that now exists returns null instead of throwing.
            Assert.Null(AppearanceAsset.Duplicate(stone, "Stone Dark"));
            AppearanceAsset.SetInformation(stone, "granite", "paving");
            // GetInformation takes the full element name, suffix included.
            Assert.Equal(new object[] { "granite", "paving" }, AppearanceAsset.GetInformation("Stone (appearance)").Values.Cast<object>());
            AppearanceAsset.SetBump(stone, "/tmp/stone-bump.png");
            var bump = RenderingAsset("Stone (appearance)").FindByName("generic_bump_map").GetSingleConnectedAsset();
            Assert.Equal("/tmp/stone-bump.png", ((Visual.AssetPropertyString)bump.FindByName("unifiedbitmap_Bitmap")).Value);
        }
    }
}
