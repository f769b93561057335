/*
 * Gives message texts from the OrchidBase resources in OrchidBase.Culture. Most are looked up by
 * key at each read, so a change of culture shows at once. Two of them pass on OrchidBase's own
 * properties.
 */
using Orchid.Notifications;

namespace Orchid.Resources
{
    /// <summary>
    /// Messages of the newer nodes; the texts stand in the OrchidBase resources.
    /// </summary>
    internal static class Notification
    {
        internal static string InvalidForgeTypeIdArgs => Get("InvalidForgeTypeIdArgs");
        internal static string InvalidGroupTypeArgs => Get("InvalidGroupTypeArgs");
        internal static string InvalidInput => OrchidBase.InvalidInput;
        internal static string InvalidType => OrchidBase.InvalidType;
        internal static string InvalidObjectArgs => Get("InvalidObjectArgs");
        internal static string InvalidConversionArgs => Get("InvalidConversionArgs");
        internal static string PrintSettingExist => Get("PrintSettingExist");
        internal static string PrintMarginMismatch => Get("PrintMarginMismatch");

        /// <summary>
        /// ResourceManager.GetString gives null, not an exception, for a key the resources lack, so
        /// a misspelt key above yields a null message.
        /// </summary>
        private static string Get(string name) => OrchidBase.ResourceManager.GetString(name, OrchidBase.Culture);
    }
}
