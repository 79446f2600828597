/*
 * Adds documents to a Lucene index and deletes them by path or by guid. The constructor opens an
 * IndexWriter through Crawler.GetIndexWriter; AddDataToIndex turns raw bytes into fields with the
 * overridable GetDocumentFields, then adds a path field and an optional guid field. Deletion
 * closes the writer, deletes through an IndexReader opened on the directory, then reopens the
 * writer, because Lucene lets only one of them hold the index lock for changes. Close optimizes
 * and closes the writer.
 */
using System;
using System.Text;

using Telerik.Lucene.Net.Analysis;
using Telerik.Lucene.Net.Analysis.Standard;
using Telerik.Lucene.Net.Documents;
using Telerik.Lucene.Net.Index;
using Telerik.Lucene.Net.QueryParsers;
using Telerik.Lucene.Net.Search;

namespace Telerik.Search.Engine
{
    public class BaseIndexer
    {
        /// <summary>
        /// Set to null by Close and replaced after each deletion, so it is null between Close and
        /// the next deletion call.
        /// </summary>
        IndexWriter writer;

        private string provider;
        private string directory;

        private bool appendToIndex;

        /// <summary>
        /// Field names and weights; the base class sets a single "content" field weighted 1.0, and
        /// its GetDocumentFields reads only the first entry.
        /// </summary>
        protected IIndexFieldDetails[] indexFlds;

        public BaseIndexer(string directory, string provider, bool appendToIndex)
        {
            this.directory = directory;
            this.provider = provider;
            this.appendToIndex = appendToIndex;

            // Passes the inverse of appendToIndex, and both deletion methods reopen the writer
            // with the same flag.
            this.writer = Crawler.GetIndexWriter(provider, !appendToIndex);

            this.indexFlds = new IIndexFieldDetails[] 
                { 
                    new IndexFieldDetails("content",1.0f)
                };
        }

        public virtual IIndexFieldDetails[] IndexFields
        {
            get { return this.indexFlds; }
        }

        public virtual void AddDataToIndex(byte[] data, string docPath)
        {
            this.AddDataToIndex(data, docPath, null);
        }

        public virtual void AddDataToIndex(byte[] data, string docPath, Encoding encoding)
        {
            this.AddDataToIndex(data, docPath, encoding, Guid.Empty);
        }

        public virtual void AddDataToIndex(byte[] data, string docPath, Encoding encoding, Guid dataId)
        {
            if(data == null)
            {
                throw new ArgumentNullException("data") ;
            }
            
            if(String.IsNullOrEmpty(docPath))
            {
                throw new ArgumentNullException("docPath");
            }

            // When appending, any earlier document with this path is deleted first so the path is
            // not indexed twice; this also closes and reopens the writer.
            if (this.appendToIndex)
            {
                this.RemoveFromIndex(docPath);
            }

            Document d = new Document();

            Field[] flds = this.GetDocumentFields(data, encoding);

            foreach (Field fld in flds)
            {
                d.Add(fld);
            }

            // The path is stored and indexed as one untokenized term, which is what
            // RemoveFromIndex with paths matches on.
            d.Add(new Field("path", docPath, Field.Store.YES, Field.Index.NO_NORMS));

            // Guid.Empty means no id, so only documents with a real id get the guid field that
            // RemoveFromIndex with ids matches on.
            if (dataId != Guid.Empty)
            {
                d.Add(new Field("guid", dataId.ToString(), Field.Store.YES, Field.Index.NO_NORMS));
            }    

            this.writer.AddDocument(d);
        }

        public virtual void RemoveFromIndex(params string[] paths)
        {
            // Closing, which also optimizes, comes first so the reader can take the index lock to
            // delete.
            this.Close();

            // Opens by the stored directory, while the writer is obtained by provider, so the two
            // must name the same index.
            IndexReader reader = IndexReader.Open(this.directory);

            try
            {
                foreach(string path in paths)
                {
                    reader.DeleteDocuments(new Term("path", path));
                }
            }
            finally
            {
                // Closing the reader commits the deletions before the writer is reopened.
                reader.Close();
            }

            this.writer = Crawler.GetIndexWriter(provider, !appendToIndex);
        }

        public virtual void RemoveFromIndex(params Guid[] ids)
        {
            this.Close();

            IndexReader reader = IndexReader.Open(this.directory);

            try
            {
                foreach (Guid id in ids)
                {
                    reader.DeleteDocuments(new Term("guid", id.ToString()));
                }
            }
            finally
            {
                reader.Close();
            }

            this.writer = Crawler.GetIndexWriter(provider, !appendToIndex);
        }

        /// <summary>
        /// With no encoding the bytes become a stored binary field that is not indexed as text;
        /// with an encoding they are decoded and tokenized. Either way the field takes the name and
        /// boost of the first field detail.
        /// </summary>
        protected virtual Field[] GetDocumentFields(byte[] data, Encoding encoding)
        {
            Field field;
            IIndexFieldDetails ifd = indexFlds[0];

            if (encoding == null)
            {
                field = new Field(ifd.FieldName, data, Field.Store.YES);
            }
            else
            {
                field = new Field(ifd.FieldName, encoding.GetString(data), Field.Store.YES, Field.Index.TOKENIZED);
            }

            field.SetBoost(ifd.Weight);

            return new Field[]
            {
                field
            };
        }

        public virtual void Close()
        {
            // The null check makes a second call do nothing, since the writer is cleared after
            // closing.
            if (this.writer != null)
            {
                // Optimize merges the index segments before the writer is closed.
                this.writer.Optimize();
                this.writer.Close();

                this.writer = null;
            }
        }
    }
}
