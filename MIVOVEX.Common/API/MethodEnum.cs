/*
 * HTTP verbs that SendApi maps to the matching RequestMethod call.
 */
namespace MIVOVEX.Common.API
{
    public enum MethodEnum
    {
        Post,
        Put,
        Get,
        Delete
    }
}
