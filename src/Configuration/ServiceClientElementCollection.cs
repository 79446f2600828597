using System.Configuration;

namespace Telerik.Search.Configuration
{
    /// <summary>
    /// Configuration collection of service client elements, keyed by their Name, with a public
    /// Insert for adding elements in code.
    /// </summary>
    public class ServiceClientElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ServiceClientElement();
        }

        protected override ConfigurationElement CreateNewElement(string elementName)
        {
            return new ServiceClientElement(elementName);
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Name is the key the base collection uses to find and compare elements.
            return ((ServiceClientElement)element).Name;
        }

        /// <summary>
        /// BaseAdd keys the element through GetElementKey above.
        /// </summary>
        public void Insert(ServiceClientElement element)
        {
            this.BaseAdd(element);
        }
    }
}
