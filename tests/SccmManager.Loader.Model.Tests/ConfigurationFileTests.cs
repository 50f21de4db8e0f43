/*
 * Unit tests of ClientConfig and ClientSetupConfiguration. A ClientConfig with its compared fields
 * set must come back with the same values through Serialize and Deserialize and through a YAML
 * file, and the file's text must equal Serialize's output. Broken YAML or an unparsable version
 * makes Deserialize return null. Edits set HasChanges, except while IgnoreChanges is on and for
 * ClientUpdateFile.
 */
using System;
using System.IO;
using SccmManager.Loader.Model;
using SccmManager.Loader.Model.Setup;
using Xunit;

namespace SccmManager.Loader.Model.Tests
{
	public class ConfigurationFileTests
	{
		private static ClientConfig NewClientConfig()
			=> new ClientConfig { VersionString = "3.2.1.0", ForceUpdateDate = new DateTime(2026, 12, 1, 8, 30, 0), MaintenanceMode = true, InfoText = "Info", SplashScreenTimeSeconds = 4 };

		private static void AssertSameValues(ClientConfig expected, ClientConfig actual)
		{
			// The parsed Version is compared rather than VersionString, so the string must parse
			// back to the same version; MaintenanceText is never set, so it compares defaults.
			Assert.Equal(expected.Version, actual.Version);
			Assert.Equal(expected.ForceUpdateDate, actual.ForceUpdateDate);
			Assert.Equal(expected.MaintenanceMode, actual.MaintenanceMode);
			Assert.Equal(expected.MaintenanceText, actual.MaintenanceText);
			Assert.Equal(expected.InfoText, actual.InfoText);
			Assert.Equal(expected.SplashScreenTimeSeconds, actual.SplashScreenTimeSeconds);
		}

		[Fact]
		public void ClientConfigKeepsItsValuesThroughSerializeAndThroughAFile()
		{
			ClientConfig config = NewClientConfig();
			AssertSameValues(config, ClientConfig.Deserialize(config.Serialize()));

			string fileName = Path.GetTempFileName();
			Serializer.SerializeYaml(config, fileName);
			AssertSameValues(config, Serializer.DeserializeYaml<ClientConfig>(fileName));
			// Serializer.SerializeYaml must write exactly what Serialize returns, so both paths
			// produce one format.
			Assert.Equal(config.Serialize(), File.ReadAllText(fileName));
			File.Delete(fileName);
		}

		[Theory]
		[InlineData("VersionString: [1, 2")]
		[InlineData("VersionString: not.a.version")]
		public void DeserializeOfBrokenYamlOrABadVersionGivesNull(string content)
		{
			// The first line breaks the YAML and the second parses as YAML but not as a version;
			// both must give null, not throw.
			Assert.Null(ClientConfig.Deserialize(content));
		}

		[Fact]
		public void AnEditSetsHasChangesUnlessChangesAreIgnored()
		{
			ClientConfig clientConfig = NewClientConfig();
			clientConfig.HasChanges = false;
			clientConfig.IgnoreChanges = true;
			clientConfig.InfoText = "Frozen";
			Assert.False(clientConfig.HasChanges);
			clientConfig.IgnoreChanges = false;
			clientConfig.InfoText = "Edited";
			Assert.True(clientConfig.HasChanges);

			var setupConfiguration = new ClientSetupConfiguration();
			setupConfiguration.HasChanges = false;
			setupConfiguration.ClientUpdateFile = "ccmsetup.zip";
			// Setting ClientUpdateFile does not count as a change, unlike setting Server.
			Assert.False(setupConfiguration.HasChanges);
			setupConfiguration.Server = "server.example";
			Assert.True(setupConfiguration.HasChanges);
		}
	}
}
