/*
 * Converts between Revit OverrideGraphicSettings and their Dynamo wrapper using reflection on
 * non-public members of the wrapper type. Failures are reported with
 * Notification.InvalidConversionArgs and the text "OverrideGraphic".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Orchid.Internals;
using Orchid.Resources;
using Revit.Filter;
using Autodesk.Revit.DB;

#nullable disable
namespace Orchid.RevitProject.Filters;

internal static class AlterOverrideGraphicSettings
{
  internal static Revit.Filter.OverrideGraphicSettings ToDynamoType(this Autodesk.Revit.DB.OverrideGraphicSettings item)
  {
    // Takes the first non-public instance constructor and invokes it with the settings object as
    // its only argument. First throws if there is none.
    ConstructorInfo constructor = ((IEnumerable<ConstructorInfo>) typeof (Revit.Filter.OverrideGraphicSettings).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)).First<ConstructorInfo>();
    if ((object) constructor == null)
      throw new Exception(string.Format(Notification.InvalidConversionArgs, (object) "OverrideGraphic"));
    return (Revit.Filter.OverrideGraphicSettings) constructor.Invoke(new object[1]
    {
      (object) item
    });
  }

  internal static Autodesk.Revit.DB.OverrideGraphicSettings ToRevitType(this Revit.Filter.OverrideGraphicSettings item)
  {
    PropertyInfo property = typeof (Revit.Filter.OverrideGraphicSettings).GetProperty("InternalOverrideGraphicSettings", BindingFlags.Instance | BindingFlags.NonPublic);
    // Here the property is neither null-checked nor read with as. A missing property throws on
    // GetValue, a value of another type throws on the cast, and only a null value reaches the
    // exception below.
    Autodesk.Revit.DB.OverrideGraphicSettings overrideGraphicSettings = (Autodesk.Revit.DB.OverrideGraphicSettings) property.GetValue((object) item);
    if (overrideGraphicSettings == null)
      throw new Exception(string.Format(Notification.InvalidConversionArgs, (object) "OverrideGraphic"));
    return overrideGraphicSettings;
  }
}
