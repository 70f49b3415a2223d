// Stand-in for the Unity engine: UnityEngine.Assertions.Assert. A failed assertion throws an AssertionException, which the
// player loop logs as Unity logs a failed assertion.
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage)
            : base(string.IsNullOrEmpty(userMessage) ? message : message + "\n" + userMessage)
        {
        }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition) { IsTrue(condition, null); }

        public static void IsTrue(bool condition, string message)
        {
            if (!condition) { throw new AssertionException("Value was False", message); }
        }
    }
}
