/*
 * Exposes Revit link handling as Dynamo nodes: creating Revit and CAD links, reloading, unloading,
 * repathing, setting attachment and path type, moving link instances, copying elements out of a
 * linked model, and listing or inspecting the links of a document. Most nodes resolve their Revit
 * document through Common.Document.InitProjectDocument, turn enum-like inputs into Revit enums
 * with Services.ParseToEnum, and bracket each model change between TransactionEnsure and
 * TransactionEnd under a "Class.Method" name held in V. Reloading, unloading and repathing a
 * RevitLinkType call KillTransactionManager first instead. Both SetCadFile overloads share
 * _SetCadFile, and _ExternalResourceType maps a link element's class to the external resource type
 * that Repath and Info need. Elements return to Dynamo through ToDynamoType, and multi-return
 * nodes use the keys d0 to d4.
 */
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using Orchid.Notifications;
using Dynamo.Graph.Nodes;
using System;
using System.Collections.Generic;
using System.Linq;
using DSElement = Revit.Elements.Element;
using DSFile = System.IO.File;
using DSDocument = Revit.Application.Document;
using DSPath = System.IO.Path;
using ExtResType = Autodesk.Revit.DB.ExternalResourceTypes.BuiltInExternalResourceTypes;
using Point = Autodesk.DesignScript.Geometry.Point;
using Orchid.Internals;
using Autodesk.Revit.DB;
using Revit.GeometryConversion;
using System.Reflection;

namespace Orchid.RevitProject.Common
{
  public class Link
  {
    /// <summary>
    /// The private constructor leaves only the static node methods usable.
    /// </summary>
    private Link () { }

    /// <summary>
    /// Returns the type element of the given instance by reading its type id and looking it up in
    /// the resolved document; for a RevitLinkInstance this gives its RevitLinkType.
    /// </summary>
    public static dynamic ConvertToLink (
      [DefaultArgument("null")] DSDocument document,
      DSElement instance)
    {
      Autodesk.Revit.DB.Document _document = Common.Document.InitProjectDocument(document);
      ElementId typeId = instance.InternalElement.GetTypeId();
      DSElement element = _document.GetElement(typeId).ToDynamoType();
      return element;
    }

    public static dynamic Reload (
      [DefaultArgument("null")] DSDocument document,
      DSElement link,
      [DefaultArgument("Util.Def(\"PathType.Relative\")")]
      object pathType)
    {
      // V becomes "Link.Reload" and names the transaction used for non-Revit link types.
      string V = string.Format("{0}.{1}",System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
        System.Reflection.MethodBase.GetCurrentMethod().Name);

      Autodesk.Revit.DB.Document _document = Common.Document.InitProjectDocument(document);
      dynamic _link = link.InternalElement;

      // This is an exact class comparison, so only RevitLinkType takes the first branch; every
      // other link class is reloaded inside a transaction.
      Type type = _link.GetType();
      LinkLoadResult reload;
      if (type == typeof(RevitLinkType))
      {
        // Revit's RevitLinkType.Reload cannot run while a transaction is open, so the transaction
        // manager is cleared before the call rather than wrapping it.
        Internals.Services.KillTransactionManager();
        reload = _link.Reload();
      }
      else
      {
        // Other link types, such as CAD links, are reloaded between TransactionEnsure and
        // TransactionEnd under the name in V.
        Internals.Services.TransactionEnsure(_document, V);
        reload = _link.Reload();
        Internals.Services.TransactionEnd(document);
      }

      // The return type is dynamic: on LinkLoaded the input element comes back, otherwise a text
      // such as "Link error: " followed by the LinkLoadResultType name, so callers must expect
      // either.
      if (reload.LoadResult == LinkLoadResultType.LinkLoaded)
      {
        if (type == typeof(RevitLinkType))
        {
          // The path type is applied only to Revit links and only after a successful load.
          _link.PathType = (PathType)Internals.Services.ParseToEnum
            (typeof(PathType), pathType);
        }
        return link;
      }

      string loadResult = reload.LoadResult.ToString();
      return string.Format("Link error: {0}", loadResult);
    }

    public static DSElement Unload (DSElement link)
    {
      // The element is dynamic, so Unload is bound at run time; a class without a matching Unload
      // method fails inside the try and is reported with the same message as a failed unload.
      dynamic _link = link.InternalElement;
      try
      {
        Internals.Services.KillTransactionManager();
        // null is passed as Unload's single argument.
        _link.Unload(null);
      }
      catch (Exception)
      {
        throw new Exception("This file type does not support unloading!");
      }
      return link;
    }

    /// <summary>
    /// Points an existing link at another file: builds a local external resource reference from the
    /// file and path type, loads the link from it, and for Revit links also stores the path type.
    /// </summary>
    public static DSElement Repath (
      [DefaultArgument("null")] DSDocument document,
      DSElement link,
      string file,
      [DefaultArgument("Util.Def(\"PathType.Relative\")")]
      object pathType)
    {
      string V = string.Format("{0}.{1}",System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
        System.Reflection.MethodBase.GetCurrentMethod().Name);

      Autodesk.Revit.DB.Document _document = Common.Document.InitProjectDocument(document);
      dynamic _link = link.InternalElement;

      // The Type object drives both the Revit-link checks and the lookup of the external resource
      // type.
      dynamic type = _link.GetType();
      if (type == typeof(RevitLinkType))
      {
        Internals.Services.KillTransactionManager();
      }

      // Throws for link classes that _ExternalResourceType does not know, before anything in the
      // model changes.
      dynamic extResourceType = _ExternalResourceType(type);

      // Environment variables in the path are expanded, so "%USERPROFILE%\a.rvt" becomes the full
      // profile folder followed by "\a.rvt".
      file = Environment.ExpandEnvironmentVariables(@file);
      ModelPath path = ModelPathUtils.ConvertUserVisiblePathToModelPath(file);
      PathType type2 = (PathType)Internals.Services.ParseToEnum(typeof(PathType), pathType);
      // The reference is created in the resolved document with the parsed path type, defaulting to
      // Relative.
      dynamic extRef = ExternalResourceReference
        .CreateLocalResource(_document, extResourceType, path, type2);

      // null is passed as the second LoadFrom argument.
      _link.LoadFrom(extRef, null);

      // PathType is written only on a RevitLinkType and inside its own transaction, after the load
      // has run.
      if (type == typeof(RevitLinkType))
      {
        Internals.Services.TransactionEnsure(_document, V);
        _link.PathType = type2;
        Internals.Services.TransactionEnd(document);
      }

      return link;
    }

    /// <summary>
    /// Converts attachmentType, default Overlay, to Revit's AttachmentType and writes it to the
    /// link type within a transaction named "Link.AttachmentType"; the input element is returned
    /// for chaining.
    /// </summary>
    public static DSElement AttachmentType (
      [DefaultArgument("null")] DSDocument document,
      DSElement link,
      [DefaultArgument("Util.Def(\"AttachmentType.Overlay\")")]
      object attachmentType)
    {
      string V = string.Format("{0}.{1}",System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
        System.Reflection.MethodBase.GetCurrentMethod().Name);
      
      Autodesk.Revit.DB.Document _document = Common.Document.InitProjectDocument(document);
      RevitLinkType _link = link.InternalElement as RevitLinkType;
      AttachmentType type = (AttachmentType)Internals.Services.ParseToEnum
        (typeof(AttachmentType), attachmentType);
      
      Internals.Services.TransactionEnsure(_document, V);
      _link.AttachmentType = type;
      Internals.Services.TransactionEnd(document);
      return link;
    }

    /// <summary>
    /// Converts pathType, default Relative, and writes it to the link type within a transaction
    /// named "Link.PathType"; the input element is returned.
    /// </summary>
    public static DSElement PathType (
      [DefaultArgument("null")] DSDocument document,
      DSElement link,
      [DefaultArgument("Util.Def(\"PathType.Relative\")")]
      object pathType)
    {
      string V = string.Format("{0}.{1}",System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
        System.Reflection.MethodBase.GetCurrentMethod().Name);
      
      Autodesk.Revit.DB.Document _document = Common.Document.InitProjectDocument(document);
      RevitLinkType _link = link.InternalElement as RevitLinkType;
      PathType type = (PathType) Internals.Services.ParseToEnum
        (typeof(PathType), pathType);
      
      Internals.Services.TransactionEnsure(_document, V);
      _link.PathType = type;
      Internals.Services.TransactionEnd(document);
      return link;
    }

    /// <summary>
    /// Copies elements of a linked model into the target document, using the link instance's
    /// transform origin as the placement offset.
    /// </summary>
    public static List<DSElement> CopyElement (
      DSElement instance,
      [DefaultArgument("null")] DSDocument target,
      List<DSElement> element)
    {
      string V = string.Format("{0}.{1}",System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
        System.Reflection.MethodBase.GetCurrentMethod().Name);
      
      RevitLinkInstance _instance = instance.InternalElement as RevitLinkInstance;
      // Only the origin of the total transform is used, so rotation of the link instance is not
      // passed on; an instance placed at (10, 0, 0) gives an offset of (10, 0, 0).
      XYZ location = _instance.GetTotalTransform().Origin;
      // The source is the document the link instance loads, so the ids in element must belong to
      // that linked document.
      Autodesk.Revit.DB.Document _source = _instance.GetLinkDocument();

      Autodesk.Revit.DB.Document _target = Common.Document.InitProjectDocument(target);
      List<ElementId> ids = element.Select(
        x => x.InternalElement.Id).ToList();

      Internals.Services.TransactionEnsure(_target, V);
      // The source document, ids, target, offset and true are handed to
      // DuplicateUtils.TransferElements within a single transaction; the returned ids are
      // converted to Dynamo elements.
      List<ElementId> result = DuplicateUtils.TransferElements
        (_source, ids, _target, location, true).ToList();

      Internals.Services.TransactionEnd(target);
      return result.Select(x => x.ToDynamoType()).ToList();
    }

    /// <summary>
    /// Moves a link instance so that its transform origin lands on referencePoint.
    /// </summary>
    public static void SetLocation (
      [DefaultArgument("null")] DSDocument document,
      DSElement instance,
      [DefaultArgument("Autodesk.DesignScript.Geometry.Point.ByCoordinates(0, 0, 0)")]
      Point referencePoint)
    {
      string V = string.Format("{0}.{1}",System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
        System.Reflection.MethodBase.GetCurrentMethod().Name);
      
      Autodesk.Revit.DB.Document _document = Common.Document.InitProjectDocument(document);
      RevitLinkInstance _instance = instance.InternalElement as RevitLinkInstance;
      XYZ location = _instance.GetTotalTransform().Origin;
      // The Dynamo point is converted with unit conversion enabled so it matches the internal
      // units of the origin.
      XYZ point = GeometryPrimitiveConverter.ToRevitType(referencePoint, true);
      // Location.Move is relative, so the shift is target minus current origin; an origin at (5,
      // 5, 0) and a target of (0, 0, 0) give a move of (-5, -5, 0).
      XYZ vector = point.Subtract(location);

      Internals.Services.TransactionEnsure(_document, V);
      _instance.Location.Move(vector);
      Internals.Services.TransactionEnd(document);
    }

    /// <summary>
    /// Creates a Revit link type and one instance from a file, places it, sets attachment and path
    /// type, and returns the instance as d0 and the type as d1.
    /// </summary>
    [NodeCategory("Create")]
    [MultiReturn("d0","d1")]
    public static Dictionary<string, object> SetRevitFile (
      [DefaultArgument("null")] DSDocument document,
      string file,
      [DefaultArgument("Util.Def(\"ImportPlacement.Origin\")")]
      object positioning,
      [DefaultArgument("false")]
      bool atBasePoint,
      [DefaultArgument("Autodesk.DesignScript.Geometry.Point.ByCoordinates(0, 0, 0)")]
      Point referencePoint,
      [DefaultArgument("Util.Def(\"AttachmentType.Overlay\")")]
      object attachmentType,
      [DefaultArgument("Util.Def(\"PathType.Relative\")")]
      object pathType)
    {
      string V = string.Format("{0}.{1}",System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
        System.Reflection.MethodBase.GetCurrentMethod().Name);

      Autodesk.Revit.DB.Document _document = Common.Document.InitProjectDocument(document);
      ImportPlacement _positioning = (ImportPlacement) Internals.Services
        .ParseToEnum(typeof (ImportPlacement), positioning);

      AttachmentType _attachmentType = (AttachmentType) Internals
        .Services.ParseToEnum(typeof (AttachmentType), attachmentType);

      PathType _pathType = (PathType) Internals.Services.ParseToEnum
        (typeof(PathType), pathType);

      // false is passed as the relative-path flag of RevitLinkOptions; the requested path type is
      // written to the type after creation.
      RevitLinkOptions options = new RevitLinkOptions(false);
      file = Environment.ExpandEnvironmentVariables(@file);
      // GetFullPath resolves a relative file name against the process's current directory before
      // it becomes a model path.
      ModelPath modelPath = ModelPathUtils
        .ConvertUserVisiblePathToModelPath(DSPath.GetFullPath(@file));

      // Type creation, instance creation, placement and property changes all happen in one
      // transaction named "Link.SetRevitFile".
      Internals.Services.TransactionEnsure(_document, V);
      LinkLoadResult createLink = RevitLinkType.Create(_document, modelPath, options);

      RevitLinkInstance instance;
      // When atBasePoint is true, positioning is ignored: the instance is created with default
      // placement and then its base point is moved to the host's base point.
      if (atBasePoint)
      {
        instance = RevitLinkInstance.Create(_document, createLink.ElementId);
        instance.MoveBasePointToHostBasePoint(atBasePoint);
      }
      else
      {
        instance = RevitLinkInstance.Create(_document, createLink.ElementId, _positioning);
      }
      // The type is read back from the new instance rather than from createLink, so d1 is the type
      // the instance actually uses.
      RevitLinkType link = _document.GetElement(instance.GetTypeId())
        as RevitLinkType;
      link.AttachmentType = _attachmentType;
      link.PathType = _pathType;
      // The point is treated as an offset from the placement just made, converted with unit
      // conversion; the default (0, 0, 0) leaves the instance where it was placed, while (0, 10,
      // 0) shifts it 10 units along Y.
      instance.Location.Move(referencePoint.ToXyz(true));

      Internals.Services.TransactionEnd(document);
      return new Dictionary<string, object>
      {
        { "d0", instance.ToDynamoType() },
        { "d1", link.ToDynamoType() }
      };
    }

    /// <summary>
    /// Shared worker for both SetCadFile overloads: builds DWGImportOptions from the inputs, links
    /// the file into the given view and returns a two-item list, instance first and CADLinkType
    /// second, which callers read by index.
    /// </summary>
    internal static List<object> _SetCadFile (
      Autodesk.Revit.DB.Document document,
      string file,
      object positioning,
      object unit,
      object colorMode,
      Point referencePoint,
      bool visibleLayersOnly,
      Revit.Elements.Views.View view,
      bool orientToView,
      bool thisViewOnly,
      string transactionName)
    {
      ImportPlacement _positioning = (ImportPlacement) Internals.Services
        .ParseToEnum(typeof (ImportPlacement), positioning);
      ImportUnit _unit = (ImportUnit) Internals.Services
        .ParseToEnum(typeof (ImportUnit), unit);
      ImportColorMode _colorMode = (ImportColorMode) Internals.Services
        .ParseToEnum(typeof (ImportColorMode), colorMode);

      // Each coordinate is multiplied by the length factor from Specimens.ToInternalUnits; with
      // factor f, the point (1, 2, 0) becomes (f, 2f, 0).
      double x = referencePoint.X * Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
      double y = referencePoint.Y * Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
      double z = referencePoint.Z * Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
      XYZ _referencePoint = new XYZ(x, y, z);

      DWGImportOptions options = new DWGImportOptions();
      options.Placement = _positioning;
      options.Unit = _unit;
      options.ReferencePoint = _referencePoint;
      options.ColorMode = _colorMode;
      // Near-horizontal and near-vertical line correction is always on; no parameter controls it.
      options.AutoCorrectAlmostVHLines = true;
      options.OrientToView = orientToView;
      options.VisibleLayersOnly = visibleLayersOnly;
      options.ThisViewOnly = thisViewOnly;

      // The Dynamo view is unwrapped to the Revit View that receives the link and that
      // thisViewOnly refers to.
      View activeView = view.InternalElement as View;
      ElementId result = ElementId.InvalidElementId;

      file = Environment.ExpandEnvironmentVariables(@file);
      Internals.Services.TransactionEnsure(document, transactionName);
      // Link writes the id of the new ImportInstance into result; the instance and its CADLinkType
      // are read back within the same transaction.
      document.Link(file, options, activeView, out result);
      ImportInstance instance = document.GetElement(result) as ImportInstance;
      CADLinkType link = document.GetElement
        (instance.GetTypeId()) as CADLinkType;
      // This path closes the transaction with TransactionClose, while the other nodes use
      // TransactionEnd.
      Internals.Services.TransactionClose();

      return new List<object>
      {
        instance,
        link
      };
    }

    /// <summary>
    /// Exposes every CAD import option; positioning, unit and colour mode accept enum-like values
    /// that _SetCadFile parses, with Origin, Default and Preserved as the defaults.
    /// </summary>
    [NodeCategory("Create")]
    [MultiReturn("d0", "d1")]
    public static Dictionary<string, object> SetCadFile (
      [DefaultArgument("null")] DSDocument document,
      string file,
      [DefaultArgument("Util.Def(\"ImportPlacement.Origin\")")]
      object positioning,
      [DefaultArgument("Util.Def(\"ImportUnit.Default\")")]
      object unit,
      [DefaultArgument("Util.Def(\"ImportColorMode.Preserved\")")]
      object colorMode,
      [DefaultArgument("Autodesk.DesignScript.Geometry.Point.ByCoordinates(0, 0, 0)")]
      Point referencePoint,
      [DefaultArgument("true")]
      bool visibleLayersOnly,
      Revit.Elements.Views.View view,
      bool orientToView = false, 
      bool thisViewOnly = false)
    {      
      string V = string.Format("{0}.{1}",System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
        System.Reflection.MethodBase.GetCurrentMethod().Name);

      Autodesk.Revit.DB.Document _document = Common.Document.InitProjectDocument(document);

      file = Environment.ExpandEnvironmentVariables(@file);
      List<object> _result = _SetCadFile(
        _document, file, positioning, unit, colorMode,
        referencePoint, visibleLayersOnly, view, 
        orientToView, thisViewOnly, V);

      // The casts rely on _SetCadFile's order: index 0 is the instance, index 1 the link type.
      ImportInstance instance = _result[0] as ImportInstance;
      CADLinkType link = _result[1] as CADLinkType;

      return new Dictionary<string, object>
      {
        {"d0", instance.ToDynamoType()},
        {"d1", link.ToDynamoType()}
      };
    }

    /// <summary>
    /// Shorter overload that fixes placement to Origin, unit to Default and colour mode to
    /// Inverted, unlike the other overload's Preserved default, and passes real enum values
    /// straight to _SetCadFile.
    /// </summary>
    [NodeCategory("Create")]
    [MultiReturn("d0","d1")]
    public static Dictionary<string, object> SetCadFile (
      [DefaultArgument("null")] DSDocument document,
      string file,
      [DefaultArgument("Autodesk.DesignScript.Geometry.Point.ByCoordinates(0, 0, 0)")]
      Point referencePoint,
      [DefaultArgument("true")]
      bool visibleLayersOnly,
      Revit.Elements.Views.View view,
      bool orientToView = false, 
      bool thisViewOnly = false)
    {
      string V = string.Format("{0}.{1}", System.Reflection.MethodBase
        .GetCurrentMethod().DeclaringType.Name, System.Reflection
        .MethodBase.GetCurrentMethod().Name);

      Autodesk.Revit.DB.Document _document = Common.Document.InitProjectDocument(document);

      file = Environment.ExpandEnvironmentVariables(@file);
      ImportPlacement positioning = ImportPlacement.Origin;
      ImportUnit unit = ImportUnit.Default;
      ImportColorMode colorMode = ImportColorMode.Inverted;

      List<object> _result = _SetCadFile(
        _document, file, positioning, unit, colorMode, 
        referencePoint, visibleLayersOnly, view, 
        orientToView, thisViewOnly, V);
      ImportInstance instance = _result[0] as ImportInstance;
      CADLinkType link = _result[1] as CADLinkType;
      return new Dictionary<string, object>
      {
        {"d0", instance.ToDynamoType()},
        {"d1", link.ToDynamoType()}
      };
    }

    /// <summary>
    /// Maps a link element's class to its built-in external resource type by class name:
    /// RevitLinkType, CADLinkType, PointCloudType and TopographyLinkType are accepted, and any
    /// other class throws with OrchidBase.TypeNotSupported.
    /// </summary>
    internal static ExternalResourceType _ExternalResourceType (Type type)
    {
      ExternalResourceType extResType = default(ExternalResourceType);
      switch (type.Name)
      {
        case nameof (RevitLinkType):
          extResType = ExtResType.RevitLink;
          break;
        case nameof (CADLinkType):
          extResType = ExtResType.CADLink;
          break;
        case "PointCloudType":
          extResType = ExtResType.PointCloud;
          break;
        case "TopographyLinkType":
          extResType = ExtResType.TopographyLink;
          break;
        default:
          throw new Exception(string.Format(OrchidBase.TypeNotSupported, type));
      }
      return extResType;
    }

    /// <summary>
    /// Returns the document loaded by a Revit link instance; any exception, such as one from an
    /// input that is not a RevitLinkInstance, gives null instead.
    /// </summary>
    [NodeCategory("Query")]
    public static DSDocument Document (DSElement instance)
    {
      try
      {
        RevitLinkInstance _link = instance.InternalElement as RevitLinkInstance;
        return _link.GetLinkDocument().ToDynamoType();
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Finds the first placed instance of a link type in the type's own document, or null when none
    /// exists.
    /// </summary>
    [NodeCategory("Query")]
    public static DSElement Instance (DSElement link)
    {
      Element _link = link.InternalElement;
      Autodesk.Revit.DB.Document document = _link.Document;

      Element instance = null;
      if (_link is RevitLinkType)
      {
        ElementClassFilter filter = new ElementClassFilter
          (typeof(RevitLinkInstance));
        // Revit link instances are matched by a name that starts with the type's name, compared
        // culture-invariantly.
        instance = new FilteredElementCollector(document)
          .WherePasses(filter).Where(x => x.Name.StartsWith
          (_link.Name, StringComparison.InvariantCulture)).FirstOrDefault();
      }
      else if (_link is CADLinkType)
      {
        ElementClassFilter filter = new ElementClassFilter
          (typeof(ImportInstance));
        // CAD import instances are matched by category id, since the category is compared rather
        // than the type.
        instance = new FilteredElementCollector(document)
          .WherePasses(filter).Where(x => x.Category.Id == _link.Category.Id)
          .FirstOrDefault();
      }
      else
      {
        // Any class other than RevitLinkType or CADLinkType throws with OrchidBase.LinkNotFound
        // and the element's name.
        throw new Exception(string.Format(OrchidBase.LinkNotFound, link.Name));
      }

      return instance == null ? null : instance.ToDynamoType();
    }

    /// <summary>
    /// Returns a link's name (d0), linked-file status (d1), attachment type (d2), a file path or
    /// error text (d3) and path type (d4).
    /// </summary>
    [NodeCategory("Query")]
    [MultiReturn("d0","d1","d2","d3","d4")]
    public static Dictionary<string, object> Info (DSElement link)
    {
      dynamic _link = link.InternalElement;
      dynamic document = _link.Document;
      string isValid = null;
      string isCloud = "Cloud";
      // The resource type is resolved first, so an unsupported link class throws before any reload
      // is attempted.
      dynamic extResourceType = _ExternalResourceType(_link.GetType());
      dynamic extRef = _link.GetExternalResourceReference(extResourceType);

      // A Revit link that is not loaded is briefly reloaded to read its model path and then
      // unloaded again, outside any transaction.
      if (_link is RevitLinkType && _link.GetLinkedFileStatus() != LinkedFileStatus.Loaded)
      {
        Internals.Services.KillTransactionManager();

        try
        {
          dynamic document2 = _link.Reload();
          dynamic modelPath = document2.GetModelName();
          isValid = ModelPathUtils.ConvertModelPathToUserVisiblePath(modelPath);
          _link.Unload(null);
        }
        catch (Exception)
        {
          // Any failure during the temporary reload reports this fixed message in d3 instead of a
          // path.
          isValid = "Something went wrong, please verify the link!";
        }
      }
      else
      {
        // Loaded Revit links and all other link types report the in-session path of their external
        // resource reference.
        isValid = extRef.InSessionPath;
      }
      try
      {
        // d4 keeps the text "Cloud" when reading PathType throws, as it does for link classes
        // where the run-time binder finds no such property.
        isCloud = _link.PathType.ToString();
      }
      catch (Exception) { }
      dynamic type = _link.Name;
      // Status is read after any temporary unload, so for an unloaded Revit link it reflects the
      // state after the unload.
      dynamic status = _link.GetLinkedFileStatus().ToString();
      dynamic attachmentType = _link.AttachmentType.ToString();

      Dictionary<string, object> result = new Dictionary<string, object>();
      result.Add("d0", type);
      result.Add("d1", status);
      result.Add("d2", attachmentType);
      result.Add("d3", isValid);
      result.Add("d4", isCloud);
      return result;
    }

    /// <summary>
    /// Asks Revit whether a RevitLinkType is loaded; every other class, CAD links included, gives
    /// false.
    /// </summary>
    [NodeCategory("Query")]
    public static bool IsLoaded (DSElement link)
    {
      Element _link = link.InternalElement;
      if (_link is RevitLinkType)
      {
        Autodesk.Revit.DB.Document document = _link.Document;
        return RevitLinkType.IsLoaded(document, _link.Id);
      }
      return false;
    }

    /// <summary>
    /// Returns the origin of a Revit link instance's total transform as a Dynamo point, converted
    /// with unit conversion enabled.
    /// </summary>
    [NodeCategory("Query")]
    public static Point GetLocation (DSElement instance)
    {
      RevitLinkInstance _instance = instance.InternalElement as RevitLinkInstance;
      XYZ location = _instance.GetTotalTransform().Origin;
      return GeometryPrimitiveConverter.ToPoint(location, true);
    }

    /// <summary>
    /// linkType must name a static ExternalResourceType property of BuiltInExternalResourceTypes,
    /// such as "RevitLink" or "CADLink"; an unknown name leaves the PropertyInfo null and GetValue
    /// then fails.
    /// </summary>
    [NodeCategory("Query")]
    public static dynamic GetLinkByType (
      [DefaultArgument("null")] DSDocument document,
      string linkType,
      bool condense = true)
    {
      Autodesk.Revit.DB.Document _document = Common.Document.InitProjectDocument(document);

      Type extBuiltInResType = typeof(ExternalResourceTypes.BuiltInExternalResourceTypes);
      PropertyInfo extBuiltInTypeProp = extBuiltInResType
        .GetProperty(linkType, typeof(ExternalResourceType));
      // The property is static, so the object passed to GetValue is not used.
      ExternalResourceType extType = (ExternalResourceType)extBuiltInTypeProp
        .GetValue(extBuiltInTypeProp, null);
      IEnumerable<ElementId> extRefs = ExternalResourceUtils
        .GetAllExternalResourceReferences(_document, extType);

      IEnumerable<Element> extResRef = extRefs
        .Select(x => _document.GetElement(x));
      IEnumerable<DSElement> links = extResRef.
        Select(x => x.ToDynamoType());
      // With condense the elements go through SingleOrSeveral, otherwise they come back as a list.
      return condense ? links.SingleOrSeveral() : links.ToList();
    }

    /// <summary>
    /// Lists every element holding an external resource reference as d0 and, in the same order, a
    /// short type label as d1.
    /// </summary>
    [NodeCategory("Query")]
    [MultiReturn("d0","d1")]
    public static Dictionary<string, object> GetLink (
      [DefaultArgument("null")] DSDocument document,
      bool condense = true)
    {
      Autodesk.Revit.DB.Document _document = Common.Document.InitProjectDocument(document);

      IEnumerable<Element> extResRef = ExternalResourceUtils
        .GetAllExternalResourceReferences(_document)
        .Select(x => _document.GetElement(x));
      IEnumerable<DSElement> links = extResRef.
        Select(x => x.ToDynamoType());

      // Labels are class names with "Type" removed, so RevitLinkType becomes "RevitLink" and
      // PointCloudType becomes "PointCloud".
      IEnumerable<string> linkType = extResRef.
        Select(x => x.GetType().Name)
        .Select(x => x.Replace("Type", string.Empty));

      return new Dictionary<string, object>
      {
        {"d0", condense ? links.SingleOrSeveral() : links.ToList() },
        {"d1", condense ? linkType.SingleOrSeveral() : linkType.ToList() }
      };
    }

    /// <summary>
    /// Lists elements that reference Revit link resources, condensed or as a list.
    /// </summary>
    [NodeCategory("Query")]
    public static dynamic GetRevitLink (
      [DefaultArgument("null")] DSDocument document,
      bool condense = true)
    {
      Autodesk.Revit.DB.Document _document = Common.Document.InitProjectDocument(document);
      ExternalResourceType linkType = ExtResType.RevitLink;
      IEnumerable<DSElement> links = ExternalResourceUtils
        .GetAllExternalResourceReferences(_document, linkType)
        .Select(x => _document.GetElement(x)).Select(x => x.ToDynamoType());
      return condense ? links.SingleOrSeveral() : links.ToList();
    }

    /// <summary>
    /// Lists elements that reference CAD link resources, condensed or as a list.
    /// </summary>
    [NodeCategory("Query")]
    public static dynamic GetCadLink (
      [DefaultArgument("null")] DSDocument document,
      bool condense = true)
    {
      Autodesk.Revit.DB.Document _document = Common.Document.InitProjectDocument(document);
      ExternalResourceType linkType = ExtResType.CADLink;
      IEnumerable<DSElement> links = ExternalResourceUtils
        .GetAllExternalResourceReferences(_document, linkType)
        .Select(x => _document.GetElement(x))
        .Select(x => x.ToDynamoType());
      return condense ? links.SingleOrSeveral() : links.ToList();
    }
  }
}
