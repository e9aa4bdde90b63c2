/*
 * Builds the JSON bodies the client sends to its web API, each by filling nested
 * Dictionary<string, object> trees and encoding them with Json.jsonEncode. Most builders stand
 * alone, but CreateParam_RequestChain assembles one batched body. It walks the account's kids,
 * then the cached task list, then, depending on the chain type, a trailing fetch, logout or set of
 * not-logged-in tasks, and wraps each one as a method, resource and body entry. The kid builders
 * return dictionaries rather than strings so they can be nested as those bodies. The session token
 * is read from AccountManager whenever a builder doesn't take it as a parameter.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class EncodeJSON
{

    /// <summary>
    /// Sign-in body: apiKey at the top level, a user object with the email, the password and the
    /// locale reported by AccountManager, and a device object with the four device fields. The
    /// constructor capacities are only starting sizes, so the device object can still grow to four
    /// entries.
    /// </summary>
    public static string CreateParam_RequestEnter(
	    string apiKey,
	    string emailUser,
	    string passwordUser,
	    string vendorId,
	    string platform,
	    string version,
	    string product)
    {
        Dictionary<string, object> TabRequest = new Dictionary<string, object>(3);
        Dictionary<string, object> tab_user = new Dictionary<string, object>(3);
        Dictionary<string, object> tab_device = new Dictionary<string, object>(3);

        TabRequest.Add("apiKey",apiKey);
        tab_user.Add("email", emailUser);
        tab_user.Add("locale", AccountManager.Instance.Language());
        tab_user.Add("password", passwordUser);
        TabRequest.Add("user", tab_user);
        tab_device.Add("vendorId", vendorId);
        tab_device.Add("platform", platform);
        tab_device.Add("version", version);
        tab_device.Add("product", product);

        TabRequest.Add("device", tab_device);

        return Json.jsonEncode(TabRequest);
    }
    /// <summary>
    /// Creates the JSON for the feed back request
    /// JSON Format:
    /// 
    /// {
	    /// "token":"your_user_token" (optional)
	    /// "ticket" : {
		    /// email" : user's email,
		    /// "phone" : user's phone (Optional),
		    /// "message" : message,
		    /// "context" : device information	
	    /// }
    /// }
    /// </summary>
    public static string CreateParam_FeedBackJSON(
	    string token,
	    string email, 
	    string phone,
	    string message, 
	    string context)
    {
        Dictionary<string, object> TabRequest = new Dictionary<string, object>(3);
        Dictionary<string, object> tab_ticket = new Dictionary<string, object>(5);

        // A null token or phone leaves its key out entirely rather than encoding it as null.
        // Email, message and context are always present, even when they are null.
        if (token != null)
        {
            TabRequest.Add("token", token);
        }
        
        tab_ticket.Add("email", email);
        if (phone != null)
        {
            tab_ticket.Add("phone", phone);
        }
        tab_ticket.Add("message", message);
        tab_ticket.Add("context", context);

        TabRequest.Add("ticket", tab_ticket);
        return Json.jsonEncode(TabRequest);
    }

    /// <summary>
    /// Facebook sign-in body: the Facebook token takes the place of email and password. The user
    /// object carries only the locale and country passed in, not the AccountManager locale that
    /// CreateParam_RequestEnter uses.
    /// </summary>
    public static string CreateParam_RequestFacebook(
	    string apiKey,
	    string facebookToken,
	    string locale,
	    string country,
	    string vendorId,
	    string platform,
	    string version,
	    string product)
    {
        Dictionary<string, object> TabRequest = new Dictionary<string, object>(4);
        Dictionary<string, object> tab_user = new Dictionary<string, object>(2);
        Dictionary<string, object> tab_device = new Dictionary<string, object>(4);

        TabRequest.Add("apiKey", apiKey);
        TabRequest.Add("facebookToken", facebookToken);

        tab_user.Add("locale",locale);
        tab_user.Add("country",country);

        TabRequest.Add("user",tab_user);

        tab_device.Add("vendorId", vendorId);
        tab_device.Add("platform", platform);
        tab_device.Add("version", version);
        tab_device.Add("product", product);

        TabRequest.Add("device", tab_device);

        return Json.jsonEncode(TabRequest);
    }

    public static string CreateParam_RequestForgotPassword(string email)
    {
        Dictionary<string, object> tab_request = new Dictionary<string, object>(4);
        Dictionary<string, object> tab_user = new Dictionary<string, object>(2);

        // Only null is rejected, and it is rejected by throwing a NullReferenceException here. An
        // empty string is still encoded as the user's email.
        if (email != null)
        {
            tab_user.Add("email", email);
            tab_request.Add("user", tab_user);
            return Json.jsonEncode(tab_request);

        }
        else
        {
            throw new System.NullReferenceException("User email field is null");
        }
    }

    public static string CreateParam_RequestLogout()
    {
        Dictionary<string, object> tab_request = new Dictionary<string, object>(4);

        // The body holds nothing but the token of the account currently held by AccountManager.
        tab_request.Add("token", AccountManager.Instance.TokenAccount());
        return Json.jsonEncode(tab_request);
    }

    public static string CreateParam_RequestFetch()
    {
        // Returns a URL query string, not JSON. CreateParam_RequestChain appends it to the fetch
        // resource path, and the token is concatenated as it is, without URL escaping.
        return "?token=" + AccountManager.Instance.TokenAccount();
    }

    /// <summary>
    /// Returns the dictionary instead of encoding it, so CreateChainUpdateKid can nest it as a
    /// chained request's body. Gender is dropped when it is null or empty, but pictureData is
    /// dropped only when it is null, so an empty picture string is still sent. The kid's "at" field
    /// is always an empty string.
    /// </summary>
    private static Dictionary<string, object> CreateParam_RequestCreateKid(
        string firstName,
        string pictureData,
        KidState state,
        string gender = null
        )
    {
        Dictionary<string, object> tab_request = new Dictionary<string, object>(4);
        Dictionary<string, object> tab_kid = new Dictionary<string, object>(4);
        string token = AccountManager.Instance.TokenAccount();

        tab_request.Add("token", token);
        tab_kid.Add("firstName", firstName);
        if (pictureData != null)
        {
            tab_kid.Add("pictureData", pictureData);
        }
        if (!string.IsNullOrEmpty(gender))
        {
            tab_kid.Add("gender", gender);
        }
        tab_kid.Add("at", string.Empty);
		
        tab_request.Add("kid", tab_kid);
        
        // add State if not null
        if (state != null)
        {
            // The state goes in as the XML text from FileManager.SerializeDataToString, so the
            // JSON carries XML inside a string value. Adding it after tab_kid was put into
            // tab_request still works because the request holds a reference to the same
            // dictionary.
            tab_kid.Add("state", FileManager.SerializeDataToString<KidState>(state));
        }
		
        return tab_request;
    }

    /// <summary>
    /// Returns local time in the sortable "s" pattern followed by the UTC offset as a TimeSpan
    /// string. A plus sign is added only for zero or positive offsets, because a negative TimeSpan
    /// already prints its own minus. An offset of two hours appends +02:00:00, and an offset of
    /// minus five hours appends -05:00:00.
    /// </summary>
    public static string UtcTime()
    {
 
        string utcTime;
        System.TimeZone localZone = System.TimeZone.CurrentTimeZone;

        System.DateTime currentDate = System.DateTime.Now;
        System.TimeSpan currentOffset = localZone.GetUtcOffset(currentDate);

        utcTime = currentDate.ToString("s");
        if (currentOffset.TotalMilliseconds >= 0)
        {
            utcTime += "+";
        }
        utcTime += currentOffset;
        return utcTime;
    }

    /// <summary>
    /// Launch event: the start is stamped with UtcTime at the moment the body is built, and the
    /// data's "at" is left as an empty string.
    /// </summary>
    public static string CreateParam_RequestEventsLaunch(
        string token,
        string kidId
        )
    {
        Dictionary<string, object> tab_request = new Dictionary<string, object>(2);
        Dictionary<string, object> tab_event = new Dictionary<string, object>(2);
        Dictionary<string, object> tab_data = new Dictionary<string, object>(2);

        tab_request.Add("token", token);
        tab_event.Add("type","launch");
        tab_data.Add("kidId",kidId);
        tab_data.Add("start",UtcTime());
        tab_data.Add("at",string.Empty);

        tab_event.Add("data",tab_data);
        tab_request.Add("event", tab_event);

        return Json.jsonEncode(tab_request);
    }

    /// <summary>
    /// Purchase event: unlike the launch event, "at" holds the build time from UtcTime and there is
    /// no start field.
    /// </summary>
    public static string CreateParam_RequestEventsPurchase(
        string token,
        string kidId,
        string kind,
        string purchaseFrom,
        string label
        )
    {
        Dictionary<string, object> tab_request = new Dictionary<string, object>(2);
        Dictionary<string, object> tab_event = new Dictionary<string, object>(2);
        Dictionary<string, object> tab_data = new Dictionary<string, object>(6);

        tab_request.Add("token", token);
        tab_event.Add("type", "purchase");
        tab_data.Add("kidId", kidId);
        tab_data.Add("at",UtcTime());
        tab_data.Add("kind",kind);
        tab_data.Add("from",purchaseFrom);
        tab_data.Add("label",label);

        tab_event.Add("data", tab_data);
        tab_request.Add("event", tab_event);

        return Json.jsonEncode(tab_request);
    }

    public static string CreateParam_RequestEventsEndGame(
        string token,
        string kidId,
        string word,
        string startTime,
        string endTime,
        string exercice,
        int level,
        bool success,
        bool abort,
        int tryCount,
        int clueCount,
        string label,
        string extra
        ){
        // Start and end come from the caller as strings that are already formatted, not from
        // UtcTime. Level, tryCount and clueCount are encoded as JSON numbers, success and abort as
        // booleans, and label and extra are left out when they are null.
        Dictionary<string, object> tab_request = new Dictionary<string, object>(2);
        Dictionary<string, object> tab_event = new Dictionary<string, object>(2);
        Dictionary<string, object> tab_data = new Dictionary<string, object>(13);

        tab_request.Add("token", token);
        tab_event.Add("type", "endLevel");
        tab_data.Add("kidId", kidId);
        tab_data.Add("word", word);
        tab_data.Add("start", startTime);
        tab_data.Add("end", endTime);
        tab_data.Add("exercice", exercice);
        tab_data.Add("level", level);
        tab_data.Add("success", success);
        tab_data.Add("abort", abort);
        tab_data.Add("tryCount", tryCount);
        tab_data.Add("clueCount", clueCount);
        if (label != null)
        {
            tab_data.Add("label",label);
        }
        if (extra != null)
        {
            tab_data.Add("extra", extra);
        }
        tab_event.Add("data",tab_data);
        tab_request.Add("event", tab_event);

        return Json.jsonEncode(tab_request);
    }

    /// <summary>
    /// Same shape as the create body, but a deletion adds "active": false to the kid, so removing a
    /// kid is sent as an update rather than as a separate delete request. PictureData is included
    /// only when the caller passes one, which CreateChainUpdateKid does only for avatar updates.
    /// </summary>
    private static Dictionary<string, object> CreateParam_RequestUpdateKid(
        string firstName,
        string pictureData,
        bool isDelete,
        KidState state,
        string gender = null
        )
    {
        Dictionary<string, object> tab_request = new Dictionary<string, object>(4);
        Dictionary<string, object> tab_kid = new Dictionary<string, object>(4);
        string token = AccountManager.Instance.TokenAccount();
        
        tab_request.Add("token", token);
        tab_kid.Add("firstName", firstName);
        if (!string.IsNullOrEmpty(gender))
        {
            tab_kid.Add("gender", gender);
        }
        if (pictureData != null)
        {
            tab_kid.Add("pictureData", pictureData);
        }
        if (isDelete)
        {
            tab_kid.Add("active", false);
        }
        
        tab_request.Add("kid", tab_kid);
        
        if(state!=null)
        {
            tab_kid.Add("state", FileManager.SerializeDataToString<KidState>(state));
        }
        
        return tab_request;
    }
    
    /// <summary>
    /// Batches pending work into a single body holding a "requests" array. Entries keep this order:
    /// kid create, update and delete calls first, then cached tasks, then the trailing request
    /// chosen by type. Returns null when nothing was queued. ChainAndFetch and ChainAndLogOut
    /// always add a trailing entry, so they never return null, while the other types can return
    /// null when no kid is pending and the cache is empty.
    /// </summary>
    public static string CreateParam_RequestChain(RequestChainType type)
    {
        Dictionary<string, object> body = new Dictionary<string, object>(1);
        List<Dictionary<string, object>> tabRequest = new List<Dictionary<string, object>>();
        
        CreateChainUpdateKid(ref tabRequest);
        CreateChainCacheRequest(ref tabRequest);
        
        if (type == RequestChainType.ChainAndFetch)
        {
            // The fetch entry is a GET whose resource is the fetch path followed by the ?token=
            // query from CreateParam_RequestFetch, and it has no body.
            Dictionary<string, object> KidsRequest = new Dictionary<string, object>(3);
            KidsRequest.Add("method", ConstantRequest.GET_REQUEST);
            KidsRequest.Add("resource", ConstantRequest.URL_API_SUFFIX_FETCH + CreateParam_RequestFetch());
            tabRequest.Add(KidsRequest);
        }
        else if (type == RequestChainType.ChainAndLogOut)
        {
            // The logout entry carries the same token body as CreateParam_RequestLogout, built
            // inline as a dictionary so it nests as an object rather than as a JSON string.
            Dictionary<string, object> tab = new Dictionary<string, object>(3); 
            tab.Add("method",ConstantRequest.POST_REQUEST);
            tab.Add("resource",ConstantRequest.URL_API_SUFFIX_LOGOUT);
            Dictionary<string, object> params_logout = new Dictionary<string, object>(1);
            string token = AccountManager.Instance.TokenAccount();
            params_logout.Add("token",token);
            tab.Add("body",params_logout);
            tabRequest.Add(tab);
        }
        else if (type == RequestChainType.ChainAndNonLogged)
        {
            CreateChainNotLoggedInRequest(ref tabRequest);
        }
        
        body.Add("requests", tabRequest);

        if(tabRequest.Count>0)
        {
            return Json.jsonEncode(body);
        }

        return null;
        
    }
    
    public static string CreateParam_RequestBdlArSend(
        string token,
        string kidName,
        string language
        )
    {
        Dictionary<string, object> TabRequest = new Dictionary<string, object>(3);
        TabRequest.Add("token",token);
        TabRequest.Add("kid",kidName);
        TabRequest.Add("language",language);
        return Json.jsonEncode(TabRequest);
    }
    
    /// <summary>
    /// Unlike CreateParam_RequestBdlArSend, the email is nested under a user object instead of
    /// sitting at the top level.
    /// </summary>
    public static string CreateParam_RequestCuttArSend(
        string token,
        string email
        )
    {
        Dictionary<string, object> TabRequest = new Dictionary<string, object>(2);
        Dictionary<string,object> userFields = new Dictionary<string, object>(1);
        TabRequest.Add("token",token);
        
        userFields.Add("email",email);
        TabRequest.Add("user",userFields);
        
        return Json.jsonEncode(TabRequest);
    }
    
    /// <summary>
    /// Turns every kid that is flagged for a change and not yet sent into a chain entry. Updates,
    /// avatar updates and deletions become a PUT to the kid's own path, and creations become a POST
    /// to the kids collection. Kids already sent, or carrying any other flag, are skipped. The
    /// flags are only read here, so nothing in this method stops a kid from being queued again on a
    /// later call.
    /// </summary>
    private static void CreateChainUpdateKid(ref List<Dictionary<string, object>> tabRequest)
    {
        List<KidData> kids = AccountManager.Instance.ListKids(true);
        
        for(int i=0;i<kids.Count;i++)
        {
            if ((kids[i].FlagUpdate == KidFlagUpdate.STATE_UPDATE || kids[i].FlagUpdate == KidFlagUpdate.STATE_UPDATE_WITH_AVATAR || kids[i].FlagUpdate == KidFlagUpdate.STATE_DELETE) 
            &&	kids[i].flagSend == KidFlagSend.STATE_NONE)
            {
                Dictionary<string, object> tab = new Dictionary<string, object>(3); 
                tab.Add("method", ConstantRequest.PUT_REQUEST);
                // The kid's id is appended to the kids path, so a kid with id 42 goes to the kids
                // suffix followed by /42.
                tab.Add("resource", ConstantRequest.URL_API_SUFFIX_KIDS + "/" + kids[i].id);
                
                bool isDelete = false;
                string pictureData = null;
                // A plain update sends no picture, so the avatar is uploaded only when the flag
                // says it changed.
                if (kids[i].FlagUpdate == KidFlagUpdate.STATE_DELETE)
                {
                    isDelete = true;
                }
                else if(kids[i].FlagUpdate == KidFlagUpdate.STATE_UPDATE_WITH_AVATAR || kids[i].FlagUpdate == KidFlagUpdate.STATE_CREATE)
                {
                    pictureData = kids[i].pictureData;
                }
                
                Dictionary<string, object> tab_param = CreateParam_RequestUpdateKid(kids[i].firstname, pictureData, isDelete, kids[i].state,kids[i].gender);
                tab.Add("body",tab_param);
                tabRequest.Add(tab);
                
            }
            else if (kids[i].FlagUpdate == KidFlagUpdate.STATE_CREATE &&
			         kids[i].flagSend == KidFlagSend.STATE_NONE)
            {	
                Dictionary<string, object> tab = new Dictionary<string, object>(3); 
                tab.Add("method", ConstantRequest.POST_REQUEST);
                tab.Add("resource", ConstantRequest.URL_API_SUFFIX_KIDS);
                Dictionary<string, object> tab_param = CreateParam_RequestCreateKid(kids[i].firstname,kids[i].pictureData,kids[i].state,kids[i].gender);
                tab.Add("body",tab_param);
                tabRequest.Add(tab);
                
            }
        }
    }
    
    /// <summary>
    /// Replays each cached task as a chain entry, in list order, using the task's own method and
    /// path. The stored JSON string is decoded back into a dictionary so it nests as an object. If
    /// it doesn't decode to an object, the as cast yields null and that entry's body is null.
    /// </summary>
    private static void CreateChainCacheRequest(ref List<Dictionary<string, object>> tabRequest)
    {
        TaskList tasklist = CacheRequestManager.Instance.GetCacheRequests();
        if (tasklist != null)
        {
            for (int i=0;i<tasklist.tasks.Count;i++)
            {
                Task currentTask = tasklist.tasks [i]; 
                Dictionary<string, object> tab = new Dictionary<string, object>(3); 
                tab.Add("method",currentTask.TypeRequest());
                tab.Add("resource", currentTask.GetUrlSuffix());
                Dictionary<string, object> tab_param = Json.jsonDecode (currentTask.json) as Dictionary<string, object>;
                tab.Add("body",tab_param);
                tabRequest.Add(tab);
            }
        }
    }

    /// <summary>
    /// Works like CreateChainCacheRequest, but patches each not-logged-in task before adding it. A
    /// token key that is null or empty gets the current account token, and an event's data.kidId
    /// that is null or empty gets the current kid's id. Absent keys are not added, and values
    /// already set are kept.
    /// </summary>
    private static void CreateChainNotLoggedInRequest(ref List<Dictionary<string, object>> tabRequest)
    {
        TaskList tasklist = NonLoggedRequestManager.Instance.GetNonLoggedInKidRequest();
        if (tasklist != null)
        {
            for (int i=0;i<tasklist.tasks.Count;i++)
            {
                Task currentTask = tasklist.tasks [i]; 
                Dictionary<string, object> tab = new Dictionary<string, object>(3); 
                tab.Add("method",currentTask.TypeRequest());
                tab.Add("resource", currentTask.GetUrlSuffix());
                Dictionary<string, object> tab_param = Json.jsonDecode (currentTask.json) as Dictionary<string, object>;
                // UPDATE BODY 
                if (tab_param != null && tab_param.ContainsKey("token")){
                    if (tab_param["token"] == null || tab_param["token"].ToString() == string.Empty){
                        tab_param["token"]=AccountManager.Instance.TokenAccount();
                    }
                }
                if(tab_param!=null && tab_param.ContainsKey("event")){
                    Dictionary<string, object> tab_param_event = tab_param["event"] as Dictionary<string, object>;
                    if(tab_param_event!=null && tab_param_event.ContainsKey("data")){
                        Dictionary<string, object> tab_param_data = tab_param_event["data"] as Dictionary<string, object>;
                        if(tab_param_data!=null && tab_param_data.ContainsKey("kidId")){
                            if(tab_param_data["kidId"] == null || tab_param_data["kidId"].ToString() == string.Empty){
                                tab_param_data["kidId"]=AccountManager.Instance.CurrentKid.id;
                            }
                        }
                    }
                }
                tab.Add("body",tab_param);
                tabRequest.Add(tab);
            }
        }
    }
}
