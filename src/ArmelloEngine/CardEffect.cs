/*
 * Holds the editor-configured data for one card effect: an effect-type name kept as a string, plus
 * parameter fields that the inspector shows only for the effect types listed on each. After
 * loading, OnAfterDeserialize must be called to parse that string into Type; until then Type keeps
 * its default value. The copy constructor gives the copy its own StatusEffectConfig object.
 */
using RaldeRa.Serialization;
using RaldeRa.ArmelloUnity;
using System;
using UnityEngine;

namespace RaldeRa.ArmelloEngine
{
    /// <summary>
    /// Defines a card's effect.
    /// </summary>
    [System.Serializable]
    public class CardEffect
    {
        public CardEffect()
        {

        }

        public CardEffect(CardEffect other)
        {
            // Both the raw string and the parsed Type are copied, so a copy made after parsing
            // needs no second OnAfterDeserialize call.
            _type = other._type;
            Type = other.Type;

            InstantStatsType = other.InstantStatsType;
            InstantStatsChangeAmount = other.InstantStatsChangeAmount;

            CardsToLose = other.CardsToLose;

            ForcedTeleportTargetType = other.ForcedTeleportTargetType;
            ForcedTeleportTileType = other.ForcedTeleportTileType;
            
            GrantedCard = other.GrantedCard;

            // A new StatusEffectConfig is built from the source's, so the two effects do not share
            // that object.
            StatusEffectConfig = new StatusEffectConfig(other.StatusEffectConfig);
        }

        /// <summary>
        /// Only this class can set Type, through OnAfterDeserialize or the copy constructor.
        /// </summary>
        public CardEffectType Type { get; private set; }

        /// <summary>
        /// Every Hideable attribute below refers to this field by the name "_type", so renaming it
        /// would leave them pointing at nothing.
        /// </summary>
        [EnumPopup(typeof (CardEffectType))]
        [SerializeField]
        string _type;

        [Hideable("_type", new object[] { CardEffectType.Instant, CardEffectType.StealStat, CardEffectType.StealStatFromAllPlayers }, HideableAttributeType.ShowIfFound)]
        public CreatureStatsType InstantStatsType;

        [Hideable("_type", new object[] { CardEffectType.Instant, CardEffectType.StealStat, CardEffectType.StealStatFromAllPlayers }, HideableAttributeType.ShowIfFound)]
        public int InstantStatsChangeAmount;

        /// <summary>
        /// One count is shared by all the steal and lose effect types listed here.
        /// </summary>
        [Hideable("_type", new object[] { CardEffectType.PickPockets, CardEffectType.StealCards, CardEffectType.LoseCards, CardEffectType.StealEquippedItems, CardEffectType.LoseEquippedItems, CardEffectType.LoseEquippedFollowers, CardEffectType.StealEquippedFollowers }, HideableAttributeType.ShowIfFound)]
        public int CardsToLose;

        [Hideable("_type", new object[] { CardEffectType.ForcedTeleport }, HideableAttributeType.ShowIfFound)]
        public ForcedTeleportTargetType ForcedTeleportTargetType;

        [Hideable("_type", new object[] { CardEffectType.ForcedTeleport }, HideableAttributeType.ShowIfFound)]
        public TileType ForcedTeleportTileType;

        [HideableGameDatabaseAssetIdPopup(typeof (CardAsset), "_type", new object[] { CardEffectType.GrantTemporaryCard }, HideableAttributeType.ShowIfFound)]
        public GameDatabaseAssetId GrantedCard;

        [Hideable("_type", new object[] { CardEffectType.StatusEffect, CardEffectType.Rangers, CardEffectType.CardPlayerStatus, CardEffectType.Alchemist }, HideableAttributeType.ShowIfFound)]
        [UnityEngine.Serialization.FormerlySerializedAs("TemporaryStatusConfig")]
        public StatusEffectConfig StatusEffectConfig;
        
        /// <summary>
        /// For example, an empty _type or a misspelled name each log a warning naming the card id
        /// and set Type to None. Enum.TryParse is case-sensitive here, so "instant" would also fall
        /// back to None.
        /// </summary>
        public void OnAfterDeserialize(string cardIdString)
        {
            // Card Type
            CardEffectType cardEffectType;
            if (string.IsNullOrEmpty(_type))
            {
                Debug.LogWarning("_type is null or empty for card with id: " + cardIdString);
                cardEffectType = CardEffectType.None;
            }
            else if (!Enum.TryParse(_type, out cardEffectType))
            {
                Debug.LogWarning("Invalid card effect '" + _type + "' for card with id: " + cardIdString + "', defaulting to 'None'");
                cardEffectType = CardEffectType.None;
            }
            this.Type = cardEffectType;
        }
    }
}
