<%@ Page Language="C#" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="Telerik.Framework.Search" %>
<%@ Import Namespace="Telerik.Search.Common" %>
<%@ Import Namespace="Telerik.Search.Engine" %>
<script runat="server">
    // A caller of the module's API, as another module of the host would be; the tests put it into
    // the site. Commands and values come in the query string, results go out as plain text.

    /// <summary>A content item whose text and index path the caller gives.</summary>
    public class Note : IIndexerInfo
    {
        public string Text;
        public string Path { get; set; }
        public string MimeType { get { return "text/plain"; } }
        public Encoding Encoding { get { return Encoding.UTF8; } }
        public Guid ItemID { get; set; }
        public byte[] GetData() { return Encoding.UTF8.GetBytes(this.Text); }
        public string ResolveIndexPath() { return this.Path; }
    }

    /// <summary>A client that another module registers; the caller raises its Index event.</summary>
    public class EventClient : IIndexingServiceClient
    {
        public static EventClient Last;
        public event EventHandler<IndexEventArgs> Index;
        public EventClient() { Last = this; }
        public void Initialize(IDictionary<string, string> settings) { }
        public string[] GetUrlsToIndex() { return null; }
        public IIndexerInfo[] GetContentToIndex() { return null; }
        public void Raise(IndexEventArgs e) { this.Index(this, e); }
    }

    /// <summary>A service of the index with one EventClient, registered as another module would.</summary>
    IndexingService EventService(string index)
    {
        var clientInfo = new Telerik.Search.ServiceClientInfo { Name = "EventClient" };
        clientInfo.ClientType = typeof(EventClient);
        IndexingManager.ServiceClients["EventClient"] = clientInfo;
        var serviceInfo = new Telerik.Search.IndexingServiceInfo { Name = index };
        serviceInfo.ServiceClients.Add(new Telerik.Search.ServiceClientInfo { Name = "EventClient" });
        return new IndexingService(serviceInfo);
    }

    string[] Values(string name)
    {
        return Request.QueryString.GetValues(name) ?? new string[0];
    }

    LinkedList<IIndexerInfo> Notes()
    {
        var notes = new LinkedList<IIndexerInfo>();
        string[] paths = Values("path"), texts = Values("text"), ids = Values("id");
        for (int i = 0; i < paths.Length; i++)
            notes.AddLast(new Note { Path = paths[i], Text = texts[i], ItemID = new Guid(ids[i]) });
        return notes;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        Response.ContentType = "text/plain";
        string index = Request.QueryString["index"];
        bool append = Request.QueryString["append"] != "false";
        switch (Request.QueryString["do"])
        {
            case "urls":
                IndexingManager.StartIndexing(index, Values("url"), append);
                break;
            case "content":
                IndexingManager.StartIndexing(index, Notes(), append);
                break;
            case "deleteUrls":
                IndexingManager.DeleteDocumentsFromIndex(index, Values("url"));
                break;
            case "deleteIds":
                IndexingManager.DeleteDocumentsFromIndex(index, Values("id").Select(id => new Guid(id)).ToArray());
                break;
            case "fields":
                var field = new IndexFieldDetails(Request.QueryString["name"], float.Parse(Request.QueryString["weight"]));
                field.FilterTag = Request.QueryString["tag"];
                IndexingManager.AddIndexingFields(index, new List<IndexFieldDetails> { field });
                break;
            case "service":
                IndexingManager.StartIndexing(EventService(index), true);
                break;
            case "hold":
                // Another application holds the index's lock for a second, as during its own run.
                var held = new FileStream(PathUtil.GetIndexPhysicalPath(index) + "/../syncFile.sync", FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
                System.Threading.ThreadPool.QueueUserWorkItem(state => { System.Threading.Thread.Sleep(1000); held.Close(); File.Delete(held.Name); });
                IndexingManager.StartIndexing(index, Notes(), true);
                break;
            case "event":
                EventService(index);
                EventClient.Last.Raise(new IndexEventArgs
                {
                    CommandName = Request.QueryString["command"],
                    Urls = Values("url"),
                    Ids = Values("id").Select(id => new Guid(id)).ToArray(),
                    Content = Notes()
                });
                break;
            case "search":
                int total;
                var items = SearchManager.Search(Request.QueryString["q"], index, int.Parse(Request.QueryString["start"] ?? "0"),
                    int.Parse(Request.QueryString["max"] ?? "0"), Request.QueryString["mode"], Request.QueryString["escape"] != "false", out total);
                Response.Write("total " + total + "\n");
                foreach (ResultItem item in items)
                    Response.Write(item.Url + "\n");
                return;
        }
        var statistics = SearchManager.GetIndexingStatistics(index);
        Response.Write("words " + statistics.IndexedTermsCount + " pages " + statistics.SpideredPagesCount + "\n");
    }
</script>
