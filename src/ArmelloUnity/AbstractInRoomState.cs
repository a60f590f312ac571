namespace RaldeRa.ArmelloUnity
{
    /// <summary>
    /// A matchmaking state in which the local player is in a room.
    /// </summary>
    public abstract class AbstractInRoomState : MatchmakingState
    {
    }
}
