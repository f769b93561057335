/*
 * Converts between Revit parameter filter elements and their Dynamo wrapper by reflecting on
 * non-public members of Revit.Filter.ParameterFilterElement. Failures throw using
 * Notification.InvalidConversionArgs with the text "Filter".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Orchid.Resources;
using Revit.Filter;
using Autodesk.Revit.DB;

#nullable disable
namespace Orchid.RevitProject.Filters;

internal static class AlterParameterFilter
{
  internal static Revit.Filter.ParameterFilterElement ToDynamoType(this Autodesk.Revit.DB.ParameterFilterElement item)
  {
    // Relies on the first non-public instance constructor accepting the Revit filter element as
    // its single argument. First throws when the type has no such constructor.
    ConstructorInfo constructor = ((IEnumerable<ConstructorInfo>) typeof (Revit.Filter.ParameterFilterElement).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)).First<ConstructorInfo>();
    if ((object) constructor == null)
      throw new Exception(string.Format(Notification.InvalidConversionArgs, (object) "Filter"));
    return (Revit.Filter.ParameterFilterElement) constructor.Invoke(new object[1]
    {
      (object) item
    });
  }

  internal static Autodesk.Revit.DB.ParameterFilterElement ToRevitType(this Revit.Filter.ParameterFilterElement item)
  {
    // Reads the non-public InternalRevitElement property. A missing property or a value that is
    // not a ParameterFilterElement both give null, which is then reported as a conversion failure.
    PropertyInfo property = typeof (Revit.Filter.ParameterFilterElement).GetProperty("InternalRevitElement", BindingFlags.Instance | BindingFlags.NonPublic);
    Autodesk.Revit.DB.ParameterFilterElement filterElement = (object) property != null ? property.GetValue((object) item) as Autodesk.Revit.DB.ParameterFilterElement : (Autodesk.Revit.DB.ParameterFilterElement) null;
    if (filterElement == null)
      throw new Exception(string.Format(Notification.InvalidConversionArgs, (object) "Filter"));
    return filterElement;
  }
}
