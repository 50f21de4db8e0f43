using System.IO;
using YamlDotNet.Serialization;

namespace SccmManager.Loader.Model
{
	/// <summary>
	/// Reads and writes YAML files, in the same format as <see cref="ClientConfig.Serialize"/>
	/// </summary>
	public static class Serializer
	{
		public static T DeserializeYaml<T>(string fileName)
			=> new Deserializer().Deserialize<T>(File.ReadAllText(fileName));

		public static void SerializeYaml(object item, string fileName)
			=> File.WriteAllText(fileName, new YamlDotNet.Serialization.Serializer().Serialize(item));
	}
}
