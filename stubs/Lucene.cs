// Stand-in for the maker's Lucene fork (the Telerik.Lucene.Net.* namespaces, a Lucene 2.x API).
// No registry serves that fork, so this is a thin adapter with only the members that the module
// calls, each handing its work on to Lucene.Net 4.8.
using System;
using System.Collections.Generic;
using System.IO;
using LA = Lucene.Net.Analysis;
using LD = Lucene.Net.Documents;
using LH = Lucene.Net.Search.Highlight;
using LI = Lucene.Net.Index;
using LQ = Lucene.Net.QueryParsers.Classic;
using LS = Lucene.Net.Search;
using LStore = Lucene.Net.Store;
using LuceneVersion = Lucene.Net.Util.LuceneVersion;

namespace Telerik.Lucene.Net.Analysis
{
    /// <summary>
    /// Wraps each Lucene 2.x type the module uses around its Lucene.Net 4.8 counterpart, held in an
    /// internal Inner member, so calls pass straight through. Writers at one path share a single
    /// 4.8 writer, counted in a static table, and readers delete through that same shared writer.
    /// </summary>
    public abstract class Analyzer
    {
        internal abstract LA.Analyzer Inner { get; }
    }
}

namespace Telerik.Lucene.Net.Analysis.Standard
{
    public class StandardAnalyzer : Analyzer
    {
        private readonly LA.Analyzer inner = new LA.Standard.StandardAnalyzer(LuceneVersion.LUCENE_48);

        internal override LA.Analyzer Inner
        {
            get { return this.inner; }
        }
    }
}

namespace Telerik.Lucene.Net.Documents
{
    public sealed class Document
    {
        internal readonly LD.Document Inner;

        public Document() : this(new LD.Document()) { }

        internal Document(LD.Document inner)
        {
            this.Inner = inner;
        }

        public void Add(Field field)
        {
            this.Inner.Add(field.Inner);
        }

        public string Get(string name)
        {
            return this.Inner.Get(name);
        }

        public string[] GetValues(string name)
        {
            return this.Inner.GetValues(name);
        }
    }

    public sealed class Field
    {
        public sealed class Store
        {
            public static readonly Store YES = new Store();
            private Store() { }
        }

        /// <summary>TOKENIZED is analysed text; NO_NORMS is one untokenised term without norms.</summary>
        public sealed class Index
        {
            public static readonly Index TOKENIZED = new Index(LD.TextField.TYPE_STORED);
            public static readonly Index NO_NORMS = new Index(LD.StringField.TYPE_STORED);
            internal readonly LD.FieldType Type;
            private Index(LD.FieldType type) { this.Type = type; }
        }

        internal readonly LD.Field Inner;

        /// <summary>
        /// The store argument is ignored and every such field is stored, whereas Lucene 2.x leaves
        /// a Store.NO field unstored.
        /// </summary>
        public Field(string name, string value, Store store, Index index)
        {
            this.Inner = new LD.Field(name, value ?? string.Empty, index.Type);
        }

        /// <summary>Stored bytes, not indexed.</summary>
        public Field(string name, byte[] value, Store store)
        {
            this.Inner = new LD.StoredField(name, value);
        }

        public void SetBoost(float boost)
        {
            this.Inner.Boost = boost;
        }
    }
}

namespace Telerik.Lucene.Net.Index
{
    using Telerik.Lucene.Net.Analysis;

    public class Term
    {
        internal readonly LI.Term Inner;

        public Term(string field, string text)
        {
            this.Inner = new LI.Term(field, text);
        }
    }

    /// <summary>
    /// The 2.x writer at a path. Writers opened at the same path in this process share one Lucene
    /// writer (the old API let several indexers of one run write the same index); the first one
    /// decides whether the index is created anew, and the last Close commits.
    /// </summary>
    public class IndexWriter
    {
        private class Shared
        {
            public LStore.FSDirectory Directory;
            public LI.IndexWriter Writer;
            public int Users;
        }

        private static readonly Dictionary<string, Shared> open = new Dictionary<string, Shared>(StringComparer.Ordinal);
        private readonly string key;
        private Shared shared;

        /// <summary>create makes a new, empty index; otherwise the existing index is appended to,
        /// and a missing one fails.</summary>
        public IndexWriter(string path, Analyzer analyzer, bool create)
        {
            // Lucene 2.x refuses a second writer on an index whose write lock is held; here a
            // second writer at the same full path joins the first instead.
            this.key = System.IO.Path.GetFullPath(path);
            this.shared = Acquire(this.key, analyzer.Inner, create);
        }

        internal static LI.IndexWriter Acquire(string path, bool create)
        {
            return Acquire(System.IO.Path.GetFullPath(path), new LA.Standard.StandardAnalyzer(LuceneVersion.LUCENE_48), create).Writer;
        }

        private static Shared Acquire(string key, LA.Analyzer analyzer, bool create)
        {
            lock (open)
            {
                Shared s;
                if (!open.TryGetValue(key, out s))
                {
                    s = new Shared();
                    s.Directory = LStore.FSDirectory.Open(new DirectoryInfo(key));
                    var config = new LI.IndexWriterConfig(LuceneVersion.LUCENE_48, analyzer);
                    config.OpenMode = create ? LI.OpenMode.CREATE : LI.OpenMode.APPEND;
                    try
                    {
                        s.Writer = new LI.IndexWriter(s.Directory, config);
                    }
                    catch
                    {
                        s.Directory.Dispose();
                        throw;
                    }
                    open.Add(key, s);
                }
                s.Users++;
                return s;
            }
        }

        internal static void Release(string path)
        {
            string key = System.IO.Path.GetFullPath(path);
            lock (open)
            {
                Shared s;
                if (open.TryGetValue(key, out s) && --s.Users == 0)
                {
                    open.Remove(key);
                    s.Writer.Dispose();
                    s.Directory.Dispose();
                }
            }
        }

        public void SetUseCompoundFile(bool value)
        {
            // The setting goes on the shared writer's config, so it changes every writer open at
            // this path, not only this one.
            this.shared.Writer.Config.UseCompoundFile = value;
        }

        public void AddDocument(Telerik.Lucene.Net.Documents.Document document)
        {
            this.shared.Writer.AddDocument(document.Inner);
        }

        /// <summary>Merges the index into one segment.</summary>
        public void Optimize()
        {
            this.shared.Writer.ForceMerge(1);
        }

        /// <summary>
        /// Only the Close that drops the last user disposes the shared writer and so commits; in
        /// Lucene 2.x each writer's Close commits its own changes.
        /// </summary>
        public void Close()
        {
            if (this.shared != null)
            {
                this.shared = null;
                Release(this.key);
            }
        }
    }

    public class IndexReader
    {
        private readonly string path;
        private LI.DirectoryReader reader;
        private LStore.FSDirectory directory;
        private LI.IndexWriter writer;

        private IndexReader(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Nothing is opened here, so a missing or unreadable index fails at the first MaxDoc or
        /// Terms call instead, not at Open as in Lucene 2.x.
        /// </summary>
        public static IndexReader Open(string path)
        {
            return new IndexReader(path);
        }

        private LI.DirectoryReader Reader
        {
            get
            {
                if (this.reader == null)
                {
                    this.directory = LStore.FSDirectory.Open(new DirectoryInfo(this.path));
                    this.reader = LI.DirectoryReader.Open(this.directory);
                }
                return this.reader;
            }
        }

        /// <summary>Deletes through a writer of this reader's own, committed on Close.</summary>
        public void DeleteDocuments(Term term)
        {
            // Unlike Lucene 2.x, where a reader deletes under its own write lock, deletions go to
            // the path's shared writer and stay uncommitted until its last user releases it, even
            // after this reader's Close.
            if (this.writer == null)
                this.writer = IndexWriter.Acquire(this.path, false);
            this.writer.DeleteDocuments(term.Inner);
        }

        /// <summary>Walks every term of every field.</summary>
        public TermEnum Terms()
        {
            return new TermEnum(AllTerms(this.Reader));
        }

        /// <summary>One step for each term; the terms themselves are not decoded.</summary>
        private static IEnumerable<LI.TermsEnum> AllTerms(LI.IndexReader reader)
        {
            LI.Fields fields = LI.MultiFields.GetFields(reader);
            if (fields == null)
                yield break;
            foreach (string field in fields)
            {
                LI.Terms terms = fields.GetTerms(field);
                if (terms == null)
                    continue;
                LI.TermsEnum e = terms.GetEnumerator();
                while (e.MoveNext())
                    yield return e;
            }
        }

        public int MaxDoc()
        {
            return this.Reader.MaxDoc;
        }

        /// <summary>The time of the index's last commit, as DateTime ticks.</summary>
        public static long LastModified(string path)
        {
            using (var dir = LStore.FSDirectory.Open(new DirectoryInfo(path)))
            {
                string segments = LI.SegmentInfos.GetLastCommitSegmentsFileName(dir);
                return File.GetLastWriteTime(System.IO.Path.Combine(path, segments)).Ticks;
            }
        }

        public void Close()
        {
            if (this.writer != null)
            {
                this.writer = null;
                IndexWriter.Release(this.path);
            }
            if (this.reader != null)
            {
                this.reader.Dispose();
                this.directory.Dispose();
                this.reader = null;
            }
        }
    }

    public class TermEnum
    {
        private readonly IEnumerator<LI.TermsEnum> terms;

        internal TermEnum(IEnumerable<LI.TermsEnum> terms)
        {
            this.terms = terms.GetEnumerator();
        }

        public bool Next()
        {
            return this.terms.MoveNext();
        }

        public void Close()
        {
            this.terms.Dispose();
        }
    }
}

namespace Telerik.Lucene.Net.Search
{
    using Telerik.Lucene.Net.Documents;

    public class Query
    {
        internal readonly LS.Query Inner;

        internal Query(LS.Query inner)
        {
            this.Inner = inner;
        }
    }

    public class IndexSearcher
    {
        private readonly LStore.FSDirectory directory;
        private readonly LI.DirectoryReader reader;
        private readonly LS.IndexSearcher searcher;

        public IndexSearcher(string path)
        {
            this.directory = LStore.FSDirectory.Open(new DirectoryInfo(path));
            this.reader = LI.DirectoryReader.Open(this.directory);
            this.searcher = new LS.IndexSearcher(this.reader);
        }

        public Query Rewrite(Query query)
        {
            return new Query(this.searcher.Rewrite(query.Inner));
        }

        /// <summary>Every hit, in score order.</summary>
        public Hits Search(Query query)
        {
            LS.TopDocs top = this.searcher.Search(query.Inner, Math.Max(1, this.reader.MaxDoc));
            return new Hits(this.searcher, top.ScoreDocs);
        }

        public void Close()
        {
            this.reader.Dispose();
            this.directory.Dispose();
        }
    }

    public class Hits
    {
        private readonly LS.IndexSearcher searcher;
        private readonly LS.ScoreDoc[] docs;

        internal Hits(LS.IndexSearcher searcher, LS.ScoreDoc[] docs)
        {
            this.searcher = searcher;
            this.docs = docs;
        }

        public int Length()
        {
            return this.docs.Length;
        }

        public Document Doc(int n)
        {
            return new Document(this.searcher.Doc(this.docs[n].Doc));
        }

        public float Score(int n)
        {
            return this.docs[n].Score;
        }
    }
}

namespace Telerik.Lucene.Net.QueryParsers
{
    using Telerik.Lucene.Net.Analysis;
    using Telerik.Lucene.Net.Search;

    public class QueryParser
    {
        public sealed class Operator
        {
            internal readonly LQ.Operator Value;
            internal Operator(LQ.Operator value) { this.Value = value; }
        }

        public static readonly Operator AND_OPERATOR = new Operator(LQ.Operator.AND);
        public static readonly Operator OR_OPERATOR = new Operator(LQ.Operator.OR);

        internal readonly LQ.QueryParserBase Inner;

        internal QueryParser(LQ.QueryParserBase inner)
        {
            this.Inner = inner;
        }

        public void SetDefaultOperator(Operator op)
        {
            this.Inner.DefaultOperator = op.Value;
        }

        public Query Parse(string query)
        {
            return new Query(this.Inner.Parse(query));
        }

        public static string Escape(string s)
        {
            return LQ.QueryParserBase.Escape(s);
        }
    }

    public class MultiFieldQueryParser : QueryParser
    {
        public MultiFieldQueryParser(string[] fields, Analyzer analyzer)
            : base(new LQ.MultiFieldQueryParser(LuceneVersion.LUCENE_48, fields, analyzer.Inner))
        {
        }
    }
}

namespace Telerik.Lucene.Net.Highlight
{
    using Telerik.Lucene.Net.Analysis;
    using Telerik.Lucene.Net.Search;

    public class QueryScorer
    {
        internal readonly LH.QueryScorer Inner;

        public QueryScorer(Query query)
        {
            this.Inner = new LH.QueryScorer(query.Inner);
        }
    }

    /// <summary>Marks the matched words with &lt;B&gt;.</summary>
    public class Highlighter
    {
        private readonly LH.Highlighter inner;

        public Highlighter(QueryScorer scorer)
        {
            this.inner = new LH.Highlighter(scorer.Inner);
        }

        public string[] GetBestFragments(Analyzer analyzer, string fieldName, string text, int maxNumFragments)
        {
            return this.inner.GetBestFragments(analyzer.Inner, fieldName, text, maxNumFragments);
        }
    }
}
