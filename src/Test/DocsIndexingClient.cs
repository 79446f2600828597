/*
 * Supplies documents to the search indexer by handing over file paths instead of content.
 * Initialize reads the "indexDocs" flag from the settings dictionary, and GetUrlsToIndex uses that
 * flag to return either no paths or two fixed files under the application's physical root.
 * Settings gives the default dictionary, with the flag off. SettingsControl names
 * DocsIndexSettings, whose GetSettings writes the same "indexDocs" key that Initialize later
 * parses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Web;
using System.Collections;
using Telerik.Framework.Search;

namespace Telerik.Search.Test
{
	/// <summary>
	/// Indexing client that supplies documents from the application folder.
	/// </summary>
	internal class DocsIndexingClient : IIndexingServiceClient, IServiceClientInfo
	{
		#region IIndexingServiceClient Members

        public string Name
        {
            get { return "DocumentIndex"; }
        }

        public string Description
        {
            get { return "DocumentIndex"; }
        }

        public string[] GetUrlsToIndex()
        {
            // Until Initialize sets the flag it stays false, so an uninitialized client yields an
            // empty array rather than null.
            if (!indexDocs)
            {
                return new string[0];
            }
             

            string[] result = new string[2];

            // The file name is appended straight onto the physical root with no separator added,
            // and HttpContext.Current must be set, so this only works during a request.
            result[0] = HttpContext.Current.Request.PhysicalApplicationPath + @"last year exam answer.pdf";
            result[1] = HttpContext.Current.Request.PhysicalApplicationPath + @"MiniDictionary.docx";
          
            return result;
        }

        public event EventHandler<IndexEventArgs> Index;

        public void Initialize(IDictionary<string, string> settings)
        {
            
            // bool.Parse accepts "True" and "False" in any case, which is what Checked.ToString()
            // produces in the settings control. A missing key throws KeyNotFoundException and
            // other text throws FormatException.
            indexDocs = bool.Parse(settings["indexDocs"]);
            
        }

        #endregion


        #region IIndexingServiceClient Members


        public Type ClientType
        {
            get
            {
                return typeof(DocsIndexingClient);
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }



        string IServiceClientInfo.Description
        {
            get
            {
                return this.Description;
            }
            set
            {
                this.Parent.Description = value;
            }
        }

        public Guid ID
        {
            get
            {
                return this.Parent.ID;
            }
            set
            {
                this.Parent.ID = value;
            }
        }

        string IServiceClientInfo.Name
        {
            get
            {
                return this.Name;
            }
            set
            {
                this.Parent.Name = value;
            }
        }

        public IIndexingServiceInfo Parent
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public IDictionary<string, string> Settings
        {
            get
            {
                // A new dictionary is built on every read, so changing the returned instance has
                // no effect on later reads.
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add("indexDocs", "false");
                return dictionary;
            }
        }

        public RetrievalMethod DataRetrievalMethod
        {
            get
            {
                // ByUrl means the content is reached through the paths from GetUrlsToIndex, while
                // GetContentToIndex returns null.
                return RetrievalMethod.ByUrl;
            }
        }

        public IIndexerInfo[] GetContentToIndex()
        {
            return null;
        }

        private bool indexDocs;
        #endregion



        #region IIndexingServiceClient Members


        public string SettingsControl
        {
            get
            {
                // Builds a "Namespace.Type, AssemblyName" string, the form that Type.GetType can
                // resolve to load the settings control.
                return typeof(DocsIndexSettings).FullName + ", " + typeof(DocsIndexSettings).Assembly.GetName().Name;
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public string ViewSettingsControl
        {
            get
            {
                return "Telerik.Search.Test.SearchViewControl, Telerik.Search";
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        #endregion
    }
}
