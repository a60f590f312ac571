/*
 * Extension methods that turn engine enums, cards, tiles and creatures into display text. Most
 * format a key pattern with the value, hash it with StringTable.CalculateIdHash and look the text
 * up in the StringTable singleton. Tiles ask MapController and creatures ask the game database
 * instead. All of them depend on those singletons already existing.
 */
using RaldeRa.ArmelloEngine;
using RaldeRa.Serialization;
using RaldeRa.UnityCommon;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	static public class ArmelloEngineExtensions
	{
		static public string ToLocalizedString(this TileType type)
		{
			return MonoBehaviourSingleton<StringTable>.Instance.GetText(StringTable.CalculateIdHash("TILETYPE_{0}", type));
		}

		static public string ToLocalizedString(this CreatureStatsType type)
		{
			return MonoBehaviourSingleton<StringTable>.Instance.GetText(StringTable.CalculateIdHash("STAT_{0}", type));
		}

		static public string ToLocalizedString(this ValidationCode code)
		{
			return MonoBehaviourSingleton<StringTable>.Instance.GetText(StringTable.CalculateIdHash("VALIDATIONCODE_{0}", code));
		}

		static public string GetLocalizedName(this Card card)
		{
			// Cards key on their AssetIdString, so cards that share an asset share a name.
			return MonoBehaviourSingleton<StringTable>.Instance.GetText(StringTable.CalculateIdHash("CARD_{0}_NAME", card.AssetIdString));
		}

		static public string ToLocalizedString(this CardCostType type)
		{
			// None returns an empty string without touching the string table.
			if (type == CardCostType.None)
			{
				return string.Empty;
			}

			return MonoBehaviourSingleton<StringTable>.Instance.GetText(StringTable.CalculateIdHash("UI_CARD_COSTTYPE_{0}", type));
		}

		static public string ToLocalizedString(this CardType type)
		{
			return MonoBehaviourSingleton<StringTable>.Instance.GetText(StringTable.CalculateIdHash("UI_CARD_TYPE_{0}", type));
		}

		static public string ToLocalizedString(this SpecialStatusType type)
		{
			return MonoBehaviourSingleton<StringTable>.Instance.GetText(StringTable.CalculateIdHash("SPECIALSTATUS{0}_NAME", type));
		}

		static public string ToLocalizedString(this AccoladeType type, HeroConfig heroConfig)
		{
			// This key is not hashed. It combines the accolade and the hero's gender in upper
			// case, for example type X with gender Female gives "ACCOLADE_X_FEMALE". The key goes
			// to GetRandomTextVariant rather than GetText.
			return MonoBehaviourSingleton<StringTable>.Instance.GetRandomTextVariant(string.Format("ACCOLADE_{0}_{1}", type, heroConfig.Gender.ToString().ToUpper()));
		}

		static public string GetLocalizedName(this Tile tile)
		{
			return MapController.Instance.GetTileName(tile);
		}

		static public string GetLocalizedName(this Creature creature)
		{
			return GameDatabaseManager.Instance.GetCreatureAsset(creature.AssetId).LocalizedName;
		}
	}
}
