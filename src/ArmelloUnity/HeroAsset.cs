/*
 * Adds hero data to a creature asset: a combat panel sprite, a description string table key and a
 * hero-select model. The constructor's HeroConfig is what lets HeroConfig's cast succeed.
 */
using RaldeRa.ArmelloEngine;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>A hero's asset; its creature config is a HeroConfig.</summary>
	public class HeroAsset : CreatureAsset
	{
		[SerializeField]
		private string _combatPanelSpriteName;

		[SerializeField]
		[Localized]
		private string _description;

		public GameObject HeroSelectModelPrefab;

		public HeroAsset()
		{
			CreatureConfig = new HeroConfig();
		}

		/// <summary>
		/// The cast throws if CreatureConfig was replaced with another config type.
		/// </summary>
		public HeroConfig HeroConfig { get { return (HeroConfig)CreatureConfig; } }

		public string DescriptionStringTableId { get { return _description; } }

		public override string CombatPanelSpriteName { get { return _combatPanelSpriteName; } }
	}
}
