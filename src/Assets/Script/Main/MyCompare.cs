using System;
using System.Collections;
using UnityEngine;
partial class MyCompare : IComparer
{
    public int Compare(object a, object b)
    {
        if (UnityEngine.Random.value > 0.5)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }
}
