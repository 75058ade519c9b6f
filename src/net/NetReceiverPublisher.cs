/*
 * Publishes the SERVER_ALLOW_PUT_TO_OSS event through the publisher registered as NetReceiver.
 */
#region Namespace
#endregion

/// <summary>
/// Net receiver publisher
/// </summary>
public class NetReceiverPublisher : EventManager.Publisher
{
    #region Properties
    public static string NAME = "NetReceiver";
    public static string SERVER_ALLOW_PUT_TO_OSS = "ServerAllowPutToOss";
  

    public override string Name
    { get { return NetReceiverPublisher.NAME; } }

    #endregion

  
    #region Public Method

    public void NotifySaveScordToOss(int operateId, string bucketName, string bucketKey)
    {
        // Subscribers receive the arguments in the order operateId, bucketName, bucketKey.
        this.Notify(SERVER_ALLOW_PUT_TO_OSS, operateId, bucketName, bucketKey);
    }
    #endregion
}
