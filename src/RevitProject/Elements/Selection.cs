/*
 * Keeps the older Selection node names available as obsolete wrappers. Each method passes its
 * arguments unchanged to the matching Element or ElementType method and returns that result as it
 * is. The class holds no logic or state of its own. Here Document refers to
 * Revit.Application.Document, not the project helper used in Material.cs.
 */
using System.Collections.Generic;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Orchid.Internals;
using Revit.Application;
using Convert = Orchid.Internals.Convert;
using Document = Revit.Application.Document;
using Orchid.RevitProject.Common;
using System;
using CategoryType = Autodesk.Revit.DB.CategoryType;

namespace Orchid.RevitProject.Elements
{
    public class Selection
    {
        /// <summary>
        /// The private constructor means the class is used only through its static forwarding
        /// methods.
        /// </summary>
        private Selection()
        {

        }

        /// <summary>
        /// The Obsolete message names the replacement node. A null document passes straight through
        /// to Element.HasMaterial.
        /// </summary>
        [Obsolete("\"Selection.ElementHasMaterial\" is deprecated, please use \"Element.HasMaterial\" instead.")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> ElementHasMaterial([DefaultArgument("null")] Document document, bool condense = true) => Element.HasMaterial(document, condense);

        /// <summary>
        /// Forwards to ElementType.HasMaterial, which covers element types rather than instances.
        /// </summary>
        [Obsolete("\"Selection.ElementTypeHasMaterial\" is deprecated, please use \"ElementType.HasMaterial\" instead.")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> ElementTypeHasMaterial([DefaultArgument("null")] Document document, bool condense = true) => ElementType.HasMaterial(document, condense);

        /// <summary>
        /// A null category list reaches Element.ByCategory unchanged, so how null is handled
        /// depends on that method.
        /// </summary>
        [Obsolete("\"Selection.ElementByCategory\" is deprecated, please use \"Element.ByCategory\" instead.")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> ElementByCategory([DefaultArgument("null")] Document document, [DefaultArgument("null")] List<Revit.Elements.Category> category, bool condense = true) => Element.ByCategory(document, category, condense);
        
        [Obsolete("\"Selection.ElementTypeByCategory\" is deprecated, please use \"ElementType.ByCategory\" instead.")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> ElementTypeByCategory([DefaultArgument("null")] Document document, [DefaultArgument("null")] List<Revit.Elements.Category> category, bool condense = true) => ElementType.ByCategory(document, category, condense);

        /// <summary>
        /// The three outputs match Element.ByCategoryType. categoryType is passed as a string, with
        /// null as the default.
        /// </summary>
        [Obsolete("\"Selection.ElementByCategoryType\" is deprecated, please use \"Element.ByCategoryType\" instead.")]
        [MultiReturn("d0", "d1", "d2")]
        public static Dictionary<string, object> ElementByCategoryType([DefaultArgument("null")] Document document, [DefaultArgument("null")] string categoryType, bool condense = true) => Element.ByCategoryType(document, categoryType, condense);
        
        [Obsolete("\"Selection.ElementTypeByCategoryType\" is deprecated, please use \"ElementType.ByCategoryType\" instead.")]
        [MultiReturn("d0", "d1", "d2")]
        public static Dictionary<string, object> ElementTypeByCategoryType([DefaultArgument("null")] Document document, [DefaultArgument("null")] string categoryType, bool condense = true) => ElementType.ByCategoryType(document, categoryType, condense);

        /// <summary>
        /// level, categoryType, spatial and condense are forwarded in that order. spatial defaults
        /// to false and condense to true.
        /// </summary>
        [Obsolete("\"Selection.ElementByLevel\" is deprecated, please use \"Element.ByLevel\" instead.")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> ElementByLevel(Revit.Elements.Element level, [DefaultArgument("null")] List<string> categoryType, bool spatial = false, bool condense = true) => Element.ByLevel(level, categoryType, spatial, condense);

        /// <summary>
        /// Forwards to Element.ModelElement with the same document and condense values.
        /// </summary>
        [Obsolete("\"Selection.ModelElement\" is deprecated, please use \"Element.ModelElement\" instead.")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> ModelElement([DefaultArgument("null")] Document document, bool condense = true) => Element.ModelElement(document, condense);

        /// <summary>
        /// Returns a plain object with no MultiReturn, mirroring Element.ByFamily.
        /// </summary>
        [Obsolete("\"Selection.ElementByFamily\" is deprecated, please use \"Element.ByFamily\" instead.")]
        public static object ElementByFamily(Revit.Elements.Family family) => Element.ByFamily(family);
    }
}
