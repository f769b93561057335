/*
 * Converts between Revit API objects and Dynamo's Revit wrapper types in both directions, using
 * extension methods named ToDynamoType and ToRevitType that are overloaded on the source type.
 * Wrappers that expose no public way in or out are reached by reflection: the non-public
 * constructor is used to wrap, and a non-public Internal… property is used to unwrap. Other
 * conversions go through Dynamo's own lookups, such as ElementSelector, ElementWrapper and
 * Category.ById. Most methods start with Credential.IsValid(). Colours and plain objects are
 * converted by copying channels or reading names.
 */
using Revit.Elements;
using System;
using System.Linq;
using System.Reflection;

// Orchid Â∞ç Dynamo Converter Methods
namespace Orchid.Internals
{
    /// <summary>
    /// Hidden from the Dynamo library so these internal helpers never show up as nodes.
    /// </summary>
    [Autodesk.DesignScript.Runtime.IsVisibleInDynamoLibraryAttribute(false)]
    internal static class Convert
    {
        #region Revit.Application.Document
        /// <summary>
        /// Converts Autodesk.Revit.DB.Document to Revit.Application.Document type.
        /// </summary>
        internal static Revit.Application.Document ToDynamoType(this Autodesk.Revit.DB.Document item)
        {
            Orchid.ViewExtension.Credential.IsValid();
            // Takes the first non-public instance constructor and assumes it accepts a single
            // Autodesk document; if the wrapper has no such constructor, constructor is null and
            // Invoke throws NullReferenceException.
            var constructor = typeof(Revit.Application.Document).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).FirstOrDefault();
            return constructor.Invoke(new object[] { item }) as Revit.Application.Document;
        }

        /// <summary>
        /// Converts Revit.Application.Document to Autodesk.Revit.DB.Document type.
        /// </summary>

        internal static Autodesk.Revit.DB.Document ToRevitType(this Revit.Application.Document item)
        {
            Orchid.ViewExtension.Credential.IsValid();
            // The property is looked up by name; if the wrapper has no non-public property called
            // InternalDocument, propertyInfo is null and GetValue throws.
            PropertyInfo propertyInfo = typeof(Revit.Application.Document).GetProperty("InternalDocument", BindingFlags.Instance | BindingFlags.NonPublic);
            return propertyInfo.GetValue(item) as Autodesk.Revit.DB.Document;
        }
        #endregion

        #region Revit.Elements.Category
        /// <summary>
        /// This converts Autodesk.Revit.DB.Category to Dynamo.Revit.Element.Category type.
        /// </summary>
        internal static Revit.Elements.Category ToDynamoType(this Autodesk.Revit.DB.Category item)
        {
            Orchid.ViewExtension.Credential.IsValid();
            // Only the integer id crosses over, so Category.ById resolves it against the document
            // Dynamo is currently using, not against the document the Revit category came from.
            return Revit.Elements.Category.ById(item.Id.IntegerValue);
        }

        /// <summary>
        /// This converts Autodesk.Revit.DB.Category to Dynamo.Revit.Element.Category type.
        /// </summary>
        internal static Revit.Elements.Category ToDynamoType(this Autodesk.Revit.DB.Category item, Autodesk.Revit.DB.Document document)
        {
            Orchid.ViewExtension.Credential.IsValid();
            // Uses the same reflection pattern as the document conversion, assuming the first
            // non-public constructor takes the Revit category as its only argument.
            var constructor = typeof(Revit.Elements.Category).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).FirstOrDefault();
            return constructor.Invoke(new object[] { item }) as Revit.Elements.Category;
        }

        /// <summary>
        /// This converts Dynamo.Revit.Element.Category to Autodesk.Revit.DB.Category type.
        /// </summary>
        internal static Autodesk.Revit.DB.Category ToRevitType(this Revit.Elements.Category item)
        {
            Orchid.ViewExtension.Credential.IsValid();
            PropertyInfo propertyInfo = typeof(Revit.Elements.Category).GetProperty("InternalCategory", BindingFlags.Instance | BindingFlags.NonPublic);
            return propertyInfo.GetValue(item) as Autodesk.Revit.DB.Category;
        }

        /// <summary>
        /// This converts Dynamo.Revit.Element.Category to Autodesk.Revit.DB.Category type.
        /// </summary>
        internal static Autodesk.Revit.DB.Category ToRevitType(this Revit.Elements.Category item, Autodesk.Revit.DB.Document document)
        {
            Orchid.ViewExtension.Credential.IsValid();
            // The Dynamo category's integer Id is wrapped back into an ElementId so GetCategory
            // can look it up in the given document; an id not present there yields null.
            Autodesk.Revit.DB.ElementId id = new Autodesk.Revit.DB.ElementId(item.Id);
            return Autodesk.Revit.DB.Category.GetCategory(document, id);
        }
        #endregion


        #region Revit.Elements.Parameter
        /// <summary>
        /// This converts Autodesk.Revit.DB.Parameter to Dynamo.Revit.Element.Parameter type.
        /// </summary>
        internal static Revit.Elements.Parameter ToDynamoType(this Autodesk.Revit.DB.Parameter item)
        {
            Orchid.ViewExtension.Credential.IsValid();
            // Relies on the first non-public constructor of the parameter wrapper taking an
            // Autodesk parameter.
            var constructor = typeof(Revit.Elements.Parameter).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).FirstOrDefault();
            return constructor.Invoke(new object[] { item }) as Revit.Elements.Parameter;
        }

        /// <summary>
        /// This converts Dynamo.Revit.Element.Parameter to Autodesk.Revit.DB.Parameter type.
        /// </summary>
        internal static Autodesk.Revit.DB.Parameter ToRevitType(this Revit.Elements.Parameter item)
        {
            Orchid.ViewExtension.Credential.IsValid();
            PropertyInfo propertyInfo = typeof(Revit.Elements.Parameter).GetProperty("InternalParameter", BindingFlags.Instance | BindingFlags.NonPublic);
            return propertyInfo.GetValue(item) as Autodesk.Revit.DB.Parameter;
        }
        #endregion

        #region Revit.Elements.Element
        /// <summary>
        /// This converts Autodesk.Revit.DB.ElementId to Dynamo.Revit.Element.Element type.
        /// </summary>
        internal static Revit.Elements.Element ToDynamoType(this Autodesk.Revit.DB.ElementId item)
        {
            Orchid.ViewExtension.Credential.IsValid();
            // ElementSelector.ByElementId looks the integer id up in Dynamo's current document, so
            // an ElementId from another document may resolve to a different element or to none.
            return Revit.Elements.ElementSelector.ByElementId(item.IntegerValue);
        }

        /// <summary>
        /// This converts Autodesk.Revit.DB.ElementId to Dynamo.Revit.Element.Element type.
        /// </summary>
        internal static Revit.Elements.Element ToDynamoType(this Autodesk.Revit.DB.ElementId item, Autodesk.Revit.DB.Document document)
        {
            Orchid.ViewExtension.Credential.IsValid();
            // Resolves the element in the given document first, then wraps it. Passing true marks
            // it as Revit-owned, so disposing the wrapper does not delete the element from the
            // model.
            return Revit.Elements.ElementWrapper.ToDSType(document.GetElement(item), true) as Revit.Elements.Element;
        }

        /// <summary>
        /// This converts int to Dynamo.Revit.Element.Element type.
        /// </summary>
        internal static Revit.Elements.Element ToDynamoType(this int item)
        {
            Orchid.ViewExtension.Credential.IsValid();
            return Revit.Elements.ElementSelector.ByElementId(item);
        }

        /// <summary>
        /// This converts Autodesk.Revit.DB.Element to Dynamo.Revit.Element.Element type.
        /// </summary>
        internal static Revit.Elements.Element ToDynamoType(this Autodesk.Revit.DB.Element item)
        {
            Orchid.ViewExtension.Credential.IsValid();
            return Revit.Elements.ElementWrapper.ToDSType(item, true) as Revit.Elements.Element;
        }

        /// <summary>
        /// This converts Dynamo.Revit.Element.Element to Autodesk.Revit.DB.Element type.
        /// </summary>
        internal static Autodesk.Revit.DB.Element ToRevitType(this Revit.Elements.Element item)
        {
            Orchid.ViewExtension.Credential.IsValid();
            // Unwraps through the public InternalElement property, so no reflection is needed
            // here.
            return item.InternalElement;
        }

        /// <summary>
        /// This converts Autodesk.Revit.DB.ElementId to Autodesk.Revit.DB.Element type.
        /// </summary>
        internal static Autodesk.Revit.DB.Element ToRevitType(this Autodesk.Revit.DB.ElementId item)
        {
            // The id is resolved in the document returned by InitGenericDocument(null), not one
            // supplied by the caller; GetElement returns null when the id is not in that document.
            Autodesk.Revit.DB.Document document = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
            return document.GetElement(item);
        }

        /// <summary>
        /// This converts Autodesk.Revit.DB.ElementId to Autodesk.Revit.DB.Element type.
        /// </summary>
        internal static Autodesk.Revit.DB.Element ToRevitType(this Autodesk.Revit.DB.ElementId item, Autodesk.Revit.DB.Document document)
        {
            Orchid.ViewExtension.Credential.IsValid();
            return document.GetElement(item);
        }
        #endregion

        #region DSCore.Color
        /// <summary>
        /// This converts Autodesk.Revit.DB.Color to DSCore.Color type.
        /// </summary>
        internal static DSCore.Color ToDynamoType(this Autodesk.Revit.DB.Color color)
        {
            Orchid.ViewExtension.Credential.IsValid();
            // A Revit colour has no alpha channel, so alpha is fixed at 255 (opaque).
            return DSCore.Color.ByARGB(255, color.Red, color.Green, color.Blue);
        }

        /// <summary>
        /// This converts Linq.IEnumerable to Autodesk.Revit.DB.Color type.
        /// </summary>
        internal static Autodesk.Revit.DB.Color ToRevitType(this DSCore.Color color)
        {
            Orchid.ViewExtension.Credential.IsValid();
            // The alpha channel of the Dynamo colour is dropped, because the Revit colour holds
            // only red, green and blue.
            return new Autodesk.Revit.DB.Color(color.Red, color.Green, color.Blue);
        }

        /// <summary>
        /// Builds a colour from the first three numbers of a list, taken in red, green, blue order.
        /// Any extra items are ignored.
        /// </summary>
        internal static Autodesk.Revit.DB.Color ToRevitType(this System.Collections.IEnumerable items)
        {
            Orchid.ViewExtension.Credential.IsValid();
            System.Collections.Generic.List<byte> data;

            try
            {
                // Items must be boxed ints for Cast<int> to succeed. Boxed longs make the cast
                // throw during ToList, and that exception sends control to the long path. Values
                // outside 0–255 make Convert.ToByte throw OverflowException, which is also caught.
                data = items.Cast<int>().Select(value => System.Convert.ToByte(value)).ToList();
            }
            catch (Exception)
            {

                // If the items were ints that overflowed a byte, Cast<long> throws
                // InvalidCastException here, and it is not caught. For example, [300, 0, 0] fails
                // on both paths.
                data = items.Cast<long>().Select(value => System.Convert.ToByte(value)).ToList();
            }

            // With fewer than three items, ElementAt throws ArgumentOutOfRangeException. Example:
            // the ints [255, 128, 0] become bytes 255, 128, 0 and then Color(255, 128, 0).
            byte x = data.ElementAt(0);
            byte y = data.ElementAt(1);
            byte z = data.ElementAt(2);

            Autodesk.Revit.DB.Color color = new Autodesk.Revit.DB.Color(x, y, z);
            return color;
        }
        #endregion

        #region TypeMethods
        /// <summary>
        /// This converts Autodesk.Revit.DB.FamilyType type, or DSCore.String type to String type.
        /// </summary>
        internal static string AutodeskFamilyTypeToString(this object item)
        {
            string obj = null;
            try
            {
                // For anything that is not a FamilyType, the as cast gives null and reading Name
                // throws NullReferenceException, which leads to the string fallback.
                obj = (item as Autodesk.Revit.DB.FamilyType).Name;
            }
            catch (Exception)
            {
                // Succeeds for a string and for null, which returns null. Any other type throws
                // InvalidCastException from inside the catch block, so that exception reaches the
                // caller.
                obj = (string)item;
            }
            return obj;
        }

        /// <summary>
        /// This converts Revit.Elements.Element type, or DSCore.String type to String type.
        /// </summary>
        internal static string DynamoElementToString(this object item)
        {
            string obj = null;
            try
            {
                // Works the same way as the family type version: a non-Element gives null, then a
                // NullReferenceException, then the string cast.
                obj = (item as Revit.Elements.Element).Name;
            }
            catch (Exception)
            {
                // Returns the item itself when it is a string and null when it is null. Other
                // types throw InvalidCastException to the caller.
                obj = (string)item;
            }
            return obj;
        }
        #endregion

    }
}
