using System;
using System.Collections.Generic;
using Autodesk.DesignScript.Runtime;
using Autodesk.DesignScript.Geometry;
using System.Collections;
using Orchid.Internals;
using Revit.Elements;
using Autodesk.Revit.UI;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content.Objects;
using RCM = Autodesk.Revit.UI.RevitCommandId;
using PdfSharp.Drawing;
using RevitServices.Persistence;
using Autodesk.Revit.DB;

#if DYNREVIT
using RevitServices.Persistence;
#endif

namespace Orchid.Common
{
    public class DataStream

    {
        DataStream() { }

        [AllowRankReduction]
        public static object Await(IList pass, IList waitFor)
        {
            pass.SingleOrSeveral();
            waitFor.SingleOrSeveral();

            return pass;
        }

        [AllowRankReduction]
        public static object Circut(IList pass, bool state = false)
        {
            pass.SingleOrSeveral();
            return state ? pass : default;
        }

        [MultiReturn(new string[] {"d0","d1","d2"})]
        public static Dictionary<string,object> Timer(object pass, [DefaultArgument("null")] DateTime? dateTime)
        {
            var before = dateTime ?? DateTime.Now;
            var after = DateTime.Now;
            var claculatedTime = after.Subtract(before);

            return new Dictionary<string, object>
            {
                {"d0",pass},
                {"d1",before},
                {"d2",claculatedTime},

            };
        }
    }
}
