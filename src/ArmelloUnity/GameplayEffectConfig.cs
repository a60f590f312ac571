/*
 * Holds one gameplay effect's attach type, particle controller and audio event, and can be built
 * from another instance by assigning its three fields in turn.
 */
using System;
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
   [Serializable]
   public class GameplayEffectConfig
   {
      public EffectAttachType             AttachType;
      public ParticleSystemController     ParticleSystemController;
      public FMODAudioEvent               Audio;

      private GameplayEffectConfig()
      {
      }
 
      /// <summary>
      /// A null source throws a NullReferenceException on the first field read.
      /// </summary>
      public GameplayEffectConfig(GameplayEffectConfig effectConfig)
      {
         this.AttachType               = effectConfig.AttachType;
         this.ParticleSystemController = effectConfig.ParticleSystemController;
         this.Audio                    = effectConfig.Audio;
      }
   }
}
