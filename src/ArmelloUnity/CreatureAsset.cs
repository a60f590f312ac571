/*
 * Holds the Unity-side data for one creature: an engine config plus prefabs, audio, stealth tween
 * settings and projectile timing. The asset's id, display name and engine data all come from
 * CreatureConfig, and its localized name comes from a string-table key.
 */
using RaldeRa.ArmelloEngine;
using RaldeRa.Common;
using RaldeRa.Serialization;
using RaldeRa.UnityCommon;
using System.Collections.Generic;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
  [System.Serializable]
  public class StealthConfig
  {
    public FMODAudioEvent StealthAudioOn;
    public FMODAudioEvent StealthAudioOff;
    public float TweenAlpha = 0.4f;
    public float TweenDuration = 0.25f;
    public GoEaseType TweenType = GoEaseType.SineOut;
  }

  public abstract class CreatureAsset : GameDatabaseAsset
  {
    [SerializeField]
    [Localized]
    private string _name;
    public string ChatPortraitSpriteName = string.Empty;
    public CreatureConfig CreatureConfig;
    public CreatureController CreatureControllerPrefab;
    public GameObject ModelPrefab;
    public ModelAttachment[] ModelAttachments;
    public string PortraitSpriteName;
    public string BattlerAnimSpriteOverride = string.Empty;
    public FMODAudioEvent FootstepAudio;
    public ParticleSystemController FootstepParticles;
    public float FootstepTriggerRadius = 0.025f;
    public StealthConfig StealthConfig;
    public float BattleChargeDistance;
    public GameObject ProjectileModel;
    public float ProjectileDuration = 0.25f;
    public float ProjectileHitRadius = 0.25f;

    /// <summary>
    /// CreatureConfig must be assigned before this or AssetDisplayName is read.
    /// </summary>
    public override string AssetIdString { get { return CreatureConfig.AssetIdString; } }
    /// <summary>
    /// A localized name "X" with id "Y" gives "X [Y]".
    /// </summary>
    public override string AssetDisplayName { get { return $"{LocalizedName} [{AssetIdString}]"; } }
    /// <summary>
    /// Yields only the config, lazily, as the asset's engine data.
    /// </summary>
    public override IEnumerable<EngineData> GetEngineData()
    {
      yield return CreatureConfig;
    }

    /// <summary>
    /// Looks up the key in the StringTable singleton on every read.
    /// </summary>
    public string LocalizedName => MonoBehaviourSingleton<StringTable>.Instance.GetText(_name);
    public string NameStringTableId => _name;

    /// <summary>
    /// Each concrete subclass supplies this sprite name.
    /// </summary>
    public abstract string CombatPanelSpriteName { get; }
  }
}
