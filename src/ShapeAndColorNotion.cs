/*
 * Drives one practice card for a single shape or colour. SetNotion records which item the card
 * stands for. It then either locks the card, when the full version is not owned and the item is
 * outside the free set, or wires both the card and its button to load that item's practice scene.
 * NotionSettings fills in the icon and title and calls CheckIfAcquired, which reads the current
 * kid's mastery. Call SetNotion first, because the mastery check reads the mode and item it
 * stores.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShapeAndColorNotion : MonoBehaviour
{
    public PracticeMode associatedPracticeMode;
    public ShapeType associatedShape;
    public ShapeColor associatedColor;
    public Button notionButton;

    [SerializeField]
    private Image notionIcon;
    [SerializeField]
    private TranslatedText notionTitleText;
    [SerializeField]
    private Image notioncAcquisitionIcon;
    [SerializeField]
    private TranslatedText acquisitionText;

    [SerializeField]
    private GameObject notionTitleGO;
    [SerializeField]
    private GameObject unlockedTextGO;
    [SerializeField]
    private GameObject unlockedIconGO;
    [SerializeField]
    private GameObject lockedTextGO;
    [SerializeField]
    private GameObject lockedIconGO;
    [SerializeField]
    private Material lockedMaterial;
    /// <summary>
    /// Grey-blue title colour that LockButton applies to mark the card as locked.
    /// </summary>
    private readonly Color lockedTextColor = new Color(0.54509807f, 0.61960787f, 0.6745098f, 1f);
    private readonly Color unlockedTextColor = new Color(0.23921569f, 0.4862745f, 1f, 1f);

    public void SetNotion(ShapeType shape)
    {
        associatedPracticeMode = PracticeMode.Shape;
        associatedShape = shape;

        // Without the full version only Circle, Square and Triangle stay playable. Any other shape
        // locks the card and returns before a click listener is added.
        if (!AccountManager.Instance.InApp() && shape != ShapeType.Circle && shape != ShapeType.Square && shape != ShapeType.Triangle)
        {
            LockButton();
            return;
        }

        // Listeners are added and never removed, so each further SetNotion call on the same card
        // stacks another handler on both buttons.
        GetComponent<Button>().onClick.AddListener(delegate ()
        {
            CommonSceneManager.LoadPracticeGameScene(shape);
        });

        notionButton.onClick.AddListener(delegate ()
        {
            CommonSceneManager.LoadPracticeGameScene(shape);
        });
    }

    public void SetNotion(ShapeColor color)
    {
        associatedPracticeMode = PracticeMode.Color;
        associatedColor = color;

        // The free colours are Red, Blue and Yellow; every other colour locks unless the full
        // version is owned.
        if (!AccountManager.Instance.InApp() && color != ShapeColor.Red && color != ShapeColor.Blue && color != ShapeColor.Yellow)
        {
            LockButton();
            return;
        }

        GetComponent<Button>().onClick.AddListener(delegate ()
        {
            CommonSceneManager.LoadPracticeGameScene(color);
        });

        notionButton.onClick.AddListener(delegate ()
        {
            CommonSceneManager.LoadPracticeGameScene(color);
        });
    }

    public void NotionSettings(Sprite icon, string textID)
    {
        notionIcon.sprite = icon;
        // The text id is lowercased before translation, so "Circle" looks up "circle".
        notionTitleText.textId = textID.ToLower();
        notionTitleText.Translate();
        CheckIfAcquired();
    }

    /// <summary>
    /// Mastery above zero counts as in progress, and mastery strictly above the requirement counts
    /// as acquired. With a requirement of 5, a mastery of 5 still shows ongoing and 6 shows
    /// acquired.
    /// </summary>
    public void CheckIfAcquired()
    {
        bool inProgress = false;
        bool acquired = false;

        if (associatedPracticeMode == PracticeMode.Shape)
        {
            inProgress = AccountManager.Instance.CurrentKid.state.GetShapeMastery(associatedShape) > 0;
            acquired = AccountManager.Instance.CurrentKid.state.GetShapeMastery(associatedShape) > GameLogicConstants.ShapeMasteryRequirement;
        }
        else if (associatedPracticeMode == PracticeMode.Color)
        {
            inProgress = AccountManager.Instance.CurrentKid.state.GetColorMastery(associatedColor) > 0;
            acquired = AccountManager.Instance.CurrentKid.state.GetColorMastery(associatedColor) > GameLogicConstants.ColorMasteryRequirement;
        }

        // Acquired is tested first because any acquired item also passes the in-progress test.
        if (acquired)
        {
            acquisitionText.textId = "acquired";
            notioncAcquisitionIcon.color = GUIColorHelper.acquiredGreen;
        }
        else if (inProgress)
        {
            acquisitionText.textId = "ongoing";
            notioncAcquisitionIcon.color = Color.gray;
        }
        else
        {
            acquisitionText.textId = "notAcquired";
            notioncAcquisitionIcon.color = Color.gray;
        }

        acquisitionText.Translate();
    }

    /// <summary>
    /// Disables only notionButton, swaps the unlocked text and icon for the locked ones, and greys
    /// the icon and title.
    /// </summary>
    private void LockButton()
    {
        notionButton.interactable = false;
        unlockedTextGO.SetActive(false);
        unlockedIconGO.SetActive(false);
        lockedTextGO.SetActive(true);
        lockedIconGO.SetActive(true);
        notionIcon.material = lockedMaterial;
        notionTitleGO.GetComponent<Text>().color = lockedTextColor;
    }
}
