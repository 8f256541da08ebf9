/*
 * Names the four HTTP request methods: GET, POST, PUT and DELETE.
 */
namespace PelroNor
{
    public enum HttpVerb
    {
        GET,
        POST,
        PUT,
        DELETE
    }
}
