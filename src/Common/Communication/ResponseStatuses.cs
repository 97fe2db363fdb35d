/*
 * Request outcome codes: Unknown is -1, Created is 0, and the rest use HTTP-style numbers.
 */
namespace Common.Communication
{
    public enum ResponseStatuses
    {
        Unknown = -1,
        Created = 0,
        Ok = 200,
        BadRequest = 400,
        Timeout = 408,
        NoResponse = 444,
        ServerException = 500,
    }
}
