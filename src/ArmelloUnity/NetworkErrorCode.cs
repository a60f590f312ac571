namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// Why a matchmaking operation failed.
	/// </summary>
	public enum NetworkErrorCode
	{
		Failure,
		RoomNameAlreadyExists,
		RoomDoesNotExist,
	}
}
