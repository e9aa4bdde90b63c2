/*
 * The dashboard menu of the parent's account. Offline it shows the login form: an email and a
 * password sent with RequestManager.RequestEnter, and "forgot password". After a successful enter
 * the kid played without an account is attached to it (AccountManager.AttachNonLoggedInKid, when
 * AppSettings.attachNonLoggedInKid asks) and sent with the events stored meanwhile (a
 * ChainAndNonLogged chain), then the account's kids are fetched. Connected, it shows the kids
 * (KidManagement) and the current kid widget of the home screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ContentMenuLoginAndKids : AbstractSpecificContentMenu
{
    public GameObject panLogin;
    public GameObject panKids;
    public GameObject homeScreenCurrentKidPanel;
    public InputField txtEmail;
    public InputField txtPassword;
    public Text lblMessage;

    public override void SetVisibility(bool pIsShown)
    {
        base.SetVisibility(pIsShown);

        if (pIsShown)
        {
            this.Refresh();
        }
    }

    private void Update()
    {
        // A fetch (alone or ending a chain) replaces the account's kids with new objects: the
        // list's items are pointed at them, so a later select, edit or delete changes a kid that
        // is saved and sent.
        if (!AccountManager.Instance.kidsUpdated)
        {
            return;
        }

        AccountManager.Instance.kidsUpdated = false;
        KidManagement kidManagement = this.panKids.GetComponent<KidManagement>();
        foreach (KidNameItem item in this.panKids.GetComponentsInChildren<KidNameItem>(true))
        {
            KidData old = item.Kid;
            KidData kid = AccountManager.Instance.ListKids(true).Find(k => KidData.hasValidID(old) ? k.id == old.id : k.firstname == old.firstname);
            if (kid != null)
            {
                item.Initialize(kid, kidManagement);
            }
        }
    }

    private void Refresh()
    {
        bool isConnected = AccountManager.Instance.IsConnected();

        this.panLogin.SetActive(!isConnected);
        // KidManagement rebuilds its list when enabled.
        this.panKids.SetActive(false);
        this.panKids.SetActive(isConnected);
        this.homeScreenCurrentKidPanel.SetActive(isConnected);

        this.lblMessage.gameObject.SetActive(false);
        this.txtPassword.text = string.Empty;
    }

    public void Login()
    {
        this.lblMessage.gameObject.SetActive(false);
        RequestManager.Instance.RequestEnter(this.txtEmail.text.Trim(), this.txtPassword.text, new Action<ResponseRequest>(this.EnterCompleted));
    }

    private void EnterCompleted(ResponseRequest response)
    {
        if (!response.SuccessRequest() || !AccountManager.Instance.IsConnected())
        {
            this.ShowMessage("loginFailed", false);
            return;
        }

        Debug.Log("ContentMenuLoginAndKids : connected as " + AccountManager.Instance.GetEmailAccount());

        if (AppSettings.attachNonLoggedInKid)
        {
            KidData kid = AccountManager.Instance.AttachNonLoggedInKid();
            if (kid != null)
            {
                AccountManager.Instance.CurrentKid = kid;
            }
        }

        // The chain answers even when it has nothing to send ("emptyChain"); the kids come after it.
        RequestManager.Instance.RequestChain(new Action<ResponseRequest>(this.ChainCompleted), RequestChainType.ChainAndNonLogged);
    }

    private void ChainCompleted(ResponseRequest response)
    {
        RequestManager.Instance.RequestFetch(new Action<ResponseRequest>(this.FetchCompleted));
    }

    private void FetchCompleted(ResponseRequest response)
    {
        this.Refresh();
    }

    public void ForgotPassword()
    {
        RequestManager.Instance.RequestForgotPassword(this.txtEmail.text.Trim(), new Action<ResponseRequest>(this.ForgotPasswordCompleted));
    }

    private void ForgotPasswordCompleted(ResponseRequest response)
    {
        this.ShowMessage(response.SuccessRequest() ? "passwordSent" : "connectionError", response.SuccessRequest());
    }

    private void ShowMessage(string pTextId, bool pSuccess)
    {
        if (!pSuccess)
        {
            SoundManager.Instance.PlaySoundSuccess(false);
        }

        this.lblMessage.text = TranslationManager.Instance.Translate(pTextId);
        this.lblMessage.gameObject.SetActive(true);
    }
}
