/*
 * Reads a provider's Lucene index to produce statistics, paged full-text search results and a
 * highlighted snippet for each hit. Search gets the field names to query from GetFields, which
 * asks each configured indexer type for its fields and caches the result per provider. It then
 * parses the query across those fields, pages through the hits and builds each snippet from the
 * body fields. ResolveUrl turns stored paths into site URLs, relying on Crawler.UnresolveIndexPath
 * to remove a culture prefix. EnsureDirectoriesExist is also called by the indexing code to create
 * an empty index before first use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Telerik.Lucene.Net.Documents;
using Telerik.Lucene.Net.Highlight;
using Telerik.Lucene.Net.Analysis;
using Telerik.Lucene.Net.Index;
using Telerik.Lucene.Net.Search;
using Telerik.Lucene.Net.QueryParsers;
using Telerik.Lucene.Net.Analysis.Standard;
using System.Web.Security;
using System.IO;
using Telerik.Utilities;
using Telerik.Search.Configuration;
using Telerik.Lucene;
using System.Globalization;
using Telerik.Search.Common;
using Telerik.Web;
using Telerik.Security;

namespace Telerik.Search.Engine
{
    public sealed class SearchManager
    {
        /// <summary>
        /// Placed between field values in the text fed to the highlighter, between the returned
        /// fragments, and at the end of every snippet.
        /// </summary>
        public const string SEARCH_RESULTS_SEPARATOR = " <strong>...</strong> ";

        /// <summary>
        /// Gets the indexing statistics for all indexes.
        /// </summary>
        /// <returns></returns>
        public static IndexingStatistics GetIndexingStatistics(string provider)
        {
            // Creates an empty index first, so the reader has an index to open for a provider that
            // was never indexed.
            SearchManager.EnsureDirectoriesExist(provider);
            IndexingStatistics statistics = new IndexingStatistics();
            IndexReader reader = IndexReader.Open(PathUtil.GetIndexPhysicalPath(provider));
            try
            {
                // Terms are counted by walking the whole term enumeration, so the cost grows with
                // the size of the index's vocabulary.
                TermEnum terms = reader.Terms();
                while (terms.Next())
                {
                    statistics.IndexedTermsCount++;
                }
                terms.Close();
                // The index's last-modified value is passed to the DateTime tick constructor as
                // is.
                statistics.LastIndexedDate = new DateTime(IndexReader.LastModified(PathUtil.GetIndexPhysicalPath(provider)));
                // MaxDoc counts every document slot, including documents that are deleted but not
                // yet merged away.
                statistics.SpideredPagesCount = reader.MaxDoc();
            }
            finally
            {
                reader.Close();
            }
            return statistics;
        }

        /// <summary>
        /// Creates the index directories.
        /// </summary>
        /// <param name="indexingService">Indexing service</param>
        public static void EnsureDirectoriesExist(string indexingService)
        {
            // Only a missing directory triggers creation; an existing directory is left as it is.
            if (!Directory.Exists(PathUtil.GetIndexPhysicalPath(indexingService)))
            {
                // Opening a writer with create set, then closing it, writes an empty index that
                // IndexReader and IndexSearcher can open.
                IndexWriter writer = Crawler.GetIndexWriter(indexingService, true);
                writer.Optimize();
                writer.Close();
            }
        }

        /// <summary>
        /// Performs a search on given index name.
        /// </summary>
        /// <param name="searchQuery">Input, part of words or Lucene full search text.</param>
        /// <param name="indexName">The index name.</param>
        /// <returns></returns>
        public static IList<ResultItem> Search(string searchQuery, string indexName)
        {
            int temp;
            // Zero for both startIndex and max returns every hit, and the empty mode keeps the AND
            // default.
            return Search(searchQuery, indexName, 0, 0, string.Empty, true, out temp);
        }

        /// <summary>
        /// Performs a search on given index name.
        /// </summary>
        /// <param name="searchQuery">Input, part of words or Lucene full search text.</param>
        /// <param name="indexName">The index name.</param>
        /// <returns>IList with <see cref="ResultItem"/></returns>
        public static IList<ResultItem> Search(string searchQuery, string indexName, int startIndex, int max, string mode, out int totalItems)
        {
            return Search(searchQuery, indexName, startIndex, max, mode, true, out totalItems);
        }

        /// <summary>
        /// Performs a search on given index name.
        /// </summary>
        /// <param name="searchQuery">Input, part of words or Lucene full search text.</param>
        /// <param name="indexName">The index name.</param>
        /// <param name="startIndex">Start from.</param>
        /// <param name="max">Maximum items to return.</param>
        /// <param name="mode">The search mode. For example, "AnyWord".</param>
        /// <param name="escapeChars">Determines if the search query should be escaped before executing the search.</param>
        /// <param name="totalItems">The total found items.</param>
        /// <returns></returns>
        public static IList<ResultItem> Search(string searchQuery, string indexName, int startIndex, int max, string mode, bool escapeChars, out int totalItems)
        {
            IList<ResultItem> results = new List<ResultItem>();

            string[] searchFields = GetFields(indexName);

            string indexPath = PathUtil.GetIndexPhysicalPath(indexName);
            Telerik.Lucene.Net.Search.IndexSearcher searcher = new Telerik.Lucene.Net.Search.IndexSearcher(indexPath);
            try
            {
                // All terms must match unless mode is exactly AnyWord, which switches to OR. Any
                // other mode string, including AnyWord in a different casing, keeps AND.
                Telerik.Lucene.Net.QueryParsers.QueryParser.Operator modeValue = Telerik.Lucene.Net.QueryParsers.QueryParser.AND_OPERATOR;
                MultiFieldQueryParser parser = new MultiFieldQueryParser(searchFields, new StandardAnalyzer());
                if (!string.IsNullOrEmpty(mode))
                {
                    if (mode == "AnyWord")
                    {
                        modeValue = QueryParser.OR_OPERATOR;
                    }
                }
                parser.SetDefaultOperator(modeValue);

                if (escapeChars)
                {
                    // Escaping makes Lucene operators such as plus, minus, quotes and wildcards
                    // match as literal text; passing false allows full Lucene query syntax.
                    searchQuery = QueryParser.Escape(searchQuery);
                }
                // The parsed query is rewritten against the index, so prefix, wildcard and range
                // terms expand into concrete terms that the highlighter can score.
                Query searchedQuery = searcher.Rewrite(parser.Parse(searchQuery));
                Highlighter highlighter = new Highlighter(new QueryScorer(searchedQuery));

                Hits hits = searcher.Search(searchedQuery);
                totalItems = hits.Length();
                // max becomes an exclusive end index. With 25 hits, startIndex 0 and max 10 give
                // end 10, so hits 0 to 9 are returned. startIndex 20 and max 10 would pass 25, so
                // the end becomes 25 and hits 20 to 24 are returned. Max 0 returns every hit from
                // startIndex on, and a startIndex at or past the hit count returns an empty list.
                if (max == 0)
                {
                    max = totalItems;
                }
                else if (startIndex + max > totalItems)
                {
                    max = totalItems;
                }
                else
                {
                    max = startIndex + max;
                }

                for (int i = startIndex; i < max; i++)
                {
                    Document doc = hits.Doc(i);
                    ResultItem resultItem = new ResultItem();
                    resultItem.Title = doc.Get("title");
                    resultItem.Url = ResolveUrl(doc.Get("path"));
                    resultItem.Score = hits.Score(i);

                    #region Snippet

                    StringBuilder snippetText = new StringBuilder();
                    bool lastHasSeparator = false;
                    for (int j = 0; j < searchFields.Length; j++)
                    {
                        var fieldName = searchFields[j];
                        // Title, path, keywords and description are left out, so the snippet text
                        // is built from the other indexed fields.
                        if (fieldName.ToLower() != "title" && fieldName.ToLower() != "path" && fieldName.ToLower() != "keywords" && fieldName.ToLower() != "description")
                        {
                            string[] fieldValues = doc.GetValues(fieldName);
                            if (fieldValues != null && fieldValues.Length > 0)
                            {
                                for (int y = 0; y < fieldValues.Length; y++)
                                {
                                    // Empty values are skipped. A separator follows each value
                                    // except a field's last; for the values a and an empty string,
                                    // the text is a followed by one separator.
                                    if (fieldValues[y].Length > 0)
                                    {
                                        snippetText.Append(fieldValues[y]);
                                        lastHasSeparator = false;
                                        if (y < fieldValues.Length - 1)
                                        {
                                            snippetText.AppendLine(SEARCH_RESULTS_SEPARATOR);
                                            lastHasSeparator = true;
                                        }
                                    }
                                }
                            }
                            // lastHasSeparator stops the field separator from doubling the
                            // separator already written after a non-final value, as in the example
                            // above.
                            if (j < searchFields.Length - 1 && !lastHasSeparator)
                            {
                                snippetText.AppendLine(SEARCH_RESULTS_SEPARATOR);
                                lastHasSeparator = true;
                            }
                        }
                    }

                    // At most five fragments are taken, and the text is analyzed under the first
                    // search field's name, so the order from GetFields decides that field. With no
                    // matching fragment, the snippet ends up as the separator alone.
                    string[] bestFragments = highlighter.GetBestFragments(new StandardAnalyzer(), searchFields[0], snippetText.ToString(), 5);
                    resultItem.Snippet = string.Join(SEARCH_RESULTS_SEPARATOR, bestFragments);
                    // Trailing spaces and dots are trimmed before the separator is appended, so
                    // every snippet ends with the separator.
                    resultItem.Snippet = resultItem.Snippet.TrimEnd(' ', '.');
                    resultItem.Snippet += SEARCH_RESULTS_SEPARATOR;

                    #endregion
                    results.Add(resultItem);
                }
            }
            finally
            {
                searcher.Close();
            }
            return results;
        }

        /// <summary>
        /// Paths starting with a slash are returned unchanged. Other paths have any {culture}
        /// prefix removed and are resolved as application URLs; when a LanguageService URL service
        /// is registered, it turns the result into the URL for that culture.
        /// </summary>
        private static string ResolveUrl(string path)
        {
            if (path.StartsWith("/"))
                return path;
            CultureInfo culture = null;
            string relativeUrl = Crawler.UnresolveIndexPath(path, out culture);

            IUrlService service = UrlServices.GetService("LanguageService");
            if (service != null)
                return service.ResolveLanguageUrl(UrlPath.ResolveUrl(relativeUrl), culture);
            return UrlPath.ResolveUrl(relativeUrl);
        }

        /// <summary>
        /// Field names per provider, filled lazily by GetFields; the concurrent dictionary lets
        /// several requests read and fill it at once.
        /// </summary>
        static System.Collections.Concurrent.ConcurrentDictionary<string, string[]> idxFlds = new System.Collections.Concurrent.ConcurrentDictionary<string, string[]>();

        /// <summary>
        /// Empties the field cache so the next search recomputes field names from the configured
        /// indexers.
        /// </summary>
        internal void ClearCache()
        {
            idxFlds.Clear();
        }

        private static string[] GetFields(string provider)
        {
            string[] fields;
            // The field list is built once per provider. Each configured indexer type is created
            // with the provider's physical index path in append mode. Its field names are
            // collected without duplicates, in configuration order, and the indexer is closed
            // right after.
            if (!idxFlds.TryGetValue(provider, out fields))
            {
                List<string> names = new List<string>();
                foreach (IndexingTypeElement indexingType in ConfigHelper.Handler.Indexers)
                {
                    var type = Type.GetType(indexingType.Type);
                    BaseIndexer indexer = (BaseIndexer)Activator.CreateInstance(type, new object[] {
                            System.Web.HttpContext.Current.Server.MapPath(PathUtil.GetIndexVirtualPath(provider)),
                            provider,
                            true});
                    try
                    {
                        foreach (IIndexFieldDetails indexField in indexer.IndexFields)
                        {
                            if (!names.Contains(indexField.FieldName))
                            {
                                names.Add(indexField.FieldName);
                            }
                        }
                    }
                    finally
                    {
                        if (indexer != null)
                        {
                            indexer.Close();
                        }
                    }
                }
                fields = names.ToArray();
                // An empty list is returned but not cached, so it is worked out again on the next
                // search.
                if (names.Count > 0)
                {
                    idxFlds[provider] = fields;
                }
            }
            return fields;
        }
    }
}
