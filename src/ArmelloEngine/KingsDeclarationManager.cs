using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RaldeRa.Serialization;

namespace RaldeRa.ArmelloEngine
{
	/// <summary>A declaration the King can make, of a tier (the first tier is 0).</summary>
	public class KingsDeclarationInfo : EngineData
	{
		public int Tier;
		public KingsDeclarationEffects.Effect Effect;
		public StatusEffectConfig StatusEffectConfig;
		public GameDatabaseAssetId[] CardIds = new GameDatabaseAssetId[0];
		public TileTypeFlags TemporaryPerilTargetTileType;
	}

	/// <summary>
	/// The King's declarations: which of each tier this game offers (picked by the authority), and the
	/// one in force with its effects.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class KingsDeclarationManager
	{
		/// <summary>How many declarations of each tier a game offers.</summary>
		public const int DeclarationsPerTier = 3;

		[JsonProperty] private List<GameDatabaseAssetId[]> _preselectedDeclarationIds = new List<GameDatabaseAssetId[]>();
		[JsonProperty] private GameDatabaseAssetId _chosenDeclarationAssetId;
		[JsonProperty] public KingsDeclarationEffects Effects { get; private set; }

		private List<KingsDeclarationInfo> _declarations = new List<KingsDeclarationInfo>();
		private int _kingMaxTier;

		public KingsDeclarationManager()
		{
			Effects = new KingsDeclarationEffects();
		}

		public int KingsDecTierCount { get { return _preselectedDeclarationIds.Count; } }

		/// <summary>The declaration in force, or null.</summary>
		public KingsDeclarationInfo ChosenDeclaration { get { return GetKingsDeclarationInfoByAssetId(_chosenDeclarationAssetId); } }

		public void Init(List<KingsDeclarationInfo> declarations, int kingMaxTier)
		{
			_declarations = declarations;
			_kingMaxTier = kingMaxTier;
			NetworkGameEvent<NetworkGameEvents.SetupKingsDecTier, int, GameDatabaseAssetId[]>.RegisterCallback(OnSetupKingsDecTier);
			NetworkGameEvent<NetworkGameEvents.ChooseKingsDeclaration, GameDatabaseAssetId, PrecalculatedEffectResult>.RegisterCallback(OnChooseKingsDeclaration);
			NetworkGameEvent<NetworkGameEvents.EquipKingsDeclarationEffect>.RegisterCallback(OnEquipKingsDeclarationEffect);
		}

		public void Reset()
		{
			Effects.Reset();
			_preselectedDeclarationIds.Clear();
			_chosenDeclarationAssetId = GameDatabaseAssetId.Invalid;
		}

		/// <summary>The authority picks, for each tier up to the King's highest, up to DeclarationsPerTier declarations at random.</summary>
		public void PreselectKingsDecs()
		{
			_preselectedDeclarationIds.Clear();
			for (int tier = 0; tier <= _kingMaxTier; tier++)
			{
				List<KingsDeclarationInfo> tierDeclarations = _declarations.Where(d => d.Tier == tier).ToList();
				tierDeclarations.Shuffle(Game.Instance.GameplayRandom);
				_preselectedDeclarationIds.Add(tierDeclarations.Take(DeclarationsPerTier).Select(d => d.AssetId).ToArray());
			}
		}

		public GameDatabaseAssetId[] GetPreselectedDeclarationAssetIdArray(int tier)
		{
			return _preselectedDeclarationIds[tier];
		}

		/// <summary>The declaration of that id, or null.</summary>
		public KingsDeclarationInfo GetKingsDeclarationInfoByAssetId(GameDatabaseAssetId assetId)
		{
			return _declarations.Find(d => d.AssetId == assetId);
		}

		/// <summary>Every peer takes the authority's pick for a tier.</summary>
		private void OnSetupKingsDecTier(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, int tier, GameDatabaseAssetId[] declarationIds)
		{
			while (_preselectedDeclarationIds.Count <= tier)
			{
				_preselectedDeclarationIds.Add(new GameDatabaseAssetId[0]);
			}
			_preselectedDeclarationIds[tier] = declarationIds;
			networkEventProcessedTransaction.AcceptAndComplete();
		}

		/// <summary>
		/// The authority enacts the declaration the King chose: its choices are pre-rolled here and sent
		/// with it, so every peer applies the same result.
		/// </summary>
		public void ChooseDeclarationAsAuthority(GameDatabaseAssetId assetId)
		{
			PrecalculatedEffectResult precalculatedResult = Effects.PrecalculateKingsDecResult(GetKingsDeclarationInfoByAssetId(assetId));
			NetworkGameEvent<NetworkGameEvents.ChooseKingsDeclaration, GameDatabaseAssetId, PrecalculatedEffectResult>.SendAsAuthority(assetId, precalculatedResult);
		}

		/// <summary>
		/// Every peer revokes the declaration in force and equips the chosen one; once it is prepared the
		/// authority sends EquipKingsDeclarationEffect, on which every peer plays its steps.
		/// </summary>
		private void OnChooseKingsDeclaration(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, GameDatabaseAssetId assetId, PrecalculatedEffectResult precalculatedResult)
		{
			_chosenDeclarationAssetId = assetId;
			Effects.RemoveLastEffect(GameFlowTransaction.Create(GameFlowTransactionType.KingsDeclaration, Game.Instance.King, () =>
			{
				SimpleTransaction prepareTransaction = SimpleTransaction.Create(null);
				Effects.EquipKingsDeclarationEffect(ChosenDeclaration, precalculatedResult, SimpleTransaction.Create(null), prepareTransaction);
				if (!prepareTransaction.Accepted)
				{
					prepareTransaction.AcceptAndComplete();
				}
			}));
			networkEventProcessedTransaction.AcceptAndComplete();
		}

		private void OnEquipKingsDeclarationEffect(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction)
		{
			Effects.OnEquipKingsDeclarationEffect();
			networkEventProcessedTransaction.AcceptAndComplete();
		}

		public void OnSaveGamePreSerialize()
		{
			Effects.OnSaveGamePreSerialize();
		}

		public void OnSaveGameDeserialized()
		{
			Effects.OnSaveGameDeserialized();
		}
	}
}
