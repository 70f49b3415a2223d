using System;

/*
A base class to allow plain (non-MonoBehaviour) subclasses to act as singletons: inherit from
this class and use the Instance field to reach the one instance, created on first use.
*/
public abstract class Singleton<T> where T : class {

	private static T s_instance = null;

	public static T Instance {
		get {
			if (s_instance == null) {
				s_instance = Activator.CreateInstance(typeof(T), true) as T;
			}
			return s_instance;
		}
	}

	protected Singleton() { }
}
