namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// The base the Photon backend names; what every backend shares stands in NetworkMatchmaking.
	/// </summary>
	public abstract class NetworkMatchmakingCommon : NetworkMatchmaking
	{
	}
}
