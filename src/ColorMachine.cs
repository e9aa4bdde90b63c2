using UnityEngine;

/// <summary>
/// This class is the parent manager that handles a ColorMachine. A ColorMachine 
/// is composed of three ColorMachineSection
/// </summary>
public class ColorMachine : MonoBehaviour
{
    [SerializeField]
    private ColorMachineSection firstSection;

    [SerializeField]
    private ColorMachineSection secondSection;

    [SerializeField]
    private ColorMachineSection thirdSection;

    public void SetMainColor(ShapeColor color, ColorMachineSections section)
    {
        switch (section)
        {
            case ColorMachineSections.FirstSection:
                firstSection.SetSectionSingularValues(color);
                break;
            case ColorMachineSections.SecondSection:
                secondSection.SetSectionSingularValues(color);
                break;
            case ColorMachineSections.ThirdSection:
                thirdSection.SetSectionSingularValues(color);
                break;
            default:
                break;
        }
    }
}
