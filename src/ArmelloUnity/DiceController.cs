/*
 * Holds only a visibility flag for the dice; no drawing happens here.
 */
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>The dice of encounters.</summary>
	public class DiceController : MonoBehaviourSingleton<DiceController>
	{
		/// <summary>
		/// Set by callers; this class itself never reads it.
		/// </summary>
		public bool DiceVisible { get; set; }
	}
}
