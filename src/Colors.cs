/*
 * Holds RGBA hex strings for the UI palette and a helper that turns one into a Unity Color.
 */
using UnityEngine;

public class Colors
{
    public const string WHITE =         "#FFFFFFFF";
    public const string BLUE_LIGHT =    "#46BDDEFF";
    public const string BLUE_DARK =     "#0075B9FF";
    public const string GRAY_LIGHT =    "#A7A7A7FF";
    public const string GRAY_DARK =     "#828282FF";
    public const string ORANGE =        "#FFAE00FF";

    static Color c;

    public static Color getColor(string hexColor)
    {
        // The bool result is not checked, so callers get whatever color the parse wrote into the
        // shared field c.
        ColorUtility.TryParseHtmlString(hexColor, out c);
        return c;
    }
}
