/*
 * Empty MonoBehaviour base class that the automation components derive from.
 */
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	public class AutomationTask : MonoBehaviour
	{
	}
}
