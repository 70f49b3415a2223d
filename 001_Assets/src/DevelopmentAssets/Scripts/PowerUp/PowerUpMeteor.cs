/*
 * A pooled meteor that starts at an equal x and y offset from a target cell and moves onto it. On
 * arrival it returns itself to the pool, spawns an impact effect, deals 1 damage to any object in
 * the cell, and shakes the camera. A static counter tracks meteors in flight: spawn increments it,
 * and either the landing or a level quit decrements it. The quit handler is subscribed in Awake
 * and removed in OnDestroy; it stops the fall and pools the meteor if it is still active.
 */
using UnityEngine;
using System.Collections;

public class PowerUpMeteor : MonoBehaviour, IPoolResource
{
    #region PUBLIC

    /// <summary>
    /// Counts meteors between spawn and their landing or a level quit.
    /// </summary>
    public static int NumActiveMeteors { get; private set; }

    #endregion
    #region PRIVATE

    [SerializeField] private float m_camera_shake_intensity = 0f;
    [SerializeField] private float m_camera_shake_duration = 0f;

	// Public properties 
    // --------------------------------------------------

    public int ResourceID { get; set; }

    // Public member methods 
    // --------------------------------------------------
    
    public float spawn(Cell target_cell, float speed)
    {
        // Invalid input sends the meteor straight back to the pool and returns a 0 duration,
        // without touching the counter.
        if (speed <= 0f || target_cell == null)
        {
            MonoBehaviourSingleton<ResourceManager>.Instance.return_to_pool(this);
            return 0f;
        }
        Vector3 camera_p = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight));
        // The offset is the smaller world coordinate of the screen's top-right corner, applied
        // equally to x and y.
        float distance = Mathf.Min(camera_p.x, camera_p.y);
        Vector3 target_position = target_cell.Position + new Vector3(distance, distance, m_transform.position.z);
        m_transform.position = target_position;
        // Duration is distance over speed: an offset of 3 on x and y with no z difference and a
        // speed of 2 gives about 4.24 / 2 = 2.12 s.
        float fall_duration = (Vector3.Distance(m_transform.position, target_cell.Position) / speed);
        gameObject.SetActive(true);
        StartCoroutine(fall_to_target_coroutine(target_cell, fall_duration));
        ++NumActiveMeteors;
        return fall_duration;
    }

    // Private/protected methods 
    // --------------------------------------------------

    private IEnumerator fall_to_target_coroutine(Cell target_cell, float duration)
    {
        Vector3 target_position = target_cell.Position;
        // Keeps its own depth, so only x and y are interpolated.
        target_position.z = m_transform.position.z;
        yield return StartCoroutine(GameHelper.lerp_position_coroutine(m_transform, m_transform.position, target_position, duration));
        // Deactivated and pooled before the effects; its last position is still read for the
        // impact effect.
        gameObject.SetActive(false);
        MonoBehaviourSingleton<ResourceManager>.Instance.return_to_pool(this);
        MonoBehaviourSingleton<VisualEffectsManager>.Instance.spawn_visual_effect(VisualEffectImpactType.Meteor, m_transform.position);
        if (target_cell.WorldObject != null)
        {
            DamageEventData damage_event_data = new DamageEventData
            {
                Culprit = this,
                Amount = 1
            };
            target_cell.WorldObject.apply_damage(damage_event_data);
        }
        MonoBehaviourSingleton<CameraShaker>.Instance.shake(m_camera_shake_intensity, m_camera_shake_duration);
        --NumActiveMeteors;
    }

    private void on_level_quit_event(LevelQuitSource source)
    {
        StopAllCoroutines();
        // A meteor that has landed or was never spawned is inactive, so the counter is decremented
        // only for meteors still in flight.
        if (!gameObject.activeSelf) { return; }
        --NumActiveMeteors;
        gameObject.SetActive(false);
        MonoBehaviourSingleton<ResourceManager>.Instance.return_to_pool(this);
    }

    void OnDestroy()
    {
        LevelManager.on_level_quit_event -= on_level_quit_event;
    }

	void Awake() 
	{
        m_transform = transform;
        LevelManager.on_level_quit_event += on_level_quit_event;
	}

	// Hidden/internal variables 
    // --------------------------------------------------

	private Transform m_transform;

    #endregion
}
