using System;
using System.Collections;
using UnityEngine;
partial class MyCompare : IComparer
{
    // Each value draws its random key once, so a sort by it is a consistent shuffle.
    Hashtable keys = new Hashtable();

    public int Compare(object a, object b)
    {
        if (!keys.ContainsKey(a))
        {
            keys[a] = UnityEngine.Random.value;
        }
        if (!keys.ContainsKey(b))
        {
            keys[b] = UnityEngine.Random.value;
        }
        // Keys last for the life of the instance, so a second sort with the same instance gives
        // the same order.
        return ((float)keys[a]).CompareTo((float)keys[b]);
    }
}
