/*
 * Eleven shape colours; without the full version only Red, Blue and Yellow are open.
 */
using UnityEngine;

public enum ShapeColor
{
    Red, Blue, Yellow, Green, Orange, Pink, Purple, Grey, Brown, Black, White
}
