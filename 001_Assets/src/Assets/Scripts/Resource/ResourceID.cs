using System;
using System.Diagnostics;
using UnityEngine;

[Serializable]
public class ResourceID
{
    /// <summary>
    /// ID of resource. This is used when registering a path to be loaded.
    /// </summary>
    [SerializeField]
    private int m_id;

    /// <summary>
    /// If the resource can be pooled, this number determines how many copies to pre-instantiate.
    /// </summary>
    [SerializeField]
    private int m_preload_count;


    /// <summary>
    /// Creates a new instance of the <see cref="ResourceID"/> class.
    /// </summary>
    public ResourceID()
    {
    }

    /// <summary>
    /// Creates a new instance of the <see cref="ResourceID"/> class.
    /// </summary>
    /// <param name='id'>
    /// ID defining the resource that will be loaded.
    /// </param>
    public ResourceID(int id)
    {
        if (id < 0)
        {
            return;
        }

        this.m_id = id;
    }

    /// <summary>
    /// Creates a new instance of the <see cref="ResourceID"/> class.
    /// </summary>
    /// <param name='source'>
    /// Another instance of this class.
    /// </param>
    public ResourceID(ResourceID source)
    {
        if (source == null)
        {
            return;
        }

        this.m_id = source.ID;
    }


    /// <summary>
    /// Gets the ID of the resource defined by this class instance.
    /// </summary>
    /// <value>
    /// The ID of the resource.
    /// </value>
    public int ID
    {
        get { return this.m_id; }
    }

    /// <summary>
    /// Gets the number of copies to be pre-instantiated.
    /// </summary>
    /// <value>
    /// The preload count.
    /// </value>
    public int PreloadCount
    {
        get { return this.m_preload_count; }
    }

    /// <summary>
    /// Returns whether the resource id is valid.
    /// </summary>
    /// <value>
    /// true if this instance is valid; otherwise, false.
    /// </value>
    public bool IsValid
    {
        get { return (this.m_id > 0) ? true : false; }
    }


    /// <summary>
    /// Sets a ResourceID from a debug location. This method will only be included in editor and development builds, and will
    /// not be available for calling otherwise.
    /// </summary>
    /// <param name="resource_id">Resource identifier.</param>
    [Conditional("UNITY_EDITOR")]
    [Conditional("DEBUG")]
    public void debug_set(int resource_id)
    {
        this.m_id = resource_id;
    }
}
