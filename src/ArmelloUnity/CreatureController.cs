using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>The component that drives a creature on the board.</summary>
	public class CreatureController : MonoBehaviour
	{
	}
}
