namespace RaldeRa.ArmelloEngine
{
	/// <summary>
	/// A player's id on the network backend: the actor number in a Photon room, or a platform id.
	/// </summary>
	public enum NetworkPlayerId : ulong
	{
	}
}
