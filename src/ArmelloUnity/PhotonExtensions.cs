/*
 * Extension helpers for a Photon player's custom properties. Writes send a one-entry Hashtable
 * through SetCustomProperties. Reads look the key up in the player's local customProperties table.
 */
using ExitGames.Client.Photon;
using UnityEngine;

namespace RaldeRa.ArmelloUnity {
   public static class PhotonExtensions {

      public static bool HasCustomProperty(this PhotonPlayer player, string key) {
         var value = player.GetCustomPropertyObject(key);
         // A key stored with a null value counts as absent.
         return value != null;
      }

      public static void SetCustomPropertyObject(this PhotonPlayer player, string key, object value) {
         var customProperties = new Hashtable();
         customProperties[key] = value;
         player.SetCustomProperties(customProperties);
      }

      public static void SetCustomProperty<T>(this PhotonPlayer player, string key, T value) {
         player.SetCustomPropertyObject(key, value);
      }

      public static void ClearCustomProperty(this PhotonPlayer player, string key) {
         // A property is cleared by sending null for its key.
         player.SetCustomPropertyObject(key, null);
      }

      public static object GetCustomPropertyObject(this PhotonPlayer player, string key) {
         object result;
         if (player.customProperties.TryGetValue(key, out result)) {
            return result;
         }

         return null;
      }

      public static T GetCustomProperty<T>(this PhotonPlayer player, string key, T defaultValue) {
         var result = player.GetCustomPropertyObject(key);
         if (result != null) {
            // This is a direct cast, so a stored value of another type throws InvalidCastException
            // instead of returning the default.
            return (T)result;
         }

         return defaultValue;
      }
   }
}
