/*
 * Defines the HTTP verbs, the places a request parameter can go, and the states a response can end
 * in.
 */
namespace MidaDor.Cloud.DropBox.Web
{
    public enum Method
    {
        GET,
        POST,
        PUT,
        DELETE,
        HEAD,
        OPTIONS
    };

    public enum ParameterType
    {
        Cookie,
        GetOrPost,
        UrlSegment,
        HttpHeader,
        RequestBody

    };

    public enum ResponseStatus
    {
        None,
        Completed,
        Error

    };
}
