/*
 * Reads server JSON replies and pushes the results into AccountManager. Login and Facebook replies
 * give an optional token for InitializeAccount. Fetch replies become KidData lists, and the
 * current kid is chosen for UpdateUserData. Chained replies run each embedded fetch body through
 * the same fetch parser, and spot replies store a promo image URL. Each method returns false on a
 * transport error and true otherwise, except where noted.
 */
using UnityEngine;
using System;
using Prime31;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class DecodeJSON {

    /// <summary>
    /// The email comes from the "user" object of the json argument, the request that was sent, not
    /// from the server reply in text.
    /// </summary>
    public static bool DecodeJSON_requestEnter(string error, string text, string json) {
        IDictionary mytable = Prime31.Json.jsonDecode(json) as IDictionary;
        mytable = mytable["user"] as IDictionary;
        string email = mytable["email"] as string;

        if (error == null) {
            // Before the first login with attaching enabled, the local kid data is copied once. An
            // existing copy is never overwritten.
            if(AppSettings.attachNonLoggedInKid && !AccountManager.Instance.IsConnected() && !File.Exists(ConstantPath.PATH_USER_DATA_NOT_LOGGED_IN)) {
                File.Copy(ConstantPath.PATH_USER_DATA, ConstantPath.PATH_USER_DATA_NOT_LOGGED_IN);
            }

            //Read login return.
            string token = null;
            // The token is optional and stays null when the reply has none.
            if (text != null) {
                IDictionary root = Prime31.Json.jsonDecode(text) as IDictionary;
                if (root.Contains("token"))
                    token = root["token"] as string;
            }

            AccountManager.Instance.InitializeAccount(email, token);

        } else {
            Debug.Log("ScriptDecodeJSON => Enter : Error " + error);
            return false;
        }

        return true;
    }

    /// <summary>
    /// With no error and null text this returns true and changes nothing.
    /// </summary>
    public static bool DecodeJSON_requestFetch(string error, string text) {
        if (error == null) {
            if (text != null) {
                IDictionary ret = HTTP.JsonSerializer.Decode(text) as IDictionary;
                return DecodeJSON_requestFetch(error, ret);
            }
        } else {
            Debug.Log("ScriptDecodeJSON => Fetch : Error " + error);
            return false;
        }

        return true;
    }

    public static bool DecodeJSON_requestFetch(string error, IDictionary ret) {
        if (error == null) {
            if (ret != null) {
                string mail = null;
                // The mail stays null when "user" or its "email" key is absent, and is passed on
                // as null.
                if (ret.Contains("user")) {
                    IDictionary user = ret["user"] as IDictionary;
                    if (user.Contains("email")) {
                        mail = user["email"] as string;
                    }
                }

                if (ret.Contains("kids")) {
                    ArrayList kids = ret["kids"] as ArrayList;
                    List<KidData> kidList = new List<KidData>();

                    // Each kid gets only the fields present in the reply; the others keep their
                    // defaults.
                    foreach (object obj in kids) {
                        IDictionary kid = obj as IDictionary;
                        KidData kidData = new KidData();
                        if (kid.Contains("firstName")) {
                            kidData.firstname = kid["firstName"] as string;
                        }
                        if (kid.Contains("id")) {
                            kidData.id = kid["id"] as string;
                        }
                        if (kid.Contains("gender")) {
                            kidData.gender = kid["gender"] as string;
                        }
                        if (kid.Contains("picture")) {
                            kidData.pictureUrl = kid["picture"] as string;
                            if(!string.IsNullOrEmpty(kidData.pictureUrl)) {
                                // The cache file name is the MD5 of the picture URL plus ".png",
                                // so one URL always maps to the same local file.
                                kidData.pictureName = MD5Hasher.Hash(kidData.pictureUrl) + ".png";
                            }
                        }
                        if (kid.Contains("state")) {
                            // The state field holds serialized text that FileManager turns back
                            // into a KidState.
                            kidData.state = FileManager.DeserializeDataFromString<KidState>(kid["state"] as string);
                        }

                        kidList.Add(kidData);
                    }

                    // The previous current kid is replaced by its fresh copy when it matches,
                    // otherwise by the first kid. For example, a previous id "b" with kids [a, b]
                    // picks b, while an unmatched previous kid picks a. With no previous kid and
                    // an empty list, it stays null.
                    KidData KidCurrent = AccountManager.Instance.user.currentKid;
                    if (KidCurrent == null) {
                        if (kidList != null && kidList.Count != 0) {
                            KidCurrent = kidList[0];
                        }
                    } else {
                        bool findKid = false;
                        for (int loopKids = 0; loopKids < kidList.Count; loopKids++) {
                            // Because && binds tighter than ||, a kid matches on equal non-empty
                            // ids or on equal non-null first names.
                            if (!string.IsNullOrEmpty(kidList[loopKids].id) && 
                                !string.IsNullOrEmpty(KidCurrent.id) && 
                                kidList[loopKids].id.Equals(KidCurrent.id) || 
                                ((kidList[loopKids].firstname != null) && 
                                (KidCurrent.firstname != null) && 
                                kidList[loopKids].firstname.Equals(KidCurrent.firstname))) { 
                                KidCurrent = kidList[loopKids];
                                findKid = true;
                                break;
                            }
                        }
                        if (kidList.Count != 0 && !findKid) {
                            Debug.Log("KID CURRENT NOT FOUND => SET DEFAULT KID");
                            KidCurrent = kidList[0];
                        }
                    }

                    // The force flag is raised before the update and kidsUpdated after it. Kids
                    // are replaced only when the reply has a "kids" key.
                    AccountManager.Instance.forceUserUpdate = true;
                    AccountManager.Instance.UpdateUserData(mail, kidList, KidCurrent);
                    AccountManager.Instance.kidsUpdated = true;
                }
            }
        } else {
            Debug.Log("ScriptDecodeJSON => Fetch : Error " + error);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Unlike the login parser, the email is given by the caller and is not read from any JSON.
    /// </summary>
    public static bool DecodeJSON_requestFacebook(string error, string text, string email) {
        if (error == null ) {
            //Read login return.
            string token = null;
            if (text != null) {
                IDictionary root = Prime31.Json.jsonDecode(text) as IDictionary;
                if (root.Contains("token"))
                    token = root["token"] as string;
            }

            AccountManager.Instance.InitializeAccount(email, token);
        } else {
            Debug.Log("ScriptDebug => Facebook : Error " + error);
            return false;
        }

        return true;
    }

    private static void debug(IDictionary dictionary) {
        foreach (var myKey in dictionary.Keys) {
            Debug.Log(myKey + " : " + dictionary[myKey].ToString());
        }
    }

    /// <summary>
    /// Any body holding both "user" and "kids" is parsed as a fetch reply, and success keeps the
    /// last such result. An error or null text returns false, and a missing or null "results"
    /// returns true.
    /// </summary>
    public static bool DecodeJSON_requestChain(string error, string text) {
        if (error == null) {
            if (text != null) {
                IDictionary ret = HTTP.JsonSerializer.Decode(text) as IDictionary;

                bool success = true;
                if (ret.Contains("results")) {
                    ArrayList rets = ret["results"] as ArrayList;
                    if(rets != null) {
                        foreach (IDictionary subRet in rets) {
                            if (subRet.Contains("body")) {
                                IDictionary subSubRet = subRet["body"] as IDictionary;
                                if (subSubRet != null && subSubRet.Contains("user") && subSubRet.Contains("kids")) {
                                    success = DecodeJSON_requestFetch(error, subSubRet);
                                }
                            }
                        }
                    } else {
                        Debug.Log("DecodeJSON_requestChain :: null ret[\"results\"]");
                    }
                }
                return success;
            }
        }

        return false;
    }

    /// <summary>
    /// This returns true whenever "game" is present. If it has no "image", a null URL is stored.
    /// </summary>
    public static bool DecodeJSON_requestSpot(string error, string text) {
        if (error == null && text != null) {
            IDictionary ret = Prime31.Json.jsonDecode(text) as IDictionary;
            if (ret.Contains("game")) {
                string urlSpot = null;
                IDictionary dataSpot = ret["game"] as IDictionary;
                if (dataSpot.Contains("image")) {
                    urlSpot = dataSpot["image"] as string;
                }
                AccountManager.Instance.SetImageSpotURL(urlSpot);
                return true;
            }
        }
        return false;
    }
}
