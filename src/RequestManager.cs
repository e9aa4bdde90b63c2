/*
 * A singleton turns app actions into Task objects: it builds JSON parameters, encodes them as
 * UTF-8 and hands each Task to a TaskManager component that is found or created on a GameObject.
 * Responses come back through the static AsyncHttpRequest.eventCallbackParser event into
 * ParserResponse. ParserResponse decodes each task type, either inline or through a ThreadedJob,
 * then invokes the caller's callback with a ResponseRequest. Play and purchase events are sent
 * when an account is connected and stored in a non-logged list otherwise. Failed events are cached
 * for retry, and a successful chain request clears those stores. RequestQueue is a separate
 * singleton list of pending tasks.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Collections.Generic;
using UnityEngine;

using System.Security.Cryptography;

using HTTP;

// This class is the main functionnality of the request handler. 
// It use methods parsed from ThreadedJob. The two class has
// different purpose to separate unity threaded functionnality from other manipulation.
// If need to do something when threaded job is finished, just add something to "JobFinished" with the method.
public class RequestManager
{
    /// <summary>
    /// Double-checked locking: the first null test avoids taking the lock on every access, and the
    /// second stops two threads that both saw null from each creating an instance.
    /// </summary>
    private static readonly object locker = new object();
    /// <summary>
    /// volatile ensures a thread reading the field sees the instance only after it is fully
    /// constructed.
    /// </summary>
    private static volatile RequestManager instance;

    public static RequestManager Instance {
        get {
            if (instance == null) {
                lock (locker) {
					if (instance == null)
						instance = new RequestManager ();
				}
			} 
            return instance;
        }
    }



    /// <summary>
    /// The constructor runs once, so ParserResponse is subscribed once; responses are only parsed
    /// after Instance has been read at least once.
    /// </summary>
    private RequestManager ()
	{
        AsyncHttpRequest.eventCallbackParser += ParserResponse;
	}


    // REQUESTS METHODS
    // ---------------------------------------
	private byte[] ConvertStringToByte( string str)
	{
		// Uses the UTF8Encoding instance exposed by AsyncHttpRequest; a null string makes GetBytes
		// throw ArgumentNullException.
		return AsyncHttpRequest.UTF8Encoder.GetBytes( str);
	}

	public void RequestEnter (string emailUser, string passwordUser, Action<ResponseRequest> callback)
	{
		// Credentials travel with the API key and device identity; the same JSON is also passed as
		// the Task's fifth argument, and ParserResponse reads task.Json() when decoding ENTER.
		string _json = EncodeJSON.CreateParam_RequestEnter(AppSettings.APIKey, emailUser, passwordUser, GoogleAnalyticsSingleton.Instance.GetDeviceUniqueIdentifier(), AppSettings.CurrentDevice(), SystemInfo.operatingSystem, SystemInfo.deviceModel);
		Debug.Log("ScriptSA_requestManager => ENTER request");

		Task _task = new Task(ConstantRequest.URL_API+ConstantRequest.URL_API_SUFFIX_ENTER, ConstantRequest.POST_REQUEST, TypeTask.TASK_ENTER, ConvertStringToByte(_json), _json, callback);
        ExecuteTask(_task);
    }


	public void RequestFetch ( Action<ResponseRequest> callback)
	{
		// When offline or on a guest kid, no request is made; a non-null callback immediately
		// receives a failed ResponseRequest whose response and error are both "Not connected".
		if( !AccountManager.Instance.IsConnected() || AccountManager.Instance.user.CurrentKidIsGuest()) {
			if( callback != null)
			{
				ResponseRequest _resp = new ResponseRequest( "Not connected", TypeTask.TASK_FETCH, "Not connected", null, false);
				callback( _resp);
			}

			return;
		}

		string _json = EncodeJSON.CreateParam_RequestFetch();
		Debug.Log("ScriptSA_requestManager => FETCH Param : "+_json);

		// The encoded body is attached even though the method is GET_REQUEST.
		Task _task = new Task( ConstantRequest.URL_API+ConstantRequest.URL_API_SUFFIX_FETCH, ConstantRequest.GET_REQUEST, TypeTask.TASK_FETCH, ConvertStringToByte(_json), _json, callback);
		ExecuteTask( _task);
	}

	public void RequestForgotPassword( string email, Action<ResponseRequest> callback)
	{
		string _json = EncodeJSON.CreateParam_RequestForgotPassword( email);
		Debug.Log("ScriptSA_requestManager => FORGOT Param : "+_json);

		// Success for this type is later decided only by a null error, so no decoder is involved.
		Task _task = new Task(ConstantRequest.URL_API+ConstantRequest.URL_API_SUFFIX_FORGOT_PASSWORD, ConstantRequest.POST_REQUEST, TypeTask.TASK_FORGOT_PASS, ConvertStringToByte(_json), null, callback);
        ExecuteTask(_task);
    }

	public void RequestCustom(string url, string jsonParam, bool methodPOST, string contentType, Action<ResponseRequest> callback)
	{
		// The URL and content type come from the caller; a null jsonParam makes
		// ConvertStringToByte throw before any Task exists.
		Task _task = new Task(url, (methodPOST ? ConstantRequest.POST_REQUEST : ConstantRequest.GET_REQUEST), TypeTask.TASK_CUSTOM, ConvertStringToByte(jsonParam), null, contentType, callback);
		ExecuteTask(_task);
	}

    public void RequestChain(Action<ResponseRequest> callback, RequestChainType type)
    {
		// The guest and offline exits return without calling the callback, whereas a null chain
		// body below does call it.
		if (AccountManager.Instance.user.CurrentKidIsGuest()) {
			Debug.Log ("Fetch request not performed (guest)");
			return;
		}

		if (!AccountManager.Instance.IsConnected())
			return;

		string _json = EncodeJSON.CreateParam_RequestChain( type);

        // A null JSON means there is nothing to send; the callback gets a failed response with
        // error "emptyChain" and no network call is made.
        if( _json == null)
        {
            ResponseRequest _rep = new ResponseRequest( null, TypeTask.TASK_CHAIN, "emptyChain", null, false);
            callback( _rep);
            return;
        }

        Task _task = new Task( ConstantRequest.URL_API+ConstantRequest.URL_API_SUFFIX_CHAIN, ConstantRequest.POST_REQUEST, TypeTask.TASK_CHAIN, ConvertStringToByte(_json), null, callback);
        // Stored on the task so ParserResponse knows whether to also erase the non-logged requests
        // after a successful send.
        _task.requestChainType = type;
        ExecuteTask( _task);
    }
    

	public void RequestLogout (Action<ResponseRequest> callback)
	{
		// When offline, logout is skipped silently and the callback is never invoked.
		if( !AccountManager.Instance.IsConnected())
			return;

		string _json = EncodeJSON.CreateParam_RequestLogout();
		Debug.Log("ScriptSA_requestManager => LOGOUT Param : "+_json);

		Task _task = new Task(ConstantRequest.URL_API+ConstantRequest.URL_API_SUFFIX_LOGOUT, ConstantRequest.POST_REQUEST, TypeTask.TASK_LOGOUT, ConvertStringToByte(_json), null, callback);
		ExecuteTask(_task);
	}
    

	public void RequestFacebookLogin( string accessToken, string emailUser, Action<ResponseRequest> callback)
	{
		// Language and country are fixed to "en" and "US"; emailUser is not in the body but
		// travels as the Task's fifth argument.
		string _json = EncodeJSON.CreateParam_RequestFacebook(AppSettings.APIKey, accessToken, "en", "US", GoogleAnalyticsSingleton.Instance.GetDeviceUniqueIdentifier(), AppSettings.CurrentDevice(), SystemInfo.operatingSystem, SystemInfo.deviceModel);

		Task _task = new Task(ConstantRequest.URL_API+ConstantRequest.URL_API_SUFFIX_FACEBOOK, ConstantRequest.POST_REQUEST, TypeTask.TASK_FB_LOGIN, ConvertStringToByte(_json), emailUser, callback);
		ExecuteTask(_task);
	}

	// EVENTS
	// ---------------------------------
	public void RequestEventLaunchGame(Action<ResponseRequest> callback)
	{
        // Unlike the end-game and purchase events, no guest check is made here before reading the
        // current kid's id.
        string _json = EncodeJSON.CreateParam_RequestEventsLaunch( AccountManager.Instance.TokenAccount(), AccountManager.Instance.CurrentKid.id);
        Debug.Log( "ScriptSA_requestManager => EVENT LAUNCH request");

        ExecuteOrSaveEventTask( _json, callback);
    }

     public void RequestEventEndGame( string word, string startTime, string endTime, string exercice, int level, bool success, bool abort, int tryCount, int clueCount, string label, Action<ResponseRequest> callback, string extra)
	{
		// Guest kids produce no event at all, neither sent nor stored.
		if( AccountManager.Instance.user.CurrentKidIsGuest()) {
			Debug.Log ("ScriptSA_requestManager : Guest = NO request");
			return;
		}

        string _json = EncodeJSON.CreateParam_RequestEventsEndGame( AccountManager.Instance.TokenAccount(), AccountManager.Instance.CurrentKid.id, word, startTime, endTime, exercice, level, success, abort, tryCount, clueCount, label, extra);
        Debug.Log( "ScriptSA_requestManager => EVENT END request");

        ExecuteOrSaveEventTask( _json, callback);
    }


    public void RequestEventPurchase( string kind, string purchaseFrom, string label, Action<ResponseRequest> callback)
    {
		if( AccountManager.Instance.user.CurrentKidIsGuest()) {
			Debug.Log ("ScriptSA_requestManager : Guest = NO request");
			return;
		}

        string _json = EncodeJSON.CreateParam_RequestEventsPurchase( AccountManager.Instance.TokenAccount(), AccountManager.Instance.CurrentKid.id, kind, purchaseFrom, label);
        Debug.Log( "ScriptSA_requestManager => EVENT END request");

        ExecuteOrSaveEventTask( _json, callback);
    }
    // ---------------------------------


    // REQUEST AR-CONTENT
    // ---------------------------------

	public void RequestBdlArSend( string accessToken, string kidName, string language)
	{
		// The Task gets a null callback, and TASK_BDL_AR_SEND has no case in ParserResponse, so
		// its response is never decoded or reported.
		string _json = EncodeJSON.CreateParam_RequestBdlArSend( accessToken, kidName, language);

		Task _task = new Task(ConstantRequest.URL_API+ConstantRequest.URL_API_SUFFIX_BDL_ARPDFSEND, ConstantRequest.POST_REQUEST, TypeTask.TASK_BDL_AR_SEND, ConvertStringToByte(_json), _json, null);
		ExecuteTask(_task);
	}

	public void RequestCUTTArSend( string accessToken, string emailUser)
	{
		string _json = EncodeJSON.CreateParam_RequestCuttArSend( accessToken, emailUser);

		// Same as above: no callback and no ParserResponse case for TASK_CUTT_AR_SEND.
		Task _task = new Task(ConstantRequest.URL_API+ConstantRequest.URL_API_SUFFIX_CUTT_ARPDFSEND, ConstantRequest.POST_REQUEST, TypeTask.TASK_CUTT_AR_SEND, ConvertStringToByte(_json), _json, null);
		ExecuteTask(_task);
	}
    // ---------------------------------

    public void ExecuteOrSaveEventTask( string json, Action<ResponseRequest> callback)
    {
        // Routing has three outcomes. When offline with attachNonLoggedInKid set, the task is
        // stored for later; when connected, it is sent; when offline without that flag, the event
        // is dropped and the callback never runs.
        Task _task = new Task(ConstantRequest.URL_API+ConstantRequest.URL_API_SUFFIX_EVENT, ConstantRequest.POST_REQUEST, TypeTask.TASK_EVENTS, ConvertStringToByte(json), json, callback);

		if (!AccountManager.Instance.IsConnected() && AppSettings.attachNonLoggedInKid) {
			// STATE_ADD_IN_LIST is the state RequestQueue.AddTask gives to a fresh STATE_NONE task,
			// so stored tasks already look queued.
			_task.SetState (ConstantRequest.STATE_ADD_IN_LIST);
			PutInNonLoggedInKidTaskList (_task);
		} else if (AccountManager.Instance.IsConnected()) {
			ExecuteTask (_task);
		}
    }


    // =====================

    /// <summary>
    /// Request spot.
    /// </summary>
    public void RequestSpot( Action<ResponseRequest> callback=null)
    {
        // The URL is built as serverHost + spot suffix + language + "/" + generation + "/" +
        // appName, so each value becomes one path segment.
        string _url = AppSettings.serverHost+ConstantRequest.URL_SUFFIX_SPOT+AccountManager.Instance.Language()+"/"+AppSettings.Generation()+"/"+AppSettings.appName;
        Task _task = new Task(_url, ConstantRequest.GET_REQUEST, TypeTask.TASK_SPOT, callback);
        ExecuteTask(_task);
    }

    public void RequestFeedback( string json, Action<ResponseRequest> callback)
    {
        // The caller's JSON is sent unchanged; ParserResponse marks success only when error is
        // null.
        Task _task = new Task(ConstantRequest.URL_API+ConstantRequest.URL_API_SUFFIX_SUPPORT, ConstantRequest.POST_REQUEST, TypeTask.TASK_SUPPORT, ConvertStringToByte(json), json, callback);
        ExecuteTask(_task);
    }





	/// <summary>
	/// Method called after each return from the http request. Not in a thread. Decode the json parameter from the http response
	/// And call the method in function of the taskType
	/// </summary>
	/// <param name="task">Task.</param>
	/// <param name="error">Error.</param>
	/// <param name="response">Response.</param>
	public void ParserResponse (Task task, string error, string response)
	{
		// These three locals are captured by the closures below. The Execute delegates assign
		// them, and finish reads rep at the moment it runs, so finish must come after rep is set.
		ResponseRequest rep = null;
		bool success = false;
		string responseSucceed = null;
		
		ThreadedJob job = new ThreadedJob ();
		// A null callback is tolerated; fire-and-forget tasks reach here and do nothing.
		Action finish = delegate {
			if (task != null) {
				if (task.Callback () != null)
					task.Callback () (rep);
			}
		};
		// Default completion for job-based cases; FETCH replaces it below.
		job.JobFinished = finish;
		switch (task.TypeTask()) {
		case TypeTask.TASK_ENTER:
			// Cases that set job to null are handled synchronously right here and call finish
			// themselves; the remaining cases only fill job.Execute and run through job.Start at
			// the end.
			job = null;


			success = DecodeJSON.DecodeJSON_requestEnter (error, response, task.Json());
			if (success) {
				responseSucceed = response;
			}

			rep = new ResponseRequest( responseSucceed, task.TypeTask(), error, task.Param(), success);

			finish();
			break;


		case TypeTask.TASK_FETCH:
			job.Execute = delegate {
				success = DecodeJSON.DecodeJSON_requestFetch (error, response);
				if (success) {
					responseSucceed = response;
				}

				rep = new ResponseRequest( responseSucceed, task.TypeTask(), error, task.Param(), success);
			};
            
			// For FETCH, NotifyUserUpdate runs after the caller's callback, so listeners observe
			// state after the caller has reacted.
			job.JobFinished = delegate {
				finish ();
				AccountManager.Instance.NotifyUserUpdate ();
			};



			break;

		case TypeTask.TASK_FB_LOGIN:
			// FB_LOGIN, LOGOUT, EVENTS, CHAIN and SPOT keep the default JobFinished, which is
			// finish.
			job.Execute = delegate {
				success = DecodeJSON.DecodeJSON_requestFacebook (error, response, task.Json());
				if (success) {
					responseSucceed = response;
				}

				rep = new ResponseRequest( responseSucceed, task.TypeTask(), error, task.Param(), success);
			};
			break;

		case TypeTask.TASK_FORGOT_PASS:
			job = null;

			// responseSucceed stays null even on success, so the response body is never passed on
			// for this type.
			if( error == null)
				success = true;

			rep = new ResponseRequest( responseSucceed, task.TypeTask(), error, task.Param(), success);

			finish();
			break;

		case TypeTask.TASK_LOGOUT:
			job.Execute = delegate {

				if( error == null)
					success = true;

				rep = new ResponseRequest( responseSucceed, task.TypeTask(), error, task.Param(), success);
			};
			break;

		case TypeTask.TASK_EVENTS:
			job.Execute = delegate {
				// A failed event is appended to the cache store for a later chain send; on success
				// the ResponseRequest still carries a null response.
				if( error == null)
					success = true;
				else {
					// try later , save request
					PutInCacheRequestsEvents( task);
				}

				rep = new ResponseRequest( responseSucceed, task.TypeTask(), error, task.Param(), success);
			};
			break;

        case TypeTask.TASK_CHAIN:
            job.Execute = delegate {
                // The caches are erased only after a successful decode, so a failed chain keeps
                // every queued event for the next attempt.
                success = DecodeJSON.DecodeJSON_requestChain (error, response);
				if (success) {
					responseSucceed = response;
                    eraseCache ();

					AccountManager.Instance.SetAllKidsSent();

					// The non-logged store is cleared only when the chain was requested with the
					// ChainAndNonLogged type.
					if( task.requestChainType == RequestChainType.ChainAndNonLogged)
						NonLoggedRequestManager.Instance.EraseNonLoggedRequest ();
				}


                rep = new ResponseRequest( responseSucceed, task.TypeTask(), error, task.Param(), success);
            };
            break;

        case TypeTask.TASK_SPOT:
            job.Execute = delegate {
                success = DecodeJSON.DecodeJSON_requestSpot (error, response);
                if (success) {
                    responseSucceed = response;
                }

                rep = new ResponseRequest( responseSucceed, task.TypeTask(), error, task.Param(), success);
            };
            break;

		case TypeTask.TASK_CUSTOM:
			job = null;

			// The raw response is passed even when error is set, so callers must check
			// SuccessRequest.
			success = (error == null ? true : false);
			responseSucceed = response;


			rep = new ResponseRequest( responseSucceed, task.TypeTask(), error, task.Param(), success);

			finish();
			break;

		case TypeTask.TASK_SUPPORT:
			job = null;

			success = (error == null ? true : false);
			responseSucceed = response;

			rep = new ResponseRequest( responseSucceed, task.TypeTask(), error, task.Param(), success);

			finish();
			break;

		// Any other type, including the AR sends, ends without decoding or a callback.
		default:
			job = null;
			break;
		}
		// Only the job-based cases reach Start; the inline cases already delivered their result.
		if (job != null)
			job.Start ();
	}


	// Add the task to the TaskManager
	private void ExecuteTask( Task task)
	{
		// The TaskManager is looked up by GameObject name on every call and created with its
		// component if absent; the request itself is sent by TaskManager, not here.
		GameObject taskManagerObject = GameObject.Find ("TaskManager");
		if (taskManagerObject == null) {
			taskManagerObject = new GameObject ("TaskManager");
			taskManagerObject.AddComponent<TaskManager> ();
		}
		
		taskManagerObject.GetComponent<TaskManager> ().AddTaskToExecute (task);
	}

	
	/// <summary>
	/// Read-modify-write of the cache store: a missing list or a null tasks field starts empty, the
	/// task is appended, and the whole list is written back.
	/// </summary>
	private void PutInCacheRequestsEvents(Task task)
	{
		TaskList _tasklist = CacheRequestManager.Instance.GetCacheRequests ();
		if (_tasklist == null) {
			_tasklist = new TaskList ();
		}

        if ( _tasklist.tasks == null)
        {
            _tasklist.tasks = new List<Task>();
        }

		_tasklist.tasks.Add (task);

        CacheRequestManager.Instance.SetCacheRequests( _tasklist);
	}

	/// <summary>
	/// Same read-append-write pattern as the event cache, but on the non-logged-kid store.
	/// </summary>
	private void PutInNonLoggedInKidTaskList(Task task)
	{
		TaskList _tasklist = NonLoggedRequestManager.Instance.GetNonLoggedInKidRequest ();
		if (_tasklist == null) {
			_tasklist = new TaskList ();
		}

		if ( _tasklist.tasks == null)
		{
			_tasklist.tasks = new List<Task>();
		}

		_tasklist.tasks.Add (task);

		NonLoggedRequestManager.Instance.SetNonLoggedInKidRequest( _tasklist);
	}

    private void eraseCache()
    {
        CacheRequestManager.Instance.EraseCacheRequest();
    }
}

/// <summary>
/// Result handed to every callback. For most types, response is null unless success is true; param
/// is the task's Param() bytes.
/// </summary>
public class ResponseRequest
{
    private string response;
    private TypeTask typeTask;
    private string error;
    private byte[] param;
	private bool successReq;

	public string TMP_TOKEN;


	public ResponseRequest ( string response_, TypeTask typeTask_, string error_, byte[] param_, bool success_) {
        this.response = response_;
        this.typeTask = typeTask_;
        this.error = error_;
        this.param = param_;
        this.successReq = success_;
    }

    public TypeTask TypeTask() {
        return typeTask;
    }

    public string Error(){
        return error;
    }

    public string Response()
    {
        return response;
    }

    public byte[] Param()
    {
        return this.param;
    }

	public bool SuccessRequest() {
		return successReq;
	}
}


/// <summary>
/// RequestQueue is the class who store all request to be done. The first one of the list will be pop and do it's request.
/// After done, this request is destroyed and poped from the queue.
/// It's implemented as a singleton. This instance has to be unique.
/// </summary>
public sealed class RequestQueue
{
	private static readonly object locker = new object();
	// Implement here for singleton method
	private static volatile RequestQueue instance;

	public static RequestQueue Instance {
		get {
			if (instance == null) {
				lock (locker) {
					if (instance == null)
						instance = new RequestQueue ();
				}
			} 
			return instance;
		}
	}
	// ---------------------------------

	// List of task waiting to be execute
	private List<Task> taskList = new List<Task>();

	private RequestQueue ()
	{
	}


	/// <summary>
	/// Only state 0 is promoted to 1; tasks already stored with state 1, or any other state, keep
	/// it. The same task can be added twice.
	/// </summary>
	public void AddTask( Task task)
	{
		if (task.State () == ConstantRequest.STATE_NONE)
			task.SetState (ConstantRequest.STATE_ADD_IN_LIST);

		this.taskList.Add( task);
	}

	public List<Task> GetTaskList()
	{
		return this.taskList;
	}
	
	/// <summary>
	/// Membership uses List.Contains, that is, Task's Equals.
	/// </summary>
	public bool ContainsTask (Task task)
	{
		return this.taskList.Contains( task);
	}

	// There is no guarantee that the next Task will be with index 0 because new Task can be added in the taskLis before a call to this method is been done.
	public void RemoveTask (Task task)
    {
		// Removes only the first matching entry and does nothing if the task is absent.
		this.taskList.Remove (task);
    }

    public Task GetFirstTask()
    {
        // Throws ArgumentOutOfRangeException on an empty list, so callers should test HaveTask
        // first.
        return this.taskList [0];
    }

    public bool HaveTask()
    {
		// True only when at least one task is pending.
		if (this.taskList != null && this.taskList.Count > 0)
			return true;

        return false;
    }
}

namespace HTTP
{
    /// <summary>
    /// Groups a key with a TcpClient and its Stream so the three are handled as one record.
    /// </summary>
    public class ActiveConnection
    {
        public string key;
        public TcpClient client;
        public Stream stream;
    }
}
