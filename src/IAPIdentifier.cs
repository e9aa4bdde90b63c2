/*
 * Asset holding one in-app purchase key string.
 */
using UnityEngine;

public class IAPIdentifier : ScriptableObject
{
    public string IAPKey;
}
