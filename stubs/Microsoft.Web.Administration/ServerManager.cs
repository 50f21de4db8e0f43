// Stand-in for IIS's Microsoft.Web.Administration (not served), over an applicationHost.config
// file as IIS keeps it: sites under system.applicationHost/sites/site/application, and an
// application's sections under <location path="Site/App">. Only the members that the program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Microsoft.Web.Administration
{
	public class ServerManager : IDisposable
	{
		private readonly string m_fileName;
		private readonly XmlDocument m_document = new XmlDocument();

		/// <summary>
		/// Opens the file named by APPLICATIONHOST_CONFIG, else IIS's own under the system folder
		/// </summary>
		public ServerManager()
		{
			// Unlike IIS's ServerManager, which always opens the system applicationHost.config,
			// this stub first takes the file named by the APPLICATIONHOST_CONFIG environment
			// variable.
			m_fileName = Environment.GetEnvironmentVariable("APPLICATIONHOST_CONFIG");
			if (string.IsNullOrEmpty(m_fileName))
			{
				m_fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "inetsrv", "config", "applicationHost.config");
			}

			m_document.Load(m_fileName);
		}

		public IEnumerable<Site> Sites
			=> m_document.SelectNodes("/configuration/system.applicationHost/sites/site").Cast<XmlElement>().Select(site => new Site(site));

		public Configuration GetWebConfiguration(string siteName, string virtualPath)
		{
			string path = siteName + "/" + virtualPath.Trim('/');
			XmlElement location = m_document.DocumentElement.SelectNodes("location").Cast<XmlElement>()
			                                .FirstOrDefault(element => element.GetAttribute("path").TrimEnd('/') == path);
			if (location == null)
			{
				location = m_document.CreateElement("location");
				location.SetAttribute("path", path);
				m_document.DocumentElement.AppendChild(location);
			}

			return new Configuration(location);
		}

		public void CommitChanges() => m_document.Save(m_fileName);

		/// <summary>
		/// Empty in this stub, whereas the real ServerManager releases the resources it holds on
		/// Dispose.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public class Site
	{
		public Site(XmlElement element)
		{
			Name         = element.GetAttribute("name");
			Applications = new ApplicationCollection(element);
		}

		public string Name { get; }

		public ApplicationCollection Applications { get; }
	}

	public class ApplicationCollection
	{
		private readonly XmlElement m_site;

		public ApplicationCollection(XmlElement site)
		{
			m_site = site;
		}

		/// <summary>
		/// Gets the application of the path, or null
		/// </summary>
		public Application this[string path]
			=> m_site.SelectNodes("application").Cast<XmlElement>().Where(app => app.GetAttribute("path") == path)
			         .Select(app => new Application()).FirstOrDefault();
	}

	/// <summary>
	/// Empty in this stub; the real Application exposes members such as Path and
	/// VirtualDirectories.
	/// </summary>
	public class Application
	{
	}

	public class Configuration
	{
		private readonly XmlElement m_location;

		public Configuration(XmlElement location)
		{
			m_location = location;
		}

		/// <summary>
		/// Gets the section of the name ("system.webServer/staticContent"), created where it is missing
		/// </summary>
		public ConfigurationSection GetSection(string sectionPath)
		{
			XmlElement element = m_location;
			foreach (string name in sectionPath.Split('/'))
			{
				element = element[name] ?? (XmlElement)element.AppendChild(element.OwnerDocument.CreateElement(name));
			}

			return new ConfigurationSection(element);
		}
	}

	public class ConfigurationElement
	{
		protected internal readonly XmlElement m_element;

		public ConfigurationElement(XmlElement element)
		{
			m_element = element;
		}

		public ConfigurationAttributeCollection Attributes => new ConfigurationAttributeCollection(m_element);

		/// <summary>
		/// Setter only in this stub, and it stores the value as a string attribute; the real
		/// indexer also has a getter.
		/// </summary>
		public object this[string attributeName]
		{
			set => m_element.SetAttribute(attributeName, Convert.ToString(value));
		}

		public ConfigurationElementCollection GetCollection() => new ConfigurationElementCollection(m_element);
	}

	public class ConfigurationSection : ConfigurationElement
	{
		public ConfigurationSection(XmlElement element) : base(element)
		{
		}
	}

	public class ConfigurationElementCollection : ConfigurationElement, IEnumerable<ConfigurationElement>
	{
		public ConfigurationElementCollection(XmlElement element) : base(element)
		{
		}

		public ConfigurationElement CreateElement(string elementTagName)
			=> new ConfigurationElement(m_element.OwnerDocument.CreateElement(elementTagName));

		public void Add(ConfigurationElement element) => m_element.AppendChild(element.m_element);

		public IEnumerator<ConfigurationElement> GetEnumerator()
			=> m_element.ChildNodes.OfType<XmlElement>().Select(child => new ConfigurationElement(child)).GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class ConfigurationAttributeCollection
	{
		private readonly XmlElement m_element;

		public ConfigurationAttributeCollection(XmlElement element)
		{
			m_element = element;
		}

		/// <summary>
		/// Gets the attribute of the name; its value is null where the element doesn't hold it
		/// </summary>
		public ConfigurationAttribute this[string name]
			=> new ConfigurationAttribute(m_element.HasAttribute(name) ? m_element.GetAttribute(name) : null);
	}

	public class ConfigurationAttribute
	{
		public ConfigurationAttribute(object value)
		{
			Value = value;
		}

		public object Value { get; }
	}
}
