/*
 * Loads a news-feed prefab when the object wakes and places it under this object. A coroutine
 * first reads a remote version number. It then loads an asset bundle through Unity's versioned
 * cache when the stored local version is not newer. If no prefab comes out of that, it falls back
 * to a resource of the same name. The stored version moves forward only after the bundle actually
 * yields a prefab.
 */
using UnityEngine;
using System.Collections;
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
   public class NewsFeed : MonoBehaviour
   {
      public const int Version = 1;

      private void Awake()
      {
         StartCoroutine(LoadAssetBundle());
      }

      IEnumerator LoadAssetBundle()
      {
         // With nothing stored, this defaults to Version, so a first run compares against 1.
         int localVersion = SaveGame.Instance.GetInt(SaveGameCategory.PlayerStats, "NewsFeedVersion", Version);
         Debug.Log("Local version of news feed: " + localVersion);

         // This stays 0 when the fetch or the parse fails, because TryParse also writes 0. With a
         // local version of 1 or more, the bundle step is then skipped.
         int remoteVersion = 0;
         using (WWW www = new WWW("http://newsfeed.example/newsfeed_version.txt"))
         {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
               Log.Error("Could not load remote version file: " + www.error);
            }
            else if(!int.TryParse(www.text.Trim(), out remoteVersion))
            {
               Log.Error("Invalid contents of remote version file");
            }
            else 
            {
               Debug.Log("Remote version of news feed: " + remoteVersion);
            }
         }

         GameObject prefab = null;

         // Equal versions still take this path. LoadFromCacheOrDownload serves the bundle already
         // cached for that version instead of fetching it again.
         if (localVersion <= remoteVersion)
         {
            using (WWW www = WWW.LoadFromCacheOrDownload("http://newsfeed.example/newsfeed", remoteVersion))
            {
               yield return www;
               if (!string.IsNullOrEmpty(www.error))
               {
                  Debug.LogError(www.error);
               }
               else
               {
                  AssetBundle assetBundle = www.assetBundle;
                  AssetBundleRequest request = assetBundle.LoadAssetAsync("Assets/Art/UI/Resources/newsfeed.prefab", typeof(GameObject));
                  yield return request;
                  prefab = request.asset as GameObject;
                  if(prefab != null)
                  {
                     SaveGame.Instance.SetInt(SaveGameCategory.PlayerStats, "NewsFeedVersion", remoteVersion);
                  }
               }
            }
         }

         // This is reached when the bundle step was skipped, failed, or found no GameObject at
         // that asset path.
         if(prefab == null)
         {
            ResourceRequest request = Resources.LoadAsync<GameObject>("newsfeed");
            yield return request;
            prefab = request.asset as GameObject;
         }

         if(prefab == null) { yield break; }

         GameObject inst = Instantiate(prefab);
         // Local position and rotation are reset after parenting, so the feed sits at this
         // object's origin.
         inst.transform.parent              = this.transform;
         inst.transform.localPosition       = Vector3.zero;
         inst.transform.localRotation       = Quaternion.identity;
      }
   }
}
