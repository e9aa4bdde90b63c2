/*
 * Adds extension methods that shuffle a list in place and search or list the children of a
 * Transform.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ClassExtensions
 {
    /// <summary>
    /// Shuffles a list in place using the Fisher-Yates method
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            // Unity's integer Random.Range excludes its maximum, so n + 1 lets k equal n. For
            // three items, n goes 2 then 1, giving two swaps.
            int k = Random.Range(0, n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    public static Transform FindGrandChild(this Transform subject, string name)
 {
        // Direct children are checked first, then each child's subtree in turn, depth first; the
        // first match wins and null means none.
        var result = subject.FindChild(name);
        if (result != null)
            return result;
            
        foreach (Transform child in subject)
        {
            result = child.FindGrandChild(name);
            if (result != null)
                return result;
        }
        return null;
 }

    public static Transform[] GetChildren(this Transform subject)
    {
        List<Transform> allChildren = new List<Transform>();
        // Enumerating a Transform yields its direct children only, in hierarchy order.
        foreach(Transform child in subject) {
            allChildren.Add(child);
        }
        return allChildren.ToArray();
    }
}
