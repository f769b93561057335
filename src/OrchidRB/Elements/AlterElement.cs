/*
 * Extension methods that convert between Revit elements or ids and Dynamo element wrappers. Every
 * conversion calls Credential.IsValid before doing any work.
 */
using Revit.Elements;
using Document = Autodesk.Revit.DB.Document;
using Element = Autodesk.Revit.DB.Element;
using ElementId = Autodesk.Revit.DB.ElementId;

#nullable disable
namespace Orchid.RevitProject.Elements;

internal static class AlterElement
{
  internal static Revit.Elements.Element ToDynamoType(this ElementId id)
  {
    Credential.IsValid();
    // The long id value is resolved by ElementSelector, not against a document passed in here.
    return ElementSelector.ByElementId(id.Value);
  }

  internal static Revit.Elements.Element ToDynamoType(this ElementId id, Document document)
  {
    Credential.IsValid();
    return ElementWrapper.ToDSType(document.GetElement(id), true);
  }

  /// <summary>
  /// Treats the raw number as an ElementId and looks it up in the document from
  /// InitGenericDocument.
  /// </summary>
  internal static Revit.Elements.Element ToDynamoType(this long integer)
  {
    Credential.IsValid();
    Document document = Common.Document.InitGenericDocument();
    return ElementWrapper.ToDSType(document.GetElement(new ElementId(integer)), true);
  }

  internal static Revit.Elements.Element ToDynamoType(this Element item)
  {
    Credential.IsValid();
    Document document = item.Document;
    // Fetches the element again by Id from its own document before wrapping it.
    return ElementWrapper.ToDSType(document.GetElement(item.Id), true);
  }

  internal static Element ToRevitType(this Revit.Elements.Element item)
  {
    Credential.IsValid();
    return item.InternalElement;
  }

  internal static Element ToRevitType(this ElementId id)
  {
    Credential.IsValid();
    Document document = Common.Document.InitGenericDocument();
    return document.GetElement(id);
  }

  internal static Element ToRevitType(this ElementId id, Document document)
  {
    Credential.IsValid();
    return document.GetElement(id);
  }
}
