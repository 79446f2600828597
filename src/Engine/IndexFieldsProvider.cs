/*
 * Reads the field list of one index from an XML document of field elements and writes it back in
 * the same shape. Reading falls back to a shared default document when the index has none, but
 * Save always writes the index's own path, so the first Save gives the index its own copy. Both
 * paths are mapped through HttpContext.Current, so every call needs a running request.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;

using Telerik.Search.Resources;

namespace Telerik.Search.Engine
{
    /// <summary>
    /// The field list of one index, kept in the XML document beside the index. An index without
    /// its own document reads the default one that ships with the module.
    /// </summary>
    public class IndexFieldsProvider
    {
        private string provider;
        private List<IndexFieldDetails> fieldsDetails;

        public IndexFieldsProvider(string provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Read on first use, so what is added here is added to what the document held.
        /// </summary>
        public List<IndexFieldDetails> FieldsDetails
        {
            get
            {
                if (this.fieldsDetails == null)
                    this.Load();
                return this.fieldsDetails;
            }
        }

        private string DocumentPath
        {
            get
            {
                // Each run of characters other than letters, digits, underscore or hyphen becomes
                // a single hyphen before the name goes into the path format, so "My Index.v2"
                // gives "My-Index-v2"; a null provider gives an empty name.
                string name = Regex.Replace(this.provider ?? string.Empty, @"[^\w\d-]+", "-");
                return HttpContext.Current.Server.MapPath(string.Format(Messages.Document_Path_Format, name));
            }
        }

        public void Load()
        {
            string path = this.DocumentPath;
            if (!File.Exists(path))
                path = HttpContext.Current.Server.MapPath(Messages.Document_Path_Format_Default);

            // Load replaces the list, so unsaved changes are dropped; with neither document
            // present the list is empty rather than null, and FieldsDetails will not call Load
            // again.
            this.fieldsDetails = new List<IndexFieldDetails>();
            if (!File.Exists(path))
                return;

            XmlDocument document = new XmlDocument();
            document.Load(path);
            foreach (XmlElement element in document.SelectNodes("/fields/field"))
            {
                // Weight must be present and in invariant form such as "1.5", the form Save
                // writes, or float.Parse throws; a missing tag reads as an empty string.
                IndexFieldDetails field = new IndexFieldDetails(element.GetAttribute("name"),
                    float.Parse(element.GetAttribute("weight"), CultureInfo.InvariantCulture));
                field.FilterTag = element.GetAttribute("tag");
                // HasAttribute keeps an absent attribute as null, distinct from an empty one, so
                // Save writes it back only when it was there.
                if (element.HasAttribute("attribute"))
                    field.IndexAttribute = element.GetAttribute("attribute");
                // A repeated filter attribute name keeps the last value.
                foreach (XmlElement filter in element.SelectNodes("filter"))
                    field.FilterAttributes[filter.GetAttribute("attribute")] = filter.GetAttribute("value");
                this.fieldsDetails.Add(field);
            }
        }

        public void Save()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("fields");
            document.AppendChild(root);
            // Going through FieldsDetails loads the document first when nothing was read yet, so
            // saving before reading keeps the fields that were on disk.
            foreach (IndexFieldDetails field in this.FieldsDetails)
            {
                XmlElement element = document.CreateElement("field");
                element.SetAttribute("name", field.FieldName);
                element.SetAttribute("weight", field.Weight.ToString(CultureInfo.InvariantCulture));
                element.SetAttribute("tag", field.FilterTag);
                if (field.IndexAttribute != null)
                    element.SetAttribute("attribute", field.IndexAttribute);
                foreach (KeyValuePair<string, string> pair in field.FilterAttributes)
                {
                    XmlElement filter = document.CreateElement("filter");
                    filter.SetAttribute("attribute", pair.Key);
                    filter.SetAttribute("value", pair.Value);
                    element.AppendChild(filter);
                }
                root.AppendChild(element);
            }

            string path = this.DocumentPath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            document.Save(path);
        }
    }
}
