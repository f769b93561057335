/*
 * Resolves enum values by name at run time through reflection, so callers can name an enum type
 * and member as strings without a compile-time reference to the defining assembly. Each entry
 * point picks an assembly from those already loaded in the AppDomain, finds a public type in it by
 * simple name, then parses the member name; lookup failures surface as exceptions.
 */
using System;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Runtime;

namespace Revit.Runtime
{
    [IsVisibleInDynamoLibrary(false)]
    public class Util
    {
        /// <summary>
        /// Takes Type.Member, for example Foo.Bar, looking in OrchidRB first and falling back to
        /// OrchidCB when it is not loaded; parts after a second dot are ignored, and input without
        /// a dot throws when enumSplit[1] is read.
        /// </summary>
        public static object Dif(string @enum)
        {
            var enumSplit = @enum.Split('.');
            Assembly assembly;
            try
            {
                assembly = AssemblyByName("OrchidRB");
            }
            catch (Exception)
            {
                assembly = AssemblyByName("OrchidCB");
            }
            var type = TypeByName(enumSplit[0], assembly);
            return EnumByName(enumSplit[1], type);
        }

        /// <summary>
        /// Same parsing as Dif, but always against the RevitAPI assembly.
        /// </summary>
        public static object Def(string @enum)
        {
            var enumSplit = @enum.Split('.');
            var assembly = AssemblyByName("RevitAPI");
            var type = TypeByName(enumSplit[0], assembly);
            return EnumByName(enumSplit[1], type);
        }

        public static Assembly AssemblyByName(string assemblyName)
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.GetName().Name == assemblyName);
            if (assembly == null) throw new Exception(string.Format("Could not find {0} among the loaded assemblies.", assemblyName));
            return assembly;
        }

        public static Type TypeByName(string typeName, Assembly assembly)
        {
            // Matches the simple name only and skips nested types, which are not IsPublic; when
            // several namespaces hold the same name, the first in GetTypes order is returned.
            var type = assembly.GetTypes().FirstOrDefault(x => x.Name == typeName && x.IsPublic);
            if (type == null) throw new Exception(string.Format("Could not find {0} in {1}.", typeName, assembly.GetName().Name));
            return type;
        }

        public static object EnumByName(string valueName, Type type)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException for an unknown name.
            var enumValue = Enum.Parse(type, valueName);
            if (enumValue == null) throw new Exception(string.Format("Could not find {0} in {1} enumeration values.",valueName, type.ToString()));
            return enumValue;
        }

        public static object EnumByStringArgs(string valueName, string enumType, string assemblyName)
        {
            var assembly = AssemblyByName(assemblyName);
            var type = TypeByName(enumType, assembly);
            return EnumByName(valueName, type);
        }
    }
}
