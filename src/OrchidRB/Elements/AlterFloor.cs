/*
 * Converts between Revit floors and Dynamo Floor wrappers using reflection on non-public members
 * of Revit.Elements.Floor. Both directions throw an exception built from
 * Notification.InvalidConversionArgs when the conversion cannot be completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Orchid.Resources;
using Revit.Elements;
using Autodesk.Revit.DB;

#nullable disable
namespace Orchid.RevitProject.Elements;

internal static class AlterFloor
{
  internal static Revit.Elements.Floor ToDynamoType(this Autodesk.Revit.DB.Floor item)
  {
    // Takes the first non-public instance constructor and assumes it takes a single floor
    // argument. First throws if the type declares no such constructor.
    ConstructorInfo constructor = ((IEnumerable<ConstructorInfo>) typeof (Revit.Elements.Floor).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)).First<ConstructorInfo>();
    if ((object) constructor == null)
      throw new Exception(string.Format(Notification.InvalidConversionArgs, (object) "Floor"));
    return (Revit.Elements.Floor) constructor.Invoke(new object[1]{ (object) item });
  }

  internal static Autodesk.Revit.DB.Floor ToRevitType(this Revit.Elements.Floor item)
  {
    // Reads the non-public InternalFloor property. A missing property or a value that is not a
    // floor both give null, which leads to the exception below.
    PropertyInfo property = typeof (Revit.Elements.Floor).GetProperty("InternalFloor", BindingFlags.Instance | BindingFlags.NonPublic);
    Autodesk.Revit.DB.Floor floor = (object) property != null ? property.GetValue((object) item) as Autodesk.Revit.DB.Floor : (Autodesk.Revit.DB.Floor) null;
    if (floor == null)
      throw new Exception(string.Format(Notification.InvalidConversionArgs, (object) "Floor"));
    return floor;
  }
}
