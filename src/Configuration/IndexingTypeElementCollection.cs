/*
 * Configuration collection of indexing type elements, keyed by their extension or MIME type.
 */
using System.Configuration;

namespace Telerik.Search.Configuration
{
    public class IndexingTypeElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new IndexingTypeElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((IndexingTypeElement)element).ExtensionOrMimeType;
        }
    }
}
