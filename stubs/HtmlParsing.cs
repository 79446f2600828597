// Stand-ins for the maker's HTML utilities (Telerik.Framework.Utilities): the page encoding helper
// and a chunk tokenizer, which hands the parsing on to HtmlAgilityPack.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace Telerik.Framework.Utilities
{
    public static class HtmlPageEncodingHelper
    {
        private static readonly Regex charset = new Regex(@"charset\s*=\s*[""']?([\w.:-]+)", RegexOptions.IgnoreCase);

        /// <summary>
        /// Decodes the page with the charset of its Content-Type header, else of its meta tag, else
        /// UTF-8, and encodes the text again in the asked encoding.
        /// </summary>
        public static byte[] GetEncodedDataForHtmlPage(WebClient client, byte[] data, Encoding encoding, string url)
        {
            Encoding source = null;
            string contentType = client.ResponseHeaders == null ? null : client.ResponseHeaders[HttpResponseHeader.ContentType];
            Match m = charset.Match(contentType ?? string.Empty);
            if (!m.Success)
                m = charset.Match(Encoding.ASCII.GetString(data, 0, Math.Min(data.Length, 4096)));
            if (m.Success)
            {
                try
                {
                    source = Encoding.GetEncoding(m.Groups[1].Value);
                }
                catch (ArgumentException)
                {
                }
            }
            string text = (source ?? Encoding.UTF8).GetString(data).TrimStart('\uFEFF');
            return encoding.GetBytes(text);
        }
    }
}

namespace Telerik.Framework.Utilities.HtmlParsing
{
    public enum HtmlChunkType
    {
        Text,
        OpenTag,
        CloseTag
    }

    public class HtmlChunk
    {
        private readonly string text;

        internal HtmlChunk(HtmlChunkType type, string tagName, string text)
        {
            this.Type = type;
            this.TagName = tagName;
            this.text = text;
            this.AttributesMap = new Hashtable(StringComparer.OrdinalIgnoreCase);
        }

        public HtmlChunkType Type { get; private set; }

        /// <summary>Lower-case tag name; empty for text.</summary>
        public string TagName { get; private set; }

        /// <summary>Attribute values by name; a missing attribute gives null.</summary>
        public Hashtable AttributesMap { get; private set; }

        /// <summary>True for an open tag that is closed at once (a void element or "&lt;x/&gt;").</summary>
        public bool IsClosure { get; internal set; }

        public string GenerateHTML()
        {
            return this.text;
        }
    }

    /// <summary>
    /// Hands out the page's tags and text in document order. Script, style and comments are left
    /// out; void elements count as closed.
    /// </summary>
    public class HtmlParser
    {
        private readonly Queue<HtmlChunk> chunks = new Queue<HtmlChunk>();

        public HtmlParser(string html)
        {
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(html ?? string.Empty);
            this.Walk(document.DocumentNode);
        }

        public HtmlChunk ParseNext()
        {
            return this.chunks.Count > 0 ? this.chunks.Dequeue() : null;
        }

        private void Walk(HtmlNode parent)
        {
            foreach (HtmlNode node in parent.ChildNodes)
            {
                if (node.NodeType == HtmlNodeType.Text)
                {
                    this.chunks.Enqueue(new HtmlChunk(HtmlChunkType.Text, string.Empty, ((HtmlTextNode)node).Text));
                }
                else if (node.NodeType == HtmlNodeType.Element && node.Name != "script" && node.Name != "style")
                {
                    string name = node.Name.ToLowerInvariant();
                    HtmlChunk open = new HtmlChunk(HtmlChunkType.OpenTag, name, node.OuterHtml);
                    foreach (HtmlAttribute attribute in node.Attributes)
                        open.AttributesMap[attribute.Name] = attribute.Value;
                    open.IsClosure = HtmlNode.IsEmptyElement(name) || (!node.HasChildNodes && node.OuterHtml.EndsWith("/>"));
                    this.chunks.Enqueue(open);
                    if (!open.IsClosure)
                    {
                        this.Walk(node);
                        this.chunks.Enqueue(new HtmlChunk(HtmlChunkType.CloseTag, name, "</" + name + ">"));
                    }
                }
            }
        }
    }
}
