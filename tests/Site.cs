/*
 * Starts the example site as a child bash process on a free loopback port and drives it over HTTP
 * for xunit tests. Site finds the repository by walking up from the test binaries, passes the port
 * and a state directory through the environment, and blocks until a page loads. SiteCollection
 * shares one Site across the tests of the "site" collection. Browser keeps its own cookies and the
 * last page's HTML and path, and builds postbacks from that page's inputs, so a Get must come
 * before any Click, ClickLink or PostBack.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telerik.Search.Tests
{
    /// <summary>
    /// The example site, started with the README's start command on a free loopback port and
    /// stopped after the tests.
    /// </summary>
    public sealed class Site : IDisposable
    {
        private readonly Process process;

        public Site()
        {
            string repository = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends with a separator, so without TrimEnd GetDirectoryName would
            // return the same directory and the loop would not climb.
            while (!File.Exists(Path.Combine(repository, "example", "start")))
                repository = Path.GetDirectoryName(repository.TrimEnd('/'));

            // Port 0 lets the OS pick a free port; the listener is stopped so the site can bind
            // it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // Naming the state directory by port keeps Root and Log of runs on different ports
            // apart.
            string state = Path.Combine(Path.GetTempPath(), "telerik-search-site-" + port);
            this.Root = Path.Combine(state, "www");
            this.Log = Path.Combine(state, "site.log");
            this.Url = "http://127.0.0.1:" + port;

            // UseShellExecute must be false for the EnvironmentVariables below to reach the child
            // process.
            var start = new ProcessStartInfo("bash", Path.Combine(repository, "example", "start")) { UseShellExecute = false };
            start.EnvironmentVariables["PORT"] = port.ToString();
            start.EnvironmentVariables["STATE"] = state;
            this.process = Process.Start(start);
            // The constructor returns only once the site answers, so tests never see a site that
            // is still starting.
            this.WaitUntilUp();
        }

        public string Url { get; private set; }

        /// <summary>The laid-out site on disk.</summary>
        public string Root { get; private set; }

        /// <summary>Where the site's standard error, and so the module's log, goes.</summary>
        public string Log { get; private set; }

        /// <summary>Changes web.config, which restarts the application.</summary>
        public void EditConfig(Func<string, string> edit)
        {
            string path = Path.Combine(this.Root, "web.config");
            // The edit function gets the whole file text and returns its replacement.
            File.WriteAllText(path, edit(File.ReadAllText(path)));
            // Mono's FastCGI server hangs when a request comes while the application restarts.
            Thread.Sleep(3000);
            this.WaitUntilUp();
        }

        private void WaitUntilUp()
        {
            // Up to 300 tries one second apart. A fresh Browser is used, so probing leaves no
            // cookies in a test's Browser. Send also turns HTTP error responses into WebException,
            // so those are retried too.
            for (int i = 0; i < 300; i++)
            {
                try
                {
                    new Browser(this).Get("/Default.aspx");
                    return;
                }
                catch (WebException)
                {
                    // Fails at once if the start command has exited, instead of waiting out every
                    // try.
                    Assert.False(this.process.HasExited, "The start command ended.");
                    Thread.Sleep(1000);
                }
            }
            throw new TimeoutException("The site did not come up.");
        }

        public void Dispose()
        {
            // The kill command is awaited first, then bash gets up to 20 seconds to exit; a
            // timeout there is not reported.
            Process.Start("kill", "-TERM " + this.process.Id).WaitForExit();
            this.process.WaitForExit(20000);
        }
    }

    /// <summary>
    /// Test classes marked with this collection name get one shared Site, created before the first
    /// and disposed after the last.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }

    /// <summary>
    /// A browser without script: keeps cookies and posts a page's form back with its fields.
    /// </summary>
    public class Browser
    {
        private readonly Site site;
        private readonly CookieContainer cookies = new CookieContainer();

        public Browser(Site site)
        {
            this.site = site;
        }

        public string Html { get; private set; }

        public string Path { get; private set; }

        /// <summary>The page's visible text, tags and scripts left out.</summary>
        public string Text
        {
            get
            {
                // (?s) lets the script match span lines. Entities are decoded last so a decoded
                // "<" is not taken for a tag.
                string text = Regex.Replace(this.Html, @"(?s)<script.*?</script>|<[^>]+>", " ");
                return WebUtility.HtmlDecode(Regex.Replace(text, @"\s+", " "));
            }
        }

        public string Get(string path)
        {
            return this.Send(path, null);
        }

        /// <summary>Presses the nth submit button with this caption.</summary>
        public string Click(string caption, int nth = 0, params string[] fields)
        {
            // Submit inputs whose value equals the caption, in page order; nth counts from zero.
            // Posting the button's name with its caption tells ASP.NET which button was pressed.
            var names = Regex.Matches(this.Html, "<input[^>]*type=\"submit\"[^>]*>").Cast<Match>()
                .Where(m => Attribute(m.Value, "value") == caption).Select(m => Attribute(m.Value, "name")).ToList();
            Assert.True(names.Count > nth, "No button " + caption);
            return this.PostBack(new[] { names[nth], caption }.Concat(fields).ToArray());
        }

        /// <summary>Follows the nth postback link whose text starts with this caption.</summary>
        public string ClickLink(string caption, int nth = 0, params string[] fields)
        {
            // Matches hrefs such as __doPostBack(&#39;grid$ctl02$edit&#39;,&#39;&#39;) with an
            // empty argument and link text starting with the caption, capturing grid$ctl02$edit as
            // the event target.
            var targets = Regex.Matches(this.Html, "__doPostBack\\((?:&#39;|')([^&']+)(?:&#39;|'),(?:&#39;|')(?:&#39;|')\\)\"[^>]*>\\s*" + Regex.Escape(caption))
                .Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.True(targets.Count > nth, "No link " + caption);
            return this.PostBack(new[] { "__EVENTTARGET", targets[nth], "__EVENTARGUMENT", "" }.Concat(fields).ToArray());
        }

        /// <summary>
        /// Posts the form back; fields are name and value pairs, where a name is the end of the
        /// field's name, and a null value leaves the field out (an unticked check box).
        /// </summary>
        public string PostBack(params string[] fields)
        {
            // Only <input> tags are read: hidden, text and untyped inputs post their value, ticked
            // check boxes post "on"; a repeated name keeps the last value.
            var form = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(this.Html, "<input[^>]*>"))
            {
                string type = Attribute(input.Value, "type") ?? "text";
                string name = Attribute(input.Value, "name");
                if (name != null && (type == "hidden" || type == "text" || (type == "checkbox" && input.Value.Contains("checked"))))
                    form[name] = type == "checkbox" ? "on" : Attribute(input.Value, "value") ?? "";
            }
            // Names of every element on the page, used to resolve the short names callers pass.
            var names = Regex.Matches(this.Html, "name=\"([^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            for (int i = 0; i < fields.Length; i += 2)
            {
                // Fields must come in pairs. "Query" resolves to the first name like
                // "ctl00$Main$Query"; an unmatched name is posted as given.
                string name = names.FirstOrDefault(n => n == fields[i] || n.EndsWith("$" + fields[i])) ?? fields[i];
                if (fields[i + 1] == null)
                    form.Remove(name);
                else
                    form[name] = fields[i + 1];
            }
            string body = string.Join("&", form.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
            // Posts back to the path and query of the last response.
            return this.Send(this.Path, body);
        }

        private string Send(string path, string body)
        {
            var request = (HttpWebRequest)WebRequest.Create(this.site.Url + path);
            request.CookieContainer = this.cookies;
            request.Timeout = 600000;
            request.ReadWriteTimeout = 600000;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (Stream stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                    throw new WebException(path + ": " + Regex.Replace(reader.ReadToEnd(), @"(?s)<style.*?</style>|<script.*?</script>|<[^>]+>|\s+", " "), ex);
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                this.Html = reader.ReadToEnd();
                // ResponseUri is the address after redirects, so later postbacks go to the page
                // actually shown.
                this.Path = response.ResponseUri.PathAndQuery;
            }
            return this.Html;
        }

        private static string Attribute(string tag, string name)
        {
            // Needs whitespace before the name and a double-quoted value, which is HTML-decoded:
            // value="Save &amp; close" gives "Save & close". Returns null when absent.
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }
    }
}
