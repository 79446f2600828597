/*
 * Stores indexing services, their clients and named variables as elements of one XML document,
 * which each read and write loads from disk anew, and each write saves whole. Reads rebuild fresh
 * IndexingServiceInfo and ServiceClientInfo objects from the elements, while writes find the
 * element by ID, add it when missing and overwrite its attributes. Every load-change-save sequence
 * runs under one lock, so writers in one process do not lose each other's changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web.Hosting;
using System.Xml.Linq;

using Telerik.Framework.Search;

namespace Telerik.Search
{
    /// <summary>
    /// Keeps the indexing services, their clients and the module's variables in one XML file under
    /// App_Data ("dataFile" in the provider settings). Every read gives fresh objects, so a change
    /// counts only when it is saved.
    /// </summary>
    public class XmlIndexDataProvider : IndexDataProvider
    {
        /// <summary>
        /// Static, so providers pointing at different files still serialize on it; Monitor locks
        /// are re-entrant, which lets the write methods call Load while already holding it.
        /// </summary>
        private static readonly object sync = new object();
        private string dataFile;
        private string application;

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name, config);
            this.dataFile = GetStringValue(config, "dataFile", "~/App_Data/SearchIndexes.xml");
            // The application name scopes non-global variables; ApplicationVirtualPath is null
            // outside a hosted application, hence the "/" fallback.
            this.application = GetStringValue(config, "applicationName", HostingEnvironment.ApplicationVirtualPath ?? "/");
        }

        public override string Application
        {
            get { return this.application; }
        }

        #region Variables

        public override string GetVariable(string name)
        {
            return this.GetVariable(name, false);
        }

        /// <summary>
        /// A global variable is shared by every application that uses the file.
        /// </summary>
        public override string GetVariable(string name, bool global)
        {
            XElement variable = this.FindVariable(this.Load(), name, global);
            // A missing variable, or one stored without a value attribute, gives null.
            return variable == null ? null : (string)variable.Attribute("value");
        }

        public override void SetVariable(string name, string value)
        {
            this.SetVariable(name, value, false);
        }

        public override void SetVariable(string name, string value, bool global)
        {
            lock (sync)
            {
                XDocument document = this.Load();
                XElement variable = this.FindVariable(document, name, global);
                if (variable == null)
                {
                    // A global variable is stored with an empty application attribute, which is
                    // how FindVariable tells it apart; a null value removes the value attribute,
                    // so the variable then reads as null.
                    variable = new XElement("variable", new XAttribute("name", name),
                        new XAttribute("application", global ? string.Empty : this.Application));
                    document.Root.Add(variable);
                }
                variable.SetAttributeValue("value", value);
                this.Save(document);
            }
        }

        private XElement FindVariable(XDocument document, string name, bool global)
        {
            string application = global ? string.Empty : this.Application;
            // Both name and application must match exactly; an element with no application
            // attribute reads as null and so matches neither a global nor an application lookup.
            return document.Root.Elements("variable").FirstOrDefault(v =>
                (string)v.Attribute("name") == name && (string)v.Attribute("application") == application);
        }

        #endregion

        #region Services

        public override IIndexingServiceInfo CreateService(string name, string description)
        {
            // Nothing is written here; the service exists on disk only after SaveService.
            IndexingServiceInfo service = new IndexingServiceInfo();
            service.ID = Guid.NewGuid();
            service.Name = name;
            service.Description = description;
            return service;
        }

        /// <summary>
        /// Saves the service's own values; its clients are saved with SaveClient.
        /// </summary>
        public override void SaveService(IIndexingServiceInfo service)
        {
            lock (sync)
            {
                XDocument document = this.Load();
                XElement element = FindService(document, service.ID);
                if (element == null)
                {
                    element = new XElement("service", new XAttribute("id", service.ID));
                    document.Root.Add(element);
                }
                // A null name removes the name attribute, while a null description or pattern is
                // stored as an empty string, so it reads back as empty rather than null.
                element.SetAttributeValue("name", service.Name);
                element.SetAttributeValue("description", service.Description ?? string.Empty);
                element.SetAttributeValue("searchPattern", service.SearchPattern ?? string.Empty);
                this.Save(document);
            }
        }

        public override void DeleteService(Guid id)
        {
            // Removing the service element removes its client elements with it; an unknown ID
            // changes nothing and saves nothing.
            this.Remove(document => FindService(document, id));
        }

        public override void DeleteService(IIndexingServiceInfo service)
        {
            this.DeleteService(service.ID);
        }

        public override IIndexingServiceInfo GetService(Guid id)
        {
            XElement element = FindService(this.Load(), id);
            return element == null ? null : ReadService(element);
        }

        public override IList GetServices()
        {
            List<IIndexingServiceInfo> services = new List<IIndexingServiceInfo>();
            foreach (XElement element in this.Load().Root.Elements("service"))
                services.Add(ReadService(element));
            return services;
        }

        private static XElement FindService(XDocument document, Guid id)
        {
            // Every service element needs a parsable id attribute; converting a missing or
            // malformed one throws.
            return document.Root.Elements("service").FirstOrDefault(s => (Guid)s.Attribute("id") == id);
        }

        private static IndexingServiceInfo ReadService(XElement element)
        {
            IndexingServiceInfo service = new IndexingServiceInfo();
            service.ID = (Guid)element.Attribute("id");
            service.Name = (string)element.Attribute("name");
            service.Description = (string)element.Attribute("description");
            service.SearchPattern = (string)element.Attribute("searchPattern");
            // Each client is read with this new service as its Parent, so the service and its
            // clients form one fresh graph per read.
            foreach (XElement client in element.Elements("client"))
                service.ServiceClients.Add(ReadClient(client, service));
            return service;
        }

        #endregion

        #region Clients

        public override IServiceClientInfo CreateClient(Guid serviceId)
        {
            // An unknown service ID gives a client whose Parent is null, which SaveClient cannot
            // place.
            return this.CreateClient(this.GetService(serviceId));
        }

        public override IServiceClientInfo CreateClient(IIndexingServiceInfo service)
        {
            ServiceClientInfo client = new ServiceClientInfo();
            client.ID = Guid.NewGuid();
            client.Parent = service;
            return client;
        }

        /// <summary>
        /// Saves the client under its parent service, which must be saved already.
        /// </summary>
        public override void SaveClient(IServiceClientInfo client)
        {
            lock (sync)
            {
                XDocument document = this.Load();
                // The client is looked up under every service, so an existing client is updated in
                // place even if its Parent now names another service; only a new client is placed
                // by Parent.ID.
                XElement element = FindClient(document, client.ID);
                if (element == null)
                {
                    XElement service = FindService(document, client.Parent.ID);
                    if (service == null)
                        throw new InvalidOperationException("The client's service is not saved.");
                    element = new XElement("client", new XAttribute("id", client.ID));
                    service.Add(element);
                }
                ServiceClientInfo info = client as ServiceClientInfo;
                element.SetAttributeValue("name", client.Name);
                element.SetAttributeValue("description", client.Description ?? string.Empty);
                // A ServiceClientInfo gives its stored string directly, without resolving the
                // type, while other implementations go through ClientType; a null result removes
                // the type attribute.
                element.SetAttributeValue("type", info != null ? info.Type : client.ClientType == null ? null : client.ClientType.AssemblyQualifiedName);
                element.SetAttributeValue("settingsControl", client.SettingsControl ?? string.Empty);
                element.SetAttributeValue("viewSettingsControl", client.ViewSettingsControl ?? string.Empty);
                // Old settings are removed first so keys no longer in the dictionary disappear; a
                // null setting value is stored, and read back, as an empty string.
                element.Elements("setting").Remove();
                if (client.Settings != null)
                {
                    foreach (KeyValuePair<string, string> pair in client.Settings)
                        element.Add(new XElement("setting", new XAttribute("key", pair.Key), new XAttribute("value", pair.Value ?? string.Empty)));
                }
                this.Save(document);
            }
        }

        public override void DeleteClient(Guid id)
        {
            this.Remove(document => FindClient(document, id));
        }

        public override void DeleteClient(IServiceClientInfo client)
        {
            this.DeleteClient(client.ID);
        }

        public override IServiceClientInfo GetClient(Guid id)
        {
            XElement element = FindClient(this.Load(), id);
            // The parent service is rebuilt with all its clients, so the returned client's Parent
            // lists a separate copy of it rather than the returned object.
            return element == null ? null : ReadClient(element, ReadService(element.Parent));
        }

        private static XElement FindClient(XDocument document, Guid id)
        {
            return document.Root.Elements("service").Elements("client").FirstOrDefault(c => (Guid)c.Attribute("id") == id);
        }

        private static ServiceClientInfo ReadClient(XElement element, IIndexingServiceInfo parent)
        {
            ServiceClientInfo client = new ServiceClientInfo();
            client.ID = (Guid)element.Attribute("id");
            client.Name = (string)element.Attribute("name");
            client.Description = (string)element.Attribute("description");
            client.Type = (string)element.Attribute("type");
            client.SettingsControl = (string)element.Attribute("settingsControl");
            client.ViewSettingsControl = (string)element.Attribute("viewSettingsControl");
            foreach (XElement setting in element.Elements("setting"))
                client.Settings[(string)setting.Attribute("key")] = (string)setting.Attribute("value");
            client.Parent = parent;
            return client;
        }

        #endregion

        #region File

        private string FilePath
        {
            // Maps the app-relative setting, such as ~/App_Data/SearchIndexes.xml, to a disk path.
            get { return HostingEnvironment.MapPath(this.dataFile); }
        }

        private XDocument Load()
        {
            lock (sync)
            {
                string path = this.FilePath;
                // A missing file reads as an empty document with a "search" root, which the first
                // write creates along with its folder.
                return File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("search"));
            }
        }

        private void Remove(Func<XDocument, XElement> find)
        {
            lock (sync)
            {
                XDocument document = this.Load();
                XElement element = find(document);
                if (element != null)
                {
                    element.Remove();
                    this.Save(document);
                }
            }
        }

        private void Save(XDocument document)
        {
            string path = this.FilePath;
            // CreateDirectory does nothing when the folder exists; Save is called only from inside
            // the lock held by the writing methods.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            document.Save(path);
        }

        #endregion
    }
}
