// Stand-in for the GoKit tween library: the tweens that are running, and killing them all.
using System.Collections.Generic;
using UnityEngine;

public partial class Go : MonoBehaviour
{
	internal static readonly List<GoTween> Tweens = new List<GoTween>();

	public static void killAllTweens()
	{
		Tweens.Clear();
	}
}
