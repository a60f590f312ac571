namespace RaldeRa.ArmelloEngine
{
	/// <summary>Takes part in a save: readies its saved fields before writing, rebuilds from them after reading.</summary>
	public interface ISaveGameData
	{
		void OnSaveGamePreSerialize();
		void OnSaveGameDeserialized();
	}

	/// <summary>A step of the game's flow that can be aborted while it runs.</summary>
	public interface IGameFlowTransaction
	{
		void Abort();
	}
}
