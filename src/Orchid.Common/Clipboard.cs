using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Dynamo.Graph.Nodes;
using Orchid.RevitProject.Common;
using Revit.Elements;
using RevitServices.Persistence;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Windows;

namespace Orchid.Common
{
    public class Clipboard
    {
        /// <summary>
        ///     UIApplication set to static variable
        /// </summary>
        private static readonly UIApplication _uiapp = DocumentManager.Instance.CurrentUIApplication;

        /// <summary>
        ///     UIDocument set to static variable
        /// </summary>
        private static readonly UIDocument _uidoc = DocumentManager.Instance.CurrentUIDocument;

        /// <summary>
        ///     Object stored to create static variable
        /// </summary>
        private static ImmutableList<ElementId> _immutableList;

        /// <summary>
        ///     Node copies element to clipboard in current document
        /// </summary>
        /// <param name="element"></param>
        /// <param name="idle"></param>
        /// <returns></returns>
        public static void CopyElementTo(List<Revit.Elements.Element> element, bool idle = true)
        {
            Autodesk.Revit.DB.Document document = RevitProject.Common.Document.InitProjectDocument();

            if (idle)
            {
                List<ElementId> elementIdList = element.Select(x => x.InternalElement.Id).ToList();
                _immutableList = ImmutableList.Create<ElementId>().AddRange(elementIdList);

                // Send to selection to run command
                _uiapp.ActiveUIDocument.Selection.SetElementIds(_immutableList);
                RevitCommandId copy = RevitCommandId.LookupPostableCommandId(PostableCommand.CopyToClipboard);
                _uiapp.PostCommand(copy);
            }
        }

        /// <summary>
        ///     Node cut element to clipboard in current document
        /// </summary>
        /// <param name="element"></param>
        /// <param name="idle"></param>
        /// <returns></returns>
        public static void CutElementTo(IList element, bool idle = true)
        {
            Autodesk.Revit.DB.Document document = RevitProject.Common.Document.InitProjectDocument();

            if (idle)
            {
                List<ElementId> elementIdList = element.OfType<Revit.Elements.Element>().Select(x => x.InternalElement.Id).ToList();
                _immutableList = ImmutableList.Create<ElementId>().AddRange(elementIdList);

                // Send to selection to run command
                _uiapp.ActiveUIDocument.Selection.SetElementIds(_immutableList);
                RevitCommandId cut = RevitCommandId.LookupPostableCommandId(PostableCommand.CutToClipboard);
                _uiapp.PostCommand(cut);
            }
        }

        /// <summary>
        ///     Node aligns elements to the same place inside two documents
        /// </summary>
        /// <param name="idle"></param>
        /// <returns></returns>
        public static void AlignedToSamePlace(bool idle = false)
        {
            Autodesk.Revit.DB.Document document = RevitProject.Common.Document.InitProjectDocument();

            // Re-Send to selection to run command
            try
            {
                _uiapp.ActiveUIDocument.Selection.SetElementIds(_immutableList.ToList());
            }
            catch (Exception)
            {
                // ignored
            }

            if (idle)
            {
                ICollection<ElementId> elementIdList = _uiapp.ActiveUIDocument.Selection.GetElementIds();

                // Button "ALIGN" only in default 3D view, in project document
                RevitCommandId selectAll = RevitCommandId.LookupPostableCommandId(PostableCommand.AlignedToSamePlace);
                _uiapp.PostCommand(selectAll);
            }
        }

        private Clipboard()
        {
        }

        /// <summary>
        ///     Node sends the text of the given objects to the system clipboard
        /// </summary>
        /// <param name="object"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static object CopyTo(IEnumerable @object, bool id = false)
        {
            if (@object != null)
            {
                object text = null;

                if (id)
                {
                    foreach (object item in @object)
                    {
                        try
                        {
                            dynamic converted = Convert.ChangeType(item, item.GetType());
                            text += item?.ToString() + "   " + converted.Id + "\n";
                        }
                        catch (Exception)
                        {
                            text = text?.ToString() + item?.ToString() + "\n";
                        }
                    }
                }
                else
                {
                    foreach (object item in @object)
                    {
                        text = text?.ToString() + item?.ToString() + "\n";
                    }
                }

                System.Windows.Clipboard.SetDataObject(text);
                return "Object send to clipboard";
            }

            return "Data stream is empty";
        }
    }

    public class Object
    {
        /// <summary>
        ///    Map object type to Orchid Type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static Type GetOrchidType(Type type)
        {
            switch (type.Name)
            {
                case "Workset":
                    return typeof(RevitProject.Common.Workset);
                case "Connector":
                    return typeof(RevitProject.Systems.Connector);
                case "ElementFilter":
                    return typeof(RevitProject.Filters.ElementFilter);
                case "Reference":
                    return typeof(RevitProject.Datums.Reference);
                case "FamilyType":
                    return typeof(RevitFamily.FamilyType);
                case "Asset":
                    return typeof(RevitMaterial.Visual.Asset);
                case "FamilyParameter":
                    return typeof(RevitFamily.FamilyParameter);
                default:
                    return null;
            }
        }

        /// <summary>
        ///     Convert any object to Orchid Type
        /// </summary>
        /// <param name="object"></param>
        /// <returns></returns>
        public static object ToOrchidType(object @object)
        {
            Type type = @object.GetType();
            dynamic converted = Convert.ChangeType(@object, type);

            try
            {
                Type orchidType = GetOrchidType(type);
                System.Reflection.ConstructorInfo constructorInfo = orchidType.GetConstructors(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).FirstOrDefault();
                return constructorInfo.Invoke(new object[] { converted }.Concat(constructorInfo.GetParameters().Skip(1).Select(x => x.DefaultValue)).ToArray());
            }
            catch (Exception)
            {
                throw new Exception(Notifications.OrchidBase.TypeNotSupported);
            }
        }

        /// <summary>
        ///     Convert any object to DynamoApi Type
        /// </summary>
        /// <param name="object"></param>
        /// <returns></returns>
        public static object ToDynamoType(object @object)
        {
            Type type = @object.GetType();
            dynamic converted = Convert.ChangeType(@object, type);

            try
            {
                if (type.Assembly.FullName.StartsWith("Orchid"))
                {
                    converted = converted.WrappedType;
                }

                return Internals.Convert.ToDynamoType(converted);
            }
            catch (Exception)
            {
                throw new Exception(Notifications.OrchidBase.TypeNotSupported);
            }
        }

        /// <summary>
        ///     Convert any object to RevitApi Type
        /// </summary>
        /// <param name="object"></param>
        /// <returns></returns>
        public static object ToRevitType(object @object)
        {
            Type type = @object.GetType();
            dynamic converted = Convert.ChangeType(@object, type);

            try
            {
                if (type.Assembly.FullName.StartsWith("Orchid"))
                {
                    return converted.WrappedType;
                }

                return Internals.Convert.ToRevitType(converted);
            }
            catch (Exception)
            {
                throw new Exception(Notifications.OrchidBase.TypeNotSupported);
            }
        }

        private Object()
        {
        }

        /// <summary>
        ///     Return the hash code for this object
        /// </summary>
        /// <param name="object"></param>
        /// <returns></returns>
        public static int Hashing(object @object)
        {
            return @object.GetHashCode();
        }

        /// <summary>
        ///     Node for a list of objects that are from a given class
        /// </summary>
        /// <param name="object"></param>
        /// <param name="type"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        public static object TypeOf(IEnumerable @object, Type type, bool condense = true)
        {
            return ClassOf(@object, type, condense);
        }

        /// <summary>
        ///     Node for a list of objects that are from a given class
        /// </summary>
        /// <param name="object"></param>
        /// <param name="class"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        public static object ClassOf(IEnumerable @object, Type @class, bool condense = true)
        {
            IEnumerable<object> filter = @object.OfType<dynamic>().Where(x => x.GetType() == @class);

            return condense ? Internals.Services.SingleOrSeveral(filter) : filter.ToList();
        }

        [NodeCategory("Query")]
        public static object EnumByName(string assemblyName, string enumType, string valueName)
        {
            return Revit.Runtime.Util.EnumByStringArgs(valueName, enumType, assemblyName);
        }
    }

    public class Directory
    {
        /// <summary>
        ///     Convert cloud directories to file path folders
        /// </summary>
        /// <param name="path"></param>
        /// <param name="step"></param>
        public static string CloudToLocal(string path, int step = 1)
        {
            // Expand environment variables
            path = System.Environment.ExpandEnvironmentVariables(path);

            // Check all occurrences
            path = path.Substring(0, path.LastIndexOf("/"));

            // List and split characters
            List<int> allIndexOfSeparator = String.GetAllIndexes(path, "/").ToList();
            int step1 = allIndexOfSeparator.Count - step;
            int number2 = allIndexOfSeparator[step1] + 1;

            // Property path indexation
            string file = path.Substring(number2).Replace("/", "\\");

            // List and split characters
            string projectDirectory = RevitProject.Common.Document.Directory();
            List<int> allIndexOfSeparator2 = String.GetAllIndexes(projectDirectory, "\\").ToList();
            int step2 = allIndexOfSeparator2.Count - step;
            int number3 = allIndexOfSeparator2[step2];
            string folder = projectDirectory.Substring(0, number3);

            return FromPath($"{folder}\\{file}");
        }

        private Directory()
        {
        }

        /// <summary>
        ///     Node to get the current working directory
        /// </summary>
        [NodeCategory("Query")]
        public static string Current => Environment.CurrentDirectory;

        /// <summary>
        ///     Node to get file path
        /// </summary>
        [NodeCategory("Query")]
        public static string FromPath(string path)
        {
            // Expand environment variables
            path = Environment.ExpandEnvironmentVariables(path);

            try
            {
                FileAttributes a = FileAttributes.Directory;

                if (System.IO.File.GetAttributes(path).HasFlag(a))
                {
                    return path;
                }
            }
            catch
            {
                System.IO.Directory.CreateDirectory(path);
                return path;
            }

            return path;
        }

        /// <summary>
        ///     Node to check sub directory of given path
        /// </summary>
        [NodeCategory("Query")]
        public static string SubPath(string directory, int remove)
        {
            // Split string and take right
            IEnumerable<string> path = directory.Split(new char[] { '\\' }).Take(directory.Split('\\').Length - remove);

            return FromPath(string.Join("\\", path));
        }

        /// <summary>
        ///     Node to check all files in the directory
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="searchString"></param>
        /// <param name="deepSearch"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static object Contents(string directory, string searchString = "*", bool deepSearch = false,
            bool condense = true)
        {
            List<string> fileFormat = new List<string>();

            try
            {
                // Change directory to a real path
                SearchOption searchOption = SearchOption.TopDirectoryOnly;

                // Check all the files, not just main
                if (deepSearch)
                {
                    searchOption = SearchOption.AllDirectories;
                }

                // Get file path from directory
                string file = FromPath(directory);

                // List enumerator configuration
                IEnumerable<string> pathsFile = System.IO.Directory.EnumerateFiles(file, searchString, searchOption);

                // Get all the files attributes to check hidden files
                FileAttributes ignoredFileAttributes = FileAttributes.Hidden;
                FileAttributes readOnly = FileAttributes.ReadOnly;

                foreach (string pathOfFile in pathsFile)
                {
                    bool fileIsHidden = System.IO.File.GetAttributes(pathOfFile).HasFlag(ignoredFileAttributes);
                    bool fileIsReadOnly = System.IO.File.GetAttributes(pathOfFile).HasFlag(readOnly);

                    // Jump hidden files in the directory
                    if (!fileIsHidden || (!fileIsHidden && !fileIsReadOnly))
                    {
                        fileFormat.Add(System.IO.Path.GetFullPath(pathOfFile));
                    }
                }
            }
            catch
            {
                throw;
            }

            return condense ? Internals.Services.SingleOrSeveral(fileFormat) : fileFormat;
        }
    }
}
