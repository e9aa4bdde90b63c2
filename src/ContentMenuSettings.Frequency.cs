/*
 * The other half of ContentMenuSettings: the range of the reward book frequency (levels between
 * two books). The game opens no book at PENGUIN_FREQUENCY_MAX or more, and the label then shows
 * PENGUIN_FREQUENCY_MAX_REPRESENTATION instead of the number.
 */
public partial class ContentMenuSettings
{
    public const int PENGUIN_FREQUENCY_MIN = 1;
    public const int PENGUIN_FREQUENCY_MAX = 16;
    // Endless levels between two books: never.
    public const string PENGUIN_FREQUENCY_MAX_REPRESENTATION = "\u221E";
}
