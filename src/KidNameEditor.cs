/*
 * Name entry panel used to create, rename or delete a kid. ShowToCreate and ShowToEdit store a
 * single result callback and fade the panel in with the text field focused. Validate reports names
 * of 2 to 20 characters as a success. Delete asks for confirmation, and DeleteConfirmed then
 * reports the original name with the delete flag set. After a reported result the panel fades out.
 */
using UnityEngine;
using UnityEngine.UI;

public class KidNameEditor : MonoBehaviour
{
    public delegate void StatusUpdateResult(string pKidName, bool pSuccess, bool pDelete);
    public event StatusUpdateResult OnResult;

    public InputField txtKidName;
    public GameObject btnDelete;
    public UISlide panConfirmDelete;
    public Text lblDelete;

    string originalName;

    /// <summary>
    /// Plain assignment replaces any earlier subscriber, so only the latest caller receives the
    /// result.
    /// </summary>
    public void SetResultObserver(StatusUpdateResult methode)
    {
        this.OnResult = methode;
    }

    private void Start()
    {

    }

    public void ShowToCreate(StatusUpdateResult pCallBack)
    {
        this.originalName = string.Empty;

        this.txtKidName.text = string.Empty;
        this.btnDelete.SetActive(false);
        this.SetResultObserver(pCallBack);
        this.Show();
    }

    public void ShowToEdit(string pKidName, StatusUpdateResult pCallBack)
    {
        this.originalName = pKidName;

        this.txtKidName.text = pKidName;
        this.SetResultObserver(pCallBack);

        // Delete is offered only when more than one kid exists.
        this.btnDelete.SetActive(AccountManager.Instance.ListKids(false).Count > 1);
        this.Show();
    }

    private void Show()
    {
        panConfirmDelete.gameObject.SetActive(false);

        GetComponent<UIFade>().FadeIn();

        // A simulated click plus selection puts the caret in the field so typing can start at
        // once.
        this.txtKidName.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(this.txtKidName.gameObject, new UnityEngine.EventSystems.BaseEventData(UnityEngine.EventSystems.EventSystem.current));
    }

    public void Hide()
    {
        GetComponent<UIFade>().FadeOut();
    }

    public void Validate()
    {
        // Both bounds are inclusive: 2 and 20 characters pass. A 1 or 21 character name leaves the
        // editor open and calls nothing.
        if (this.txtKidName.text.Length >= 2 && this.txtKidName.text.Length <= 20)
        {
            if (this.OnResult != null)
            {
                this.OnResult(this.txtKidName.text, true, false);
            }

            this.Hide();
        }
        else
        {
        }
    }

    public void Delete()
    {
        this.panConfirmDelete.SlideIn();
        // The [KID] placeholder is replaced by the name the editor opened with, not the edited
        // text.
        this.lblDelete.text = TranslationManager.Instance.Translate("deleteKid").Replace("[KID]", this.originalName);
    }

    public void DeleteConfirmed()
    {
        if (this.OnResult != null)
        {
            // Reports originalName, which is empty when the editor was opened with ShowToCreate.
            this.OnResult(this.originalName, true, true);
        }
        this.Hide();
    }

    public void DeleteCanceled()
    {
        this.panConfirmDelete.SlideOut();
    }

}
