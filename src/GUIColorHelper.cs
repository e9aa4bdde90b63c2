/*
 * Shared UI colors for tab buttons, tab text and other states, given as RGB channels from 0 to 1
 * with alpha left at 1.
 */
using UnityEngine;

public static class GUIColorHelper
{
    public static Color red = new Color(0.7f, 0.1f, 0.1f);

    public static Color acquiredGreen = new Color(0.49f, 0.9f, 0.39f);

    public static Color activeTabButtonBlue = new Color(0.24f, 0.48f, 0.98f);

    public static Color inactiveTabButtonWhite = new Color(0.94f, 0.96f, 0.98f);

    public static Color inactiveTabTextGrey = new Color(139f/255f, 158f/255, 172f/255f);
    //#8b9eac
}
