using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Core.Classes.Logic
{
	// A persisted key/value store with named XML documents, one file in the app's private files folder ($HOME: Xamarin's Mono
	// gives it for Personal, .NET for UserProfile): <storage><item key="..">value</item><xml key=".."><document/></xml></storage>,
	// rewritten at every change.
	public class FileStorage
	{
		string path;
		Dictionary<string, string> items = new Dictionary<string, string>();
		Dictionary<string, XElement> documents = new Dictionary<string, XElement>();

		public FileStorage(string fileName)
		{
			path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), fileName);
			// A missing file means an empty store. A file that is not valid XML makes
			// XElement.Load throw.
			if (!File.Exists(path))
				return;
			XElement root = XElement.Load(path);
			foreach (XElement item in root.Elements("item"))
				items[item.Attribute("key").Value] = item.Value;
			foreach (XElement xml in root.Elements("xml"))
				documents[xml.Attribute("key").Value] = xml.Elements().First();
		}

		public string this[string key]
		{
			// Throws KeyNotFoundException for a missing key; get returns a default instead.
			get { return items[key]; }
		}

		public bool ContainsKey(string key)
		{
			return items.ContainsKey(key);
		}

		public string get(string key, string default_value)
		{
			string value;
			return items.TryGetValue(key, out value) ? value : default_value;
		}

		public void set(string key, string value)
		{
			items[key] = value;
			Save();
		}

		public XElement ReadXML(string key)
		{
			XElement xml;
			// Returns a copy, so edits by the caller change nothing stored until WriteXML. Returns
			// null for a missing key.
			return documents.TryGetValue(key, out xml) ? new XElement(xml) : null;
		}

		// The callers pass false for levels and true for the "stats" document; the flag is not used.
		public void WriteXML(string key, XElement xml, bool flag)
		{
			documents[key] = new XElement(xml);
			Save();
		}

		void Save()
		{
			// The whole file is rewritten on every set and every WriteXML.
			new XElement("storage",
				items.Select(item => new XElement("item", new XAttribute("key", item.Key), item.Value)),
				documents.Select(xml => new XElement("xml", new XAttribute("key", xml.Key), xml.Value))).Save(path);
		}
	}
}
