/*
 * Records which tutorials the player has finished, shows new ones, keeps a stack of the ones on
 * screen and points an arrow at world objects. A tutorial counts as finished when a SaveSystem
 * bool is true under TUTORIAL_PREFIX_SAVE_KEY plus its type name, and the dismiss listener sets
 * that bool. show_tutorial only creates the instance; the stack is filled by the static show
 * event, which Start subscribes to. So Start must run before tutorials appear, or they go
 * untracked. A coroutine keeps one arrow over the focused object until its time runs out or the
 * focus is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine;


public class TutorialManager : MonoBehaviourSingleton<TutorialManager>
{
    /// <summary>
    /// Each key is this prefix plus Type.ToString(); for a type with no namespace,
    /// TutorialPowerUpFireball maps to "TutorialManager::TutorialPowerUpFireball".
    /// </summary>
    public const string TUTORIAL_PREFIX_SAVE_KEY = "TutorialManager::";

    [SerializeField]
    TutorialArrow m_arrow_prefab;

    [SerializeField]
    Transform m_tutorials_root;

    /// <summary>
    /// Tutorials in the order they were shown; the last entry is treated as the top by
    /// navigate_backwards and debug_get_top_tutorial.
    /// </summary>
    List<TutorialBase> m_tutorial_stack = new List<TutorialBase>();

    WorldObjectBase m_current_focus_object;
    TutorialArrow m_arrow;

    public WorldObjectBase CurrentFocusObject { get { return m_current_focus_object; } }


    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    public void debug_toggle_all_tutorials(bool value, bool core)
    {
        // Collects, by reflection, every type in TutorialBase's assembly that derives from it,
        // excluding TutorialBase itself.
        List<Type> tutorials = Assembly.GetAssembly(typeof(TutorialBase)).GetTypes().Where(t => t != typeof(TutorialBase) && typeof(TutorialBase).IsAssignableFrom(t)).ToList();
        foreach (Type tutorial in tutorials)
        {
            if (is_core_tutorial(tutorial) == core)
            {
                SaveSystem.set_bool(TUTORIAL_PREFIX_SAVE_KEY + tutorial.ToString(), value);
            }
        }

        if (!core)
        {
            return;
        }

        // Now that those tutorials have been flipped, dismiss current
        if (m_tutorial_stack.Count > 0)
            m_tutorial_stack[0].dismiss();
    }


    /** Methods */
    public bool is_core_tutorial(Type type)
    {
        // Returns false for every type, so only a call with core false changes any flags.
        return false;
    }

    public bool has_completed_tutorial(TutorialBase tutorial)
    {
        return SaveSystem.get_bool(TUTORIAL_PREFIX_SAVE_KEY + tutorial.GetType().ToString(), false);
    }

    public bool has_completed_tutorial<T, U>()
            where T : TutorialBase
            where U : TutorialBase
    {
        // Makes T depend on U: while U is unfinished, T's saved flag is cleared, so if T is saved
        // true and U false, the result is false and T stays false in the save.
        if (!has_completed_tutorial<U>())
            SaveSystem.set_bool(TUTORIAL_PREFIX_SAVE_KEY + typeof(T).ToString(), false);

        return has_completed_tutorial<T>();
    }

    public bool has_completed_tutorial<T>() where T : TutorialBase
    {
        return SaveSystem.get_bool(TUTORIAL_PREFIX_SAVE_KEY + typeof(T).ToString(), false);
    }

    public void reset_tutorial<T>() where T : TutorialBase
    {
        // Only a finished tutorial is reset; clearing its flag and then invoking its public static
        // parameterless register() makes it subscribe its trigger listeners again.
        if (!has_completed_tutorial<T>())
            return;

        SaveSystem.set_bool(TUTORIAL_PREFIX_SAVE_KEY + typeof(T).ToString(), false);

        MethodInfo methodInfo = typeof(T).GetMethod("register");
        if (methodInfo != null)
        {
            methodInfo.Invoke(null, null);
        }
    }

    public void skip_tutorial<T>() where T : TutorialBase
    {
        SaveSystem.set_bool(TUTORIAL_PREFIX_SAVE_KEY + typeof(T).ToString(), true);
    }

    public void show_tutorial<T>() where T : TutorialBase
    {
        // Finished tutorials are never instantiated, and a null instance from UIPrefabReferences
        // is ignored.
        if (has_completed_tutorial<T>())
            return;

        TutorialBase instance = UIPrefabReferences.instantiate<T>();
        if (instance == null)
            return;

        GameHelper.add_child_to_parent(instance.transform, m_tutorials_root);
        instance.show();
    }

    public bool is_active<T>() where T : TutorialBase
    {
        return MonoBehaviourSingleton<UIManager>.Instance.is_active<T>(m_tutorials_root);
    }

    public bool is_any_active()
    {
        foreach (TutorialBase tutorial in m_tutorial_stack)
            if (tutorial.IsShowing)
                return true;

        // If nothing in the stack is showing, falls back to UIManager's check for any TutorialBase
        // under m_tutorials_root.
        return is_active<TutorialBase>();
    }

    public TutorialBase debug_get_top_tutorial()
    {
        // Outside debug builds this returns null even when tutorials are stacked.
        if (!UnityEngine.Debug.isDebugBuild || m_tutorial_stack.Count == 0)
            return null;

        return m_tutorial_stack[m_tutorial_stack.Count - 1];
    }

    public void navigate_backwards()
    {
        if (m_tutorial_stack.Count > 0)
            m_tutorial_stack[m_tutorial_stack.Count - 1].navigate_backwards();
    }


    /** World Space */
    public void focus_on_world_object(WorldObjectBase target, float duration = float.MaxValue)
    {
        if (m_arrow_prefab == null || target == null)
            return;

        // Only one arrow exists; later calls reuse it and switch the target, but each call starts
        // its own coroutine even when one is already running.
        m_current_focus_object = target;
        if (m_arrow == null)
        {
            GameObject arrow_instance = Instantiate(m_arrow_prefab.gameObject) as GameObject;
            m_arrow = arrow_instance.GetComponent<TutorialArrow>();
            GameHelper.add_child_to_parent(m_arrow.transform, MonoBehaviourSingleton<TutorialManager>.Instance.m_tutorials_root);
        }

        // With the default duration of float.MaxValue, the arrow stays until the focus is removed.
        StartCoroutine(focus_coroutine(duration));
    }

    public void remove_focus_on_world_object()
    {
        // Clearing the focus also ends any running focus_coroutine at its next loop check.
        if (m_current_focus_object != null)
            m_current_focus_object = null;

        if (m_arrow != null)
            Destroy(m_arrow.gameObject);

        m_arrow = null;
    }

    IEnumerator focus_coroutine(float duration)
    {
        while (m_current_focus_object != null && duration > 0.0f)
        {
            // Raises the anchor from the object's position by the collider's half-height,
            // extents.y.
            Vector3 anchor = m_current_focus_object.transform.position + new Vector3(0.0f, m_current_focus_object.collider.bounds.extents.y, 0.0f); ;
            Vector3 screen_position = Main.Camera.WorldToScreenPoint(anchor);

            // Projects through the game camera to screen space and then through the UI camera; the
            // Vector2 cast sets z to 0.
            m_arrow.Visual.transform.position = (Vector2) UICamera.mainCamera.ScreenToWorldPoint(screen_position);

            // The countdown runs only while the world is unpaused, so a 3-second focus lasts 3
            // unpaused seconds.
            if (!Main.IsWorldPaused)
                duration -= Time.deltaTime;

            yield return new WaitForFixedUpdate();
        }

        // Destroys the arrow whether the time ran out or the focus was cleared.
        remove_focus_on_world_object();
    }


    /** Events */
    void on_tutorial_show_listener(TutorialBase tutorial)
    {
        // Ignores null and already-stacked instances, so showing the same tutorial twice leaves
        // one entry.
        if (tutorial != null && !m_tutorial_stack.Contains(tutorial))
            m_tutorial_stack.Add(tutorial);
    }

    void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial != null && m_tutorial_stack.Contains(tutorial))
            m_tutorial_stack.Remove(tutorial);

        // Every dismissal saves the tutorial's type as finished, so show_tutorial won't show it
        // again.
        SaveSystem.set_bool(TUTORIAL_PREFIX_SAVE_KEY + tutorial.GetType().ToString(), true);
        GC.Collect();
    }


    /** MonoBehaviour */
    void Start() 
    {
        // Subscribes to the static TutorialBase events; Awake has already set Instance, so other
        // scripts can reach the singleton.
        Main.IsSavingEnabled = true;

        TutorialBase.on_tutorial_show_event += on_tutorial_show_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    void Awake() 
    {
        Instance = this;
    }
}
