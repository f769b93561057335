// Stand-in for Dynamo's WPF layer (DynamoCoreWpf): the window, its view model and the view-extension API.
// There is no real window: the host program plays Dynamo's part.
using System;
using System.Collections.Generic;
using Dynamo.Graph.Workspaces;

namespace Dynamo.Core
{
    /// <summary>Base of Dynamo's view models.</summary>
    public abstract partial class NotificationObject
    {
    }
}

namespace Dynamo.Configuration
{
    public partial class PreferenceSettings
    {
        public List<string> NamespacesToExcludeFromLibrary { get; set; } = new List<string>();
    }
}

namespace Dynamo.ViewModels
{
    public partial class DynamoViewModel : Dynamo.Core.NotificationObject
    {
        public DynamoViewModel(Dynamo.Models.DynamoModel model) { Model = model; }

        public Dynamo.Models.DynamoModel Model { get; }

        public HomeWorkspaceModel HomeSpace => (HomeWorkspaceModel)Model.CurrentWorkspace;

        /// <summary>
        /// This stub makes a fresh, empty settings object of its own, unlike Dynamo, whose view
        /// model hands back the model's preference settings.
        /// </summary>
        public Dynamo.Configuration.PreferenceSettings PreferenceSettings { get; } = new Dynamo.Configuration.PreferenceSettings();
    }
}

namespace Dynamo.Controls
{
    /// <summary>Dynamo's main window; its data context is the DynamoViewModel.</summary>
    public partial class DynamoView
    {
        public object DataContext { get; set; }
    }
}

namespace Dynamo.Wpf.Extensions
{
    public interface IViewExtension : IDisposable
    {
        string UniqueId { get; }
        string Name { get; }
        void Startup(ViewStartupParams viewStartupParams);
        void Loaded(ViewLoadedParams viewLoadedParams);
        void Shutdown();
    }

    public partial class ViewStartupParams : Dynamo.Extensions.StartupParams
    {
        public ViewStartupParams(Version dynamoVersion) : base(dynamoVersion) { }
    }

    public partial class ViewLoadedParams
    {
        public ViewLoadedParams(Dynamo.Controls.DynamoView dynamoWindow) { DynamoWindow = dynamoWindow; }

        public Dynamo.Controls.DynamoView DynamoWindow { get; }

        private Dynamo.ViewModels.DynamoViewModel ViewModel => (Dynamo.ViewModels.DynamoViewModel)DynamoWindow.DataContext;

        public IWorkspaceModel CurrentWorkspaceModel => ViewModel.Model.CurrentWorkspace;

#pragma warning disable CS0067 // no second workspace is opened here
        /// <summary>
        /// This stub never raises the event, unlike Dynamo, which raises it when the current
        /// workspace changes.
        /// </summary>
        public event Action<IWorkspaceModel> CurrentWorkspaceChanged;
#pragma warning restore CS0067
    }
}

namespace Dynamo.UI.Controls
{
    /// <summary>Dynamo's start page.</summary>
    public partial class StartPageViewModel
    {
    }
}

namespace Dynamo.Scheduler
{
    /// <summary>Dynamo's task scheduler.</summary>
    public partial class DynamoScheduler
    {
    }
}
