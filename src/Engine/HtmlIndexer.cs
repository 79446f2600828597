using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;

using Telerik.Framework.Utilities.HtmlParsing;
using Telerik.Lucene.Net.Documents;

namespace Telerik.Search.Engine
{
    /// <summary>
    /// Splits HTML into weighted fields: text inside a configured tag goes into that tag's field,
    /// and all other text goes into "content".
    /// </summary>
    public class HtmlIndexer : BaseIndexer
    {
        /// <summary>
        /// One open field capture; OpenTagsCount follows nested tags of the same name so the field
        /// ends at its matching close tag.
        /// </summary>
        class StackItem
        {
            public StackItem(IndexFieldDetails field)
            {
                this.field = field;
                this.text = new StringBuilder();
            }

            public IndexFieldDetails Field
            {
                get { return this.field; }
            }

            public StringBuilder Text
            {
                get { return this.text; }
            }

            public int OpenTagsCount
            {
                get { return this.openTagsCount; }
                set { this.openTagsCount = value; }
            }

            IndexFieldDetails field;
            StringBuilder text;
            int openTagsCount;
        }
        
        const string contentKey = "content";
        const float contentWeight = 1f;

        public HtmlIndexer(string directory, string provider, bool appendToIndex)
            : base(directory, provider, appendToIndex)
        {
            IndexFieldsProvider ifp = new IndexFieldsProvider(provider);

            ifp.Load();

            // "content" is appended last, so tag-matched fields come first when GetByTag searches
            // in order.
            ifp.FieldsDetails.Add(new IndexFieldDetails(contentKey, contentWeight));

            this.indexFlds = ifp.FieldsDetails.ToArray();
        }

        protected override Field[] GetDocumentFields(byte[] data, Encoding encoding)
        {
            // Unlike the base class there is no raw-bytes path, so an encoding is always required.
            if (encoding == null)
            {
                throw new ArgumentNullException("encoding", "HtmlIndexer requires encoding.");
            }

            List<Field> fields = new List<Field>();

            string docContent = encoding.GetString(data);
            HtmlChunk chunk = null;
            HtmlParser parser = new HtmlParser(docContent);
            Stack<StackItem> stack = new Stack<StackItem>();
            StringBuilder tmp = new StringBuilder();

            while ((chunk = parser.ParseNext()) != null)
            {
                switch (chunk.Type)
                {
                    case HtmlChunkType.OpenTag:
                        //if a tag with this name starts and the attributes match we go over.
                        bool found = false;
                        IndexFieldDetails field;
                        int index = GetByTag(chunk.TagName, 0, out field);

                        // Tries each field configured for this tag in turn; the first one with no
                        // filter, or with any filter attribute that matches, is used.
                        while (index != -1)
                        {
                            //if the key value pairs are empty we found the match
                            if (field.FilterAttributes.Count == 0)
                            {
                                found = true;
                                break;
                            }
                            else
                            {
                                //otherwise it is a match as soon as one of the attributes matches
                                foreach (KeyValuePair<string, string> kvp in field.FilterAttributes)
                                {
                                    // Compared ignoring case; a missing attribute yields null,
                                    // which never equals the filter value.
                                    if (kvp.Value.Equals((string)chunk.AttributesMap[kvp.Key], StringComparison.OrdinalIgnoreCase))
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                if (found)
                                    break;
                            }

                            //continue
                            index = GetByTag(chunk.TagName, index + 1, out field);
                        }
                        
                        if(found)
                        {
                            StackItem item = new StackItem(field);

                            //if there is an attribute key we need to add that to the hints
                            if (!String.IsNullOrEmpty(field.IndexAttribute))
                            {
                                // The attribute value is put into the field text first; for a
                                // self-closed tag such as <meta content="x"/> it is the only text.
                                string value = (string)chunk.AttributesMap[field.IndexAttribute];
                                if (!string.IsNullOrEmpty(value))
                                {
                                    item.Text.Append(value);
                                }
                            }

                            //if the tag is closed in the same time we add it here, if not we store it.
                            if (chunk.IsClosure)
                            {
                                this.AddDocumentField(item, fields);
                            }
                            else
                            {
                                stack.Push(item);
                            }
                        }

                        //there could be unclosed tags so we need to say that another tag is open. It's similar to the filter but it doe not respect the options - 
                        //just look at the tag.
                        foreach (StackItem item in stack)
                        {
                            if(chunk.TagName.Equals(item.Field.FilterTag, StringComparison.OrdinalIgnoreCase))
                            {
                                item.OpenTagsCount += 1;
                            }
                        }

                        break;
                    case HtmlChunkType.CloseTag:
                        // Close tags with no captures open are ignored, as are stray closes of
                        // other tags.
                        if (stack.Count > 0)
                        {
                            //we need to close the tag in either case - if this is a tag for a field
                            //or this is a tag which is present so many times in the current filter.
                            foreach (StackItem item in stack)
                            {
                                if (chunk.TagName.Equals(item.Field.FilterTag, StringComparison.OrdinalIgnoreCase))
                                {
                                    item.OpenTagsCount -= 1;
                                }
                            }

                            StackItem last = stack.Peek();
                            // Only the top item can end, and only when its count is back to zero;
                            // an item under an unclosed inner capture stays open until that
                            // capture ends.
                            if (chunk.TagName.Equals(last.Field.FilterTag, StringComparison.OrdinalIgnoreCase) &&
                                last.OpenTagsCount == 0)
                            {
                                AddDocumentField(stack.Pop(), fields);
                            }
                        }
                        break;
                    case HtmlChunkType.Text:
                        string text = chunk.GenerateHTML().Trim();

                        // Entities are decoded only when a request context exists, so indexing
                        // outside a request keeps text such as "&amp;".
                        if (HttpContext.Current != null && HttpContext.Current.Server != null)
                        {
                            text = HttpContext.Current.Server.HtmlDecode(text);
                        }

                        if (!string.IsNullOrEmpty(text))
                        {
                            StringBuilder item;

                            // Text goes into the innermost capture only, never into "content" as
                            // well.
                            if(stack.Count == 0)
                                item = tmp;
                            else
                                item = stack.Peek().Text;

                            item.Append(text);
                            item.Append(" ");
                        }

                        break;
                }
            }

            // Captures still open when the document ends keep the text gathered so far.
            while (stack.Count > 0)
            {
                this.AddDocumentField(stack.Pop(), fields);
            }

            // Added even when empty, and again after any "content" entry from the field list,
            // because this method always writes contentKey.
            this.AddDocumentField(tmp.ToString(), fields);
	 
            return fields.ToArray();
        }

        /// <summary>
        /// Fields with weight zero or less are dropped, so such a tag removes its text from the
        /// index completely.
        /// </summary>
        private void AddDocumentField(StackItem item, List<Field> list)
        {
            if (item.Field.Weight > 0)
            {
                Field field = new Field(item.Field.FieldName, item.Text.ToString(), Field.Store.YES, Field.Index.TOKENIZED);
                field.SetBoost(item.Field.Weight);
                list.Add(field);
            }
        }

        private void AddDocumentField(string data, List<Field> list)
        {
            Field field = new Field(contentKey, data, Field.Store.YES, Field.Index.TOKENIZED);
            field.SetBoost(contentWeight);
            list.Add(field);            
        }

        //finds the next field for the given tag, starting at startIndex
        private int GetByTag(string tag, int startIndex, out IndexFieldDetails field)
        {
            for (int i = startIndex; i < this.indexFlds.Length; i++)
            {
                IndexFieldDetails item = (IndexFieldDetails)this.indexFlds[i];
                if (item.FilterTag.Equals(tag, System.StringComparison.OrdinalIgnoreCase))
                {
                    field = item;
                    return i;
                }
            }
            field = null;
            return -1;
        }
    }
}
