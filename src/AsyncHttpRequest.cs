/*
 * Runs queued HTTP requests as coroutines on a MonoBehaviour and hands each reply to one static
 * callback. ExecuteAsyncHttpRequest picks PutRequest for PUT tasks and PostGetRequest for the
 * rest. Both funnel into CallParserRequestManager. That method marks the task received, removes it
 * from the TaskManager given with the call, then raises eventCallbackParser with the error and the
 * reply text. A subscriber must exist before any request starts. The TaskManager reference is one
 * shared field, replaced by each new call.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AsyncHttpRequest : MonoBehaviour {
    public static readonly UTF8Encoding UTF8Encoder = new UTF8Encoding();
    /// <summary>
    /// Seconds, counted in PostGetRequest by adding Time.deltaTime each frame; PutRequest does not
    /// use it.
    /// </summary>
    public static float timeOut = 20;
    /// <summary>
    /// Overwritten by every ExecuteAsyncHttpRequest call, so a finished task is removed from
    /// whichever manager started the latest request.
    /// </summary>
    private TaskManager taskManager;

    bool DEBUG = false;

    //Event le callback called when we receive a response.
    public static event Action<Task, string, string> eventCallbackParser;

    //Execut request using coroutine.
    public IEnumerator ExecuteAsyncHttpRequest(Task task, TaskManager taskManager) {
        this.taskManager = taskManager;

        // Without a subscriber the reply would have nowhere to go, so sending is refused with an
        // exception instead.
        if (eventCallbackParser != null) {
            if (task.TypeRequest() == ConstantRequest.PUT_REQUEST) {
                yield return StartCoroutine(PutRequest(task));
            } else {
                yield return StartCoroutine(PostGetRequest(task));
            }
        } else {
            throw new NullReferenceException("NullReferenceException : Send request is impossible without add a callback function for the response parser [ScriptAsyncHttpRequest.eventCallbackParser += YOUR_FUNCTION]");
        }
    }

    //POST or GET request with texture or bytes response.
    private IEnumerator PostGetRequest(Task task) {
        WWW request = null;
        Dictionary<string, string> headers = PerformHeaderRequest(task);

        //Checkout type request.
        if (task.TypeRequest().Equals(ConstantRequest.POST_REQUEST)) {
            request = new WWW(task.GetUrl(), task.Param(), headers);
            if (DEBUG) Debug.Log("POST " + task.GetUrl() + " / " + Encoding.Default.GetString(task.Param()));
        } else if (task.TypeRequest().Equals(ConstantRequest.GET_REQUEST)) {
            if (task.Param() != null) {
                // The parameter bytes are decoded as UTF-8 and appended to the URL unchanged, so
                // the caller must supply any "?" and "&" separators.
                string query = AsyncHttpRequest.UTF8Encoder.GetString(task.Param(), 0, task.Param().Length);
                request = new WWW(task.GetUrl() + query);
                if (DEBUG) Debug.Log("GET " + task.GetUrl() + query);
            } else {
                request = new WWW(task.GetUrl());
                if (DEBUG) Debug.Log("GET " + task.GetUrl());
            }
        }

        //Wait response.
        float currentTime = 0;
        // Polls once per frame; at 60 frames per second the default 20 seconds is about 1200
        // frames.
        while (request != null && !request.isDone && currentTime < timeOut) {
            currentTime += Time.deltaTime;
            yield return null;
        }

        //Parse response.
        if (request.isDone) {
            string text = null;

            if (request.error == null) {
                // Custom tasks decode the raw bytes as UTF-8 themselves, while other tasks use
                // WWW's own text.
                text = task.TypeTask() == TypeTask.TASK_CUSTOM ? AsyncHttpRequest.UTF8Encoder.GetString(request.bytes, 0, request.bytes.Length) : request.text;
            }

            CallParserRequestManager(task, request.error, text);
        } else {
            Debug.LogWarning("AsyncHttpRequest : TimeOut");
            // A timeout reaches the callback as the error string "timeOut" with null text.
            CallParserRequestManager(task, "timeOut", null);
        }
    }

    //PUT request with bytes response.
    private IEnumerator PutRequest(Task task) {
	HTTP.Request req = new HTTP.Request(ConstantRequest.PUT_REQUEST, task.GetUrl(), task.Param());
	req.SetHeader("Content-Type", task.ContentType());
	req.SetHeader("Content-Transfer-Encoding", "base64");
	req.Send();

	// Waits frame by frame until the request finishes, so the isDone check below always holds.
	while (true) {
	    yield return null;
	    if (req.isDone) {
		break;
	    }
	}

	if (req.isDone) {
	    string error = req.exception != null ? req.exception.Message : null;
	    // The body is decoded even when an exception was recorded, so the callback can get both an
	    // error and text.
	    string text = AsyncHttpRequest.UTF8Encoder.GetString(req.bytes, 0, req.bytes.Length);

	    CallParserRequestManager(task, error, text);
	}
    }

    //Create Dictionnary for params.
    private Dictionary<string, string> PerformHeaderRequest(Task task) {
        // Only Content-Type is ever set; a task without one yields an empty header dictionary.
        Dictionary<string, string> headers = new Dictionary<string, string>();

        if (task.ContentType() != null) {
            headers.Add("Content-Type", task.ContentType());
        }
            
        return headers;
    }

    //Send response to callback.
    private void CallParserRequestManager(Task task, string error, string response) {
        // The task is marked received and dropped from the manager before the callback runs, so
        // the callback sees it no longer queued.
        task.SetState(ConstantRequest.STATE_RECEIVE);
        taskManager.RemoveTask(task);

        if (eventCallbackParser != null)
            eventCallbackParser(task, error, response);
    }
}
