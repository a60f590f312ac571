using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
    /// <summary>The players' chat during a match; nothing of it outlives the game.</summary>
    public class PlayerChat : MonoBehaviour
    {
        public void DestroyGame()
        {
        }
    }
}
