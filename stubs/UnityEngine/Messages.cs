// Stand-in for the Unity engine: messages found by name on scripts, whatever their access, as Unity finds them.
// An exception in a message is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		internal static MethodInfo find(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo method;
			if (s_methods.TryGetValue(key, out method)) return method;
			for (Type t = type; t != null && method == null; t = t.BaseType)
			{
				foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (candidate.Name == name && candidate.GetParameters().Length <= 1 && !candidate.ContainsGenericParameters)
					{
						if (method == null || candidate.GetParameters().Length > method.GetParameters().Length) method = candidate;
					}
				}
			}
			s_methods[key] = method;
			return method;
		}


		// Calls the message if the script has it; a message that returns IEnumerator runs as a coroutine, as Start can in Unity.
		internal static bool send(Component target, string name, object arg)
		{
			MethodInfo method = find(target.GetType(), name);
			if (method == null) return false;
			object result = invoke(target, method, arg);
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour behaviour = target as MonoBehaviour;
			if (routine != null && behaviour != null && !behaviour.m_destroyed) Coroutines.start(behaviour, routine);
			return true;
		}

		static object invoke(Component target, MethodInfo method, object arg)
		{
			try
			{
				object[] args = method.GetParameters().Length == 0 ? null : new[] { arg };
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e, target);
			}
			return null;
		}
	}
}
