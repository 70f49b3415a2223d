using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Class responsible for saving and loading save state files for the game. 
/// Encryption is supported, but not enabled by default.
/// </summary>
public static class SaveStateExporter 
{
	#region Const 

	/// <summary>
	/// Always increment this to denote when the save file format is changed to
	/// prevent saved games from mis-loading when updating the app.
	/// </summary>
	private const byte SAVE_FILE_VERSION = 1;

	/// <summary>
	/// Size of the file header in bytes.
	/// </summary>
	private const int FILE_HEADER_SIZE = 12;

	/// <summary>
	/// File extension for save game files.
	/// </summary>
	private const string SAVE_FILE_EXTENSION = ".sav";

	#endregion

	#region FileHeaderIndices

    /// <summary>
    /// Enumerated integers to convert between byte indices and array elements during (de)serialization.
    /// </summary>
    private enum FileHeaderIndices : byte
    {
        /// <summary>
        /// Each index is a 4-byte uint slot in the header. Three slots fill the 12 bytes of
        /// FILE_HEADER_SIZE exactly; NumIndices must stay equal to FILE_HEADER_SIZE / 4, or the
        /// header BlockCopy calls run past the uint array.
        /// </summary>
        HeaderSizeIndex = 0,
        SaveFileVersion = 1,
        FileEncryptionIndex = 2,
        NumIndices = 3

    }

    #endregion
    #region Fields

    /// <summary>
    /// Key used to encrypt and decrypt the save data.
    /// </summary>
    static private string s_encryption_key;

    /// <summary>
    /// Whether encryption is enabled for serialized data.
    /// </summary>
    static private bool s_encryption_enabled; // default is alwys false for now

    /// <summary>
    /// The header of the most recently loaded save file.
    /// </summary>
    static private uint[] s_file_header = null;
    #endregion

    #region Properties

    /// <summary>
    /// Whether compression is enabled for serialized data.
    /// </summary>
    public static bool CompressionEnabled { get; set; } //default is always false

	/// <summary>
	/// The encryption key. Is an empty string if no key is set.
	/// </summary>
	public static string EncryptionKey
    {
        get { return SaveStateExporter.s_encryption_key; }
        set 
		{ 
			// Null or empty values are ignored, so once a key is set it can be replaced but never
			// cleared.
			if(string.IsNullOrEmpty(value))
			{
				return;
			}

			SaveStateExporter.s_encryption_key = value;
		}
    }

    /// <summary>
    /// Whether encryption is enabled for serialized data or not.
    /// </summary>
    public static bool EncryptionEnabled
    {
        get { return SaveStateExporter.s_encryption_enabled; }
        set
        {

			// Turning encryption on requires a key; turning it off is always accepted.
			if (value && string.IsNullOrEmpty(SaveStateExporter.EncryptionKey))
			{
				return;
			}

			SaveStateExporter.s_encryption_enabled = value;
		}
    }
    #endregion

    #region Methods

    /// <summary>
    /// Packages a set of game-defining primitive variables into a single binary blob.
    /// </summary>
    /// <param name="int_dictionary">Dictionary containing mappings of string tags to int values.</param>
    /// <param name="float_dictionary">Dictionary containing mappings of string tags to float values.</param>
    /// <param name="string_dictionary">Dictionary containing mappings of string tags to variable-length string values.</param>
    /// <returns>
    /// A byte array containing the aggregated data, or <c>null</c> the serialization failed.
    /// </returns>
    /// <remarks>This implementation only supports ints, floats and strings right now.</remarks>
    public static byte[] build_serialized_bytes(Dictionary<string, int> int_dictionary, Dictionary<string, float> float_dictionary, Dictionary<string, string> string_dictionary)
    {
        // Blocks are laid out int, float, string. parse_data reads them back in this same order,
        // so the two must change together.
        byte[] raw_int_data = serialize_dictionary(int_dictionary);
        byte[] raw_float_data = serialize_dictionary(float_dictionary);
        byte[] raw_string_data = serialize_string_dictionary(string_dictionary);


        // Example: int {"hp":5} is 4+4+4+2 = 14 bytes, and empty float and string dictionaries are
        // 4 bytes each, 22 in total. A null dictionary adds 0 bytes.
        int total_buffer_size = raw_int_data.Length + raw_float_data.Length + raw_string_data.Length;
        try
        {
            // save out the game state sequentially and pack it as a single byte array
            byte[] raw_data = new byte[total_buffer_size];

            // we'll use this offset to
            // time-travel into the raw byte buffer
            // and copy our serialized data over
            uint target_data_offset = 0;
            concatenate_data(raw_int_data, raw_data, ref target_data_offset);
            concatenate_data(raw_float_data, raw_data, ref target_data_offset);
            concatenate_data(raw_string_data, raw_data, ref target_data_offset);

            // encrypt the data using a simple library approach, as well as marking the file as encrypted
            if (SaveStateExporter.EncryptionEnabled)
            {
                // Only the body goes to the cipher. The header is built separately and written in
                // the clear, so the encryption flag can be read before any decryption.
                CryptoUtilities.gc_rc4_byte_encrypt(raw_data, SaveStateExporter.EncryptionKey);

            }

            return raw_data;
        }
        catch (Exception)
        {
        }

        return null;
    }


    /// <summary>
    /// Streams all serialized data to a file to be read later.
    /// </summary>
    /// <param name="save_file_name">The name of the save file.</param>
    /// <param name="int_dictionary">Dictionary containing mappings of string tags to int values.</param>
    /// <param name="float_dictionary">Dictionary containing mappings of string tags to float values.</param>
    /// <param name="string_dictionary">Dictionary containing mappings of string tags to variable-length string values.</param>
    /// <returns>Bytes that are written to the file.</returns>
    public static byte[] save_game_state_to_file(string save_file_name, Dictionary<string, int> int_dictionary, Dictionary<string, float> float_dictionary, Dictionary<string, string> string_dictionary)
    {
        // bail if no file name is given
        if (string.IsNullOrEmpty(save_file_name))
        {
            return null;
        }

        // build the serialized save data
        byte[] raw_data = build_serialized_bytes(int_dictionary, float_dictionary, string_dictionary);
		
        // bail if raw data is empty
        if (raw_data == null)
        {
            return null;
        }
        try
        {
            // attach a file header to the raw game save data
            byte[] raw_file_header_data = create_file_header();

            // Parts are joined with a forward slash and .sav is appended, so save_file_name is
            // expected to be a bare name with no extension.
            string save_file_path = get_save_file_path(save_file_name);

            // create the temporary directory if needed.
            create_data_directory_if_needed();

            // write the data out as binary to the save file
            using (FileStream fs = new FileStream(save_file_path, FileMode.Create))
            {
                // FileMode.Create overwrites an existing save. The header goes first because
                // load_bytes_from_file skips exactly FILE_HEADER_SIZE bytes before reading the
                // body.
                fs.Write(raw_file_header_data, 0, raw_file_header_data.Length);
                fs.Write(raw_data, 0, raw_data.Length);
            }

            // in debug builds on Android, also write a copy of the save file to the sdcard,
            // where it is easier to retrieve via adb.

            if (UnityEngine.Debug.isDebugBuild && 
                Application.platform == RuntimePlatform.Android)
            {
                // The debug copy holds the same header and body bytes as the main file.
                string external_save_file_path = "/sdcard/" + save_file_name + SAVE_FILE_EXTENSION;
                using (FileStream fs = new FileStream(external_save_file_path, FileMode.Create))
                {
                    fs.Write(raw_file_header_data, 0, raw_file_header_data.Length);
                    fs.Write(raw_data, 0, raw_data.Length);
                }
            }

            // The returned bytes are the body only, without the header, which is the form
            // load_game_state_from_data takes.
            return raw_data;
        }
        catch (Exception)
        {
        }

        // Any exception ends here with null, including one from the debug copy after the main file
        // was already written.
        return null;
    }


    /// <summary>
    /// Returns the contents of the file at the specified save location as raw bytes, if it exists. 
    /// </summary>
    /// <returns>The contents of the file at the specified path, or <c>null</c></returns>
    /// <param name="save_file_name">Save file name.</param>
	public static byte[] load_bytes_from_file(string save_file_name)
    {
        // bail if no file name is specified
        if (string.IsNullOrEmpty(save_file_name))
        {
            return null;
        }

        string save_file_path = get_save_file_path(save_file_name);

        // bail if the file doesn't exist
        if (!File.Exists(save_file_path))
        {
            return null;
        }

        //  attempt to open and parse the save file
        SaveStateExporter.s_file_header = read_file_header(save_file_path);

        // bail if the header is invalid
        if (s_file_header == null)
        {
            return null;
        }

        // s_file_header is static state that load_game_state_from_file reads right after this
        // returns. A failed header read leaves it null.
        byte[] raw_data = null;

        // attempt to read all byte data from the file as bytes.
        try
        {
            using (FileStream fs = new FileStream(save_file_path, FileMode.Open, FileAccess.Read))
            {
                // A file holding only the header, with no body bytes, is rejected.
                int file_size = (int)fs.Length;

                // bail if there's no data past the header in the file.
                if (file_size <= SaveStateExporter.FILE_HEADER_SIZE)
                {
                    return null;
                }

                // jump past the file header
                fs.Seek(FILE_HEADER_SIZE, SeekOrigin.Begin);

                // setup raw data to contain save file data, minus the header.
                int raw_data_size = file_size - FILE_HEADER_SIZE;
                raw_data = new byte[raw_data_size];

                // A short read is treated as failure, not retried.
                int bytes_read = fs.Read(raw_data, 0, raw_data_size);

                // bail if the data read is not the expected amount
                if (bytes_read != raw_data_size)
                {
                    return null;
                }
            }
        }
        catch (Exception)
        {
            return null;
        }

        return raw_data;
    }

    /// <summary>
    /// Tracks down the correct save file for the system based on the file name,
    /// and attempts to load the stored game data.
    /// </summary>
    /// <param name="save_file_name">Save file name.</param>
    /// <param name="int_dictionary">Dictionary to add deserizlied int mappings to.</param>
    /// <param name="float_dictionary">Dictionary to add deserized float mappings to.</param>
    /// <param name="string_dictionary">ictionary to add deserized strin mappings to.</param>
    public static bool load_game_state_from_file(string save_file_name, ref Dictionary<string, int> int_dictionary, ref Dictionary<string, float> float_dictionary, ref Dictionary<string, string> string_dictionary)
    {

        // This call also refreshes s_file_header, which the encryption check below depends on, so
        // the two must stay in this order.
        byte[] raw_data = load_bytes_from_file(save_file_name);

        // bail if no file data could be loaded from the specified path.
        if (raw_data == null)
        {
            return false;
        }

        // decrypt the data if need be
        bool file_encrypted = System.Convert.ToBoolean(SaveStateExporter.s_file_header[(int)FileHeaderIndices.FileEncryptionIndex]);

        // Any nonzero value in the encryption slot counts as encrypted. Files saved without
        // encryption skip decryption even when a key is set.
        if (file_encrypted)
        {

            // bail because the save file is encrypted, and decrypting the data failed.
            if (!SaveStateExporter.decrypt_data_in_place(raw_data))
            {
                return false;
            }
        }

        // parse_data replaces the caller's dictionaries with new instances rather than adding to
        // them.
        return SaveStateExporter.parse_data(raw_data, ref int_dictionary, ref float_dictionary, ref string_dictionary);
    }

    /// <summary>
    /// Attempts to load serialized game data from an encrypted byte array.
    /// </summary>
    /// <param name="data">Raw byte array.</param>
    /// <param name="int_dictionary">Dictionary to add deserizlied int mappings to.</param>
    /// <param name="float_dictionary">Dictionary to add deserized float mappings to.</param>
    /// <param name="string_dictionary">ictionary to add deserized strin mappings to.</param>
	public static bool load_game_state_from_data(byte[] data, ref Dictionary<string, int> int_dictionary, ref Dictionary<string, float> float_dictionary, ref Dictionary<string, string> string_dictionary)
    {
        // decrypt the data
        // bail because the save file is encrypted, and decrypting the data failed.
        if (!SaveStateExporter.decrypt_data_in_place(data))
        {
            // This path always decrypts, with no header to say otherwise, so it fails whenever no
            // key is set.
            return false;
        }

        return SaveStateExporter.parse_data(data, ref int_dictionary, ref float_dictionary, ref string_dictionary);
    }

    /// <summary>
    /// Deletes the save files named with the specified name.
    /// </summary>
    /// <param name="save_file_name">Save file name.</param>
    public static void delete_save_files(string save_file_name)
    {
        if (string.IsNullOrEmpty(save_file_name))
        {
            return;
        }

        string save_file_path = get_save_file_path(save_file_name);

        if (File.Exists(save_file_path))
        {
            // Only the main save path is deleted; the Android debug copy on the sdcard stays where
            // it is.
            File.Delete(save_file_path);
        }
    }

    #region Util

    /// <summary>
    /// Returns the base save game directory path for the device. If the platform is
    /// Android, this method returns a path to an external directory that always exists
    /// if the device supports it. Otherwise it fallbacks to the platform's default
    /// persistent data path.
    /// </summary>
    /// <returns>The default save file directory.</returns>
	public static string get_save_file_directory()
    {
        // Falls back to persistentDataPath when the device path is null or empty.
        string base_save_path = DeviceUtilities.internal_storage_path;
        return string.IsNullOrEmpty(base_save_path) ? Application.persistentDataPath : base_save_path;
    }

    /// <summary>
    /// Returns the full path to where the save file resides on the device's file-system.
    /// </summary>
    /// <param name="save_file_name">Save file name.</param>
    /// <returns>The save file path.</returns>
    private static string get_save_file_path(string save_file_name)
    {
        return get_save_file_directory() + "/" + save_file_name + SAVE_FILE_EXTENSION;
    }

    /// <summary>
    /// Decrypts the file data in place, if required.
    /// </summary>
    /// <returns><c>true</c>, if data was decrypted successfully, <c>false</c> otherwise.</returns>
    /// <param name="data">Binary data array, passed in by reference, to be encrypted.</param>
    private static bool decrypt_data_in_place(byte[] data)
    {
		// Without a key nothing can be decrypted, so this fails before the cipher is called.
		if(string.IsNullOrEmpty(EncryptionKey))
		{
			return false;
		}

		if (CryptoUtilities.gc_rc4_byte_decrypt(data, EncryptionKey))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds all serialized game state data to the respective game state save files and lists,
    /// and ensures that the parsing is stopped prematurely if the data is corrupted.
    /// </summary>
    /// <param name="data">Binary save state data file.</param>
    /// <param name="int_dictionary">Dictionary to add deserizlied int mappings to.</param>
    /// <param name="float_dictionary">Dictionary to add deserized float mappings to.</param>
    /// <param name="string_dictionary">ictionary to add deserized strin mappings to.</param>
    /// <returns>
    /// <c>True</c> if all of the data was successfully read from the file, or
    /// <c>False</c> otherwise.
    /// </returns>
    private static bool parse_data(byte[] data, ref Dictionary<string, int> int_dictionary, ref Dictionary<string, float> float_dictionary, ref Dictionary<string, string> string_dictionary)
    {
        // attempt to read the data sequentially, ensuring that the data is
        // not corrupted along the way.
        try
        {
            // One running index is shared by the three reads. Each populate call moves it past its
            // own block so the next read starts where the last one ended.
            int save_data_byte_index = 0;
            populate_dictionary(data, ref int_dictionary, ref save_data_byte_index);
            // The populate methods signal a bad count by setting the dictionary to null. Truncated
            // data that gets past the count check throws instead and is caught below.
            if(int_dictionary == null) 
			{
				return false;
			}
											
            populate_dictionary(data, ref float_dictionary, ref save_data_byte_index);
            if(float_dictionary == null) 
			{
				return false;
			}
									
            populate_string_dictionary(data, ref string_dictionary, ref save_data_byte_index);
            if(string_dictionary == null) 
			{
				return false;
			}
        }
        catch (Exception)
        {
			return false;
        }

        return true;
    }

    /// <summary>
    /// Reads the uint's at the beginning of the save file in the following order:>
    ///     * Save file header size
    ///     * Save file version
    ///     * Save file encryption status
    ///     
    /// Note that the save game data starts directly after the header.
    /// </summary>
    /// <param name="save_file_path">Save file name.</param>
    private static uint[] read_file_header(string save_file_path)
    {
        try
        {
            using (FileStream fs = new FileStream(save_file_path, FileMode.Open, FileAccess.Read))
            {

                // read the binary data into our save-game-specific raw array
                byte[] raw_data = new byte[FILE_HEADER_SIZE];

                int bytes_read = fs.Read(raw_data, 0, FILE_HEADER_SIZE);

                // bail if the total bytes read back are less than the file header size.
                if (bytes_read != FILE_HEADER_SIZE)
                {
                    return null;
                }


               // Three uints of 4 bytes fill exactly the 12 header bytes. BlockCopy uses machine
               // byte order, the same as the writer, so the format assumes reader and writer share
               // byte order.
               uint[] file_header = new uint[(int) FileHeaderIndices.NumIndices];

               Buffer.BlockCopy(raw_data , 0, file_header, 0, FILE_HEADER_SIZE);


                // parse the file's header size
                uint file_header_size = file_header[(int)FileHeaderIndices.HeaderSizeIndex];

                // bail if the file header size is not the expected size!
                if (file_header_size != SaveStateExporter.FILE_HEADER_SIZE)
                {
                    return null;
                }

                // parse the save file version
                uint file_version = file_header[(int) FileHeaderIndices.SaveFileVersion];

                // bail because the save file version does not match the current save data version
                // players should not lose out on their save game data due to an update
                if (file_version != SaveStateExporter.SAVE_FILE_VERSION)
                {
                    return null;
                }

                // A header is accepted only when its size slot equals 12 and its version slot
                // equals SAVE_FILE_VERSION. Any other version is rejected, not converted.
                return file_header;
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Serializes and concatenates data describing the default save file header.
    /// </summary>
    /// <returns>Byte array containg header serialized as bytes.</returns>
    private static byte[] create_file_header()
    {
        uint[] file_data_uint_array = new uint[(int) FileHeaderIndices.NumIndices];

        // store the file header size, and serialize the save file format version.
        file_data_uint_array[(int) FileHeaderIndices.HeaderSizeIndex] = SaveStateExporter.FILE_HEADER_SIZE;
        // The byte constant widens to uint here and is compared as a uint on read.
        file_data_uint_array[(int) FileHeaderIndices.SaveFileVersion] = SaveStateExporter.SAVE_FILE_VERSION;

        // store the file header encryption status
        file_data_uint_array[(int) FileHeaderIndices.FileEncryptionIndex] =
            SaveStateExporter.EncryptionEnabled ? 1u : 0u;

        byte[] file_data = new byte[FILE_HEADER_SIZE];

        // Copies all three slots, 12 bytes, into the byte array in machine byte order.
        Buffer.BlockCopy(file_data_uint_array, 0, file_data, 0, FILE_HEADER_SIZE);


        return file_data;
    }

    /// <summary>
    /// Creates the data directory the attempting to store game data if it doesn't already exist.
    /// </summary>
    private static void create_data_directory_if_needed()
    {
        string save_file_path = get_save_file_directory();

        // create the save game directory if it doesn't already exist.
        if (!Directory.Exists(save_file_path))
        {
            // CreateDirectory also creates any missing parent directories.
            Directory.CreateDirectory(save_file_path);
        }
    }

    /// <summary>
    /// Serializes a dictionary mapping of string keys to primitive variables of the same type as raw bytes
    /// </summary>
    /// <param name="dictionary">Dictionary of string keys to primitive variables.</param>
    /// <typeparam name="T">Primitive variable type to be serialized.</typeparam>
    /// <returns>A byte array containing the data as raw bytes, or an empty array if the dictionary is null.</returns>
    private static byte[] serialize_dictionary<T>(Dictionary<string, T> dictionary)
    {
        if (dictionary == null)
        {
            // A null dictionary yields zero bytes with no count field at all, while an empty one
            // yields a 4-byte count of 0, so the two serialize differently.
            return new byte[0];
        }

        byte[] serialized_dictionaries = null;

        int dictionary_count = dictionary.Count;
        List<string> strings_list = new List<string>(dictionary_count);
        List<T> values_list = new List<T>(dictionary_count);


        // the size of the entire raw-data collection for strings within the dictionary
        int strings_bytes_total = dictionary_count * 4;

        // Values and keys are collected in one pass, so index i in both lists belongs to the same
        // entry.
        foreach (var kvp in dictionary)
        {
            // map out cleanly the bytes needed for both the strings
            // and the numeric values in the dictionary
            values_list.Add(kvp.Value);
            strings_list.Add(kvp.Key);

            strings_bytes_total += System.Text.Encoding.UTF8.GetByteCount(kvp.Key);
        }

        // 4 is the size of the beginning integer that determiens how many tokens will be read
        // when the data is deserialized later.
        int type_size = SaveStateExporter.get_size_of_type<T>();
        // Layout: 4-byte count, then all values back to back, then each key as a 4-byte length
        // followed by its UTF-8 bytes. Example, int {"hp":5, "xp":7}: 4 + 2*4 + (2*4 + 2 + 2) = 24
        // bytes.
        int bytes_needed = 4 + (dictionary_count * type_size) + strings_bytes_total;


        // allocate the space needed to store both the serialized strings
        // and vars as raw data
        serialized_dictionaries = new byte[bytes_needed];


        // write the number of preceding tags that will correspond to keys
        // in the dictionary, each preceded by its string length
        byte[] serialized_tag_count = BitConverter.GetBytes(dictionary_count);
        // BitConverter uses machine byte order, which matches ToInt32 on the read side.
        Buffer.BlockCopy(serialized_tag_count, 0, serialized_dictionaries, 0, 4);

        // write the raw data from the value list out 
        int value_list_byte_index = 4;
        for (int value_index = 0; value_index < values_list.Count; ++value_index)
        {
            // The value is wrapped in a one-element array because Buffer.BlockCopy accepts only
            // arrays of primitive types.
            T[] raw_dictionary_var = { values_list[value_index] };
            Buffer.BlockCopy(raw_dictionary_var, 0, serialized_dictionaries, value_list_byte_index, type_size);

            // increase the buffer offset by the type size
            value_list_byte_index += type_size;
        }

        // now serialize the strings. When prepending a tag, also prepend the length of the string so we can jump
        // back into the byte array and pull the apprpropriate numbers of bytes from the buffer when parsing the
        // data
        for (int string_index = 0; string_index < dictionary_count; ++string_index)
        {
            // check how many chars the string has and write that value
            // into the raw data of the serialized dictionaries.
            int string_length = System.Text.Encoding.UTF8.GetByteCount(strings_list[string_index]);
            // The length counts UTF-8 bytes, not characters, so non-ASCII keys are written and
            // read back at the right size.
            byte[] string_length_bytes = BitConverter.GetBytes(string_length);

            Buffer.BlockCopy(string_length_bytes, 0, serialized_dictionaries, value_list_byte_index, 4);
            value_list_byte_index += 4;

            // ensure that the same number of chars is mapped out to allow
            // for parsing the data back out in deserialization.
            byte[] raw_string_data = System.Text.Encoding.UTF8.GetBytes(strings_list[string_index]);
            Buffer.BlockCopy(raw_string_data, 0, serialized_dictionaries, value_list_byte_index, string_length);

            value_list_byte_index += raw_string_data.Length;
        }


        return serialized_dictionaries;
    }

    /// <summary>
    /// Loads a map of strings to primitive variables of the same type from a serialized pre-allocated byte array.
    /// </summary>
    /// <param name="raw_save_data">Unparsed bytes of game save data.</param>
    /// <param name="dictionary">Dictionary to populate with the keys and associated values.</param>
    /// <param name="save_data_byte_index">Index into the raw save data, by reference.</param>
    /// <typeparam name="T">Primitive variable type to be converted.</typeparam>
    private static void populate_dictionary<T>(byte[] raw_save_data, 
											   ref Dictionary<string, T> dictionary,
											   ref int save_data_byte_index)
    {
        // Fewer than 4 bytes from the index make this throw, which parse_data turns into false.
        // Each entry needs at least its value plus a 4-byte key length, so the count may not
        // exceed remaining bytes / (size + 4). Example: 40 bytes left for ints allow at most 5
        // entries.
        int num_tags = BitConverter.ToInt32(raw_save_data, save_data_byte_index);

        // bail if the file was corrupt.
        if (num_tags < 0 || (num_tags > (raw_save_data.Length - save_data_byte_index) / (SaveStateExporter.get_size_of_type<T>() + 4)))
        {
            dictionary = null;
            return;
        }

        save_data_byte_index += 4;

        // extract the numerical values first on the sequential raw data contained serialized within the file
        T[] numeric_variables = new T[num_tags];

        int numeric_variables_size = num_tags * SaveStateExporter.get_size_of_type<T>();

        // copy the raw data over as bytes to our serialized dictionaries
        Buffer.BlockCopy(raw_save_data, save_data_byte_index, numeric_variables, 0, numeric_variables_size);
        save_data_byte_index += numeric_variables_size;

        // parse out the strings next - we use a for loop here since
        // serialization process left the strings directly after
        // the variables in the file.
        string[] parsed_strings = new string[num_tags];

        for (int token_index = 0; token_index < num_tags; ++token_index)
        {
            // the strings are padded with the length to ensure that we can read the appropriate number
            // of bytes to prevent subtle corruptions in the data! Always read the length first.
            int string_length = BitConverter.ToInt32(raw_save_data, save_data_byte_index);
            save_data_byte_index += 4;

            // read the appropriate string of chars.
            byte[] parsed_chars = new byte[string_length];
            // A negative length fails at the allocation above and an oversized one fails here;
            // both throw up to parse_data.
            Buffer.BlockCopy(raw_save_data, save_data_byte_index, parsed_chars, 0, string_length);
            save_data_byte_index += string_length;

            // append it to our list of currently serialized tags
            parsed_strings[token_index] = System.Text.Encoding.UTF8.GetString(parsed_chars);
        }

        // deserialize the numeric types into the dictionaries
        dictionary = new Dictionary<string, T>(num_tags);

        for (int index = 0; index < num_tags; ++index)
        {
            string tag = parsed_strings[index];

            // Indexer assignment means a repeated key keeps its last value instead of throwing.
            dictionary[tag] = numeric_variables[index];
        }
    }

    /// <summary>
    /// Serializes a dictionary mapping of strings to strings.
    /// </summary>
    /// <param name="dictionary">Dictionary mapping strings to strings.</param>
    /// <returns>Byte array of raw serialized data.</returns>
    private static byte[] serialize_string_dictionary(Dictionary<string, string> dictionary)
    {
        if (dictionary == null)
        {
            return new byte[0];
        }

        byte[] serialized_dictionaries = null;

        // prepare the lists to store all keys and all strings as indivudla string lists
        int dictionary_count = dictionary.Count;

        // Layout: 4-byte count, then all values as length plus UTF-8 bytes, then all keys in the
        // same form. Example {"a":"bc"}: 4 + (4+2) + (4+1) = 15 bytes.
        List<string> keys_list = new List<string>(dictionary_count);
        List<string> strings_list = new List<string>(dictionary_count);

        // This is the size of the entire raw-data collection for keys within the dictionary.
        // Automatcically adding dictionary_count * 4 for the string length tags written at
        // the beginning of the array.
        uint keys_bytes_total = (uint)(dictionary_count * 4);

        // This is the size of the entire raw-data collection for strings within the dictionary
        // Automatcically adding dictionary_count * 4 for the string length tags written at
        // the beginning of the array.
        uint strings_bytes_total = (uint)(dictionary_count * 4);

        // Keys and values are captured in one pass, so index i in both lists is the same entry.
        // populate_string_dictionary relies on this to pair them.
        foreach (var kvp in dictionary)
        {
            // map out cleanly the bytes needed for both the strings
            // and the numeric values in the dictionary
            keys_list.Add(kvp.Key);
            strings_list.Add(kvp.Value);

            keys_bytes_total += (uint)System.Text.Encoding.UTF8.GetByteCount(kvp.Key);
            strings_bytes_total += (uint)System.Text.Encoding.UTF8.GetByteCount(kvp.Value);
        }

        // 4 is the size of the beginning integer to determine how many tokens will be read
        // when the data is deserialized later.
        uint bytes_needed = 4 + keys_bytes_total + strings_bytes_total;

        // allocate the space needed to store both the serialized strings
        // and vars as raw data
        serialized_dictionaries = new byte[bytes_needed];


        // write the number of preceding tags that will correspond to keys
        // in the dictionary, each preceded by its string length
        byte[] serialized_tag_count = BitConverter.GetBytes(dictionary_count);
        Buffer.BlockCopy(serialized_tag_count, 0, serialized_dictionaries, 0, 4);

        // now serialize the strings. When prepending a tag, also prepend the length of the string so we can jump
        // back into the byte array and pull the apprpropriate numbers of bytes from the buffer when parsing the
        // data
        int value_list_byte_index = 4;
        // Values are written before keys, the order the reader expects.
        for (int string_index = 0; string_index < strings_list.Count; ++string_index)
        {
            // Prepend the length of the string written as an int to the byte array.
            // We need the strings lengths later to correctly read the data back
            // back from the file.
            uint string_length = (uint)System.Text.Encoding.UTF8.GetByteCount(strings_list[string_index]);
            // For any length below 2^31 the uint gives the same four bytes as an int, so the
            // reader's ToInt32 gets the same value.
            byte[] string_length_bytes = BitConverter.GetBytes(string_length);

            Buffer.BlockCopy(string_length_bytes, 0, serialized_dictionaries, value_list_byte_index, 4);
            value_list_byte_index += 4;

            // append the actual string as bytes, ensuring that we advance
            // our raw array by the correct number of bytes in the string
            byte[] raw_string_data = System.Text.Encoding.UTF8.GetBytes(strings_list[string_index]);
            Buffer.BlockCopy(raw_string_data, 0, serialized_dictionaries, value_list_byte_index, (int)string_length);

            value_list_byte_index += raw_string_data.Length;
        }

        // now serialize the keys. When prepending a key, also prepend the length of the key so we can jump
        // back into the byte array and pull the apprpropriate numbers of bytes from the buffer when parsing the
        // data
        for (int keys_index = 0; keys_index < keys_list.Count; ++keys_index)
        {
            // Prepend the length of the string written as an int to the byte array.
            // We need the strings lengths later to correctly read the data back
            // back from the file.
            int key_length = System.Text.Encoding.UTF8.GetByteCount(keys_list[keys_index]);
            byte[] key_length_bytes = BitConverter.GetBytes(key_length);

            Buffer.BlockCopy(key_length_bytes, 0, serialized_dictionaries, value_list_byte_index, 4);
            value_list_byte_index += 4;

            // append the actual string as bytes, ensuring that we advance
            // our raw array by the correct number of bytes in the string
            byte[] raw_key_data = System.Text.Encoding.UTF8.GetBytes(keys_list[keys_index]);
            Buffer.BlockCopy(raw_key_data, 0, serialized_dictionaries, value_list_byte_index, key_length);

            value_list_byte_index += raw_key_data.Length;
        }

        return serialized_dictionaries;
    }


    /// <summary>
    /// Loads a dictionary mapping of strings to strings from serialized data.
    /// </summary>
    /// <param name="raw_save_data">Raw byte array containing serialized game data.</param>
    /// <param name="dictionary">Dictionary to populate with strings from the serialized data.</param>
    /// <param name="save_data_byte_index">Index into the save data. Note that this is passed in by reference</param>
    private static void populate_string_dictionary(byte[] raw_save_data, 
												   ref Dictionary<string, string> dictionary, 
												   ref int save_data_byte_index)
    {
        // Each entry needs at least two 4-byte length fields, so the count may not exceed
        // remaining bytes / 8. Example: 15 bytes from the count onward allow 1 entry.
        int num_tags = BitConverter.ToInt32(raw_save_data, save_data_byte_index);

        // bail if the file was corrupt.
        if (num_tags < 0 || (num_tags > (raw_save_data.Length - save_data_byte_index) / 8))
        {
            dictionary = null;
            return;
        }

        save_data_byte_index += 4;

        // parse out the string values first; the keys follow
        // directly after them in the data.

        string[] parsed_strings = new string[num_tags];

        for (int string_index = 0; string_index < num_tags; ++string_index)
        {
            // the strings are padded with the length to ensure that we can read the appropriate number
            // of bytes to prevent subtle corruptions in the data! Always read the length first.
            int string_length = BitConverter.ToInt32(raw_save_data, save_data_byte_index);
            save_data_byte_index += 4;

            // read the appropriate string of chars.
            byte[] parsed_chars = new byte[string_length];
            Buffer.BlockCopy(raw_save_data, save_data_byte_index, parsed_chars, 0, string_length);
            save_data_byte_index += string_length;

            // append it to our list of currently serialized tags
            string parsed_string = System.Text.Encoding.UTF8.GetString(parsed_chars);
            parsed_strings[string_index] = parsed_string;
        }

        // deserialize the keys
        string[] parsed_keys = new string[num_tags];

        for (int key_index = 0; key_index < num_tags; ++key_index)
        {
            // the strings are padded with the length to ensure that we can read the appropriate number
            // of bytes to prevent subtle corruptions in the data! Always read the length first.
            int key_length = BitConverter.ToInt32(raw_save_data, save_data_byte_index);
            save_data_byte_index += 4;

            // read the appropriate string of chars.
            byte[] parsed_chars = new byte[key_length];
            Buffer.BlockCopy(raw_save_data, save_data_byte_index, parsed_chars, 0, key_length);
            save_data_byte_index += key_length;

            // append it to our list of currently serialized tags
            string parsed_string = System.Text.Encoding.UTF8.GetString(parsed_chars);
            parsed_keys[key_index] = parsed_string;

        }

        // build the dictionary from the parsed keys and strings
        dictionary = new Dictionary<string, string>(num_tags);

        for (int index = 0; index < num_tags; ++index)
        {
            string tag = parsed_keys[index];

            // A repeated key keeps its last value.
            dictionary[tag] = parsed_strings[index];
        }
    }

    /// <summary>
    /// Determines the number of bytes in a given primitive type.
    /// </summary>
    /// <returns>The size of the type as a number of bytes.</returns>
    /// <typeparam name="T">Primitive value.</typeparam>
    private static int get_size_of_type<T>()
    {
        // Only int, uint and float have a size here; every other type gets 0. Serialization and
        // parsing both take their value offsets from this table.
        System.Type type = typeof(T);

        if (type == typeof(int))
        {
            return sizeof(int);
        }
        if (type == typeof(uint))
        {
            return sizeof(uint);
        }
        if (type == typeof(float))
        {
            return sizeof(float);
        }

		return 0;
    }

    /// <summary>
    /// Concatenates the source buffer contents into the target buffer, advancing the buffer's write position
    /// by the number of bytes copied.
    /// </summary>
    /// <param name="source_buffer">Source data to append, as bytes.</param>
    /// <param name="target_buffer">Target data to copy source data to, as bytes.</param>
    /// <param name="target_offset">Current write position in the target buffer.</param>
    private static void concatenate_data (byte[] source_buffer, byte[] target_buffer, ref uint target_offset)
    {
        // The target must have room for the whole source from the offset onward.
        // build_serialized_bytes sizes it as the sum of all sources.
        Buffer.BlockCopy(source_buffer, 0, target_buffer, (int) target_offset, source_buffer.Length); 
        target_offset += (uint) source_buffer.Length;
    }


    #endregion
    #endregion

}
