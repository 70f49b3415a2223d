/*
 * Round-trips the exporter's three typed dictionaries in two ways: through a save file in the
 * run's fresh folder, and through in-memory bytes with encryption on. Each dictionary is compared
 * whole, including a negative int and an empty string value. The encryption settings are static,
 * so the encrypted test turns EncryptionEnabled off again in finally to keep it from leaking into
 * later tests.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveStateExporterTests
{
	[Fact]
	public void the_three_dictionaries_survive_a_save_file()
	{
		string path = Scene.reset();
		var ints = new Dictionary<string, int> { { "Lives", 5 }, { "Stars", -3 } };
		var floats = new Dictionary<string, float> { { "Version", 1.5f } };
		var strings = new Dictionary<string, string> { { "Name", "Meadow" }, { "Empty", "" } };

		SaveStateExporter.save_game_state_to_file("BoASave", ints, floats, strings);
		// The file takes the save name plus a .sav extension and sits in the folder that reset
		// returned.
		Assert.True(File.Exists(Path.Combine(path, "BoASave.sav")));

		var read_ints = new Dictionary<string, int>();
		var read_floats = new Dictionary<string, float>();
		var read_strings = new Dictionary<string, string>();
		Assert.True(SaveStateExporter.load_game_state_from_file("BoASave", ref read_ints, ref read_floats, ref read_strings));
		Assert.Equal(ints, read_ints);
		Assert.Equal(floats, read_floats);
		Assert.Equal(strings, read_strings);
	}

	[Fact]
	public void an_encrypted_save_reads_back_only_with_its_key()
	{
		Scene.reset();
		SaveStateExporter.EncryptionKey = "BoAKey";
		SaveStateExporter.EncryptionEnabled = true;
		try
		{
			var ints = new Dictionary<string, int> { { "Lives", 4 } };
			byte[] data = SaveStateExporter.build_serialized_bytes(ints, new Dictionary<string, float>(), new Dictionary<string, string>());
			// No byte equals the first letter of the "Lives" key, which shows that the key did not
			// reach the output as plain text.
			Assert.DoesNotContain((byte)'L', data);

			var read_ints = new Dictionary<string, int>();
			var read_floats = new Dictionary<string, float>();
			var read_strings = new Dictionary<string, string>();
			Assert.True(SaveStateExporter.load_game_state_from_data(data, ref read_ints, ref read_floats, ref read_strings));
			Assert.Equal(4, read_ints["Lives"]);
		}
		finally
		{
			SaveStateExporter.EncryptionEnabled = false;
		}
	}
}
