/*
 * Lookup tables from game enums to Unity colors: the display color of each ShapeColor and the dust
 * color for each GroundTypes value.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ShapeColorHelper
{
    /// <summary>
    /// Each channel is the hex byte over 255, so #FB3E3E gives 251/255, 62/255 and 62/255, about
    /// 0.98, 0.24 and 0.24. A ShapeColor missing from the table would throw when read by indexer,
    /// as ColorMachineSection does.
    /// </summary>
    public static readonly Dictionary<ShapeColor, Color> Colors = new Dictionary<ShapeColor, Color>()
    {
        { ShapeColor.Red, new Color(251f/255f, 62f/255f, 62f/255f) },
        //#FB3E3E
        { ShapeColor.Blue, new Color(0f, 126f/255f, 1f) },
        //#007EFF
        { ShapeColor.Yellow, new Color(1, 227f/255f, 0f) },
        //#FFE300
        { ShapeColor.Green, new Color(79f/255f, 199f/255f, 57f/255f) },
        //#4FC739
        { ShapeColor.Orange, new Color(1, 100f/255f, 0f) },
        //#FF6400
        { ShapeColor.Pink, new Color(1, 101f/255f, 232f/255f) },
        //#FF65E8
        { ShapeColor.Purple, new Color(160f/255f, 0f, 244f/255f) },
        //#A000F4
        { ShapeColor.Grey, new Color(141f/255f, 141f/255f, 141f/255f) },
        //#8D8D8D
        { ShapeColor.Brown, new Color(152f/255f, 82f/255f, 39f/255f) },
        //#985227
        { ShapeColor.Black, new Color(47f/255f, 47f/255f, 47f/255f) },
        //#2F2F2F
        { ShapeColor.White, new Color(253f/255f, 253f/255f, 253f/255f, 1f) } //#FDFDFD
    };

    /// <summary>
    /// Uses the same 0 to 255 scaling; Chalkboard dust is plain white.
    /// </summary>
    public static readonly Dictionary<GroundTypes, Color> DustColor = new Dictionary<GroundTypes, Color>() {
        { GroundTypes.Bathroom, new Color(200f/255f, 220f/255f, 230f/255f) },
        { GroundTypes.Chalkboard, new Color(1, 1, 1) },
        { GroundTypes.Dirt, new Color(150f/255f, 125f/255f, 100f/255f) },
        { GroundTypes.Grass, new Color(81f/255f, 141f/255f, 58f/255f) },
        { GroundTypes.Wood, new Color(225f/255f, 210f/255f, 177f/255f) },
    };
}
