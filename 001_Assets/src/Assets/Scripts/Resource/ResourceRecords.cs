using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Serves as a central archive for registering and tracking the resources used by the Resource Manager.
/// </summary>
public class ResourceRecords : ScriptableObject
{
	#region Const 

	/// <summary>
	/// The name of the asset that records project resources.
	/// </summary>
	private const string ASSET_FILE_NAME = "ResourceRecords";

	#endregion

	#region ResourceMetaData

	/// <summary>
	/// Internal class representing a registered resource.
	/// </summary>
	[Serializable]
	private class ResourceMetaData
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ResourceRecords+ResourceMetaData" /> class.
		/// </summary>
		/// <param name="id">The unique identifier of the resource.</param>
		/// <param name="path">The local file path to the resource.</param>
		/// <param name="file_extension">The file extension for the resource.</param>
		public ResourceMetaData(int id, string path, string file_extension)
		{
			this.ID = id;
			this.Path = path;
			this.FileExtension = file_extension;
		}

		/// <summary>
		/// Gets sets the file path to the resource.
		/// </summary>
		/// <value>The path.</value>
		public string Path
		{
			get { return this.m_path; }
			set { this.m_path = value; }
		}

		/// <summary>
		/// Gets or sets the file extension for the resource.
		/// </summary>
		/// <value>The file extension.</value>
		public string FileExtension
		{
			get { return this.m_file_extension; }
			set { this.m_file_extension = value; }
		}

		/// <summary>
		/// Gets or sets the unique id of the resource.
		/// </summary>
		/// <value>The unique ID.</value>
		public int ID
		{
			get { return this.m_id; }
			private set { this.m_id = value; }
		}

		#region Fields

		/// <summary>
		/// The file path to the resource.
		/// </summary>
		[SerializeField]
		private string m_path;

		/// <summary>
		/// The resource's file extension.
		/// </summary>
		[SerializeField]
		private string m_file_extension;

		/// <summary>
		/// The unique identifier of the resource.
		/// </summary>
		[SerializeField]
		private int m_id;
		#endregion

	}

	#endregion
	 
	#region Fields



	/// <summary>
	/// List of all resources registered for this game object.
	/// </summary>
	[SerializeField]
	private List<ResourceMetaData> m_resources;

	private static ResourceRecords s_instance = null;
	/// <summary>
	/// Returns the singleton instance of the <see cref="ResourceRecords"/> class.
	/// </summary>
	/// <value>The instance.</value>
	public static ResourceRecords Instance
	{
		get 
		{
			// lazy-load the singleton instance
			if (s_instance == null)
			{
				s_instance = Resources.Load(ASSET_FILE_NAME) as ResourceRecords;

				if (s_instance == null)
				{
					Debug.LogError("ResourceRecords.asset does not exists!");
				}
				else if (Application.isPlaying)
				{
					s_instance.init();
				}
			}

			return s_instance; 
		}
	}

	/// <summary>
	/// Maps a registered resource ID to its loaded resource.
	/// </summary>
	private Dictionary<int, string> m_resource_dictionary = new Dictionary<int, string>();
	#endregion

	#region Methods

	/// <summary>
	/// Gets a registered resource path defined by the specified ID.
	/// </summary>
	/// <returns>The path of the resource.</returns>
	/// <param name="resource_id">Identifier.</param>
	public string get_path(ResourceID resource_id)
	{
		if (resource_id == null)
		{
			return null;
		}

		return this.get_path(resource_id.ID);
	}

	/// <summary>
	/// Gets a registered resource path defined by the specified ID.
	/// </summary>
	/// <returns>The path of the resource.</returns>
	/// <param name="id">Identifier made from the registered resource path.</param>
	public string get_path(int id)
	{
		// access from cached when playing
		if (Application.isPlaying)
		{
			string resource_path = null;

			if (m_resource_dictionary.TryGetValue(id, out resource_path))
			{
				return resource_path;
			}
		}
		// search linearly if not playing
		else
		{
			// attempt to find the resource using linear search
			var resource_meta_data = this.m_resources.FirstOrDefault(r => { return r.ID == id; });

			if (resource_meta_data != null)
			{
				return resource_meta_data.Path;
			}
		}

		return null;
	}

	/// <summary>
	/// Caches a dictionary mapping ResourceIDs to their path used to load them.
	/// </summary>
	private void init()
	{
		// build the dictionary to map Resource IDs to the resource path
		foreach (var entry in m_resources)
		{
			this.m_resource_dictionary[entry.ID] = entry.Path;
		}
	}

	#endregion
}
