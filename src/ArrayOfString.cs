using UnityEngine;

[System.Serializable]
public class ArrayOfString
{
    // The name of the array
    public string name;

    // The array content
    public string[] array;
}
