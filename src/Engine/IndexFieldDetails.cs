using System.Collections.Generic;

namespace Telerik.Search.Engine
{
    /// <summary>
    /// An index field filled from an HTML tag: the text inside FilterTag, or the value of its
    /// IndexAttribute, when the tag has none of FilterAttributes or any one of them matches.
    /// </summary>
    public class IndexFieldDetails : IIndexFieldDetails
    {
        private string fieldName;
        private float weight;
        private string filterTag = string.Empty;
        private string indexAttribute;
        private Dictionary<string, string> filterAttributes = new Dictionary<string, string>();

        public IndexFieldDetails(string fieldName, float weight)
        {
            this.fieldName = fieldName;
            this.weight = weight;
        }

        public string FieldName
        {
            get { return this.fieldName; }
        }

        public float Weight
        {
            get { return this.weight; }
        }

        public string FilterTag
        {
            get { return this.filterTag; }
            set { this.filterTag = value ?? string.Empty; }
        }

        public string IndexAttribute
        {
            get { return this.indexAttribute; }
            set { this.indexAttribute = value; }
        }

        public Dictionary<string, string> FilterAttributes
        {
            get { return this.filterAttributes; }
        }
    }
}
