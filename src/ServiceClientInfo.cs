/*
 * Holds one stored client of an indexing service, keeping its type as a string and turning it into
 * a Type only when ClientType is read.
 */
using System;
using System.Collections.Generic;

using Telerik.Framework.Search;
using Telerik.Utilities;

namespace Telerik.Search
{
    /// <summary>
    /// A stored client of an indexing service. Without a type it names a client registered with
    /// IndexingManager.
    /// </summary>
    public class ServiceClientInfo : IServiceClientInfo
    {
        private Guid id;
        private string name;
        private string description;
        private string type;
        private string settingsControl;
        private string viewSettingsControl;
        /// <summary>
        /// Uses the default ordinal comparer, so setting keys are case-sensitive; the provider adds
        /// to it when reading and writes its pairs out when saving.
        /// </summary>
        private Dictionary<string, string> settings = new Dictionary<string, string>();
        /// <summary>
        /// Not stored with the client; the provider sets it from the service element the client
        /// sits in, and SaveClient uses its ID to place a new client.
        /// </summary>
        private IIndexingServiceInfo parent;

        public Guid ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        /// <summary>
        /// The assembly-qualified name behind ClientType; empty when the client has no type.
        /// </summary>
        public string Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        /// <summary>
        /// The stored name is resolved again through TypeResolutionService on every read; setting
        /// null stores an empty string, after which Type reads as empty and ClientType as null.
        /// </summary>
        public Type ClientType
        {
            get { return string.IsNullOrEmpty(this.type) ? null : TypeResolutionService.ResolveType(this.type, true); }
            set { this.type = value == null ? string.Empty : value.AssemblyQualifiedName; }
        }

        public string SettingsControl
        {
            get { return this.settingsControl; }
            set { this.settingsControl = value; }
        }

        public string ViewSettingsControl
        {
            get { return this.viewSettingsControl; }
            set { this.viewSettingsControl = value; }
        }

        public IDictionary<string, string> Settings
        {
            get { return this.settings; }
        }

        public IIndexingServiceInfo Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }
    }
}
