/*
 * Wraps System.TimeZoneInfo so Dynamo nodes can list time zones, look them up, and show them by id
 * and display name. Current, All and ById each build instances through the internal constructor.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using Orchid.Resources;

namespace Orchid.Common.Global
{
    public class TimeZone
    {
        internal System.TimeZoneInfo WrappedType { get; private set; }

        /// <summary>
        /// Stores the given zone without a null check, so Id, Name and ToString throw
        /// NullReferenceException when it is null.
        /// </summary>
        internal TimeZone(System.TimeZoneInfo systemType) => WrappedType = systemType;

        public string Id => WrappedType.Id;

        public string Name => WrappedType.DisplayName;

        /// <summary>
        /// For a zone whose Id is UTC, this prints "TimeZone : UTC".
        /// </summary>
        public override string ToString() => $"TimeZone : {Id}";

        /// <summary>
        /// Current computer Time Zone
        /// </summary>
        public static TimeZone Current => new TimeZone(System.TimeZoneInfo.Local);

        /// <summary>
        /// Get All TimeZone from this computer.
        /// </summary>
        /// <returns>TimeZone</returns>
        [NodeCategory("Query")]
        public static List<TimeZone> All()
            => System.TimeZoneInfo.GetSystemTimeZones().
            Select(x => new TimeZone(x)).
            ToList();

        /// <summary>
        /// Get TimeZone by Zone ID.
        /// </summary>
        /// <param name="id">TimeZone Zone ID</param>
        /// <returns>TimeZone</returns>
        [NodeCategory("Query")]
        public static TimeZone ById(string id)
        {
            try
            {
                // FindSystemTimeZoneById throws for a null, unknown or unreadable id. The catch
                // replaces any such error with a plain Exception carrying
                // Notification.InvalidType, which drops the original exception type and message.
                return new(System.TimeZoneInfo.FindSystemTimeZoneById(id));
            }
            catch (Exception)
            {
                throw new Exception(Notification.InvalidType);
            }
        }
    }
}
