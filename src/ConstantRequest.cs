/// <summary>
/// Holds the HTTP method names that AsyncHttpRequest compares against, the server base URL taken
/// from AppSettings.serverHost, and the endpoint suffixes appended to URL_API. Also holds the
/// integer task states, in order from none to received. STATE_RECEIVE is the state AsyncHttpRequest
/// sets once a reply or a timeout arrives.
/// </summary>
public class ConstantRequest {
    public static string POST_REQUEST = "POST";
    public static string GET_REQUEST = "GET";
    public static string PUT_REQUEST = "PUT";
    public static string URL = AppSettings.serverHost;
    public static string URL_API = URL + "/api";
    public static string URL_API_SUFFIX_ENTER = "/enter";
    public static string URL_API_SUFFIX_FETCH = "/fetch";
    public static string URL_API_SUFFIX_FACEBOOK = "/facebook_login";
    public static string URL_API_SUFFIX_FORGOT_PASSWORD = "/forgot_password";
    public static string URL_API_SUFFIX_LOGOUT = "/logout";
    public static string URL_API_SUFFIX_KIDS = "/kids";
    public static string URL_API_SUFFIX_EVENT = "/events";
    public static string URL_API_SUFFIX_CHAIN = "/chain";
    public static string URL_API_SUFFIX_SUPPORT = "/support";
    public static string URL_API_SUFFIX_CUTT_ARPDFSEND = "/cutt/arpdfsend";
    public static string URL_API_SUFFIX_BDL_ARPDFSEND = "/jor/arpdfsend";
    public static string URL_SUFFIX_SPOT = "/embed/spot/";

    public const int STATE_NONE = 0;
    public const int STATE_ADD_IN_LIST = 1;
    public const int STATE_SEND = 2;
    public const int STATE_RECEIVE = 3;
}
