/*
 * Builds and drives the shape and color concept tabs of a content menu. Start creates one notion
 * entry per ShapeType and per ShapeColor, with an icon picked by the enum's int value and the
 * member name as its label, and keeps the entries in two lists. Each visibility change asks every
 * entry to recheck whether it has been acquired. The two switch methods set which section is
 * active and repaint the tab buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContentMenuShapeAndColor : AbstractSpecificContentMenu
{
    #region Members

    /// <summary>
    /// The switch methods paint index 0 as the color tab and index 1 as the shape tab, so at least
    /// two buttons are needed.
    /// </summary>
    public GameObject[] sectionButtons;

    [SerializeField]
    private GameObject notionPrefab;

    /// <summary>
    /// Indexed by (int)ShapeType, so it needs one sprite per enum value in enum order.
    /// </summary>
    [SerializeField]
    private Sprite[] shapeNotionIcons;

    /// <summary>
    /// Indexed by (int)ShapeColor, with the same ordering rule as the shape icons.
    /// </summary>
    [SerializeField]
    private Sprite[] colorNotionIcons;

    [SerializeField]
    public GameObject shapeConceptSection;

    [SerializeField]
    public GameObject colorConceptSection;

    [SerializeField]
    private GameObject shapeConceptContainer;

    [SerializeField]
    private GameObject colorConceptContainer;

    /// <summary>
    /// Both lists are filled once in Start and only read afterwards by ReloadNotions.
    /// </summary>
    private List<GameObject> shapeNotions = new List<GameObject>();

    private List<GameObject> colorNotions = new List<GameObject>();

    #endregion

    #region Lifecycle methods

    // Use this for initialization
    private void Start()
    {
        base.Start();

        // Dynamically fill the shape concept section
        foreach (ShapeType shape in EnumHelper.EnumToList<ShapeType>())
        {
            GameObject notion = GameObject.Instantiate(notionPrefab, shapeConceptContainer.transform);

            ShapeAndColorNotion notionController = notion.GetComponent<ShapeAndColorNotion>();

            notionController.SetNotion(shape);
            // The label is the enum member name from ToString, not a translated text.
            notionController.NotionSettings(shapeNotionIcons[((int)shape)], shape.ToString());

            // Forces unit scale on the new entry under its container, whatever scale the prefab
            // carries.
            notion.GetComponent<RectTransform>().localScale = Vector3.one;

            shapeNotions.Add(notion);
        }

        // Dynamically fill the color concept section
        foreach (ShapeColor color in EnumHelper.EnumToList<ShapeColor>())
        {
            GameObject notion = GameObject.Instantiate(notionPrefab, colorConceptContainer.transform);

            ShapeAndColorNotion notionController = notion.GetComponent<ShapeAndColorNotion>();

            notionController.SetNotion(color);
            notionController.NotionSettings(colorNotionIcons[((int)color)], color.ToString());

            notion.GetComponent<RectTransform>().localScale = Vector3.one;

            colorNotions.Add(notion);
        }
    }

    /// <summary>
    /// Set the active/inactive state of the View
    /// This method is to be overriden by specific Content Menu
    /// </summary>
    /// <param name="pIsShown">Flag indicate the new State of the sub menu View</param>
    public override void SetVisibility(bool pIsShown)
    {
        base.SetVisibility(pIsShown);

        // Runs on both show and hide, so each entry rechecks its acquired state every time.
        ReloadNotions();
    }

    #endregion

    #region Public methods

    public void ReloadNotions()
    {
        foreach (GameObject notion in shapeNotions)
        {
            notion.GetComponent<ShapeAndColorNotion>().CheckIfAcquired();
        }

        foreach (GameObject notion in colorNotions)
        {
            notion.GetComponent<ShapeAndColorNotion>().CheckIfAcquired();
        }
    }

    public void SwitchToShapeSection()
    {
        // Does nothing when the shape section is already shown, so a repeated tap does not repaint
        // the tabs.
        if (!shapeConceptSection.activeSelf)
        {
            // desactivate all buttons
            foreach (GameObject button in sectionButtons)
            {
                // Every tab is reset to the inactive colors before the chosen one is painted
                // active.
                button.GetComponent<Image>().color = GUIColorHelper.inactiveTabButtonWhite;
                button.GetComponentInChildren<Text>().color = GUIColorHelper.inactiveTabTextGrey;
            }

            // activate the correct section
            shapeConceptSection.SetActive(true);
            colorConceptSection.SetActive(false);

            // paint the shape button to acctive color
            sectionButtons[1].GetComponent<Image>().color = GUIColorHelper.activeTabButtonBlue; ;
            // sectionButtons[1] is the button painted active for the shape section.
            sectionButtons[1].GetComponentInChildren<Text>().color = Color.white;
        }
    }

    public void SwitchToColorSection()
    {
        if (!colorConceptSection.activeSelf)
        {
            // desactivate all buttons
            foreach (GameObject button in sectionButtons)
            {
                button.GetComponent<Image>().color = GUIColorHelper.inactiveTabButtonWhite;
                button.GetComponentInChildren<Text>().color = GUIColorHelper.inactiveTabTextGrey;
            }

            // activate the correct section
            shapeConceptSection.SetActive(false);
            colorConceptSection.SetActive(true);

            // paint the color button to acctive color
            sectionButtons[0].GetComponent<Image>().color = GUIColorHelper.activeTabButtonBlue;
            // sectionButtons[0] is the button painted active for the color section.
            sectionButtons[0].GetComponentInChildren<Text>().color = Color.white;
        }
    }

    #endregion
}
