/*
 * Save writes an int32 header length, the JSON header, the engine's raw bytes, then the JSON mode
 * record. Load reads them back in the same order and uses the header's sizes to split them. Create
 * and Load both reset any existing Game first. Both read their config from EngineDataManager, so
 * the engine data must already be registered.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using RaldeRa.ArmelloEngine;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// The single-player game on this machine: creates and drops the engine's game, and keeps it in
	/// Savegame.bytes in the persistent data folder (a header, the game, then its mode).
	/// </summary>
	[Serializable]
	public class MetaSavegame
	{
		public static string SavePath { get { return Path.Combine(Application.persistentDataPath, "Savegame.bytes"); } }

		/// <summary>
		/// Holds what the engine stream does not: the mode and prologue act that Game.LoadGame
		/// needs as arguments.
		/// </summary>
		[JsonObject(MemberSerialization.OptIn)]
		private class SavedMode
		{
			[JsonProperty] public GameMode GameMode;
			[JsonProperty] public PrologueAct PrologueAct;
		}

		public void CreateGame(GameMode gameMode, PrologueAct prologueAct)
		{
			if (Game.HasInstance)
			{
				Game.Instance.ClearAndReset();
			}
			Game.Create(gameMode, Config, GetPrologueConfig(prologueAct));
		}

		public bool GameExists()
		{
			return Game.HasInstance;
		}

		public void DestroyGame()
		{
			Game.Instance.ClearAndReset();
			// Removing the file makes a later Load return false.
			File.Delete(SavePath);
		}

		public void Save()
		{
			var engine = new MemoryStream();
			Game.SaveGameToMemoryStream(engine, false);
			// A game without a prologue config is saved as PrologueAct.None.
			PrologueAct act = Game.Instance.PrologueConfig != null ? Game.Instance.PrologueConfig.PrologueAct : PrologueAct.None;
			byte[] unity = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new SavedMode { GameMode = Game.Instance.GameMode, PrologueAct = act }));
			// The two sizes are the only markers of where the engine bytes end and the mode record
			// begins.
			var header = new SaveGameHeader { Version = 1, DateTime = DateTime.Now, EngineSize = (int)engine.Length, UnitySize = unity.Length };
			byte[] headerBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(header));
			Directory.CreateDirectory(Application.persistentDataPath);
			using (var writer = new BinaryWriter(File.Create(SavePath)))
			{
				// BinaryWriter.Write(byte[]) writes no length of its own, so only the header is
				// prefixed with its length.
				writer.Write(headerBytes.Length);
				writer.Write(headerBytes);
				writer.Write(engine.ToArray());
				writer.Write(unity);
			}
		}

		/// <summary>Loads the saved game into Game.Instance; false when there is none.</summary>
		public bool Load()
		{
			if (!File.Exists(SavePath))
			{
				return false;
			}
			using (var reader = new BinaryReader(File.OpenRead(SavePath)))
			{
				// Reads the 4-byte length first, then exactly that many header bytes.
				var header = JsonConvert.DeserializeObject<SaveGameHeader>(Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32())));
				byte[] engine = reader.ReadBytes(header.EngineSize);
				var mode = JsonConvert.DeserializeObject<SavedMode>(Encoding.UTF8.GetString(reader.ReadBytes(header.UnitySize)));
				if (Game.HasInstance)
				{
					Game.Instance.ClearAndReset();
				}
				Game.LoadGame(mode.GameMode, Config, GetPrologueConfig(mode.PrologueAct), new MemoryStream(engine), false);
			}
			return true;
		}

		/// <summary>
		/// First throws when no GameConfig is registered.
		/// </summary>
		private static GameConfig Config { get { return EngineDataManager.Instance.GetAll<GameConfig>().First(); } }

		private static PrologueConfig GetPrologueConfig(PrologueAct act)
		{
			// Null when no PrologueConfig has this act.
			return EngineDataManager.Instance.GetAll<PrologueConfig>().FirstOrDefault(c => c.PrologueAct == act);
		}
	}
}
