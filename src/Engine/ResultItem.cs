/*
 * Holds one search result for display: title, snippet, URL and a floating-point score, all plain
 * settable properties.
 */
namespace Telerik.Search.Engine
{
    public class ResultItem
    {
        private string title;
        private string snippet;
        private string url;
        private float score;

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Snippet
        {
            get { return snippet; }
            set { snippet = value; }
        }

        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        public float Score
        {
            get { return score; }
            set { score = value; }
        }
    }
}
