using UnityEngine;

/*
A base class to allow subclasses to act as singletons, inherit from this class, and use the 
Instance field to access a single instantiated version of this component.
It will automatically handle locating a game object with the script in it if need be.
Extend this class to take advantage of it. 
*/
public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour {

	/* Think of this like a static class member that all extended casses share. */
	private static SingletonObject<T> s_singleton_object = new SingletonObject<T>();

	public static T Instance {
		get {
			if (s_singleton_object == null) {
				s_singleton_object = new SingletonObject<T>();
			}
			return s_singleton_object.Instance;
		}
		protected set {
			s_singleton_object.Instance = value;
		}
	}
	
	protected MonoBehaviourSingleton() { }
}

/* The object that will be used for the static object. */
public class SingletonObject<T> where T : MonoBehaviour {
	private T m_instance;

	public T Instance {
		get {
			if (m_instance == null || m_instance.gameObject == null) {
				m_instance = GameObject.FindObjectOfType(typeof(T)) as T;
			}
			return m_instance;
		}
		set {
			m_instance = value;
		}
	}
}
