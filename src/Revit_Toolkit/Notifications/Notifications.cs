using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Orchid.Notifications
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [DebuggerNonUserCode()]
    internal class DynamoBase
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal DynamoBase()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(DynamoBase.resourceMan, null))
                {
                    ResourceManager resourceMan = new ResourceManager("Orchid.Notifications.DynamoBase", typeof(DynamoBase).Assembly);
                    DynamoBase.resourceMan = resourceMan;
                }
                return DynamoBase.resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return DynamoBase.resourceCulture;
            }

            set
            {
                DynamoBase.resourceCulture = value;
            }
        }

        internal static string Adaptive_Component_Creation_Failed
        {
            get
            {
                return ResourceManager.GetString("Adaptive_Component_Creation_Failed", resourceCulture);
            }
        }

        internal static string AnalysisResultsDefaultDescription
        {
            get
            {
                return ResourceManager.GetString("AnalysisResultsDefaultDescription", resourceCulture);
            }
        }

        internal static string AnalysisResultsDefaultName
        {
            get
            {
                return ResourceManager.GetString("AnalysisResultsDefaultName", resourceCulture);
            }
        }

        internal static string AreaSchemeArgumentException
        {
            get
            {
                return ResourceManager.GetString("AreaSchemeArgumentException", resourceCulture);
            }
        }

        internal static string Array_Count_Mismatch
        {
            get
            {
                return ResourceManager.GetString("Array_Count_Mismatch", resourceCulture);
            }
        }

        internal static string AttachedGroupLocation
        {
            get
            {
                return ResourceManager.GetString("AttachedGroupLocation", resourceCulture);
            }
        }

        internal static string CannotGetBaseOrSurveyPoint
        {
            get
            {
                return ResourceManager.GetString("CannotGetBaseOrSurveyPoint", resourceCulture);
            }
        }

        internal static string CategoryArgumentException
        {
            get
            {
                return ResourceManager.GetString("CategoryArgumentException", resourceCulture);
            }
        }

        internal static string CategoryVisibilityOverrideError
        {
            get
            {
                return ResourceManager.GetString("CategoryVisibilityOverrideError", resourceCulture);
            }
        }

        internal static string CellForPanelNotFound
        {
            get
            {
                return ResourceManager.GetString("CellForPanelNotFound", resourceCulture);
            }
        }

        internal static string ChildElementsNotSupported
        {
            get
            {
                return ResourceManager.GetString("ChildElementsNotSupported", resourceCulture);
            }
        }

        internal static string CloseInputPolyCurveError
        {
            get
            {
                return ResourceManager.GetString("CloseInputPolyCurveError", resourceCulture);
            }
        }

        internal static string CurtainGridNotFound
        {
            get
            {
                return ResourceManager.GetString("CurtainGridNotFound", resourceCulture);
            }
        }

        internal static string CurtainGridReferenceError
        {
            get
            {
                return ResourceManager.GetString("CurtainGridReferenceError", resourceCulture);
            }
        }

        internal static string CurtainPanelInternalElementError
        {
            get
            {
                return ResourceManager.GetString("CurtainPanelInternalElementError", resourceCulture);
            }
        }

        internal static string CurtainPanelIsNotPlanar
        {
            get
            {
                return ResourceManager.GetString("CurtainPanelIsNotPlanar", resourceCulture);
            }
        }

        internal static string CurtainPanelIsNotRectangular
        {
            get
            {
                return ResourceManager.GetString("CurtainPanelIsNotRectangular", resourceCulture);
            }
        }

        internal static string CurtainPanelShouldRepresentRevitPanel
        {
            get
            {
                return ResourceManager.GetString("CurtainPanelShouldRepresentRevitPanel", resourceCulture);
            }
        }

        internal static string CurtainSystemTypeNotFound
        {
            get
            {
                return ResourceManager.GetString("CurtainSystemTypeNotFound", resourceCulture);
            }
        }

        internal static string CurveIsNotPlanar
        {
            get
            {
                return ResourceManager.GetString("CurveIsNotPlanar", resourceCulture);
            }
        }

        internal static string CurveLoopNotClosed
        {
            get
            {
                return ResourceManager.GetString("CurveLoopNotClosed", resourceCulture);
            }
        }

        internal static string CurveNeedsTwoPoints
        {
            get
            {
                return ResourceManager.GetString("CurveNeedsTwoPoints", resourceCulture);
            }
        }

        internal static string CurveReferenceExtractionDetail
        {
            get
            {
                return ResourceManager.GetString("CurveReferenceExtractionDetail", resourceCulture);
            }
        }

        internal static string CurveReferenceExtractionFailure
        {
            get
            {
                return ResourceManager.GetString("CurveReferenceExtractionFailure", resourceCulture);
            }
        }

        internal static string CurveReferenceFailure
        {
            get
            {
                return ResourceManager.GetString("CurveReferenceFailure", resourceCulture);
            }
        }

        internal static string CurveReferenceHint
        {
            get
            {
                return ResourceManager.GetString("CurveReferenceHint", resourceCulture);
            }
        }

        internal static string CurveRequired
        {
            get
            {
                return ResourceManager.GetString("CurveRequired", resourceCulture);
            }
        }

        internal static string DirectShapeInvalidArgument
        {
            get
            {
                return ResourceManager.GetString("DirectShapeInvalidArgument", resourceCulture);
            }
        }

        internal static string DocumentDoesNotSupportGlobalParams
        {
            get
            {
                return ResourceManager.GetString("DocumentDoesNotSupportGlobalParams", resourceCulture);
            }
        }

        internal static string DocumentNotFamilyDocument
        {
            get
            {
                return ResourceManager.GetString("DocumentNotFamilyDocument", resourceCulture);
            }
        }

        internal static string DocumentNotWorkshared
        {
            get
            {
                return ResourceManager.GetString("DocumentNotWorkshared", resourceCulture);
            }
        }

        internal static string Dynamo_AVF_Data_Name
        {
            get
            {
                return ResourceManager.GetString("Dynamo_AVF_Data_Name", resourceCulture);
            }
        }

        internal static string DynamoSolidToRevitBRepFailure
        {
            get
            {
                return ResourceManager.GetString("DynamoSolidToRevitBRepFailure", resourceCulture);
            }
        }

        internal static string DynamoSurfaceToRevitBRepFailure
        {
            get
            {
                return ResourceManager.GetString("DynamoSurfaceToRevitBRepFailure", resourceCulture);
            }
        }

        internal static string ElementCannotBeAnnotatedError
        {
            get
            {
                return ResourceManager.GetString("ElementCannotBeAnnotatedError", resourceCulture);
            }
        }

        internal static string ElementTypeNameNotFound
        {
            get
            {
                return ResourceManager.GetString("ElementTypeNameNotFound", resourceCulture);
            }
        }

        internal static string EmptySchedule
        {
            get
            {
                return ResourceManager.GetString("EmptySchedule", resourceCulture);
            }
        }

        internal static string EmptyView
        {
            get
            {
                return ResourceManager.GetString("EmptyView", resourceCulture);
            }
        }

        internal static string EndPointListEmpty
        {
            get
            {
                return ResourceManager.GetString("EndPointListEmpty", resourceCulture);
            }
        }

        internal static string EndPointListHasNulls
        {
            get
            {
                return ResourceManager.GetString("EndPointListHasNulls", resourceCulture);
            }
        }

        internal static string ExportOptionsArgumentException
        {
            get
            {
                return ResourceManager.GetString("ExportOptionsArgumentException", resourceCulture);
            }
        }

        internal static string FaceReferenceExtractionDetail
        {
            get
            {
                return ResourceManager.GetString("FaceReferenceExtractionDetail", resourceCulture);
            }
        }

        internal static string FaceReferenceExtractionFailure
        {
            get
            {
                return ResourceManager.GetString("FaceReferenceExtractionFailure", resourceCulture);
            }
        }

        internal static string FaceReferenceFailure
        {
            get
            {
                return ResourceManager.GetString("FaceReferenceFailure", resourceCulture);
            }
        }

        internal static string FaceReferenceHint
        {
            get
            {
                return ResourceManager.GetString("FaceReferenceHint", resourceCulture);
            }
        }

        internal static string FamilyInstanceCreationFailure
        {
            get
            {
                return ResourceManager.GetString("FamilyInstanceCreationFailure", resourceCulture);
            }
        }

        internal static string FamilyNotFound
        {
            get
            {
                return ResourceManager.GetString("FamilyNotFound", resourceCulture);
            }
        }

        internal static string FamilySymbolNotFound1
        {
            get
            {
                return ResourceManager.GetString("FamilySymbolNotFound1", resourceCulture);
            }
        }

        internal static string FamilySymbolNotFound2
        {
            get
            {
                return ResourceManager.GetString("FamilySymbolNotFound2", resourceCulture);
            }
        }

        internal static string FamilySymbolNotFound3
        {
            get
            {
                return ResourceManager.GetString("FamilySymbolNotFound3", resourceCulture);
            }
        }

        internal static string FamilyTypeDoesNotExist
        {
            get
            {
                return ResourceManager.GetString("FamilyTypeDoesNotExist", resourceCulture);
            }
        }

        internal static string FileNotFound
        {
            get
            {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }

        internal static string FloorTypeNotFound
        {
            get
            {
                return ResourceManager.GetString("FloorTypeNotFound", resourceCulture);
            }
        }

        internal static string GeometryConversionFailure
        {
            get
            {
                return ResourceManager.GetString("GeometryConversionFailure", resourceCulture);
            }
        }

        internal static string GeometryObjectReferenceFailure
        {
            get
            {
                return ResourceManager.GetString("GeometryObjectReferenceFailure", resourceCulture);
            }
        }

        internal static string GridCreationFailure
        {
            get
            {
                return ResourceManager.GetString("GridCreationFailure", resourceCulture);
            }
        }

        internal static string InputParamsMismatch
        {
            get
            {
                return ResourceManager.GetString("InputParamsMismatch", resourceCulture);
            }
        }

        internal static string InputPointParamsMismatch
        {
            get
            {
                return ResourceManager.GetString("InputPointParamsMismatch", resourceCulture);
            }
        }

        internal static string InputUVParamsMismatch
        {
            get
            {
                return ResourceManager.GetString("InputUVParamsMismatch", resourceCulture);
            }
        }

        internal static string InstanceImportFailure
        {
            get
            {
                return ResourceManager.GetString("InstanceImportFailure", resourceCulture);
            }
        }

        internal static string InvalidCategory
        {
            get
            {
                return ResourceManager.GetString("InvalidCategory", resourceCulture);
            }
        }

        internal static string InvalidColumnBaseLocation
        {
            get
            {
                return ResourceManager.GetString("InvalidColumnBaseLocation", resourceCulture);
            }
        }

        internal static string InvalidElementId
        {
            get
            {
                return ResourceManager.GetString("InvalidElementId", resourceCulture);
            }
        }

        internal static string InvalidElementLocation
        {
            get
            {
                return ResourceManager.GetString("InvalidElementLocation", resourceCulture);
            }
        }

        internal static string InvalidEndPointList
        {
            get
            {
                return ResourceManager.GetString("InvalidEndPointList", resourceCulture);
            }
        }

        internal static string InvalidFace
        {
            get
            {
                return ResourceManager.GetString("InvalidFace", resourceCulture);
            }
        }

        internal static string InvalidFilterType
        {
            get
            {
                return ResourceManager.GetString("InvalidFilterType", resourceCulture);
            }
        }

        internal static string InvalidGroupType
        {
            get
            {
                return ResourceManager.GetString("InvalidGroupType", resourceCulture);
            }
        }

        internal static string InvalidHost
        {
            get
            {
                return ResourceManager.GetString("InvalidHost", resourceCulture);
            }
        }

        internal static string InvalidPathOfTravel
        {
            get
            {
                return ResourceManager.GetString("InvalidPathOfTravel", resourceCulture);
            }
        }

        internal static string InvalidShapeEditor
        {
            get
            {
                return ResourceManager.GetString("InvalidShapeEditor", resourceCulture);
            }
        }

        internal static string InvalidStartPointList
        {
            get
            {
                return ResourceManager.GetString("InvalidStartPointList", resourceCulture);
            }
        }

        internal static string InvalidSwitchJoinOrder
        {
            get
            {
                return ResourceManager.GetString("InvalidSwitchJoinOrder", resourceCulture);
            }
        }

        internal static string InvalidView
        {
            get
            {
                return ResourceManager.GetString("InvalidView", resourceCulture);
            }
        }

        internal static string InvalidWallHeight
        {
            get
            {
                return ResourceManager.GetString("InvalidWallHeight", resourceCulture);
            }
        }

        internal static string MaterialNotFound
        {
            get
            {
                return ResourceManager.GetString("MaterialNotFound", resourceCulture);
            }
        }

        internal static string ModelTextCreationFailure
        {
            get
            {
                return ResourceManager.GetString("ModelTextCreationFailure", resourceCulture);
            }
        }

        internal static string ModelTextTypeNotFound
        {
            get
            {
                return ResourceManager.GetString("ModelTextTypeNotFound", resourceCulture);
            }
        }

        internal static string MullionParseError
        {
            get
            {
                return ResourceManager.GetString("MullionParseError", resourceCulture);
            }
        }

        internal static string MultipleCurvesIntroducedAfterConversion
        {
            get
            {
                return ResourceManager.GetString("MultipleCurvesIntroducedAfterConversion", resourceCulture);
            }
        }

        internal static string MultipleSurfacesIntroducedAfterConversion
        {
            get
            {
                return ResourceManager.GetString("MultipleSurfacesIntroducedAfterConversion", resourceCulture);
            }
        }

        internal static string NameAlreadyInUse
        {
            get
            {
                return ResourceManager.GetString("NameAlreadyInUse", resourceCulture);
            }
        }

        internal static string NameArgumentException
        {
            get
            {
                return ResourceManager.GetString("NameArgumentException", resourceCulture);
            }
        }

        internal static string NoChildElements
        {
            get
            {
                return ResourceManager.GetString("NoChildElements", resourceCulture);
            }
        }

        internal static string NoElementsToPurge
        {
            get
            {
                return ResourceManager.GetString("NoElementsToPurge", resourceCulture);
            }
        }

        internal static string NonIntersectingElements
        {
            get
            {
                return ResourceManager.GetString("NonIntersectingElements", resourceCulture);
            }
        }

        internal static string NoParentElement
        {
            get
            {
                return ResourceManager.GetString("NoParentElement", resourceCulture);
            }
        }

        internal static string NoSharedParameterFileFound
        {
            get
            {
                return ResourceManager.GetString("NoSharedParameterFileFound", resourceCulture);
            }
        }

        internal static string NoStructuralMaterialAssigned
        {
            get
            {
                return ResourceManager.GetString("NoStructuralMaterialAssigned", resourceCulture);
            }
        }

        internal static string NotAdaptiveComponentError
        {
            get
            {
                return ResourceManager.GetString("NotAdaptiveComponentError", resourceCulture);
            }
        }

        internal static string NotBuiltInCategory
        {
            get
            {
                return ResourceManager.GetString("NotBuiltInCategory", resourceCulture);
            }
        }

        internal static string NotEnoughDataError
        {
            get
            {
                return ResourceManager.GetString("NotEnoughDataError", resourceCulture);
            }
        }

        internal static string NotHostElement
        {
            get
            {
                return ResourceManager.GetString("NotHostElement", resourceCulture);
            }
        }

        internal static string NotJoinedElements
        {
            get
            {
                return ResourceManager.GetString("NotJoinedElements", resourceCulture);
            }
        }

        internal static string NotPlanView
        {
            get
            {
                return ResourceManager.GetString("NotPlanView", resourceCulture);
            }
        }

        internal static string NotPositiveIntegerError
        {
            get
            {
                return ResourceManager.GetString("NotPositiveIntegerError", resourceCulture);
            }
        }

        internal static string NullInputCurvesError
        {
            get
            {
                return ResourceManager.GetString("NullInputCurvesError", resourceCulture);
            }
        }

        internal static string NumberOfDivisionsMustBeGreaterThan2
        {
            get
            {
                return ResourceManager.GetString("NumberOfDivisionsMustBeGreaterThan2", resourceCulture);
            }
        }

        internal static string OpenInputPolyCurveError
        {
            get
            {
                return ResourceManager.GetString("OpenInputPolyCurveError", resourceCulture);
            }
        }

        internal static string ParameterGroupNotFound
        {
            get
            {
                return ResourceManager.GetString("ParameterGroupNotFound", resourceCulture);
            }
        }

        internal static string ParameterNotFound
        {
            get
            {
                return ResourceManager.GetString("ParameterNotFound", resourceCulture);
            }
        }

        internal static string ParameterStorageNotElement
        {
            get
            {
                return ResourceManager.GetString("ParameterStorageNotElement", resourceCulture);
            }
        }

        internal static string ParameterStorageNotInteger
        {
            get
            {
                return ResourceManager.GetString("ParameterStorageNotInteger", resourceCulture);
            }
        }

        internal static string ParameterStorageNotNumber
        {
            get
            {
                return ResourceManager.GetString("ParameterStorageNotNumber", resourceCulture);
            }
        }

        internal static string ParameterStorageNotString
        {
            get
            {
                return ResourceManager.GetString("ParameterStorageNotString", resourceCulture);
            }
        }

        internal static string ParameterTypeNotFound
        {
            get
            {
                return ResourceManager.GetString("ParameterTypeNotFound", resourceCulture);
            }
        }

        internal static string ParameterWithoutStorageType
        {
            get
            {
                return ResourceManager.GetString("ParameterWithoutStorageType", resourceCulture);
            }
        }

        internal static string PointDataObsolete
        {
            get
            {
                return ResourceManager.GetString("PointDataObsolete", resourceCulture);
            }
        }

        internal static string PointRequired
        {
            get
            {
                return ResourceManager.GetString("PointRequired", resourceCulture);
            }
        }

        internal static string PolyCurvesConversionError
        {
            get
            {
                return ResourceManager.GetString("PolyCurvesConversionError", resourceCulture);
            }
        }

        internal static string ReferenceCurveCreationFailure
        {
            get
            {
                return ResourceManager.GetString("ReferenceCurveCreationFailure", resourceCulture);
            }
        }

        internal static string ReferencePointCreationFailure
        {
            get
            {
                return ResourceManager.GetString("ReferencePointCreationFailure", resourceCulture);
            }
        }

        internal static string RoofTypeNotFound
        {
            get
            {
                return ResourceManager.GetString("RoofTypeNotFound", resourceCulture);
            }
        }

        internal static string RoomsForLongestPathNotFound
        {
            get
            {
                return ResourceManager.GetString("RoomsForLongestPathNotFound", resourceCulture);
            }
        }

        internal static string SamplePointsMismatchError
        {
            get
            {
                return ResourceManager.GetString("SamplePointsMismatchError", resourceCulture);
            }
        }

        internal static string ScheduleExportError
        {
            get
            {
                return ResourceManager.GetString("ScheduleExportError", resourceCulture);
            }
        }

        internal static string ScheduleTypeArgumentException
        {
            get
            {
                return ResourceManager.GetString("ScheduleTypeArgumentException", resourceCulture);
            }
        }

        internal static string Sheet_NoViewsError
        {
            get
            {
                return ResourceManager.GetString("Sheet_NoViewsError", resourceCulture);
            }
        }

        internal static string StartEndListSizeMismatch
        {
            get
            {
                return ResourceManager.GetString("StartEndListSizeMismatch", resourceCulture);
            }
        }

        internal static string StartPointListEmpty
        {
            get
            {
                return ResourceManager.GetString("StartPointListEmpty", resourceCulture);
            }
        }

        internal static string StartPointListHasNulls
        {
            get
            {
                return ResourceManager.GetString("StartPointListHasNulls", resourceCulture);
            }
        }

        internal static string SurfaceDataObsolete
        {
            get
            {
                return ResourceManager.GetString("SurfaceDataObsolete", resourceCulture);
            }
        }

        internal static string Tag_Lookup_Error
        {
            get
            {
                return ResourceManager.GetString("Tag_Lookup_Error", resourceCulture);
            }
        }

        internal static string TopographyNeedsThreePoints
        {
            get
            {
                return ResourceManager.GetString("TopographyNeedsThreePoints", resourceCulture);
            }
        }

        internal static string TypeNotFound
        {
            get
            {
                return ResourceManager.GetString("TypeNotFound", resourceCulture);
            }
        }

        internal static string VectorDataObsolete
        {
            get
            {
                return ResourceManager.GetString("VectorDataObsolete", resourceCulture);
            }
        }

        internal static string View_ExportAsImage_Path_Invalid
        {
            get
            {
                return ResourceManager.GetString("View_ExportAsImage_Path_Invalid", resourceCulture);
            }
        }

        internal static string ViewAlreadyPlacedOnSheet
        {
            get
            {
                return ResourceManager.GetString("ViewAlreadyPlacedOnSheet", resourceCulture);
            }
        }

        internal static string ViewDoesNotSupportAnnotations
        {
            get
            {
                return ResourceManager.GetString("ViewDoesNotSupportAnnotations", resourceCulture);
            }
        }

        internal static string ViewExportImageError
        {
            get
            {
                return ResourceManager.GetString("ViewExportImageError", resourceCulture);
            }
        }

        internal static string ViewExportImageLockedError
        {
            get
            {
                return ResourceManager.GetString("ViewExportImageLockedError", resourceCulture);
            }
        }

        internal static string ViewPlan_ViewFamilyNotFound
        {
            get
            {
                return ResourceManager.GetString("ViewPlan_ViewFamilyNotFound", resourceCulture);
            }
        }

        internal static string ViewUnsupportedScheduleType
        {
            get
            {
                return ResourceManager.GetString("ViewUnsupportedScheduleType", resourceCulture);
            }
        }

        internal static string WallTypeNotFound
        {
            get
            {
                return ResourceManager.GetString("WallTypeNotFound", resourceCulture);
            }
        }

        internal static string WrongStorageType
        {
            get
            {
                return ResourceManager.GetString("WrongStorageType", resourceCulture);
            }
        }
    }

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [DebuggerNonUserCode()]
    internal class OrchidBase
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal OrchidBase()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(OrchidBase.resourceMan, null))
                {
                    ResourceManager resourceMan = new ResourceManager("Orchid.Notifications.OrchidBase", typeof(OrchidBase).Assembly);
                    OrchidBase.resourceMan = resourceMan;
                }
                return OrchidBase.resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return OrchidBase.resourceCulture;
            }

            set
            {
                OrchidBase.resourceCulture = value;
            }
        }

        internal static string CategoryNotFound
        {
            get
            {
                return ResourceManager.GetString("CategoryNotFound", resourceCulture);
            }
        }

        internal static string DocumentNullError
        {
            get
            {
                return ResourceManager.GetString("DocumentNullError", resourceCulture);
            }
        }

        internal static string ElementNotFound
        {
            get
            {
                return ResourceManager.GetString("ElementNotFound", resourceCulture);
            }
        }

        internal static string ElementNotFoundNamed
        {
            get
            {
                return ResourceManager.GetString("ElementNotFoundNamed", resourceCulture);
            }
        }

        internal static string ElementTypeAmbiguity
        {
            get
            {
                return ResourceManager.GetString("ElementTypeAmbiguity", resourceCulture);
            }
        }

        internal static string ElementTypeNotFound
        {
            get
            {
                return ResourceManager.GetString("ElementTypeNotFound", resourceCulture);
            }
        }

        internal static string ElementTypeNotFoundNamed
        {
            get
            {
                return ResourceManager.GetString("ElementTypeNotFoundNamed", resourceCulture);
            }
        }

        internal static string FamilyAmbiguity
        {
            get
            {
                return ResourceManager.GetString("FamilyAmbiguity", resourceCulture);
            }
        }

        internal static string FamilyNotFound
        {
            get
            {
                return ResourceManager.GetString("FamilyNotFound", resourceCulture);
            }
        }

        internal static string FamilyTypeNotFound
        {
            get
            {
                return ResourceManager.GetString("FamilyTypeNotFound", resourceCulture);
            }
        }

        internal static string IFCBuiltInType
        {
            get
            {
                return ResourceManager.GetString("IFCBuiltInType", resourceCulture);
            }
        }

        internal static string InvalidInput
        {
            get
            {
                return ResourceManager.GetString("InvalidInput", resourceCulture);
            }
        }

        internal static string InvalidKeysErrorMessage
        {
            get
            {
                return ResourceManager.GetString("InvalidKeysErrorMessage", resourceCulture);
            }
        }

        internal static string InvalidKeysLenghtErrorMessage
        {
            get
            {
                return ResourceManager.GetString("InvalidKeysLenghtErrorMessage", resourceCulture);
            }
        }

        internal static string InvalidType
        {
            get
            {
                return ResourceManager.GetString("InvalidType", resourceCulture);
            }
        }

        internal static string KindNotSupported
        {
            get
            {
                return ResourceManager.GetString("KindNotSupported", resourceCulture);
            }
        }

        internal static string MarginNeedValue
        {
            get
            {
                return ResourceManager.GetString("MarginNeedValue", resourceCulture);
            }
        }

        internal static string NoSharedParameterFound
        {
            get
            {
                return ResourceManager.GetString("NoSharedParameterFound", resourceCulture);
            }
        }

        internal static string NoSharedParameterGroupFound
        {
            get
            {
                return ResourceManager.GetString("NoSharedParameterGroupFound", resourceCulture);
            }
        }

        internal static string NoSigmaBranch
        {
            get
            {
                return ResourceManager.GetString("NoSigmaBranch", resourceCulture);
            }
        }

        internal static string NoSigmaProject
        {
            get
            {
                return ResourceManager.GetString("NoSigmaProject", resourceCulture);
            }
        }

        internal static string NotRevitFamily
        {
            get
            {
                return ResourceManager.GetString("NotRevitFamily", resourceCulture);
            }
        }

        internal static string NotRevitProject
        {
            get
            {
                return ResourceManager.GetString("NotRevitProject", resourceCulture);
            }
        }

        internal static string NoViewSheetSet
        {
            get
            {
                return ResourceManager.GetString("NoViewSheetSet", resourceCulture);
            }
        }

        internal static string NoWorksetFound
        {
            get
            {
                return ResourceManager.GetString("NoWorksetFound", resourceCulture);
            }
        }

        internal static string RootFilterRule
        {
            get
            {
                return ResourceManager.GetString("RootFilterRule", resourceCulture);
            }
        }

        internal static string ToFewItems
        {
            get
            {
                return ResourceManager.GetString("ToFewItems", resourceCulture);
            }
        }

        internal static string VersionNotSupported
        {
            get
            {
                return ResourceManager.GetString("VersionNotSupported", resourceCulture);
            }
        }

        internal static string ViewTemplateIsApplied
        {
            get
            {
                return ResourceManager.GetString("ViewTemplateIsApplied", resourceCulture);
            }
        }

        internal static string ViewTypeNotMoved
        {
            get
            {
                return ResourceManager.GetString("ViewTypeNotMoved", resourceCulture);
            }
        }

        internal static string InvalidFileName
        {
            get
            {
                return ResourceManager.GetString("InvalidFileName", resourceCulture);
            }
        }

        internal static string LinkNotFound
        {
            get
            {
                return ResourceManager.GetString("LinkNotFound", resourceCulture);
            }
        }

        internal static string NoBoundaryFound
        {
            get
            {
                return ResourceManager.GetString("NoBoundaryFound", resourceCulture);
            }
        }

        internal static string NoViewFound
        {
            get
            {
                return ResourceManager.GetString("NoViewFound", resourceCulture);
            }
        }

        internal static string NotLightFamily
        {
            get
            {
                return ResourceManager.GetString("NotLightFamily", resourceCulture);
            }
        }

        internal static string SchemaNotSupported
        {
            get
            {
                return ResourceManager.GetString("SchemaNotSupported", resourceCulture);
            }
        }

        internal static string SpatialElementNotSupported
        {
            get
            {
                return ResourceManager.GetString("SpatialElementNotSupported", resourceCulture);
            }
        }

        internal static string StringToNumberInvalidNumberMessage
        {
            get
            {
                return ResourceManager.GetString("StringToNumberInvalidNumberMessage", resourceCulture);
            }
        }

        internal static string TypeNotSupported
        {
            get
            {
                return ResourceManager.GetString("TypeNotSupported", resourceCulture);
            }
        }
    }
}
