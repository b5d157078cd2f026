using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The menu screens shown so far, the current one on top.
/// </summary>
public static class BackStack
{
    public static Stack<GameObject> stack = new Stack<GameObject>();
}
