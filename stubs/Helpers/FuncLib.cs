// Stand-in for the FuncLib library of the program's maker, which can't be had:
// only the members that the program calls.
using System;
using System.Linq;
using System.Xml;

namespace FuncLib
{
	public static class FLibCMD
	{
		/// <summary>
		/// A key is an argument equal to it (case ignored)
		/// </summary>
		public static bool CheckForCommandLineKey(string[] args, string key)
			=> CheckForCommandLineKey(args, key, false);

		/// <summary>
		/// With a value the key is written KEY=VALUE
		/// </summary>
		public static bool CheckForCommandLineKey(string[] args, string key, bool withValue)
			=> withValue ? GetCommandLineValue(args, key) != null
			             : args.Any(arg => string.Equals(arg, key, StringComparison.OrdinalIgnoreCase));

		/// <summary>
		/// Gets the value of the first argument KEY=VALUE, or null
		/// </summary>
		public static string GetCommandLineValue(string[] args, string key)
			=> args.Where(arg => arg.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))
			       .Select(arg => arg.Substring(key.Length + 1))
			       .FirstOrDefault();
	}

	public static class FLibXML
	{
		/// <summary>
		/// Sets the text of the node that the XPath selects
		/// </summary>
		public static void XMLNodeModify(ref XmlDocument doc, string xPath, string value)
		{
			XmlNode node = doc.SelectSingleNode(xPath) ?? throw new XmlException("Node not found: " + xPath);
			node.InnerText = value;
		}
	}
}
