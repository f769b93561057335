/*
 * Decides at Dynamo startup whether the current Windows user may use the package, and adjusts
 * Orchid nodes as they are placed. Credential captures the user's display name, domain and home
 * region once, compares them with user and domain entries in an embedded JSON block list, and
 * records the verdict in shared static fields that IsValid later turns into an exception.
 * ViewExtension runs that check in Startup, then in Loaded hooks node-added events on the current
 * workspace and on each workspace switched to, prefixing Orchid node names and putting the home
 * workspace into manual run mode when a Document.Close node is added.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.IO;
using System.Collections.Generic;
using Windows.System;
using Windows.System.UserProfile;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;
using Dynamo.Core;
using Dynamo.Scheduler;
using Dynamo.UI.Controls;
using Dynamo.Wpf;
using Dynamo.Wpf.Extensions;
using Dynamo.ViewModels;
using Dynamo.Graph.Nodes;
using Dynamo.Graph.Workspaces;

namespace Orchid.ViewExtension
{
    /// <summary>
    /// Shape of one block-list entry; ToObject fills the properties by matching JSON property
    /// names, and a null Domain, Region or Date is read by the checks below as no restriction on
    /// that field.
    /// </summary>
    class JsonItem
    {
        public string Idx { get; set; }
        public string Kind { get; set; }
        public string User { get; set; }
        public string Domain { get; set; }
        public string Region { get; set; }
        public string Date { get; set; }
    }

    class Credential
    {
        /// <summary>
        /// The list is parsed afresh from the assembly resource on every call, so each check below
        /// works from its own copy.
        /// </summary>
        private static JObject ReadEmbeddedJson() // get json data from embedded file
        {
            var assembly = Assembly.GetExecutingAssembly();
            const string resourceName = "Orchid.Blocked.json";
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                using (var reader = new StreamReader(stream))
                {
                    var jsonFile = reader.ReadToEnd();
                    return JObject.Parse(jsonFile);
                }
            }
        }

        private static IEnumerable<JsonItem> BlockedUsers(JObject jsonObject) // query json block list for users
        {
            var users = jsonObject["Users"].Children().ToList();
            return users.Select(x => x.ToObject<JsonItem>());
        }

        private static IEnumerable<JsonItem> BlockedDomains(JObject jsonObject) // query json block list for domains
        {
            var domains = jsonObject["Domains"].Children().ToList();
            return domains.Select(x => x.ToObject<JsonItem>());
        }

        /// <summary>
        /// Stays false until IsBlockeDomain sets it; a match on the user list leaves it false.
        /// </summary>
        static bool Valid = false; // true when the user is allowed
        static string DefaultError = "SomethingWentWrong"; // all errors are default
        static CultureInfo Culture = CultureInfo.CurrentCulture;
        static string Idx = string.Empty;
        static string Kind = string.Empty;
        /// <summary>
        /// Static initializers run in textual order on first use of the class, so DefaultError is
        /// already set before these three lookups, which can return it; each value is captured once
        /// per process.
        /// </summary>
        static string CurrentUser = GetUser(); // get current user based on method GetUser
        static string CurrentDomain = GetDomain(); // get current domain based on method GetDomain
        static string CurrentRegion = GetRegion(); // get current region based on method GetRegion

        private static string UserProperties(string property) // get user infomation; used for GetUser and GetDomain
        {
            // Blocks on the asynchronous WinRT calls; if no locally authenticated local user
            // exists, FirstOrDefault yields null and the call throws, which both callers catch.
            var users = User.FindAllAsync().AsTask().Result;

            var name = users
                .Where(x =>
                x.AuthenticationStatus == UserAuthenticationStatus.LocallyAuthenticated
                && x.Type == UserType.LocalUser)
                .FirstOrDefault().GetPropertyAsync(property).AsTask().Result.ToString();
            if (string.IsNullOrEmpty(name)) return DefaultError;
            return name;
        }

        private static string GetUser() // extract userinfo from system
        {
            try
            {
                return UserProperties(KnownUserProperties.DisplayName);
            }
            catch (Exception)
            {
                return DefaultError;
            }
        }

        private static string GetDomain() // extract domain info from system
        {
            string domain;
            // When the user lookup throws, the machine's network domain is used instead.
            try { domain = UserProperties(KnownUserProperties.DomainName); }
            catch (Exception) { domain = IPGlobalProperties.GetIPGlobalProperties().DomainName; }

            // Keeps the text before the first backslash, so ABC\xyz becomes ABC, and a value with
            // no backslash is returned whole.
            return domain.Split('\\').FirstOrDefault();
        }

        private static string GetRegion() // extract region info from system
        {
            try
            {
                var region = GlobalizationPreferences.HomeGeographicRegion;
                if (region == System.String.Empty || region == null) return DefaultError;
                return region;
            }
            catch (Exception)
            {
                return DefaultError;
            }
        }

        internal static void IsValid()
        {
            if (!Valid)
            {
                // Appends the tags of the matched entry, for example /u3 after a user match, or
                // /d2/k1 after a domain match with Idx 2 and Kind 1.
                var data = string.Format("A serious issue (0x00000007{0}{1}) has occurred, please contact the author of the package!", Idx, Kind);
                throw new Exception(data);
            }
        }

        internal static void VerifyAccess() // main method called 
        {
            // A user match ends the check with Valid still false; only when the user is not
            // matched does the domain check run and possibly set Valid.
            bool test = IsBlockedUser();
            if (!test) IsBlockeDomain();
        }

        private static bool IsBlockedUser() // is user on the naught list?
        {
            // An unknown user name is never matched against the list.
            if (CurrentUser == DefaultError) return false;

            var jsonCult = Culture;

            var jsonObject = ReadEmbeddedJson();
            var blockUsers = BlockedUsers(jsonObject);
            // The match is a case-insensitive substring test in the current culture: an entry User
            // of xaby matches a current user ab, and the first such entry wins.
            var userFilter = blockUsers.FirstOrDefault(x => (x.User).ToLower(jsonCult).Contains(CurrentUser.ToLower(jsonCult)));

            var checkDomain = false;
            var checkDate = false;
            if (userFilter != null)
            {
                // A null Domain or Date applies the entry everywhere and at once; otherwise the
                // current domain must contain the entry's domain, and the entry's date, parsed
                // under the current culture, must not be after today.
                checkDomain = (userFilter.Domain) == null || CurrentDomain.ToLower(jsonCult).Contains(userFilter.Domain.ToLower(jsonCult));
                checkDate = userFilter.Date == null || DateTime.Parse(userFilter.Date) <= DateTime.Today;
            }

            // With no matching entry both flags stay false, so the method returns before
            // userFilter is dereferenced.
            if (!(checkDomain && checkDate)) return false;

            Idx = "/u" + userFilter.Idx;
            return true;
        }

        private static void IsBlockeDomain() // is domain on the naught list?
        {
            if (CurrentDomain == DefaultError) Valid = true;

            var jsonObject = ReadEmbeddedJson();
            var blocDomains = BlockedDomains(jsonObject);
            // As in the user check, the current domain must contain the entry's domain
            // case-insensitively, so an entry ABC matches ABC.EXT; the region below, by contrast,
            // must be equal.
            var domainFilter = blocDomains.FirstOrDefault(x => CurrentDomain.ToLower(Culture).Contains(x.Domain.ToLower(Culture)));

            var checkRegion = false;
            var checkDate = false;
            if (domainFilter != null)
            {
                checkRegion = domainFilter.Region == null || CurrentRegion.ToLower(Culture).Equals(domainFilter.Region.ToLower(Culture));
                checkDate = domainFilter.Date == null || DateTime.Parse(domainFilter.Date) <= DateTime.Today;
            }

            // No match, a different region or a future date lets the user through; otherwise the
            // entry's tags are stored and Valid stays false.
            if (!(checkRegion && checkDate))
            {
                Valid = true;
            }
            else
            {
                Idx = "/d" + domainFilter.Idx;
                Kind = "/k" + domainFilter.Kind;
            }
        }

        /// <summary>
        /// Replaces the library's exclusion list with these four entries, hiding the About nodes of
        /// both the OrchidCB and OrchidRB builds; any exclusions already in the preferences are
        /// dropped.
        /// </summary>
        internal static void AssemblyTest(ViewLoadedParams vpl)
        {
            DynamoViewModel viewModel = vpl.DynamoWindow.DataContext as DynamoViewModel;
            List<string> nodesToExclude = new List<string>
            {
                "OrchidCB.dll:Orchid.About.Orchid",
                "OrchidCB.dll:Orchid.About.Update",
                "OrchidRB.dll:Orchid.About.Orchid",
                "OrchidRB.dll:Orchid.About.Update"
            };
            viewModel.PreferenceSettings.NamespacesToExcludeFromLibrary = nodesToExclude;
        }
    }

    [Autodesk.DesignScript.Runtime.IsVisibleInDynamoLibrary(false)]
    public class ViewExtension : IViewExtension, IDisposable
    {
        private ViewLoadedParams viewLoadedParams;

        public string UniqueId => "CD774BBB-D871-4A27-8683-EE806204593C";

        public string Name => "Orchid View Extension";

        internal DynamoViewModel dynamoViewModel => viewLoadedParams.DynamoWindow.DataContext as DynamoViewModel;

        internal static global::Dynamo.Extensions.StartupParams StartupParamsRef { get; private set; }

        internal static global::Dynamo.Models.DynamoModel DynamoModelRef { get; private set; }

        public void Startup(ViewStartupParams vsp)
        {
            StartupParamsRef = vsp;
            // The access check runs once here, before any view is loaded; a match only records the
            // verdict, and IsValid raises the error later.
            Credential.VerifyAccess();
        }

        public void Loaded(ViewLoadedParams vlp)
        {
            viewLoadedParams = vlp;
            DynamoModelRef = dynamoViewModel.Model;

            // Subscribe to CurrentWorkspaceChanged at the time of Ready event of ViewLoadedParams instead of startup so that we get the handle for new workspace being opened.
            vlp.CurrentWorkspaceChanged += OnWorkspaceChange;
            // Covers the workspace already open at load time; later workspaces are hooked in
            // OnWorkspaceChange.
            vlp.CurrentWorkspaceModel.NodeAdded += OnNodeAddedToWorkspace;
        }

        private void OnWorkspaceChange(IWorkspaceModel workspace)
        {
            // Removing before adding keeps a workspace that is switched to again from getting the
            // handler twice.
            workspace.NodeAdded -= OnNodeAddedToWorkspace;
            workspace.NodeAdded += OnNodeAddedToWorkspace;
        }

        private void OnNodeAddedToWorkspace(NodeModel node)
        {
            if (node.Category.StartsWith("Orchid"))
            {
                SetNodeName(node);
                DocumentCloseNode(node);
            }
        }

        private void SetNodeName(NodeModel node)
        {
            // The prefix check makes renaming idempotent: Wall becomes o|Wall once, and a node
            // already named o|Wall is left unchanged.
            if (!node.Name.StartsWith("o|"))
            {
                node.Name = string.Format("o|{0}", node.Name);                    
                node.ClearDirtyFlag();
            }
        }

        private void DocumentCloseNode(NodeModel node)
        {
            if (node.CreationName.Contains("Document.Close"))
            {
                // Applies to the home workspace whichever workspace the node was added to.
                dynamoViewModel.HomeSpace.RunSettings.RunType = Dynamo.Models.RunType.Manual;
            }
        }

        public void Dispose()
        {
            // Detaches only from the workspace that is current at disposal time.
            viewLoadedParams.CurrentWorkspaceModel.NodeAdded -= OnNodeAddedToWorkspace;
        }

        public void Shutdown() { }
    }
}
