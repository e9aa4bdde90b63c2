/*
 * Builds the scrollable kid list. Each enable clears the search text, destroys the old rows and
 * creates one KidNameItem per kid in ListKids(false), selecting the current kid's row. Selecting a
 * row makes that kid current, flags it, saves, requests a chained fetch and deselects the other
 * rows. Creating or deleting a kid flags the data, saves, requests a fetch, and adds or removes a
 * single row without rebuilding the list. lstKidItems holds the row transforms that the filter,
 * selection and delete code walk through.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KidManagement : MonoBehaviour
{
    public Transform kidNameItemPrefab;
    public Transform content;
    public KidNameEditor kidNameEditor;
    public DashboardController dashboardController;
    public InputField txtSearchField;

    /// <summary>
    /// Row transforms in creation order. A newly created kid is added at the end here but moved to
    /// the top on screen.
    /// </summary>
    private List<Transform> lstKidItems;

    private void OnEnable()
    {
        this.txtSearchField.text = string.Empty;
        this.RefreshKidList();
    }

    private void RefreshKidList()
    {
        // Null only before the first enable.
        if (this.lstKidItems != null)
        {
            foreach (Transform transform in this.lstKidItems)
            {
                Destroy(transform.gameObject);
            }
        }
        this.lstKidItems = new List<Transform>();

        KidNameItem currentKid = null;
        List<KidData> kids = AccountManager.Instance.ListKids(false);
        foreach (KidData kid in kids)
        {
            KidNameItem item = this.CreateItem(kid);
            if (AccountManager.Instance.CurrentKid == kid)
            {
                currentKid = item;
            }
        }

        // Setting IsSelected raises OnSelected, which runs OnItemSelected. So each rebuild also
        // flags the current kid for update, saves, requests a fetch and deselects the other rows.
        if (currentKid != null)
        {
            currentKid.IsSelected = true;
        }
    }

    public void RefreshSearchFilter()
    {
        foreach (Transform transform in this.lstKidItems)
        {
            KidNameItem kidItem = transform.GetComponent<KidNameItem>();
            // Case-insensitive substring match; an empty search matches every row. For example,
            // "an" keeps "Anna" and "Dan" visible.
            bool isEnabled = kidItem.Kid.FirstName.ToLower().Contains(this.txtSearchField.text.ToLower());
            transform.gameObject.SetActive(isEnabled);
        }
    }

    private KidNameItem CreateItem(KidData pKidData)
    {
        Transform go = Instantiate(this.kidNameItemPrefab);
        go.gameObject.SetActive(true);
        // The scale is reset to one after reparenting under content, so the row keeps its normal
        // size.
        go.SetParent(this.content);
        go.localScale = Vector3.one;
        KidNameItem item = go.GetComponent<KidNameItem>();
        item.Initialize(pKidData, this);
        // Subscribed before any selection happens, so the selection in RefreshKidList already
        // reaches OnItemSelected.
        item.AddSelectedObserver(this.OnItemSelected);

        this.lstKidItems.Add(go);

        return item;
    }

    public void OnItemSelected(KidNameItem pItem)
    {
        AccountManager.Instance.CurrentKid = pItem.Kid;
        AccountManager.Instance.CurrentKid.FlagUpdate = KidFlagUpdate.STATE_UPDATE;
        AccountManager.Instance.SaveUserData();
        RequestManager.Instance.RequestChain(null, RequestChainType.ChainAndFetch);

        foreach (Transform transform in this.lstKidItems)
        {
            KidNameItem item = transform.GetComponent<KidNameItem>();
            // The chosen row already has IsSelected true; the others are cleared, which raises no
            // event.
            if (item != pItem)
                item.IsSelected = false;
        }
    }

    public void CreateNewKid()
    {
        this.kidNameEditor.ShowToCreate(this.OnCreatedNewKidConfirmed);
    }

    private void OnCreatedNewKidConfirmed(string pNewName, bool pSuccess, bool pDelete)
    {
        if (pSuccess && !pDelete)
        {
            // The search is cleared first so the new row is not hidden by an old filter.
            this.txtSearchField.text = string.Empty;
            this.RefreshSearchFilter();

            KidData data = AccountManager.Instance.CreateLocalKid(pNewName, null);

            data.FlagUpdate = KidFlagUpdate.STATE_CREATE;
            AccountManager.Instance.SaveUserData();

            RequestManager.Instance.RequestChain(null, RequestChainType.ChainAndFetch);

            KidNameItem item = this.CreateItem(data);
            // The new row stays unselected, and the current kid does not change.
            item.IsSelected = false;

            // Puts the new row at the top of the list.
            item.GetComponent<RectTransform>().SetAsFirstSibling();

            iTween.PunchScale(item.gameObject, new Vector3(0.65f, 0.65f, 0f), 1.4f);
        }
    }

    public void DeleteItem(KidNameItem pKidItem)
    {
        // The last remaining row can't be deleted; the call then does nothing.
        if (this.lstKidItems.Count > 1)
        {
            this.lstKidItems.Remove(pKidItem.transform);

            KidData data = pKidItem.Kid;
            data.FlagUpdate = KidFlagUpdate.STATE_DELETE;
            AccountManager.Instance.SaveUserData();
            RequestManager.Instance.RequestChain(null, RequestChainType.ChainAndFetch);

            // If the deleted kid was current, a new current kid is chosen and its row highlighted,
            // which runs OnItemSelected again.
            if (data == AccountManager.Instance.CurrentKid)
            {
                AccountManager.Instance.SetCurrentKidFirstNonDelete();
                foreach (Transform transform in this.lstKidItems)
                {
                    KidNameItem item = transform.GetComponent<KidNameItem>();
                    if (item.Kid == AccountManager.Instance.CurrentKid)
                    {
                        item.IsSelected = true;
                    }
                }
            }

            Destroy(pKidItem.gameObject);
        }
    }

    /// <summary>
    /// Waits 0.4 s for the selection punch animation before calling DashboardController.Back.
    /// </summary>
    public IEnumerator BackToMenuAfterSelection()
    {
        // Let the animation play
        yield return new WaitForSeconds(0.4f);


        this.dashboardController.Back();
    }
}
