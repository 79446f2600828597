/*
 * Builds a provider's Lucene index from two sources: URLs downloaded over HTTP, and content items
 * supplied in memory. Index creates the index if its directory is missing. Then, under one
 * process-wide lock, it feeds URLs through SpiderURLs and items through IndexContent. Both ask
 * GetIndexer for one indexer per file extension or MIME type, and these indexers are shared
 * through a dictionary that lives only for that call. Every indexer opened during the call is
 * closed at its end, and a non-append call that opened none writes an empty index.
 * UnresolveIndexPath splits a culture prefix off stored paths for search result URLs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Telerik.Framework;
using Telerik.Lucene.Net.Analysis;
using Telerik.Lucene.Net.Analysis.Standard;
using Telerik.Lucene.Net.Index;
using Telerik.Search.Common;
using Telerik.Search.Configuration;
using Telerik.Utilities;
using Telerik.Framework.Utilities;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;
using System.Globalization;
using Telerik.Framework.Search;
using Telerik.Security;
using System.Web.Security;

namespace Telerik.Search.Engine
{
    /// <summary>
    /// Holds logic for traversing registered sites.
    /// </summary>
    internal static class Crawler
    {
        /// <summary>
        /// Serializes every Index call in this process, so two runs never write through separate
        /// indexer sets at the same time.
        /// </summary>
        private static object syncLock = new object();
        /// <summary>
        /// Sent as the User-Agent header on each crawl request; it carries this assembly's version
        /// number.
        /// </summary>
        private static string userAgent = "Sitefinity Crawler " + typeof(Crawler).Assembly.GetName().Version;
        /// <summary>
        /// Backing field for CultureRegex, created on first use.
        /// </summary>
        private static Regex cultureRegex;

        #region Static Methods
        /// <summary>
        /// Indexes and serializes the specified URLs.
        /// </summary>
        /// <param name="provider">indexing service name.</param>
        /// <param name="urls">A string array which contains the urls which will be crawled.</param>
        public static void Index(string provider, string[] urls, bool appendToIndex)
        {
            Index(provider, urls, null, appendToIndex);
        }

        /// <summary>
        /// Indexes and serializes the specified contents.
        /// </summary>
        /// <param name="provider">indexing service name.</param>
        /// <param name="data">A string array which contains the urls which will be crawled.</param>
        public static void Index(string provider, LinkedList<IIndexerInfo> data, bool appendToIndex)
        {
            Index(provider, null, data, appendToIndex);
        }

        /// <summary>
        /// Indexes and serializes the specified URLs and contents.
        /// </summary>
        /// <param name="provider">indexing service name.</param>
        /// <param name="urls">A string array which contains the urls which will be crawled.</param>
        /// <param name="data">A string array which contains the urls which will be crawled.</param>
        public static void Index(string provider, string[] urls, LinkedList<IIndexerInfo> data, bool appendToIndex)
        {
            if (string.IsNullOrEmpty(provider))
                throw new ArgumentNullException("provider");

            // Creates an empty index first when the provider's index directory does not exist yet,
            // so the indexers below have an index to open.
            SearchManager.EnsureDirectoriesExist(provider);

            lock (syncLock)
            {
                // Indexers are keyed by extension or MIME type and reused for every URL or item of
                // that kind within this call. Both phases share the dictionary, so URLs and
                // content of the same kind write through one indexer.
                Dictionary<string, BaseIndexer> indexers = new Dictionary<string, BaseIndexer>();
                try
                {
                    if (urls != null)
                    {
                        SpiderURLs(provider, urls, appendToIndex, indexers);
                    }

                    if (data != null)
                    {
                        IndexContent(provider, data, appendToIndex, indexers);
                    }
                }
                finally
                {
                    // The indexers are closed whether the run ends or fails, so their writers are
                    // always released.
                    foreach (var item in indexers.Values)
                    {
                        item.Close();
                    }
                }

                // No indexer was opened, which happens when both inputs are null or empty. A
                // non-append run then still opens a writer with create set, which leaves an empty
                // index in place of the old one; an append run leaves the index as it is.
                if (indexers.Values.Count == 0)
                {
                    if (!appendToIndex)
                    {
                        IndexWriter writer = GetIndexWriter(provider, !appendToIndex);
                        writer.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the index writer for the index in a particular directory.
        /// </summary>
        /// <param name="indexName">The name of the index.</param>
        /// <param name="createIndex">Determines whether the index should be created.</param>
        /// <returns>An instance of the index writer.</returns>
        public static IndexWriter GetIndexWriter(string indexName, bool createIndex)
        {
            var dataManager = new IndexDataManager();
            // With createIndex true the writer starts a new index at that path, replacing what was
            // there; with false it opens the existing one. The caller owns the writer and must
            // close it, as Index and SearchManager.EnsureDirectoriesExist do.
            IndexWriter writer = new IndexWriter(PathUtil.GetIndexPhysicalPath(indexName), new StandardAnalyzer(), createIndex);
            // The compound-file choice comes from the default data provider's useCompoundIndexFile
            // setting.
            writer.SetUseCompoundFile(dataManager.Provider.UseCompoundIndexFile);

            return writer;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Indexes each in-memory item in list order and drains the caller's list as it goes.
        /// </summary>
        private static void IndexContent(string provider, LinkedList<IIndexerInfo> data, bool appendToIndex, Dictionary<string, BaseIndexer> indexers)
        {
            LinkedListNode<IIndexerInfo> node = data.First;
            while (node != null)
            {
                string type;
                var item = node.Value;

                // The indexer key is the MIME type when given, otherwise the lower-cased extension
                // of the item's path; for example, an item with no MIME type and path
                // docs/Report.PDF is keyed .pdf.
                if (string.IsNullOrEmpty(item.MimeType))
                    type = Path.GetExtension(item.Path).ToLower();
                else
                    type = item.MimeType;

                var indexer = GetIndexer(type, indexers, provider, appendToIndex);

                indexer.AddDataToIndex(item.GetData(), item.ResolveIndexPath(), item.Encoding, item.ItemID);

                // The next node is read before the first one is removed, so the walk continues
                // after the processed node leaves the list. The list is empty when the loop ends,
                // and if AddDataToIndex throws, the items already indexed are already gone from
                // it.
                node = node.Next;
                data.RemoveFirst();
            }
        }

        /// <summary>
        /// Splits a stored path of the form {culture}rest into its culture and the rest; for
        /// example, {de-DE}/products.aspx gives culture de-DE and /products.aspx. A path without
        /// that prefix comes back unchanged with the invariant culture.
        /// </summary>
        internal static string UnresolveIndexPath(string path, out CultureInfo culture)
        {
            var m = CultureRegex.Match(path);

            if (m.Success)
            {
                culture = CultureInfo.GetCultureInfo(m.Groups[1].Value);
                return m.Groups[2].Value;
            }
            culture = CultureInfo.InvariantCulture;
            return path;
        }

        /// <summary>
        /// Group 1 captures the culture name up to the closing brace, with no whitespace; group 2
        /// captures the remainder of the path.
        /// </summary>
        private static Regex CultureRegex
        {
            get
            {
                if (cultureRegex == null)
                    cultureRegex = new Regex(@"^{(\S+)}(.*)", RegexOptions.Compiled);
                return cultureRegex;
            }
        }

        /// <summary>
        /// Downloads each URL with one WebClient, authenticated by the crawler credentials from
        /// configuration, and passes the bytes to the indexer for the URL's extension.
        /// </summary>
        private static void SpiderURLs(string provider, string[] urls, bool appendToIndex, Dictionary<string, BaseIndexer> indexers)
        {
            HttpCookie authCookie = null;
            string userName = ConfigHelper.Handler.CrawlerCredentials.UserName;
            string password = ConfigHelper.Handler.CrawlerCredentials.Password;
            string connectionType = ConfigHelper.Handler.CrawlerCredentials.AuthenticationMode;

            // In Forms mode with no configured user name, the crawler reuses the forms cookie of
            // the current request when that request is authenticated; with a user name, a fresh
            // cookie is issued only if the user and password validate. Otherwise authCookie stays
            // null and requests go out without a cookie.
            if (connectionType.Equals("Forms", StringComparison.OrdinalIgnoreCase))
            {
                if (string.IsNullOrEmpty(userName))
                {
                    if (HttpContext.Current != null)
                    {
                        HttpRequest request = HttpContext.Current.Request;
                        if (request != null && request.IsAuthenticated)
                        {
                            authCookie = HttpContext.Current.Request.Cookies[FormsAuthentication.FormsCookieName];
                        }
                    }
                }
                else if (UserManager.Default.ValidateUser(userName, password))
                {
                    authCookie = FormsAuthentication.GetAuthCookie(userName, false, FormsAuthentication.FormsCookiePath);
                }
            }

            using (WebClient client = new WebClient())
            {
                // Every mode other than Forms sends the configured user name and password as
                // network credentials instead of a cookie.
                if (connectionType.Equals("forms", StringComparison.OrdinalIgnoreCase))
                {
                    if (authCookie != null)
                        client.Headers.Set("Cookie", authCookie.Name + "=" + authCookie.Value);
                }
                else
                    client.Credentials = new NetworkCredential(userName, password);

                for (int i = 0; i < urls.Length; i++)
                {
                    // The indexer is picked from the URL's extension before the download, for
                    // example .aspx for /news/item.aspx, so a URL whose download fails still opens
                    // an indexer for its kind.
                    var indexer = GetIndexer(Path.GetExtension(urls[i]), indexers, provider, appendToIndex);

                    client.Headers.Set("User-Agent", userAgent);

                    byte[] data = null;
                    // A failed download is logged and the URL is skipped; the loop goes on with
                    // the next one.
                    try
                    {
                        data = client.DownloadData(urls[i]);
                    }
                    catch (Exception ex)
                    {
                        Telerik.Utilities.Log.Exception(new IndexExcepton(String.Format(Search.Resources.Messages.IndexingError, urls[i]), ex));
                    }

                    if (data != null && data.Length > 0)
                    {
                        try
                        {

                            Encoding encoding = client.Encoding;
                            // HTML pages are converted by the encoding helper to UTF-16 and marked
                            // as Unicode, so the HTML indexer reads them with one known encoding.
                            // Other indexers get the bytes as downloaded, with the client's
                            // encoding.
                            if (indexer is HtmlIndexer)
                            {
                                encoding = Encoding.Unicode;
                                data = HtmlPageEncodingHelper.GetEncodedDataForHtmlPage(client, data, Encoding.Unicode, urls[i]);
                            }
                            indexer.AddDataToIndex(data, urls[i], encoding);
                        }
                        catch (Exception ex)
                        {
                            Telerik.Utilities.Log.Exception(ex);
                            // Indexing errors are logged and rethrown, which ends the crawl. The
                            // exception is errors whose message contains the invalid-virtual-path
                            // resource text; these only skip that URL.
                            if (!ex.Message.Contains(Search.Resources.Messages.Not_Valid_Virtual_Path))
                                throw ex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the indexer cached for the key in this run, or creates one. The first configured
        /// indexing type whose extension or MIME type matches the key case-insensitively is
        /// instantiated by its type name; a plain BaseIndexer is used when no type matches. The new
        /// indexer is added to the dictionary so Index can close it later.
        /// </summary>
        private static BaseIndexer GetIndexer(string key, Dictionary<string, BaseIndexer> indexers, string provider, bool appendToIndex)
        {
            BaseIndexer indexer;

            if (!indexers.TryGetValue(key, out indexer))
            {
                foreach (IndexingTypeElement indexingType in ConfigHelper.Handler.Indexers)
                {
                    if (indexingType.ExtensionOrMimeType.Equals(key, StringComparison.OrdinalIgnoreCase))
                    {
                        var type = Type.GetType(indexingType.Type);

                        // The constructor arguments follow the same order as the BaseIndexer
                        // fallback below: physical index path, provider and append flag. The
                        // virtual index path is mapped through the current request's server
                        // object.
                        indexer = (BaseIndexer)Activator.CreateInstance(type,
                            HttpContext.Current.Server.MapPath(PathUtil.GetIndexVirtualPath(provider)),
                            provider,
                            appendToIndex);
                        break;
                    }
                }

                if (indexer == null)
                {
                    indexer = new BaseIndexer(HttpContext.Current.Server.MapPath(PathUtil.GetIndexVirtualPath(provider)), provider, appendToIndex);
                }

                indexers.Add(key, indexer);
            }

            return indexer;
        }

        #endregion
    }
}
