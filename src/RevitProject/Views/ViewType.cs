/*
 * Exposes Revit's ViewType enum values as a sorted list and looks one up by name, without reading
 * any document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dynamo.Graph.Nodes;
using DB = Autodesk.Revit.DB;

namespace Orchid.RevitProject.Views
{
	public class ViewType
	{
		private ViewType()
		{
		}

		[NodeCategory("Query")]
		public static List<DB.ViewType> InDocument()
		{
			var result = Enum.GetValues(typeof(DB.ViewType)).OfType<DB.ViewType>().OrderBy(x => x.ToString());
			return result.ToList();
		}

		[NodeCategory("Query")]
		public static DB.ViewType ByName(string name)
		{
			DB.ViewType result;
			
			try
			{
				// Exact, case-sensitive match on the enum name; First throws when none matches,
				// which becomes TypeNotFound.
				result = InDocument().Where(x => x.ToString() == name).First();
			}
			catch (Exception)
			{
				throw new Exception(Notifications.DynamoBase.TypeNotFound);
			}
			return result;
		}
	}
}
