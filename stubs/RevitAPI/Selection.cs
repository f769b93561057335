// Stand-in for RevitAPIUI's selection, postable commands and view requests: posted commands are recorded on the UIApplication.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum PostableCommand
    {
        AlignedToSamePlace,
        CopyToClipboard,
        CutToClipboard,
        GraphicalDisplayModeWireframe,
        BrowserOrganization = 33904
    }

    /// <summary>A Revit command that can be posted.</summary>
    public partial class RevitCommandId
    {
        private RevitCommandId(PostableCommand command) { Command = command; }

        internal PostableCommand Command { get; }

        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand) => new RevitCommandId(postableCommand);

        public override string ToString() => Command.ToString();
    }

    public partial class UIApplication
    {
        /// <summary>The commands posted, in order (Revit would run each after the current one ends).</summary>
        public List<RevitCommandId> PostedCommands { get; } = new List<RevitCommandId>();

        /// <summary>
        /// Revit runs a posted command after the API call returns; this stub runs none and keeps
        /// every one.
        /// </summary>
        public void PostCommand(RevitCommandId commandId) => PostedCommands.Add(commandId);
    }

    public partial class UIDocument
    {
        public Selection.Selection Selection { get; } = new Selection.Selection();

        /// <summary>Makes the view the document's active view.</summary>
        public void RequestViewChange(View view) => Document.ActiveView = view;
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public partial class Selection
    {
        private List<ElementId> ids = new List<ElementId>();

        public ICollection<ElementId> GetElementIds() => ids.ToList();

        public void SetElementIds(ICollection<ElementId> elementIds) => ids = elementIds.ToList();
    }
}
