/*
 * Writes a full search section to a temporary file and opens it through the standard configuration
 * manager as an exe configuration. It then checks that the section handler exposes each part:
 * default provider, provider parameters, indexers, index clients, services with their clients and
 * settings, crawler credentials and input validation rules.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Telerik.Framework.Search;
using Telerik.Search.Configuration;
using Xunit;

namespace Telerik.Search.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Docs has no settings element, neither client names a type, and the credentials give no
        /// authentication mode, so those values come back as defaults.
        /// </summary>
        private const string Config = @"<?xml version=""1.0""?>
<configuration>
  <configSections>
    <sectionGroup name=""telerik"">
      <section name=""search"" type=""Telerik.Search.Configuration.SectionHandler, Telerik.Search"" />
    </sectionGroup>
  </configSections>
  <telerik>
    <search defaultProvider=""Xml"">
      <providers>
        <add name=""Xml"" type=""Telerik.Search.XmlIndexDataProvider, Telerik.Search"" dataFile=""~/App_Data/x.xml"" />
      </providers>
      <indexers>
        <add extensionOrMimeType="".aspx"" type=""Telerik.Search.Engine.HtmlIndexer, Telerik.Search"" />
      </indexers>
      <indexClients>
        <add name=""Pages"" type=""Some.Client, Some"" settingsControl=""Some.Settings, Some"" viewSettingsControl=""~/View.ascx"" description=""The pages"" />
      </indexClients>
      <indexServices>
        <add name=""Site"" description=""All pages"">
          <serviceClients>
            <add name=""Pages"">
              <settings>
                <add key=""depth"" value=""2"" />
              </settings>
            </add>
            <add name=""Docs"" />
          </serviceClients>
        </add>
      </indexServices>
      <crawlerCredentials userName=""crawler"" password=""secret"" />
      <searchInputValidation>
        <add matchPattern=""[*?]"" replacementString="""" enabled=""true"" matchAlert=""No wildcards"" />
      </searchInputValidation>
    </search>
  </telerik>
</configuration>";

        [Fact]
        public void SectionReadsEveryPart()
        {
            // GetTempFileName creates an empty file, which WriteAllText then overwrites with the
            // section.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, Config);
            // Mapping the file reads it apart from the test runner's own configuration.
            var map = new ExeConfigurationFileMap { ExeConfigFilename = path };
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            var section = (SectionHandler)configuration.GetSection("telerik/search");

            Assert.Equal("Xml", section.DefaultProvider);
            // The extra dataFile attribute is read from the provider's Parameters by its key.
            Assert.Equal("~/App_Data/x.xml", section.Providers["Xml"].Parameters["dataFile"]);

            var indexer = section.Indexers.Cast<IndexingTypeElement>().Single();
            Assert.Equal(".aspx", indexer.ExtensionOrMimeType);
            Assert.Equal("Telerik.Search.Engine.HtmlIndexer, Telerik.Search", indexer.Type);

            var client = section.IndexClients.Cast<ServiceClientElement>().Single();
            Assert.Equal(new[] { "Pages", "Some.Client, Some", "Some.Settings, Some", "~/View.ascx", "The pages" },
                new[] { client.Name, client.Type, client.SettingsControl, client.ViewSettingsControl, client.Description });

            IIndexingServiceInfo service = section.IndexServices.Cast<IndexingServiceElement>().Single();
            Assert.Equal("Site", service.Name);
            // The file sets no search pattern, so "*.aspx" is the element's default.
            Assert.Equal("*.aspx", service.SearchPattern);
            var clients = service.ServiceClients.Cast<IServiceClientInfo>().ToList();
            // Clients keep the order they have in the file.
            Assert.Equal(new[] { "Pages", "Docs" }, clients.Select(c => c.Name));
            // A client with no type refers to one registered elsewhere by name.
            Assert.Null(clients[0].ClientType);
            // A client with no settings element gives null rather than an empty dictionary.
            Assert.Equal(new Dictionary<string, string> { { "depth", "2" } }, clients[0].Settings);
            Assert.Null(clients[1].Settings);

            Assert.Equal("crawler", section.CrawlerCredentials.UserName);
            Assert.Equal("secret", section.CrawlerCredentials.Password);
            // With no mode in the file, the mode is "Forms".
            Assert.Equal("Forms", section.CrawlerCredentials.AuthenticationMode);

            var rule = section.SearchInputValidation.Cast<SearchValidationElement>().Single();
            // Enabled comes back as the string "true", not a bool.
            Assert.Equal(new[] { "[*?]", "", "true", "No wildcards" },
                new[] { rule.MatchPattern, rule.ReplacementString, rule.Enabled, rule.MatchAlert });
            File.Delete(path);
        }
    }
}
