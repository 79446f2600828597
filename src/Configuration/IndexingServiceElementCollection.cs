/*
 * Configuration collection of indexing service elements, keyed by their Name, with a public Insert
 * for adding elements in code.
 */
using System.Configuration;

namespace Telerik.Search.Configuration
{
    public class IndexingServiceElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new IndexingServiceElement();
        }

        protected override ConfigurationElement CreateNewElement(string elementName)
        {
            return new IndexingServiceElement(elementName);
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Name is the key the base collection uses to find and compare elements.
            return ((IndexingServiceElement)element).Name;
        }

        /// <summary>
        /// BaseAdd keys the element through GetElementKey above.
        /// </summary>
        public void Insert(IndexingServiceElement element)
        {
            this.BaseAdd(element);
        }
    }
}
