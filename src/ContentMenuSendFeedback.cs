/*
 * Runs a feedback form. Enabling it resets the form, hides the error markers and fills the email
 * from the connected account. SendFeedback checks the email against a regular expression and
 * checks that the message is not empty. It then builds a JSON payload (token, optional phone,
 * message, device and kid details) and sends it through RequestManager. A successful response
 * clears the fields and fades from the send panel to the sent panel. A validation failure plays an
 * animated error marker, and currentErrorObject allows only one marker animation at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class ContentMenuSendFeedback : AbstractSpecificContentMenu
{
    public UIFade panSend;
    public UIFade panSent;
    public UISlide btnSend;
    public InputField txtEmail;
    public InputField txtPhone;
    public InputField txtFeedback;
    public GameObject imgCoordError;
    public GameObject imgFeedbackError;
    /// <summary>
    /// The marker Error is animating. Null means no animation is running; while it is set,
    /// SendFeedback ignores further validation failures.
    /// </summary>
    private GameObject currentErrorObject;

    private void Start()
    {
        base.Start();

        this.imgCoordError.SetActive(false);
        this.imgFeedbackError.SetActive(false);
    }

    private void OnEnable()
    {
        this.btnSend.gameObject.SetActive(true);
        this.btnSend.SlideIn();
        this.panSend.gameObject.SetActive(true);
        // Alpha is reset because SuccessRoutine faded this panel out after the previous send.
        this.panSend.GetComponent<CanvasGroup>().alpha = 1;

        this.imgCoordError.SetActive(false);
        this.imgFeedbackError.SetActive(false);
        this.currentErrorObject = null;

        // Only fills an empty field, so an address the user typed earlier is kept.
        if (this.txtEmail.text == string.Empty && AccountManager.Instance.IsConnected())
        {
            this.txtEmail.text = AccountManager.Instance.GetEmailAccount();
        }

        this.panSent.gameObject.SetActive(false);
    }

    public override void SetVisibility(bool pIsShown)
    {
        base.SetVisibility(pIsShown);
    }

    public void SendFeedback()
    {

        // The email is checked first, so when both fields are wrong only the contact error shows.
        if (this.IsMailValid(this.txtEmail.text))
        {
            if (this.txtFeedback.text != string.Empty)
            {
                this.SendRequest(txtEmail.text, txtFeedback.text);
            }
            else if (this.currentErrorObject == null)
            {
                this.currentErrorObject = this.imgFeedbackError;
                // Started by name, so the string must match the method name Error.
                StartCoroutine("Error");
            }
        }
        else
        {
            if (this.currentErrorObject == null)
            {
                this.currentErrorObject = this.imgCoordError;
                StartCoroutine("Error");
            }
        }
    }

    private void SendRequest(string email, string message)
    {
        Debug.Log("Sending Feedback Request...");

        string json = this.CreateFeedbackJSON(email, message);
        Debug.Log("FeedbackJSON created.");

        RequestManager.Instance.RequestFeedback(json, new Action<ResponseRequest>(RequestCompleted));
    }

    public void RequestCompleted(ResponseRequest response)
    {
        Debug.Log("Request Completed.");

        // On failure an unauthorized error is logged and the method returns. The success animation
        // does not play and the form keeps its text.
        if (!response.SuccessRequest())
        {
            try
            {
                CheckErrorResponse.CheckUnauthorizedException(response.Error());
            }
            catch (UnauthorizedAccessException e)
            {
                Debug.Log("Feedback: ScriptConnectWithEmail => Enter : " + e.Message);
            }

            return;
        }
        else
        {
            response.TypeTask();
        }

        Debug.Log("Request Succeeded.");
        StartCoroutine(this.SuccessRoutine());
    }

    private string CreateFeedbackJSON(string email, string message)
    {
        string token = AccountManager.Instance.TokenAccount();

        string phoneNumber = this.txtPhone.text;
        // An empty phone field is passed on as null rather than an empty string.
        if (phoneNumber.Length == 0)
        {
            phoneNumber = null;
        }

        // Example result: "Game: <appName>", then "Device: <name> <model> <os>" on a second line,
        // plus a third "Kid: <firstname> <id>" line when a current kid exists.
        string deviceInfo = "Game: " + AppSettings.appName + "\n"
            + "Device: " + SystemInfo.deviceName + " " + SystemInfo.deviceModel + " " + SystemInfo.operatingSystem;

        KidData kid = AccountManager.Instance.CurrentKid;
        if (kid != null)
        {
            deviceInfo += "\n" + "Kid: " + kid.firstname + " " + kid.id;
        }

        return EncodeJSON.CreateParam_FeedBackJSON(token, email, phoneNumber, message, deviceInfo);
    }

    private IEnumerator SuccessRoutine()
    {
        this.txtEmail.text = string.Empty;
        this.txtPhone.text = string.Empty;
        this.txtFeedback.text = string.Empty;

        this.btnSend.SlideOut();

        // Timing: the button slides out; after 0.3 s the send panel fades over 0.4 s; after
        // another 0.6 s (0.9 s in total) the sent panel fades in.
        yield return new WaitForSeconds(0.3f);
        this.panSend.FadeOut(0.4f);

        yield return new WaitForSeconds(0.6f);
        this.panSent.FadeIn(0.4f);
    }

    private IEnumerator Error()
    {
        SoundManager.Instance.PlaySoundSuccess(false);

        this.currentErrorObject.SetActive(true);
        // The scale starts at zero so the marker grows to full size over 0.4 s.
        this.currentErrorObject.transform.localScale = Vector3.zero;
        iTween.ScaleTo(this.currentErrorObject, new Vector3(1f, 1f, 1f), 0.4f);

        yield return new WaitForSeconds(2f);
        iTween.ScaleTo(this.currentErrorObject, new Vector3(0f, 0f, 0f), 1f);

        // The whole run takes 3 s: shown for 2 s and shrinking for 1 s. It then hides the marker
        // and clears the guard so new errors can show.
        yield return new WaitForSeconds(1f);
        this.currentErrorObject.SetActive(false);
        this.currentErrorObject = null;
    }

    private bool IsMailValid(string pEmailAdress)
    {
        // Case-insensitive pattern. The local part is either quoted text or characters with no
        // double dots that end in a letter or digit. After the @ comes either a bracketed IPv4
        // literal or dot-ended labels followed by a final part of 2 to 17 letters or digits. The
        // Regex object is rebuilt on every call.
        Regex regex = new Regex(@"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$", RegexOptions.IgnoreCase);
        return regex.IsMatch(pEmailAdress);
    }
}
