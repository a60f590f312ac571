namespace RaldeRa.ArmelloUnity
{
	/// <summary>Something attached to a creature's model.</summary>
	[System.Serializable]
	public class ModelAttachment
	{
	}
}
