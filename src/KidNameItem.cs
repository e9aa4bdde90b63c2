/*
 * One row of the kid list. It holds a KidData and its owning KidManagement, shows the kid's name
 * and recolours itself on selection. Setting IsSelected to true highlights the row, plays a punch
 * scale and raises OnSelected; setting it to false only restores the normal colours. Tapping the
 * row selects it and returns to the previous menu after a short delay. The edit button opens the
 * shared KidNameEditor, then applies a rename or asks KidManagement to delete the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class KidNameItem : ListItemAbstract
{
    public delegate void StatusUpdateSelected(KidNameItem pKidNameItem);
    public event StatusUpdateSelected OnSelected;

    public Image imgBackground;
    public Image imgKid;
    public Image imgEdit;
    public Text lblKidName;

    private bool isSelected;
    private KidData kidData;
    private KidManagement kidManagement;

    public void AddSelectedObserver(StatusUpdateSelected methode)
    {
        // Uses +=, so each call adds another subscriber; CreateItem calls it once per row.
        this.OnSelected += methode;
    }

    private void Start()
    {

    }

    public void Initialize(KidData pKidData, KidManagement pKidManagement)
    {
        this.kidData = pKidData;
        this.kidManagement = pKidManagement;

        if (pKidData == null)
        {
            this.lblKidName.text = string.Empty;
        }
        else
        {
            this.lblKidName.text = pKidData.FirstName;
        }
    }

    public KidData Kid
    {
        get { return this.kidData; }
    }

    public bool IsSelected
    {
        get { return isSelected; }
        set
        {
            isSelected = value;

            if (isSelected == true)
            {
                // Selected colours: a blue background (61, 124, 255 out of 255) with white icons
                // and text.
                this.imgBackground.color = new Color(61f / 255f, 124f / 255f, 255f / 255f);
                this.imgKid.color = Color.white;
                this.imgEdit.color = Color.white;
                this.lblKidName.color = Color.white;

                iTween.PunchScale(this.gameObject, new Vector3(-0.5f, -0.5f, 0f), 1.4f);

                // Raised only when set to true, so deselecting never notifies KidManagement.
                if (OnSelected != null)
                {
                    OnSelected(this);
                }
            }
            else
            {
                this.imgBackground.color = Color.white;
                this.imgKid.color = new Color(136f / 255f, 158f / 255f, 172f / 255f);
                this.imgEdit.color = new Color(61f / 255f, 124f / 255f, 255f / 255f);
                this.lblKidName.color = new Color(0.1f, 0.1f, 0.1f);
            }
        }
    }

    public void EditKid()
    {
        // Passes the label text as the current name and this row's OnEditEnded as the editor's
        // only callback.
        this.kidManagement.kidNameEditor.ShowToEdit(this.lblKidName.text, this.OnEditEnded);
    }

    private void OnEditEnded(string pNewName, bool pSuccess, bool pDelete)
    {
        if (pSuccess)
        {
            if (pDelete)
            {
                this.kidManagement.DeleteItem(this);
            }
            else
            {
                // RenameKid receives the old first name before kidData.firstname is overwritten;
                // swapping these lines would pass the new name instead.
                AccountManager.Instance.RenameKid(this.Kid.firstname, pNewName);

                this.lblKidName.text = pNewName;
                this.kidData.firstname = pNewName;
                // The update flag and forceUserUpdate are set before SaveUserData, so the save
                // includes the rename when the fetch chain is requested.
                this.kidData.FlagUpdate = KidFlagUpdate.STATE_UPDATE;

                AccountManager.Instance.forceUserUpdate = true;
                AccountManager.Instance.SaveUserData();

                RequestManager.Instance.RequestChain(null, RequestChainType.ChainAndFetch);
            }
        }
    }

    public override void Select()
    {
        // Raises OnSelected, which makes this kid current, before the coroutine waits and goes
        // back.
        this.IsSelected = true;

        StartCoroutine(this.kidManagement.BackToMenuAfterSelection());
    }

    public override void DragStart()
    {
    }

    public override void UpdateDrag(Vector2 pWorldPosition)
    {
    }

    public override void DragEnd()
    {
    }

    public override void DragLeaveUI()
    {
    }

    public override void DragEnterUI()
    {
    }
}
