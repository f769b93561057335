/*
 * Lists the values of the Revit ViewFamily enumeration sorted by their names and looks one up by
 * exact, case-sensitive name; no document is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;

using Orchid.Notifications;

using DB = Autodesk.Revit.DB;

using Dynamo.Graph.Nodes;

namespace Orchid.RevitProject.Views
{
    public class ViewFamily
    {
        private ViewFamily() { }

        [NodeCategory("Query")]
        public static List<DB.ViewFamily> InDocument()
        {
            var _values = Enum.GetValues(typeof(DB.ViewFamily)).OfType<DB.ViewFamily>().OrderBy(x => x.ToString()).ToList();
            return _values;
        }

        [NodeCategory("Query")]
        public static DB.ViewFamily ByName(string name)
        {
            DB.ViewFamily _value;
            try
            {
                // First throws when no name matches, and that is rethrown as an exception carrying
                // DynamoBase.TypeNotFound.
                _value = InDocument().Where(x => x.ToString() == name).First();
            }
            catch (Exception)
            {
                throw new Exception(DynamoBase.TypeNotFound);
            }
            return _value;
        }
    }
}
