/*
 * Names Unity layer indices 8 to 15; ToMask turns one index into a single-bit mask.
 */
namespace RaldeRa.ArmelloUnity
{
	/// <summary>The game's object layers.</summary>
	public static class Layer
	{
		public const int GameUI = 8;
		public const int OverlayUI = 9;
		public const int EncounterUI = 10;
		public const int WorldOnlyUI = 11;
		public const int HeroSelectLocalPlayer = 12;
		public const int HeroSelectOtherPlayer1 = 13;
		public const int HeroSelectOtherPlayer2 = 14;
		public const int HeroSelectOtherPlayer3 = 15;

		public static int ToMask(int layer)
		{
			// For example, ToMask(GameUI) is 1 << 8 = 256.
			return 1 << layer;
		}
	}
}
