namespace Common.Communication.TwoWayCommunication {
    /// <summary>
    /// Common type of every response, whatever its data type.
    /// </summary>
    public interface IResponse {
    }
}
