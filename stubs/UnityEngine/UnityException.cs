// Stand-in for Unity: UnityException, what the engine throws on misuse.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }
}
