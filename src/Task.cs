/*
 * One request to the server: its address, HTTP method, kind, body bytes, the JSON or text it was
 * built from, content type, queue state and the callback for the reply. Everything but the callback
 * is a public field, so a TaskList of tasks can be written as XML to the request caches and read
 * back to be replayed in a chain, where GetUrlSuffix gives the path after ConstantRequest.URL_API.
 */
using System;

public class Task {
    public string url;
    public string typeRequest;
    public TypeTask typeTask;
    public byte[] param;
    // The fifth constructor argument: the JSON body, or for some kinds the text the parser needs.
    public string json;
    public string contentType;
    public int state = ConstantRequest.STATE_NONE;
    public RequestChainType requestChainType = RequestChainType.None;

    // Not saved: a replayed task has no one waiting for it.
    private Action<ResponseRequest> callback;

    // For the XML reader.
    public Task() {
    }

    // A body of JSON bytes, sent as application/json.
    public Task(string url, string method, TypeTask type, byte[] param, string json, Action<ResponseRequest> callback)
        : this(url, method, type, param, json, "application/json", callback) {
    }

    public Task(string url, string method, TypeTask type, byte[] param, string json, string contentType, Action<ResponseRequest> callback) {
        this.url = url;
        this.typeRequest = method;
        this.typeTask = type;
        this.param = param;
        this.json = json;
        this.contentType = contentType;
        this.callback = callback;
    }

    // No body.
    public Task(string url, string method, TypeTask type, Action<ResponseRequest> callback)
        : this(url, method, type, null, null, null, callback) {
    }

    public string TypeRequest() {
        return typeRequest;
    }

    public string GetUrl() {
        return url;
    }

    /// <summary>
    /// The path after the API root, query included ("/events", "/kids/42").
    /// </summary>
    public string GetUrlSuffix() {
        return url.Substring(ConstantRequest.URL_API.Length);
    }

    public byte[] Param() {
        return param;
    }

    public string ContentType() {
        return contentType;
    }

    public TypeTask TypeTask() {
        return typeTask;
    }

    public int State() {
        return state;
    }

    public void SetState(int state) {
        this.state = state;
    }

    public Action<ResponseRequest> Callback() {
        return callback;
    }

    public string Json() {
        return json;
    }
}
