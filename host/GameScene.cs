using RaldeRa.ArmelloEngine;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The "Game Loading" scene in place of the game's scenes, which this source lacks: the authority
	/// sets the new game up (its events reach the other peers), and every peer starts the game once
	/// its setup is complete. A saved game loaded in the front end is continued instead.
	/// </summary>
	public class GameScene : MonoBehaviour
	{
		private void Start()
		{
			if (Game.HasInstance && Game.Instance.LoadState == GameLoadState.Loaded)
			{
				Game.Instance.Continue();
			}
			if (Game.HasInstance && Game.Instance.IsAuthority && Game.Instance.State == GameState.PreGame)
			{
				Game.Instance.Setup(Random.Range(0, int.MaxValue));
			}
		}

		private void Update()
		{
			if (Game.HasInstance && Game.Instance.State == GameState.SetupComplete)
			{
				Game.Instance.Start();
			}
		}
	}
}
