/*
 * Shows the current kid's name, with left and right arrows that cycle through the account's kids.
 * Add and edit actions pass a MenuEquation check before KidNameEditor opens. The create, rename
 * and delete callbacks update AccountManager, save, request a chained fetch through
 * RequestManager, then Refresh. The widget hides itself on Start when no account is connected, and
 * every enable refreshes the label and arrows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CurrentKidWidget : MonoBehaviour
{
    public MenuEquation menuEquation;
    public KidNameEditor kidNameEditor;
    public DashboardController dashboardController;

    public Text lblKid;

    public GameObject btnLeft;
    public GameObject btnRight;
    private void Start()
    {
        if (AccountManager.Instance.IsConnected() == false)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.Refresh();
        }
    }

    private void OnEnable()
    {
        this.Refresh();
    }

    public void Refresh()
    {
        this.SetCurrentKid();
        // Arrows appear only when ListKids(false) holds more than one kid.
        bool isEnabled = AccountManager.Instance.ListKids(false).Count > 1;
        this.btnLeft.SetActive(isEnabled);
        this.btnRight.SetActive(isEnabled);
    }

    public void ChangeKid(bool pGoRight)
    {
        // Stays -1 when the current kid is not found; going right then lands on 0 and going left
        // wraps to Count-1.
        int index = -1;

        List<KidData> listKids = AccountManager.Instance.ListKids(false);
        int i = 0;
        // Compares references, so the current kid must be the same object the list holds.
        foreach (KidData kid in listKids)
        {
            if (kid == AccountManager.Instance.CurrentKid)
            {
                index = i;
            }
            ++i;
        }

        if (pGoRight)
        {
            // Wrap example with 3 kids: from index 2, going right gives 3 >= 3, so 0; from index
            // 0, going left gives -1, so 2.
            ++index;
            if (index >= listKids.Count)
            {
                index = 0;
            }
        }
        else
        {
            index--;
            if (index < 0)
            {
                index = listKids.Count - 1;
            }
        }

        AccountManager.Instance.CurrentKid = listKids[index];
        this.Refresh();
    }

    private void SetCurrentKid()
    {
        if (this.lblKid.text != string.Empty
            && this.lblKid.text != AccountManager.Instance.CurrentKid.FirstName)
        {
        }

        this.lblKid.text = AccountManager.Instance.CurrentKid.FirstName;
    }

    public void AddKid()
    {
        // MenuEquation.Show runs the given callback once its check is passed.
        this.menuEquation.Show(this.OnAddKidConfirmed);
    }

    private void OnAddKidConfirmed()
    {
        if (AccountManager.Instance.IsConnected())
        {
            this.kidNameEditor.ShowToCreate(this.OnCreatedNewKidConfirmed);
        }
        else
        {
            // When not connected, the dashboard's connect flow is shown instead of the name
            // editor.
            this.dashboardController.ShowDashboardToConnect();
        }
    }

    private void OnCreatedNewKidConfirmed(string pNewName, bool pSuccess, bool pDelete)
    {
        if (pSuccess && !pDelete)
        {
            // Create a new kid
            KidData newKid = AccountManager.Instance.CreateLocalKid(pNewName, null);
            AccountManager.Instance.CurrentKid = newKid;

            // The create flag and forceUserUpdate are set before SaveUserData, so the save already
            // includes the pending creation when the fetch chain is requested.
            newKid.FlagUpdate = KidFlagUpdate.STATE_CREATE;
            AccountManager.Instance.forceUserUpdate = true;
            AccountManager.Instance.SaveUserData();
            RequestManager.Instance.RequestChain(null, RequestChainType.ChainAndFetch);

            this.Refresh();
        }
    }

    public void EditKid()
    {
        this.menuEquation.Show(this.OnEditKidConfirmed);
    }

    private void OnEditKidConfirmed()
    {
        this.kidNameEditor.ShowToEdit(this.lblKid.text, this.OnEditedKidConfirmed);
    }

    private void OnEditedKidConfirmed(string pNewName, bool pSuccess, bool pDelete)
    {
        if (pSuccess)
        {
            KidData currentKid = AccountManager.Instance.CurrentKid;
            if (pDelete)
            {
                currentKid.FlagUpdate = KidFlagUpdate.STATE_DELETE;
                AccountManager.Instance.SaveUserData();
                RequestManager.Instance.RequestChain(null, RequestChainType.ChainAndFetch);

                // The kid stays in the data with a delete flag. The current kid is switched only
                // after the save and the request.
                AccountManager.Instance.SetCurrentKidFirstNonDelete();
            }
            else
            {

                AccountManager.Instance.RenameKid(currentKid.firstname, pNewName);
                AccountManager.Instance.forceUserUpdate = true;
                AccountManager.Instance.SaveUserData();
                RequestManager.Instance.RequestChain(null, RequestChainType.ChainAndFetch);

            }

            this.Refresh();
        }
    }
}
