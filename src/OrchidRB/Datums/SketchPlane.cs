/*
 * Lists sketch plane elements in the current project document, either all of them or only those
 * with a given name. Each result is wrapped as a Dynamo element through the ToDynamoType
 * extensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Orchid.Internals;
using Orchid.RevitProject.Elements;
using Revit.Elements;
using RevitServices.Persistence;
using Dynamo.Graph.Nodes;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using static Orchid.Resources.Notification;
using Document = Orchid.RevitProject.Common.Document;
using Element = Autodesk.Revit.DB.Element;

#nullable disable
namespace Orchid.RevitProject.Datums;

public class SketchPlane
{
  private SketchPlane()
  {
  }

  [NodeCategory("Query")]
  public static List<Revit.Elements.Element> InDocument()
  {
    Autodesk.Revit.DB.Document document = Document.InitProjectDocument();
    ElementClassFilter elementClassFilter = new ElementClassFilter(typeof (Autodesk.Revit.DB.SketchPlane));
    FilteredElementCollector elementCollector = new FilteredElementCollector(document);
    // Every element that passes the SketchPlane class filter is wrapped. An empty document gives
    // an empty list.
    return ((IEnumerable<Element>) elementCollector.WherePasses((ElementFilter) elementClassFilter)).Select<Element, Revit.Elements.Element>((Func<Element, Revit.Elements.Element>) (x => x.ToDynamoType())).ToList<Revit.Elements.Element>();
  }

  [NodeCategory("Query")]
  public static List<Revit.Elements.Element> ByName(string name)
  {
    Autodesk.Revit.DB.Document document = Document.InitProjectDocument();
    ElementClassFilter elementClassFilter = new ElementClassFilter(typeof (Autodesk.Revit.DB.SketchPlane));
    FilteredElementCollector elementCollector = new FilteredElementCollector(document);
    // The name must match exactly and case-sensitively. Every match is returned, not just the
    // first, and no match gives an empty list instead of an exception.
    return ((IEnumerable<Element>) elementCollector.WherePasses((ElementFilter) elementClassFilter)).Where<Element>((Func<Element, bool>) (x => x.Name == name)).Select<Element, Revit.Elements.Element>((Func<Element, Revit.Elements.Element>) (x => x.ToDynamoType())).ToList<Revit.Elements.Element>();
  }
}
