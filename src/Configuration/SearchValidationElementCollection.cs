/*
 * Configuration collection of search validation rules, keyed by their match pattern.
 */
using System.Configuration;

namespace Telerik.Search.Configuration
{
    public class SearchValidationElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new SearchValidationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((SearchValidationElement)element).MatchPattern;
        }
    }
}
