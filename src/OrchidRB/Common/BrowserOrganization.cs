/*
 * Exposes Revit browser organizations as Dynamo nodes. The nodes can read the organization
 * currently applied to views, sheets or schedules, look one up by name and type, list all of them
 * grouped by type, or post a fixed Revit UI command. Each lookup resolves a Revit document through
 * Document.InitProjectDocument and collects the matching Autodesk.Revit.DB.BrowserOrganization
 * elements. The results are wrapped for Dynamo through the ToDynamoType extensions in
 * AlterElement. The single static field caches the UI application once, when the type is
 * initialized, and only PostCommand uses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Orchid.Internals;
using Orchid.Resources;
using Orchid.RevitProject.Elements;
using DynamoServices;
using Revit.Application;
using RevitServices.Persistence;
using Dynamo.Graph.Nodes;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using static Orchid.Resources.Notification;
using Document = Orchid.RevitProject.Common.Document;

#nullable disable
namespace Orchid.RevitProject.Common;

public class BrowserOrganization
{
  /// <summary>
  /// Captured once from DocumentManager when the class is first used, so later calls reuse that
  /// UIApplication rather than asking again.
  /// </summary>
  private static readonly Autodesk.Revit.UI.UIApplication _uiapp = DocumentManager.Instance.CurrentUIApplication;

  /// <summary>
  /// Private so no instances can be created; every member is static.
  /// </summary>
  private BrowserOrganization()
  {
  }

  [NodeCategory("Query")]
  public static void PostCommand(bool activate = false)
  {
    // With the default false the node does nothing, which lets a graph keep it connected without
    // firing the command.
    if (!activate)
      return;
    // A fixed numeric value is cast to PostableCommand and resolved to a command id; PostCommand
    // only queues it for Revit to run once the current API call returns.
    Autodesk.Revit.UI.RevitCommandId commandId = Autodesk.Revit.UI.RevitCommandId.LookupPostableCommandId((Autodesk.Revit.UI.PostableCommand) 33904);
    _uiapp.PostCommand(commandId);
  }

  [NodeCategory("Query")]
  public static Revit.Elements.Element Current([DefaultArgumentAttribute("Enums.Revit(\"BrowserOrganizationType.Views\")")] Enum type)
  {
    // The loosely typed Enum input is checked against BrowserOrganizationType before the cast on
    // the next line relies on it.
    Enums.Verify(type, typeof (BrowserOrganizationType));
    Autodesk.Revit.DB.Document document = Document.InitProjectDocument();
    BrowserOrganizationType browserOrganizationType = (BrowserOrganizationType) type;
    Autodesk.Revit.DB.BrowserOrganization currentForViews;
    // Sheets and Schedules each have their own getter; every other value, Views included, falls
    // through to the views getter.
    if (browserOrganizationType == BrowserOrganizationType.Sheets)
      currentForViews = Autodesk.Revit.DB.BrowserOrganization.GetCurrentBrowserOrganizationForSheets(document);
    else if (browserOrganizationType == BrowserOrganizationType.Schedules)
      currentForViews = Autodesk.Revit.DB.BrowserOrganization.GetCurrentBrowserOrganizationForSchedules(document);
    else
      currentForViews = Autodesk.Revit.DB.BrowserOrganization.GetCurrentBrowserOrganizationForViews(document);
    // Only the Id is passed on, so wrapping goes through the ElementId overload, which uses
    // ElementSelector.ByElementId.
    return currentForViews.Id.ToDynamoType();
  }

  [NodeCategory("Query")]
  public static Revit.Elements.Element ByName(string name, [DefaultArgumentAttribute("Enums.Revit(\"BrowserOrganizationType.Views\")")] Enum type)
  {
    // Passes a null document and leaves Document.InitProjectDocument in the overload to choose
    // which document is searched.
    return BrowserOrganization.ByName((Revit.Application.Document) null, name, type);
  }

  [NodeCategory("Query")]
  public static Revit.Elements.Element ByName([DefaultArgumentAttribute("null")] Revit.Application.Document document, string name, [DefaultArgumentAttribute("Enums.Revit(\"BrowserOrganizationType.Views\")")] Enum type)
  {
    Enums.Verify(type, typeof (BrowserOrganizationType));
    Autodesk.Revit.DB.Document document1 = Document.InitProjectDocument(document);
    ElementClassFilter elementClassFilter = new ElementClassFilter(typeof (Autodesk.Revit.DB.BrowserOrganization));
    FilteredElementCollector elementCollector = new FilteredElementCollector(document1);
    // Keeps only organizations whose Type equals the requested value and whose Name matches
    // exactly and case-sensitively, then takes the first. If several share a name and type, the
    // collector's first one wins. If none match, it throws with Notification.InvalidObjectArgs
    // filled with "BrowserOrganization" and the name.
    Autodesk.Revit.DB.BrowserOrganization browserOrganization = ((IEnumerable<Autodesk.Revit.DB.Element>) elementCollector.WherePasses((ElementFilter) elementClassFilter)).OfType<Autodesk.Revit.DB.BrowserOrganization>().Where<Autodesk.Revit.DB.BrowserOrganization>((Func<Autodesk.Revit.DB.BrowserOrganization, bool>) (x => x.Type == (BrowserOrganizationType) type)).Where<Autodesk.Revit.DB.BrowserOrganization>((Func<Autodesk.Revit.DB.BrowserOrganization, bool>) (x => x.Name == name)).FirstOrDefault<Autodesk.Revit.DB.BrowserOrganization>() ?? throw new Exception(string.Format(Notification.InvalidObjectArgs, (object) "BrowserOrganization", (object) name));
    // Casting to the base Element selects the Element overload of ToDynamoType, which wraps the
    // element from its own document.
    return ((Autodesk.Revit.DB.Element) browserOrganization).ToDynamoType();
  }

  [NodeCategory("Query")]
  [MultiReturn(new string[] {"d0", "d1"})]
  public static Dictionary<string, object> InDocument()
  {
    // Same as the overload below, with a null document left for InitProjectDocument to resolve.
    return BrowserOrganization.InDocument((Revit.Application.Document) null);
  }

  [NodeCategory("Query")]
  [MultiReturn(new string[] {"d0", "d1"})]
  public static Dictionary<string, object> InDocument([DefaultArgumentAttribute("null")] Revit.Application.Document document)
  {
    Autodesk.Revit.DB.Document document1 = Document.InitProjectDocument(document);
    ElementClassFilter elementClassFilter = new ElementClassFilter(typeof (Autodesk.Revit.DB.BrowserOrganization));
    FilteredElementCollector elementCollector = new FilteredElementCollector(document1);
    // Groups organizations by Type and pairs each key with its group. GroupBy orders the groups by
    // the first appearance of each key in the collector.
    IEnumerable<(BrowserOrganizationType Key, IGrouping<BrowserOrganizationType, Autodesk.Revit.DB.BrowserOrganization> Item)> source1 = ((IEnumerable<Autodesk.Revit.DB.Element>) elementCollector.WherePasses((ElementFilter) elementClassFilter)).OfType<Autodesk.Revit.DB.BrowserOrganization>().GroupBy<Autodesk.Revit.DB.BrowserOrganization, BrowserOrganizationType>((Func<Autodesk.Revit.DB.BrowserOrganization, BrowserOrganizationType>) (x => x.Type)).Select<IGrouping<BrowserOrganizationType, Autodesk.Revit.DB.BrowserOrganization>, (BrowserOrganizationType Key, IGrouping<BrowserOrganizationType, Autodesk.Revit.DB.BrowserOrganization> Item)>(x => (x.Key, x));
    IEnumerable<IEnumerable<Revit.Elements.Element>> source2 = source1.Select<(BrowserOrganizationType Key, IGrouping<BrowserOrganizationType, Autodesk.Revit.DB.BrowserOrganization> Item), IEnumerable<Revit.Elements.Element>>(x => x.Item.Select<Autodesk.Revit.DB.BrowserOrganization, Revit.Elements.Element>((Func<Autodesk.Revit.DB.BrowserOrganization, Revit.Elements.Element>) (a => ((Autodesk.Revit.DB.Element) a).ToDynamoType())));
    // d0 and d1 line up by index because both come from the same groups. For three view
    // organizations followed by one sheet organization, d0 is [[v1,v2,v3],[s1]] and d1 is
    // ["Views","Sheets"]. Distinct leaves d1 unchanged, since group keys are already unique.
    return new Dictionary<string, object>()
    {
      {
        "d0",
        (object) source2.ToList<IEnumerable<Revit.Elements.Element>>()
      },
      {
        "d1",
        (object) source1.Select<(BrowserOrganizationType Key, IGrouping<BrowserOrganizationType, Autodesk.Revit.DB.BrowserOrganization> Item), BrowserOrganizationType>(x => x.Key).Distinct<BrowserOrganizationType>().Select<BrowserOrganizationType, string>((Func<BrowserOrganizationType, string>) (x => x.ToString())).ToList<string>()
      }
    };
  }
}
