/*
 * Describes a texture or value to apply to a material asset property as a name plus optional
 * arguments, and applies it later. The factory methods only record Name and Args. Handler then
 * finds, by reflection, a static method named "Set" plus that Name and calls it with the target
 * property and Args. Procedural Set methods swap the property's connected asset for one of the
 * matching schema, and the image variant also writes the bitmap path. Slider, Color and Remove
 * detach any connected asset before writing a plain value or nothing.
 */
using Autodesk.Revit.DB.Visual;
using System;
using System.Reflection;
using Orchid.Notifications;
using Color = DSCore.Color;
using RevitAsset = Autodesk.Revit.DB.Visual.Asset;

namespace Orchid.RevitMaterial.Visual
{
    public class Texture
    {
        /// <summary>
        /// Suffix of the Set method that Handler calls; for example, "Slider" selects SetSlider.
        /// </summary>
        internal string Name { get; private set; }

        /// <summary>
        /// Arguments passed to the Set method. Factories that take no input leave this null, and
        /// their Set methods ignore it.
        /// </summary>
        internal object[] Args { get; private set; }

        internal Texture()
        {
        }

        /// <summary>
        /// Applies a texture to a property. If reading Name or Args throws, the method returns
        /// without changing anything.
        /// </summary>
        internal static void Handler(Texture texture, AssetProperty asset)
        {
            string name = null;
            object[] args = null;
            try
            {
                name = texture.Name;
                args = texture.Args;
            }
            catch (Exception)
            {
                return;
            }

            // Looks up a static, non-public method with parameters (AssetProperty, object[]). The
            // Set methods are internal, which the NonPublic flag covers.
            MethodInfo method = typeof(Texture).GetMethod(
                "Set" + name,
                BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic,
                null,
                new Type[] { typeof(AssetProperty), typeof(object[]) },
                null);
            // Invoked with a null target because the Set methods are static.
            method.Invoke(null, new object[] { asset, args });
        }

        public override string ToString()
        {
            return string.Format("Texture::{0}", Name);
        }

        public static Texture Image(string path)
        {
            // Environment variables are expanded when the texture is created, so "%TEMP%\a.png" is
            // stored with the full folder path.
            path = Environment.ExpandEnvironmentVariables(path);
            Texture texture = new Texture();
            texture.Name = "Image";
            texture.Args = new string[] { path };
            return texture;
        }

        public static Texture Checker()
        {
            Texture texture = new Texture();
            texture.Name = "Checker";
            return texture;
        }

        public static Texture Gradient()
        {
            Texture texture = new Texture();
            texture.Name = "Gradient";
            return texture;
        }

        public static Texture Marble()
        {
            Texture texture = new Texture();
            texture.Name = "Marble";
            return texture;
        }

        public static Texture Noise()
        {
            Texture texture = new Texture();
            texture.Name = "Noise";
            return texture;
        }

        public static Texture Speckle()
        {
            Texture texture = new Texture();
            texture.Name = "Speckle";
            return texture;
        }

        public static Texture Tiles()
        {
            Texture texture = new Texture();
            texture.Name = "Tiles";
            return texture;
        }

        public static Texture Waves()
        {
            Texture texture = new Texture();
            texture.Name = "Waves";
            return texture;
        }

        public static Texture Wood()
        {
            Texture texture = new Texture();
            texture.Name = "Wood";
            return texture;
        }

        public static Texture Slider(double value)
        {
            Texture texture = new Texture();
            texture.Name = "Slider";
            // Stored as a percentage. SetSlider divides by 100, so Slider(50) writes 0.5.
            texture.Args = new object[] { value };
            return texture;
        }

        public static Texture Color(Color color)
        {
            Texture texture = new Texture();
            texture.Name = "Color";
            texture.Args = new Color[] { color };
            return texture;
        }

        public static Texture Remove()
        {
            Texture texture = new Texture();
            texture.Name = "Remove";
            return texture;
        }

        /// <summary>
        /// Detaches the connected asset when its name differs from the schema, so a texture of
        /// another kind gets replaced; a matching one is kept.
        /// </summary>
        private static void IsAnotherKind(AssetProperty asset, string schema)
        {
            RevitAsset connected = asset.GetSingleConnectedAsset();
            if (connected != null && connected.Name != schema)
            {
                asset.RemoveConnectedAsset();
            }
        }

        /// <summary>
        /// Returns the connected asset, first adding one of the given schema if nothing is
        /// connected. Called after IsAnotherKind, it leaves an existing asset of the same schema
        /// and its settings in place.
        /// </summary>
        private static RevitAsset DefaultSchema(AssetProperty asset, string schema)
        {
            RevitAsset connected = asset.GetSingleConnectedAsset();
            if (connected == null)
            {
                asset.AddConnectedAsset(schema);
                connected = asset.GetSingleConnectedAsset();
            }
            return connected;
        }

        internal static void SetImage(AssetProperty asset, object[] args)
        {
            IsAnotherKind(asset, "UnifiedBitmapSchema");
            RevitAsset connected = DefaultSchema(asset, "UnifiedBitmapSchema");
            AssetPropertyString bitmap = connected.FindByName(UnifiedBitmap.UnifiedbitmapBitmap) as AssetPropertyString;
            string path = (string)args[0];
            // A path the bitmap property rejects raises SchemaNotSupported instead of being
            // written.
            if (bitmap.IsValidValue(path))
            {
                bitmap.Value = path;
            }
            else
            {
                throw new Exception(OrchidBase.SchemaNotSupported);
            }
        }

        internal static void SetChecker(AssetProperty asset, object[] args)
        {
            IsAnotherKind(asset, "CheckerSchema");
            DefaultSchema(asset, "CheckerSchema");
        }

        internal static void SetGradient(AssetProperty asset, object[] args)
        {
            IsAnotherKind(asset, "GradientSchema");
            DefaultSchema(asset, "GradientSchema");
        }

        internal static void SetMarble(AssetProperty asset, object[] args)
        {
            IsAnotherKind(asset, "MarbleSchema");
            DefaultSchema(asset, "MarbleSchema");
        }

        internal static void SetNoise(AssetProperty asset, object[] args)
        {
            IsAnotherKind(asset, "NoiseSchema");
            DefaultSchema(asset, "NoiseSchema");
        }

        internal static void SetSpeckle(AssetProperty asset, object[] args)
        {
            IsAnotherKind(asset, "SpeckleSchema");
            DefaultSchema(asset, "SpeckleSchema");
        }

        internal static void SetTiles(AssetProperty asset, object[] args)
        {
            IsAnotherKind(asset, "TilesSchema");
            DefaultSchema(asset, "TilesSchema");
        }

        internal static void SetWaves(AssetProperty asset, object[] args)
        {
            IsAnotherKind(asset, "WavesSchema");
            DefaultSchema(asset, "WavesSchema");
        }

        internal static void SetWood(AssetProperty asset, object[] args)
        {
            IsAnotherKind(asset, "WoodSchema");
            DefaultSchema(asset, "WoodSchema");
        }

        internal static void SetSlider(AssetProperty asset, object[] args)
        {
            // Any connected texture is removed first, so the plain number is what remains on the
            // property.
            asset.RemoveConnectedAsset();
            AssetPropertyDouble property = asset as AssetPropertyDouble;
            double value = (double)args[0];
            property.Value = value / 100d;
        }

        internal static void SetColor(AssetProperty asset, object[] args)
        {
            // As in SetSlider, any connected texture is dropped before the color is written to the
            // four-component property.
            asset.RemoveConnectedAsset();
            AssetPropertyDoubleArray4d property = asset as AssetPropertyDoubleArray4d;
            Color color = args[0] as Color;
            property.SetValueAsColor(MaterialServices.ColorCheck(color));
        }

        internal static void SetRemove(AssetProperty asset, object[] args)
        {
            // Only detaches the texture and leaves the property's own value untouched.
            asset.RemoveConnectedAsset();
        }
    }
}
