namespace RaldeRa.ArmelloUnity
{
	/// <summary>Where a gameplay effect is attached on its creature.</summary>
	public enum EffectAttachType
	{
	}
}
