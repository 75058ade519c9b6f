/// <summary>
/// 礼包管理 publisher
/// </summary>
public class NetRewardPackagePublisher : EventManager.Publisher
{
    #region Properties
    public static string NAME = "NetRewardPackage";

    /// <summary>
    /// Reads the static NAME field each time, so reassigning NAME changes the reported name.
    /// </summary>
    public override string Name
    { get { return NetRewardPackagePublisher.NAME; } }

    #endregion
}
