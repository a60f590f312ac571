namespace RaldeRa.ArmelloUnity
{
	/// <summary>A sound event an asset names, played through the audio system.</summary>
	[System.Serializable]
	public class FMODAudioEvent
	{
	}
}
