namespace RaldeRa.ArmelloEngine
{
	/// <summary>The engine's data for one kind of creature.</summary>
	public class CreatureConfig : EngineData
	{
	}

	public class HeroConfig : CreatureConfig
	{
		public Gender Gender;
	}
}
