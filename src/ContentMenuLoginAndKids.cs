/*
 * The dashboard menu of the parent's account. Offline it shows the login form: an email and a
 * password sent with RequestManager.RequestEnter, and "forgot password". After a successful enter
 * the kid played without an account is attached to it (AccountManager.AttachNonLoggedInKid, when
 * AppSettings.attachNonLoggedInKid asks) and sent with the events stored meanwhile (a
 * ChainAndNonLogged chain), then the account's kids are fetched. Connected, it shows the kids
 * (KidManagement) and the current kid widget of the home screen.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class ContentMenuLoginAndKids : AbstractSpecificContentMenu
{
    public GameObject panLogin;
    public GameObject panKids;
    public GameObject homeScreenCurrentKidPanel;
    public InputField txtEmail;
    public InputField txtPassword;
    public GameObject imgEmailError;
    public GameObject imgPasswordError;
    public Text lblMessage;

    private bool isRequesting;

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

        this.imgEmailError.SetActive(false);
        this.imgPasswordError.SetActive(false);
        this.lblMessage.gameObject.SetActive(false);
        this.txtPassword.text = string.Empty;
    }

    public void Login()
    {
        if (this.isRequesting)
        {
            return;
        }

        string email = this.txtEmail.text.Trim();
        if (!this.IsMailValid(email))
        {
            this.ShowError(this.imgEmailError);
        }
        else if (this.txtPassword.text == string.Empty)
        {
            this.ShowError(this.imgPasswordError);
        }
        else
        {
            this.isRequesting = true;
            this.lblMessage.gameObject.SetActive(false);
            RequestManager.Instance.RequestEnter(email, this.txtPassword.text, new Action<ResponseRequest>(this.EnterCompleted));
        }
    }

    private void EnterCompleted(ResponseRequest response)
    {
        if (!response.SuccessRequest() || !AccountManager.Instance.IsConnected())
        {
            this.isRequesting = false;
            this.ShowMessage(this.IsUnauthorized(response.Error()) ? "loginFailed" : "connectionError", false);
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
        this.isRequesting = false;

        // The menu may be gone with its scene.
        if (this == null)
        {
            return;
        }

        this.Refresh();
    }

    public void ForgotPassword()
    {
        if (this.isRequesting)
        {
            return;
        }

        string email = this.txtEmail.text.Trim();
        if (!this.IsMailValid(email))
        {
            this.ShowError(this.imgEmailError);
            return;
        }

        this.isRequesting = true;
        RequestManager.Instance.RequestForgotPassword(email, new Action<ResponseRequest>(this.ForgotPasswordCompleted));
    }

    private void ForgotPasswordCompleted(ResponseRequest response)
    {
        this.isRequesting = false;

        if (this == null)
        {
            return;
        }

        this.ShowMessage(response.SuccessRequest() ? "passwordSent" : "connectionError", response.SuccessRequest());
    }

    private bool IsUnauthorized(string pError)
    {
        if (pError == null)
        {
            return false;
        }

        try
        {
            CheckErrorResponse.CheckUnauthorizedException(pError);
        }
        catch (UnauthorizedAccessException)
        {
            return true;
        }

        return pError.StartsWith("401");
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

    private void ShowError(GameObject pErrorObject)
    {
        if (!pErrorObject.activeSelf)
        {
            StartCoroutine(this.Error(pErrorObject));
        }
    }

    private IEnumerator Error(GameObject pErrorObject)
    {
        SoundManager.Instance.PlaySoundSuccess(false);

        pErrorObject.SetActive(true);
        pErrorObject.transform.localScale = Vector3.zero;
        iTween.ScaleTo(pErrorObject, new Vector3(1f, 1f, 1f), 0.4f);

        yield return new WaitForSeconds(2f);
        iTween.ScaleTo(pErrorObject, new Vector3(0f, 0f, 0f), 1f);

        yield return new WaitForSeconds(1f);
        pErrorObject.SetActive(false);
    }

    private bool IsMailValid(string pEmailAdress)
    {
        Regex regex = new Regex(@"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$", RegexOptions.IgnoreCase);
        return regex.IsMatch(pEmailAdress);
    }
}
