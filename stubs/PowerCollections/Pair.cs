// Stand-in for Wintellect.PowerCollections' Pair, which no registry here serves: only the members Hackwork calls.
using System;

namespace Wintellect.PowerCollections
{
    /// <summary>
    /// Two values held together.
    /// </summary>
    [Serializable]
    public struct Pair<TFirst, TSecond>
    {
        public TFirst First;
        public TSecond Second;

        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }
    }
}
