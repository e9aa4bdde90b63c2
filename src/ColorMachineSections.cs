/// <summary>
/// Names the three colour machine sections that SetMainColor can target.
/// </summary>
public enum ColorMachineSections
{
    FirstSection,
    SecondSection,
    ThirdSection
}
