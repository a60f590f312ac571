/*
 * Carries out the game effects of the current king's declaration and later undoes the ones that
 * need undoing. A caller first makes any random or planned choices with PrecalculateKingsDecResult
 * and passes them to EquipKingsDeclarationEffect. OnEquipKingsDeclarationEffect then runs the
 * effect's delegate from _effectMap, which queues one action per target. Those actions are played
 * one at a time through a chain of SimpleTransactions and messages, so listeners can focus on each
 * target before it changes. Effects that last hook message handlers through RegisterMessages, and
 * RemoveKingsDeclarationEffect reverses them through _effectUnequipMap and DeregisterMessages.
 * Only the current declaration's asset id goes into save data; loading looks it up again and
 * re-registers its handlers.
 */
using System;
using System.Collections.Generic;
using RaldeRa.Common;
using RaldeRa.Serialization;
using Newtonsoft.Json;

namespace RaldeRa.ArmelloEngine
{
  /// <summary>
  /// Opt-in serialization means only members marked JsonProperty are written to save data, which
  /// here is just _serializedCurrentKingsDecAssetId.
  /// </summary>
  [JsonObject( MemberSerialization.OptIn )]
  public class KingsDeclarationEffects :
    ISaveGameData
  {
    #region Message declarations

    /// <summary>
    /// Messages sent at each stage of equipping, applying and removing; the SimpleTransaction each
    /// carries is what moves this class on to its next step when it completes.
    /// </summary>
    public class Message
    {
      /// <summary>
      /// Sent by EquipKingsDeclarationEffect with the caller's prepare transaction; on the
      /// authority, completing that transaction also broadcasts the equip network event.
      /// </summary>
      public class PrepareToApplyEffect :
        IMessage<PrepareToApplyEffect,
                  KingsDeclarationInfo,
                  SimpleTransaction> { }

      /// <summary>
      /// Sent by OnEquipKingsDeclarationEffect; completing its transaction runs OnEquipComplete,
      /// which finishes the equip and equip-finished transactions.
      /// </summary>
      public class ApplyEffect :
        IMessage<ApplyEffect,
                  KingsDeclarationInfo,
                  SimpleTransaction> { }

      /// <summary>
      /// Sent by RemoveKingsDeclarationEffect; if no listener accepts its transaction, the removal
      /// is completed right after the remove delegate runs.
      /// </summary>
      public class RemoveEffect :
        IMessage<RemoveEffect,
                  KingsDeclarationInfo,
                  SimpleTransaction> { }

      /// <summary>
      /// Sent once per queued element with that element's focus position; the element's action does
      /// not run until this transaction completes.
      /// </summary>
      public class PrepareToApplyEffectInSequence :
        IMessage<PrepareToApplyEffectInSequence,
                  Pos,
                  SimpleTransaction> { }

      /// <summary>
      /// Sent just before an element's action runs; completing its transaction moves the sequence
      /// on to the next element.
      /// </summary>
      public class ApplyEffectInSequence :
        IMessage<ApplyEffectInSequence,
                  SimpleTransaction> { }

      /// <summary>
      /// Sent after the whole apply sequence has finished, or at once when the effect queued
      /// nothing.
      /// </summary>
      public class ApplySequenceComplete :
        IMessage<ApplySequenceComplete> { }
    }

    #endregion

    #region Serialized data

    /// <summary>
    /// Read from KingsDeclarationInfo.Effect; it selects the apply delegate, the remove delegate,
    /// the message handlers and the precalculation used here. None and UNUSED appear in none of
    /// these.
    /// </summary>
    public enum Effect
    {
      None,
      /// <summary>
      /// Has no apply delegate; it acts only through the settlement-capture handler hooked in
      /// RegisterMessages, as does PrestigeOnSettlementCapture below.
      /// </summary>
      MagicOnSettlementCapture,
      PrestigeOnSettlementCapture,
      Tax2Gold,
      TributeOfSpirit,
      /// <summary>
      /// Acts only through the combat-start handler hooked in RegisterMessages.
      /// </summary>
      NoBattle,
      Night3Banes,
      ForRoyalEyesOnly,
      Tax1Item,
      RewardWeakest,
      SinisterRituals,
      Healthcare,
      Gain1Rot,
      Lose1Follower,
      KingsMercy,
      DishonouredDefender,
      LoseAllCards,
      Spawn4Banes,
      RotInspection,
      FugitivesUnleashed,
      MartialLaw,
      PerilsOnTileType,
      CivilUnrest,
      PalaceLockdown,
      WarMarch,
      FogOfWar,
      RoyalInquisition,
      SupremeCourt,
      TreasuryVisit,
      DesperateDefence,
      Desertion,
      LifeSupport,
      DarkArmy,
      PlayCardToAllPerils,
      TotalFamine,
      PerilsAnywhere,
      RoyalChallenge,
      NightManeuvers,
      TheTollBellsSing,
      UNUSED,
      PawsOfFate,
      KingsBounties,
      /// <summary>
      /// Acts only through the night-phase and new-NPC handlers hooked in RegisterMessages.
      /// </summary>
      DarkestNight,
      TerrorAwakened,
      RottenChoir,
    }

    #endregion

    #region Public interface

    /// <summary>
    /// Builds both delegate tables for each instance. FugitivesUnleashed, PerilsOnTileType,
    /// PlayCardToAllPerils and PerilsAnywhere all map to PlayPreplannedCards, because all of their
    /// work is decided in PrecalculateKingsDecResult. Effects with no delegate in either table
    /// still pass through the same message flow.
    /// </summary>
    public KingsDeclarationEffects()
    {
      _effectMap = new Dictionary<Effect, ApplyEffectDelegate>
      {
        { Effect.Tax2Gold, Tax2Gold },
        { Effect.TributeOfSpirit, TributeOfSpirit },
        { Effect.Night3Banes, Night3Banes },
        { Effect.Tax1Item, Tax1Item },
        { Effect.RewardWeakest, RewardWeakest },
        { Effect.SinisterRituals, SinisterRituals },
        { Effect.Healthcare, Healthcare },
        { Effect.Gain1Rot, Gain1Rot },
        { Effect.Lose1Follower, Lose1Follower },
        { Effect.KingsMercy, KingsMercy },
        { Effect.DishonouredDefender, DishonouredDefender },
        { Effect.LoseAllCards, LoseAllCards },
        { Effect.Spawn4Banes, Spawn4Banes },
        { Effect.RotInspection, RotInspection },
        { Effect.FugitivesUnleashed, PlayPreplannedCards },
        { Effect.MartialLaw, MartialLaw },
        { Effect.PerilsOnTileType, PlayPreplannedCards },
        { Effect.CivilUnrest, CivilUnrest },
        { Effect.PalaceLockdown, PalaceLockdown },
        { Effect.WarMarch, WarMarch },
        { Effect.FogOfWar, FogOfWar },
        { Effect.RoyalInquisition, RoyalInquisition },
        { Effect.SupremeCourt, SupremeCourt },
        { Effect.TreasuryVisit, TreasuryVisit },
        { Effect.DesperateDefence, DesperateDefence },
        { Effect.Desertion, Desertion },
        { Effect.LifeSupport, LifeSupport },
        { Effect.DarkArmy, DarkArmy },
        { Effect.PlayCardToAllPerils, PlayPreplannedCards },
        { Effect.TotalFamine, TotalFamine },
        { Effect.PerilsAnywhere, PlayPreplannedCards },
        { Effect.RoyalChallenge, RoyalChallengeBegin },
        { Effect.NightManeuvers, NightManeuversBeginAsAuthority},
        { Effect.TheTollBellsSing, TheTollBellsSing},
        { Effect.ForRoyalEyesOnly, ForRoyalEyesOnlyBegin},
        { Effect.PawsOfFate, PawsOfFate},
        { Effect.KingsBounties, KingsBounties},
        { Effect.TerrorAwakened, TerrorAwakened},
        { Effect.RottenChoir, RottenChoir},
      };

      // Each remove delegate reverses its apply counterpart. For example, EndNight3Banes subtracts
      // the same 2 that Night3Banes added. Effects absent from this table undo nothing here beyond
      // what DeregisterMessages unhooks.
      _effectUnequipMap = new Dictionary<Effect, RemoveEffectDelegate>()
      {
        { Effect.Night3Banes, EndNight3Banes },
        { Effect.RoyalChallenge, RoyalChallengeEnd },
        { Effect.NightManeuvers, NightManeuversEndAsAuthority },
        { Effect.ForRoyalEyesOnly, ForRoyalEyesOnlyEnd },
      };
    }

    /// <summary>
    /// True from EquipKingsDeclarationEffect until OnEquipComplete clears _equipTransaction.
    /// </summary>
    public bool IsEquippingEffect
    {
      get { return _equipTransaction != null; }
    }

    /// <summary>
    /// Hooks handlers for effects that react to later game events instead of acting once; effects
    /// not in the switch register nothing. This switch must stay the mirror of the one in
    /// DeregisterMessages, or a handler would outlive its declaration.
    /// </summary>
    void RegisterMessages( Effect effect )
    {
      switch ( effect )
      {
        case Effect.PrestigeOnSettlementCapture:
          _messageRegister.Add<Tile.Message.SettlementCaptured, Tile, SettlementStateData, SettlementOwnerChangeSource, SimpleTransaction>( PrestigeOnSettlementCapture );
          break;
        case Effect.MagicOnSettlementCapture:
          _messageRegister.Add<Tile.Message.SettlementCaptured, Tile, SettlementStateData, SettlementOwnerChangeSource, SimpleTransaction>( MagicOnSettlementCapture );
          break;
        case Effect.NoBattle:
          _messageRegister.Add<Combat.Message.Start, CombatType>( NoBattle );
          break;
        case Effect.DarkestNight:
          _messageRegister.Add<TurnManager.Message.NightPhaseStart>( DarkestNightStealthExistingCreatures );
          _messageRegister.Add<CreatureManager.Message.AddNPC, NPC>( DarkestNightStealthNewBane );
          break;
      }
    }

    /// <summary>
    /// Unhooks what RegisterMessages added for the same effect, using the same type arguments and
    /// handler as the matching Add.
    /// </summary>
    void DeregisterMessages( Effect effect )
    {
      switch ( effect )
      {
        case Effect.PrestigeOnSettlementCapture:
          _messageRegister.Remove<Tile.Message.SettlementCaptured, Tile, SettlementStateData, SettlementOwnerChangeSource, SimpleTransaction>( PrestigeOnSettlementCapture );
          break;
        case Effect.MagicOnSettlementCapture:
          _messageRegister.Remove<Tile.Message.SettlementCaptured, Tile, SettlementStateData, SettlementOwnerChangeSource, SimpleTransaction>( MagicOnSettlementCapture );
          break;
        case Effect.NoBattle:
          _messageRegister.Remove<Combat.Message.Start, CombatType>( NoBattle );
          break;
        case Effect.DarkestNight:
          _messageRegister.Remove<TurnManager.Message.NightPhaseStart>( DarkestNightStealthExistingCreatures );
          _messageRegister.Remove<CreatureManager.Message.AddNPC, NPC>( DarkestNightStealthNewBane );
          break;
      }
    }

    /// <summary>
    /// Drops every registered handler at once, whatever effect added it; the current declaration
    /// and any open transactions are left as they are.
    /// </summary>
    public void Reset()
    {
      _messageRegister.Clear();
    }

    /// <summary>
    /// First step of equipping. It records the declaration and its precalculated result for the
    /// delegates that OnEquipKingsDeclarationEffect will run later. It also holds the completion
    /// transaction open until OnEquipComplete.
    /// </summary>
    public void EquipKingsDeclarationEffect( KingsDeclarationInfo kingsDec, PrecalculatedEffectResult precalculatedResult,
      SimpleTransaction applyEffectCompleteTransaction,
      SimpleTransaction prepareToApplyEffectTransaction )
    {
      _currentKingsDec = kingsDec;
      _equipTransaction = applyEffectCompleteTransaction;
      // since we've just created applyEffectCompleteTransaction without an accept action we do not want the calling code
      // to accept as well because they would be performing redundant actions
      _equipTransaction.Accept();

      // The delegates read targets from this field, not from rolls made during apply, so the
      // choices made in PrecalculateKingsDecResult are the ones acted on.
      _currentPrecalculatedResult = precalculatedResult;

      // On the authority, attaches the network broadcast to run when the prepare transaction
      // completes.
      if ( Game.Instance.IsAuthority )
      {
        prepareToApplyEffectTransaction.InsertCompleteAction( () =>
          NetworkGameEvent<NetworkGameEvents.EquipKingsDeclarationEffect>.SendAsAuthority() );
      }

      // Sent only after the authority hook is attached, so the broadcast is in place even if a
      // listener completes the transaction during Send.
      KingsDeclarationEffects.Message.PrepareToApplyEffect
                    .Send( kingsDec, prepareToApplyEffectTransaction, LogTag.Gameplay );
    }

    /// <summary>
    /// Optional extra transaction that OnEquipComplete completes after the equip transaction.
    /// Accepting it here keeps its owner waiting until then. Calling this again before that point
    /// replaces the earlier one.
    /// </summary>
    public void AddEquipFinishedTransaction( SimpleTransaction equipFinishedTransaction )
    {
      _equipFinishedTransaction = equipFinishedTransaction;
      _equipFinishedTransaction.Accept();
    }

    /// <summary>
    /// Second step of equipping, reading the declaration and result stored by
    /// EquipKingsDeclarationEffect. It announces ApplyEffect, lets the effect's delegate fill a
    /// fresh sequence list and registers any lasting handlers. It then either plays the sequence or
    /// signals ApplySequenceComplete at once.
    /// </summary>
    public void OnEquipKingsDeclarationEffect()
    {
      var onEquipComplete = SimpleTransaction.Create( OnEquipComplete );
      KingsDeclarationEffects.Message.ApplyEffect.Send( _currentKingsDec, onEquipComplete, LogTag.Gameplay );

      // Do not allow interruptions to happen between applys
      if ( _effectMap.ContainsKey( _currentKingsDec.Effect ) )
      {
        // A new list for each equip, so elements from an earlier declaration never mix in.
        // Delegates only append through AddApplySequenceElement, and nothing in the list runs
        // until StartApplySequence.
        _applyEffectSequenceList = new List<ApplyEffectSequenceElement>();
        // Any immediate change a delegate makes, such as Night3Banes raising BanesPerNight,
        // happens here; its per-target actions are only queued.
        _effectMap[_currentKingsDec.Effect]( _currentKingsDec );
      }

      SimpleTransaction applySequenceComplete = SimpleTransaction.Create( () =>
        Message.ApplySequenceComplete.Send( LogTag.KingsDec ) );

      // Registration runs after the delegate has queued its actions and before the sequence starts
      // playing.
      RegisterMessages( _currentKingsDec.Effect );

      // Do we have any effects that we need to do in apply sequence
      if ( _applyEffectSequenceList != null && _applyEffectSequenceList.Count > 0 )
      {
        StartApplySequence( applySequenceComplete );
      }
      else
      {
        // Completing straight away means ApplySequenceComplete is still sent once when nothing was
        // queued.
        applySequenceComplete.AcceptAndComplete();
      }
    }

    /// <summary>
    /// Accepts the transaction so it stays open across the whole chain; ApplyNextEffect completes
    /// it when the list runs out.
    /// </summary>
    void StartApplySequence( SimpleTransaction applyTransaction )
    {
      _applyEffectTransaction = applyTransaction;
      _applyEffectTransaction.Accept();

      ApplyNextEffect();
    }

    /// <summary>
    /// Plays queued elements front to back, one at a time. Each element gets a transaction whose
    /// completion calls this method again. With three elements it runs four times, and the last
    /// call finds the list empty and completes _applyEffectTransaction.
    /// </summary>
    void ApplyNextEffect()
    {

      if ( _applyEffectSequenceList.Count == 0 )
      {
        _applyEffectTransaction.Complete();
        _applyEffectTransaction = null;
        return;
      }

      // Taking from the front keeps the order the delegate queued, such as reverse prestige order
      // for the tax effects.
      var applyElement = _applyEffectSequenceList[0];
      // Remove from the list
      _applyEffectSequenceList.Remove( applyElement );

      var onApplyComplete = SimpleTransaction.Create( ApplyNextEffect );
      // The next element starts only when this element's transaction completes, so two actions
      // never overlap.
      applyElement.Apply( onApplyComplete );
    }

    /// <summary>
    /// Pairs an action with the map position listeners focus on. The action runs later, so any
    /// value it reads is the one at apply time, not at queue time.
    /// </summary>
    void AddApplySequenceElement( Action applyAction, Pos mapPos )
    {
      _applyEffectSequenceList.Add( new ApplyEffectSequenceElement()
      {
        ApplyAction = applyAction,
        FocusPos = mapPos
      } );
    }

    /// <summary>
    /// Each transaction is moved to a local and its field cleared before Complete. Completion
    /// callbacks therefore already see IsEquippingEffect as false, and a new equip they start is
    /// not wiped out afterwards.
    /// </summary>
    void OnEquipComplete()
    {
      SimpleTransaction transaction = _equipTransaction;
      _equipTransaction = null;
      transaction.Complete();

      if ( _equipFinishedTransaction != null )
      {
        transaction = _equipFinishedTransaction;
        _equipFinishedTransaction = null;
        transaction.Complete();
      }
    }

    /// <summary>
    /// Accepts the caller's transaction and completes it through onRemoveComplete, which
    /// RemoveEffect listeners may accept and finish later. The remove delegate and handler
    /// deregistration run right after sending, whatever the listeners do.
    /// </summary>
    public void RemoveKingsDeclarationEffect( KingsDeclarationInfo kingsDec, SimpleTransaction removeCompleteTransaction )
    {
      _removeTransaction = removeCompleteTransaction;
      _removeTransaction.Accept();

      var onRemoveComplete = SimpleTransaction.Create( () =>
      {
        _removeTransaction.Complete();
        _removeTransaction = null;
      } );

      KingsDeclarationEffects.Message.RemoveEffect.Send( kingsDec, onRemoveComplete );

      if ( _effectUnequipMap.ContainsKey( kingsDec.Effect ) )
      {
        _effectUnequipMap[kingsDec.Effect]( kingsDec );
      }

      DeregisterMessages( kingsDec.Effect );

      // If no listener took the transaction, nothing else would complete it, so it is finished
      // here to release the caller.
      if ( !onRemoveComplete.Accepted )
      {
        onRemoveComplete.AcceptAndComplete();
      }
    }

    /// <summary>
    /// Removes the declaration equipped last, or completes the transaction at once if none has been
    /// equipped. _currentKingsDec is not cleared here, so a second call runs the same removal
    /// again.
    /// </summary>
    public void RemoveLastEffect( GameFlowTransaction removeCompleteTransaction )
    {
      if ( _currentKingsDec != null )
      {
        RemoveKingsDeclarationEffect( _currentKingsDec, removeCompleteTransaction );
      }
      else
      {
        removeCompleteTransaction.AcceptAndComplete();
      }
    }

    /// <summary>
    /// Makes an effect's random and planned choices before it is equipped. The result goes to
    /// EquipKingsDeclarationEffect, and the delegates read it back through
    /// _currentPrecalculatedResult. Effects not listed get an empty result.
    /// </summary>
    public PrecalculatedEffectResult PrecalculateKingsDecResult( KingsDeclarationInfo decInfo )
    {
      switch ( decInfo.Effect )
      {
        case Effect.Spawn4Banes:
          return new PrecalculatedEffectResult( GetPalaceBaneSpawnPositions() );
        case Effect.Lose1Follower:
          return new PrecalculatedEffectResult( GetRandomFollowerFromEachPlayer() );
        case Effect.Tax1Item:
          return new PrecalculatedEffectResult( GetRandomItemFromEachPlayer() );
        case Effect.RewardWeakest:
          return new PrecalculatedEffectResult( GetWeakestPlayer() );
        case Effect.FugitivesUnleashed:
          return new PrecalculatedEffectResult( PrecalculateFugitivesUnleashed() );
        case Effect.PerilsOnTileType:
          return new PrecalculatedEffectResult( PrecalculateTemporaryPerilsOnTileType( decInfo ) );
        case Effect.PlayCardToAllPerils:
          return new PrecalculatedEffectResult( PrecalculatePlayCardToAllPerils( decInfo ) );
        case Effect.PerilsAnywhere:
          return new PrecalculatedEffectResult( PrecalculateTemporaryKingPerilsAnywhere( decInfo ) );
        case Effect.TheTollBellsSing:
          return new PrecalculatedEffectResult( PrecalculatePlayCardToPalace( decInfo ) );
      }
      return new PrecalculatedEffectResult();
    }

    /// <summary>
    /// Collects every unoccupied palace tile, and Spawn4Banes spawns one Bane per position. With
    /// two free tiles it spawns two.
    /// </summary>
    List<Pos> GetPalaceBaneSpawnPositions()
    {
      List<Pos> result = new List<Pos>();
      foreach ( var palaceTile in Game.Instance.TileManager.GetPalaceTiles( false ) )
      {
        if ( !palaceTile.IsOccupied() )
        {
          result.Add( palaceTile.MapPos );
        }
      }
      return result;
    }

    /// <summary>
    /// Picks at most one id per player, using GameplayRandom. Players with no equipped followers
    /// add nothing, so an empty list means no player has a follower.
    /// </summary>
    List<InstanceId> GetRandomFollowerFromEachPlayer()
    {
      List<InstanceId> result = new List<InstanceId>();
      foreach ( var player in Game.Instance.Players )
      {
        List<Card> followers = player.Hero.EquippedFollowers;
        if ( followers.Count > 0 )
        {
          result.Add( followers.Random( Game.Instance.GameplayRandom ).InstanceId );
        }
      }
      return result;
    }

    /// <summary>
    /// Picks one id per player and prefers Item cards. A player with one Item and two Treasures
    /// always gives the Item; Treasures are used only when no Item is equipped. A player with
    /// neither adds nothing, and Tax1Item later turns that into a prestige loss.
    /// </summary>
    List<InstanceId> GetRandomItemFromEachPlayer()
    {
      List<InstanceId> result = new List<InstanceId>();
      foreach ( var player in Game.Instance.Players )
      {
        List<Card> equippedItems = player.Hero.EquippedItems;
        List<Card> items = new List<Card>();

        // See if we have actual Items
        foreach ( var card in equippedItems )
        {
          if ( card.Type == CardType.Item )
          {
            items.Add( card );
          }
        }

        // No items to return - aka minor items
        if ( items.Count == 0 )
        {
          foreach ( var card in equippedItems )
          {
            if ( card.Type == CardType.Treasure )
            {
              items.Add( card );
            }
          }
        }

        if ( items.Count > 0 )
        {
          result.Add( items.Random( Game.Instance.GameplayRandom ).InstanceId );
        }
      }
      return result;
    }

    /// <summary>
    /// Finds every player tied for the lowest prestige in one pass, then picks one of them at
    /// random. With prestige 3, 1, 1, 4: the list holds the first player at 3, is cleared for the
    /// second at 1, gains the third at 1 and skips the fourth. A random choice is then made between
    /// the two players at 1.
    /// </summary>
    List<PlayerId> GetWeakestPlayer()
    {
      List<Player> players = new List<Player>();
      int weakestPrestige = Int32.MaxValue;

      foreach ( var player in Game.Instance.Players )
      {
        int playerPrestige = player.Hero.CreatureStats.Prestige;
        if ( playerPrestige < weakestPrestige )
        {
          players.Clear();
          weakestPrestige = playerPrestige;
        }
        // Uses <= right after the reset so the player who just set the new minimum is added too.
        if ( playerPrestige <= weakestPrestige )
        {
          players.Add( player );
        }
      }

      Player weakest = players.Random( Game.Instance.GameplayRandom );

      return new List<PlayerId>() { weakest.Info.Id };
    }

    /// <summary>
    /// Runs for each settlement capture while the effect is active and gives 1 Magic to the new
    /// owner, but only when that owner is a Hero.
    /// </summary>
    void MagicOnSettlementCapture( Tile tile, SettlementStateData stateData,
      SettlementOwnerChangeSource source, SimpleTransaction onComplete )
    {
      Hero hero = stateData.Owner as Hero;
      if ( hero != null )
      {
        ChangeStatFromKingsDec( hero.CreatureStats, CreatureStatsType.Magic, 1 );
      }
    }

    /// <summary>
    /// Same as the Magic handler, but the Hero owner gains 1 Prestige.
    /// </summary>
    void PrestigeOnSettlementCapture( Tile tile, SettlementStateData stateData,
      SettlementOwnerChangeSource source, SimpleTransaction onComplete )
    {
      Hero hero = stateData.Owner as Hero;
      if ( hero != null )
      {
        ChangeStatFromKingsDec( hero.CreatureStats, CreatureStatsType.Prestige, 1 );
      }
    }

    /// <summary>
    /// Runs at each combat start while the effect is active. The attacker loses 3 Prestige, but
    /// only when both attacker and defender are Heroes.
    /// </summary>
    void NoBattle( CombatType combatType )
    {
      Hero traveler = Game.Instance.Combat.GetAttacker() as Hero;
      Hero defender = Game.Instance.Combat.GetDefender() as Hero;
      if ( traveler != null && defender != null )
      {
        ChangeStatFromKingsDec( traveler.CreatureStats, CreatureStatsType.Prestige, -3 );
      }
    }

    /// <summary>
    /// Queues one action per player in reverse prestige order. At apply time, a hero with at least
    /// 2 Gold pays 2; otherwise it loses 1 Prestige. A hero with 1 Gold keeps it and drops 1
    /// Prestige.
    /// </summary>
    void Tax2Gold( KingsDeclarationInfo kingsDec )
    {
      List<Player> tributeOrder = Game.Instance.PlayerManager.GetPlayersInReversePrestigeOrder();
      foreach ( var player in tributeOrder )
      {
        var tributeAction = new Action( () =>
        {
          if ( player.Hero.CreatureStats.Gold >= 2 )
          {
            ChangeStatFromKingsDec( player.Hero.CreatureStats, CreatureStatsType.Gold, -2 );
          }
          else
          {
            ChangeStatFromKingsDec( player.Hero.CreatureStats, CreatureStatsType.Prestige, -1 );
          }
        } );

        AddApplySequenceElement( tributeAction, player.Hero.MapPos );
      }
    }

    /// <summary>
    /// Works like Tax2Gold but is paid in Magic: 2 Magic if the hero has at least 2, otherwise 1
    /// Prestige.
    /// </summary>
    void TributeOfSpirit( KingsDeclarationInfo kingsDec )
    {
      List<Player> tributeOrder = Game.Instance.PlayerManager.GetPlayersInReversePrestigeOrder();
      foreach ( var player in tributeOrder )
      {
        var tributeAction = new Action( () =>
        {
          if ( player.Hero.CreatureStats.Magic >= 2 )
          {
            ChangeStatFromKingsDec( player.Hero.CreatureStats, CreatureStatsType.Magic, -2 );
          }
          else
          {
            ChangeStatFromKingsDec( player.Hero.CreatureStats, CreatureStatsType.Prestige, -1 );
          }
        } );

        AddApplySequenceElement( tributeAction, player.Hero.MapPos );
      }
    }

    /// <summary>
    /// Goes through Game.Instance.Players in stored order, not prestige order. A hero with at least
    /// 4 Gold pays 4; otherwise it receives the declaration's status effect.
    /// </summary>
    void Healthcare( KingsDeclarationInfo kingsDec )
    {
      List<Player> tributeOrder = Game.Instance.Players;
      foreach ( var player in tributeOrder )
      {
        var healthcareAction = new Action( () =>
        {
          if ( player.Hero.CreatureStats.Gold >= 4 )
          {
            ChangeStatFromKingsDec( player.Hero.CreatureStats, CreatureStatsType.Gold, -4 );
          }
          else
          {
            player.Hero.AddStatusEffect( kingsDec.StatusEffectConfig );
          }
        } );

        AddApplySequenceElement( healthcareAction, player.Hero.MapPos );
      }
    }

    /// <summary>
    /// Queues one action per hero, each gaining 1 Rot.
    /// </summary>
    void Gain1Rot( KingsDeclarationInfo kingsDec )
    {
      List<Player> tributeOrder = Game.Instance.Players;
      foreach ( var player in tributeOrder )
      {
        var rotAction = new Action( () =>
        {
          ChangeStatFromKingsDec( player.Hero.CreatureStats, CreatureStatsType.Rot, 1 );
        } );

        AddApplySequenceElement( rotAction, player.Hero.MapPos );
      }
    }

    /// <summary>
    /// Changes BanesPerNight at once, outside the sequence. EndNight3Banes takes the same 2 back,
    /// so the two amounts must be changed together.
    /// </summary>
    void Night3Banes( KingsDeclarationInfo kingsDec )
    {
      Game.Instance.NPCManager.BanesPerNight = Game.Instance.NPCManager.BanesPerNight + 2;
    }

    void EndNight3Banes( KingsDeclarationInfo kingsDec )
    {
      Game.Instance.NPCManager.BanesPerNight = Game.Instance.NPCManager.BanesPerNight - 2;
    }

    /// <summary>
    /// Each Bane in the list when the declaration is equipped gains 2 Fight and 2 Body; Banes
    /// spawned later get nothing.
    /// </summary>
    void SinisterRituals( KingsDeclarationInfo kingsDec )
    {
      List<Bane> banes = Game.Instance.Banes;
      foreach ( var bane in banes )
      {
        var sinisterRitualsAction = new Action( () =>
        {
          ChangeStatFromKingsDec( bane.CreatureStats, CreatureStatsType.Fight, 2 );
          ChangeStatFromKingsDec( bane.CreatureStats, CreatureStatsType.Body, 2 );
        } );

        AddApplySequenceElement( sinisterRitualsAction, bane.MapPos );
      }
    }

    /// <summary>
    /// Rewards the single player id chosen by GetWeakestPlayer; if that data is missing, nothing is
    /// queued.
    /// </summary>
    void RewardWeakest( KingsDeclarationInfo kingsDec )
    {
      var playerIds = _currentPrecalculatedResult.PlayerIds;

      if ( playerIds == null || playerIds.Count == 0 )
      {
        Log.Trace( LogTag.KingsDec, "Attempted to reward weakest player, but no data was provided by the Authority." );
        return;
      }

      Player weakest = Game.Instance.PlayerManager.GetPlayer( playerIds[0] );

      // Every instance queues and steps through this element, but only the authority draws the
      // Treasure card.
      var treasureAction = new Action( () =>
      {
        if ( Game.Instance.IsAuthority )
          weakest.DrawNextCardFromDeckAsAuthority( CardType.Treasure, CardSource.Draw,
                                                    CardDisplayState.CardDrawFocused );
      } );

      AddApplySequenceElement( treasureAction, weakest.Hero.MapPos );
    }

    /// <summary>
    /// Each player, in reverse prestige order, discards the precalculated item that belongs to
    /// them. A player loses 2 Prestige instead when no id matches one of their equipped items.
    /// </summary>
    void Tax1Item( KingsDeclarationInfo kingsDec )
    {
      List<Player> taxOrder = Game.Instance.PlayerManager.GetPlayersInReversePrestigeOrder();
      foreach ( var player in taxOrder )
      {
        var taxAction = new Action( () =>
        {
          // Do we have an item - unequip it
          Card item = null;

          // Checks all precalculated ids against this hero's equipped items and stops at the first
          // match; ids chosen for other players find nothing here. A card unequipped between
          // precalculation and apply also finds nothing, which leads to the prestige loss.
          if ( _currentPrecalculatedResult.CardInstanceIds != null )
          {
            foreach ( InstanceId instanceId in _currentPrecalculatedResult.CardInstanceIds )
            {
              foreach ( var card in player.Hero.EquippedItems )
              {
                if ( card.InstanceId == instanceId )
                {
                  item = card;
                  break;
                }
              }

              if ( item != null )
                break;
            }
          }

          if ( item != null )
          {
            player.Hero.UnequipCard( item, UnequippedCardDestination.Discarded );
          }
          else
          {
            ChangeStatFromKingsDec( player.Hero.CreatureStats, CreatureStatsType.Prestige, -2 );
          }
        } );

        AddApplySequenceElement( taxAction, player.Hero.MapPos );
      }
    }

    /// <summary>
    /// A player whose follower id is not found loses nothing, since there is no fallback penalty as
    /// in Tax1Item. An empty id list queues no actions at all.
    /// </summary>
    void Lose1Follower( KingsDeclarationInfo kingsDec )
    {
      if ( _currentPrecalculatedResult.CardInstanceIds == null || _currentPrecalculatedResult.CardInstanceIds.Count == 0 )
      {
        Log.Trace( LogTag.KingsDec, "Attempted to remove followers from all players, but no random data provided by the authority." );
        return;
      }

      List<Player> taxOrder = Game.Instance.PlayerManager.GetPlayersInReversePrestigeOrder();
      foreach ( var player in taxOrder )
      {
        var followerAction = new Action( () =>
        {
          // Do we have an follower - unequip it
          Card follower = null;

          if ( _currentPrecalculatedResult.CardInstanceIds != null )
          {
            foreach ( var instanceId in _currentPrecalculatedResult.CardInstanceIds )
            {
              foreach ( var card in player.Hero.EquippedFollowers )
              {
                if ( card.InstanceId == instanceId )
                {
                  follower = card;
                  break;
                }
              }

              if ( follower != null )
                break;
            }
          }

          if ( follower != null )
          {
            player.Hero.UnequipCard( follower, UnequippedCardDestination.Discarded );
          }
        } );

        AddApplySequenceElement( followerAction, player.Hero.MapPos );
      }
    }

    /// <summary>
    /// The leader fetched here only sets the focus position. The action reads PrestigeLeader again
    /// when it runs, so the 3 Prestige is taken from whoever leads at that moment.
    /// </summary>
    void DishonouredDefender( KingsDeclarationInfo kingsDec )
    {
      Player prestigeLeader = Game.Instance.PrestigeLeader;
      var prestigeAction = new Action( () =>
      {
        ChangeStatFromKingsDec( Game.Instance.PrestigeLeader.Hero.CreatureStats, CreatureStatsType.Prestige, -3 );
      } );
      AddApplySequenceElement( prestigeAction, prestigeLeader.Hero.MapPos );

      // After the leader, every King's Guard in the list gets an element gaining 2 Body and 2
      // Fight.
      List<KingsGuard> kingsGuards = Game.Instance.KingsGuards;
      foreach ( var kingsGuard in kingsGuards )
      {
        var strenghtAction = new Action( () =>
        {
          ChangeStatFromKingsDec( kingsGuard.CreatureStats, CreatureStatsType.Body, 2 );
          ChangeStatFromKingsDec( kingsGuard.CreatureStats, CreatureStatsType.Fight, 2 );
        } );
        AddApplySequenceElement( strenghtAction, kingsGuard.MapPos );
      }
    }

    /// <summary>
    /// A single action discards every player's cards, focused on the local player's hero. A warning
    /// is logged for any hand that is not empty afterwards.
    /// </summary>
    void LoseAllCards( KingsDeclarationInfo kingsDec )
    {
      var discardAction = new Action( () =>
      {
        foreach ( Player player in Game.Instance.Players )
        {
          player.DiscardAllCards();
          if ( player.Cards.Count != 0 )
          {
            Log.Warn( "Player {0} has {1} card left in hand after KingsDec",
                                  player.Info.Name, player.Cards.Count );
          }
        }

      } );
      AddApplySequenceElement( discardAction, Game.Instance.LocalPlayer.Hero.MapPos );
    }

    /// <summary>
    /// Queues one spawn per precalculated palace position. Only the authority sends the SpawnBane
    /// network event, with a newly generated instance id.
    /// </summary>
    void Spawn4Banes( KingsDeclarationInfo kingsDec )
    {
      foreach ( Pos pos in _currentPrecalculatedResult.MapPositions )
      {
        var spawnBaneAction = new Action( () =>
        {
          if ( Game.Instance.IsAuthority )
            NetworkGameEvent<NetworkGameEvents.SpawnBane, InstanceId, Pos, bool, InstanceId>.SendAsAuthority(
                Game.Instance.GenerateInstanceId(), pos, true,
                InstanceId.Invalid );
        } );

        AddApplySequenceElement( spawnBaneAction, pos );
      }
    }

    /// <summary>
    /// The Rot check is made now, while queuing. Only heroes with Rot above 0 at equip time get an
    /// element, and each loses 1 Prestige.
    /// </summary>
    void RotInspection( KingsDeclarationInfo kingsDec )
    {
      List<Player> taxOrder = Game.Instance.PlayerManager.GetPlayersInReversePrestigeOrder();
      foreach ( var player in taxOrder )
      {
        if ( player.Hero.CreatureStats.Rot > 0 )
        {
          var rotAction = new Action( () =>
          {
            ChangeStatFromKingsDec( player.Hero.CreatureStats, CreatureStatsType.Prestige, -1 );
          } );

          AddApplySequenceElement( rotAction, player.Hero.MapPos );
        }
      }
    }

    /// <summary>
    /// Plans four Trickery card plays from the King's decks onto any world tile.
    /// </summary>
    List<KingCardPlayInfo> PrecalculateFugitivesUnleashed()
    {
      var cardTypes = new List<CardType>() { CardType.Trickery };
      return Game.Instance.King.PlanCardPlayFromDecks( cardTypes, 4,
                                                        false, false, TileTypeFlags.AnyWorldTile );
    }

    /// <summary>
    /// Plans as many plays of the declaration's cards as there are tiles matching the target tile
    /// flags, and passes the same flags as the tile filter.
    /// </summary>
    List<KingCardPlayInfo> PrecalculateTemporaryPerilsOnTileType( KingsDeclarationInfo kingsDec )
    {
      TileTypeFlags targetTileType = kingsDec.TemporaryPerilTargetTileType;
      var cardIds = new List<GameDatabaseAssetId>( kingsDec.CardIds );
      return Game.Instance.King.PlanSpecificCardPlay( cardIds, TileManager.TileCountMatchingTileFlags( targetTileType ),
                                                       true, false, targetTileType );
    }

    /// <summary>
    /// Uses only the first card id and plans one copy for each peril tile outside the palace.
    /// cardIds and mapPositions are kept the same length and aligned by index. With five peril
    /// tiles, one of them in the palace, four plays are planned; an Invalid id gives an empty plan.
    /// </summary>
    List<KingCardPlayInfo> PrecalculatePlayCardToAllPerils( KingsDeclarationInfo kingsDec )
    {
      Log.Assert( kingsDec.CardIds.Length > 0 );
      // There should be just one card id
      GameDatabaseAssetId cardId = kingsDec.CardIds[0];
      if ( cardId != GameDatabaseAssetId.Invalid )
      {
        var cardIds = new List<GameDatabaseAssetId>();
        var mapPositions = new List<Pos>();
        foreach ( Tile tile in Game.Instance.TileManager.AllPerilTiles )
        {
          if ( tile.Category != TileCategory.Palace )
          {
            cardIds.Add( cardId );
            mapPositions.Add( tile.MapPos );
          }
        }
        return Game.Instance.King.PlanSpecificCardPlayToTiles( cardIds, mapPositions, true );
      }
      return new List<KingCardPlayInfo>();
    }

    /// <summary>
    /// Plans four plays drawn from the declaration's card ids onto any world tile.
    /// </summary>
    List<KingCardPlayInfo> PrecalculateTemporaryKingPerilsAnywhere( KingsDeclarationInfo kingsDec )
    {
      Log.Assert( kingsDec.CardIds.Length > 0 );
      var cardIds = new List<GameDatabaseAssetId>( kingsDec.CardIds );
      return Game.Instance.King.PlanSpecificCardPlay( cardIds, 4, false, false, TileTypeFlags.AnyWorldTile );
    }

    /// <summary>
    /// Plans the declaration's cards onto the palace; TheTollBellsSing plays the result through
    /// PlayPreplannedCards.
    /// </summary>
    List<KingCardPlayInfo> PrecalculatePlayCardToPalace(KingsDeclarationInfo decInfo)
    {
      var cardIds = new List<GameDatabaseAssetId>( decInfo.CardIds );
      return Game.Instance.King.PlanSpecificCardPlayToPalace( cardIds, true, true );
    }

    /// <summary>
    /// Queues one element per planned play, focused on its target position; only the authority
    /// actually plays the card.
    /// </summary>
    void PlayPreplannedCards( KingsDeclarationInfo kingsDec )
    {
      List<KingCardPlayInfo> cardsList = _currentPrecalculatedResult.KingCardPlayInfoList;
      foreach ( KingCardPlayInfo cardPlayInfo in cardsList )
      {
        var playAction = new Action( () =>
        {
          if ( Game.Instance.IsAuthority )
            Game.Instance.King.PlayCard( cardPlayInfo );
        } );

        AddApplySequenceElement( playAction, cardPlayInfo.TargetPos );
      }
    }


    /// <summary>
    /// Only King's Guards on world patrol begin martial law; palace-patrol guards are skipped.
    /// </summary>
    void MartialLaw( KingsDeclarationInfo kingsDec )
    {
      foreach ( KingsGuard guard in Game.Instance.KingsGuards )
      {
        if ( guard.PatrolType == PatrolType.World )
        {
          var martialLawAction = new Action( () =>
          {
            guard.BeginMartialLaw();
          } );
          AddApplySequenceElement( martialLawAction, guard.MapPos );
        }
      }
    }

    /// <summary>
    /// The leader's 3 Prestige loss is queued first, and every other player then gains 1 in
    /// prestige order. With four players this queues four elements, the leader's first.
    /// </summary>
    void KingsMercy( KingsDeclarationInfo kingsDec )
    {
      Player prestigeLeader = Game.Instance.PrestigeLeader;
      var prestigeLeaderAction = new Action( () =>
      {
        ChangeStatFromKingsDec( prestigeLeader.Hero.CreatureStats, CreatureStatsType.Prestige, -3 );
      } );
      AddApplySequenceElement( prestigeLeaderAction, prestigeLeader.Hero.MapPos );

      // Give everyone else prestige
      List<Player> orderedPlayers = Game.Instance.PlayerManager.GetPlayersInPrestigeOrder();
      foreach ( Player player in orderedPlayers )
      {
        // Ignore guy with the most prestige
        if ( player == prestigeLeader )
          continue;

        var prestigeAction = new Action( () =>
        {
          ChangeStatFromKingsDec( player.Hero.CreatureStats, CreatureStatsType.Prestige, 1 );
        } );
        AddApplySequenceElement( prestigeAction, player.Hero.MapPos );
      }
    }

    /// <summary>
    /// Settlements already terrorised when the declaration is equipped are skipped. The rest are
    /// terrorised for the King, each with a transaction that has no completion action, so the
    /// sequence does not wait on it.
    /// </summary>
    void CivilUnrest( KingsDeclarationInfo kingsDec )
    {
      List<Tile> settlements = Game.Instance.TileManager.TilesByType[TileType.Settlement];
      foreach ( Tile settlementTile in settlements )
      {
        if ( !settlementTile.IsSettlementTerrorised() )
        {
          var terroriseSettlementAction = new Action( () =>
          {
            settlementTile.TerroriseSettlement( Game.Instance.King, SettlementOwnerChangeSource.KingsDec,
                                                SimpleTransaction.Create( null ) );
          } );

          AddApplySequenceElement( terroriseSettlementAction, settlementTile.MapPos );
        }
      }
    }

    /// <summary>
    /// The prestige leader gets a bounty first, then every King's Guard not on palace patrol is
    /// recalled to the palace.
    /// </summary>
    void PalaceLockdown( KingsDeclarationInfo kingsDec )
    {
      Player prestigeLeader = Game.Instance.PrestigeLeader;
      var prestigeLeaderAction = new Action( () =>
      {
        Game.Instance.King.RequestApplyBounty( prestigeLeader.Hero, false );
      } );
      AddApplySequenceElement( prestigeLeaderAction, prestigeLeader.Hero.MapPos );

      foreach ( KingsGuard kingsGuard in Game.Instance.KingsGuards )
      {
        if ( kingsGuard.PatrolType != PatrolType.Palace )
        {
          var recallToPalaceAction = new Action( () =>
          {
            kingsGuard.RecallToPalace();
          } );
          AddApplySequenceElement( recallToPalaceAction, kingsGuard.MapPos );
        }
      }
    }

    /// <summary>
    /// Every hero without an active bounty at queue time gets one; heroes that already have a
    /// bounty are left out.
    /// </summary>
    void WarMarch( KingsDeclarationInfo kingsDec )
    {
      foreach ( Player player in Game.Instance.Players )
      {
        if ( !player.Hero.Bounty.IsActive )
        {
          var applyBountyAction = new Action( () =>
          {
            Game.Instance.King.RequestApplyBounty( player.Hero, false );
          } );
          AddApplySequenceElement( applyBountyAction, player.Hero.MapPos );
        }
      }
    }

    /// <summary>
    /// Queues one element per hero, each receiving the declaration's status effect.
    /// </summary>
    void FogOfWar( KingsDeclarationInfo kingsDec )
    {
      foreach ( Player player in Game.Instance.Players )
      {
        var fogOfWarAction = new Action( () =>
        {
          player.Hero.AddStatusEffect( kingsDec.StatusEffectConfig );
        } );
        AddApplySequenceElement( fogOfWarAction, player.Hero.MapPos );
      }
    }

    /// <summary>
    /// Only heroes Infected at queue time get an element. When it runs, a Corrupted hero loses 3
    /// Health, a hero that is only Infected loses 1, and one cured in between loses nothing.
    /// </summary>
    void RoyalInquisition( KingsDeclarationInfo kingsDec )
    {
      foreach ( Player player in Game.Instance.Players )
      {
        if ( player.Hero.Infected.IsActive )
        {
          var inquisitionAction = new Action( () =>
          {
            if ( player.Hero.Corrupted.IsActive )
            {
              RemoveBody( player.Hero.CreatureStats, 3 );
            }
            else if ( player.Hero.Infected.IsActive )
            {
              RemoveBody( player.Hero.CreatureStats, 1 );
            }
          } );

          AddApplySequenceElement( inquisitionAction, player.Hero.MapPos );
        }
      }
    }

    /// <summary>
    /// Every player loses 3 Prestige, in reverse prestige order.
    /// </summary>
    void SupremeCourt( KingsDeclarationInfo kingsDec )
    {
      List<Player> prestigeOrder = Game.Instance.PlayerManager.GetPlayersInReversePrestigeOrder();
      foreach ( var player in prestigeOrder )
      {
        var prestigeAction = new Action( () =>
        {
          ChangeStatFromKingsDec( player.Hero.CreatureStats, CreatureStatsType.Prestige, -3 );
        } );

        AddApplySequenceElement( prestigeAction, player.Hero.MapPos );
      }
    }

    /// <summary>
    /// The leader gains 1 Prestige with at least 5 Gold, otherwise loses 1, and then loses all its
    /// Gold. With 7 Gold: +1 Prestige and a change of -7 Gold, leaving 0.
    /// </summary>
    void TreasuryVisit( KingsDeclarationInfo kingsDec )
    {
      Player prestigeLeader = Game.Instance.PrestigeLeader;
      var prestigeAction = new Action( () =>
      {
        CreatureStats stats = prestigeLeader.Hero.CreatureStats;
        if ( stats.Gold >= 5 )
        {
          ChangeStatFromKingsDec( stats, CreatureStatsType.Prestige, 1 );
        }
        else
        {
          ChangeStatFromKingsDec( stats, CreatureStatsType.Prestige, -1 );
        }
        // Gold is read again after the prestige change, which does not touch it, so this relative
        // change equals the whole balance.
        ChangeStatFromKingsDec( stats, CreatureStatsType.Gold, -stats.Gold );
      } );

      AddApplySequenceElement( prestigeAction, prestigeLeader.Hero.MapPos );
    }

    /// <summary>
    /// Each palace tile holding a PalacePeril loses that peril; on the authority, a palace King's
    /// Guard is then spawned there if the tile is empty.
    /// </summary>
    void DesperateDefence( KingsDeclarationInfo kingsDec )
    {
      // A copied list, so that IndexOf inside the actions sees the same order used when queuing.
      List<Tile> palaceTiles = new List<Tile>( Game.Instance.TileManager.GetPalaceTiles( false ) );
      foreach ( Tile tile in palaceTiles )
      {
        var peril = tile.Peril;
        if ( peril != null && peril.Card.Type == CardType.PalacePeril )
        {
          var desperateDefenceAction = new Action( () =>
          {
            tile.RemovePeril();
            if ( Game.Instance.IsAuthority && !tile.IsOccupied() )
            {
              // Find the index of the palace
              // The list of things to spawn "Next" the Kings Guard
              int index = (palaceTiles.IndexOf( tile ) + 1) % palaceTiles.Count;
              // The patrol index points at the next palace tile and wraps around: with four palace
              // tiles, the tile at index 3 passes 0.
              NetworkGameEvent<NetworkGameEvents.SpawnKingsGuard,
                  InstanceId, Pos, PatrolType, int, bool>.SendAsAuthority( Game.Instance.GenerateInstanceId(),
                                                                            tile.MapPos,
                                                                            PatrolType.Palace, index, true );
            }
          } );

          AddApplySequenceElement( desperateDefenceAction, tile.MapPos );
        }
      }
    }

    /// <summary>
    /// Sets PalaceKingsGuardCount to 0 at once, then queues the removal of each King's Guard
    /// standing on a palace tile at queue time. The loop walks a copy of the guard list.
    /// </summary>
    void Desertion( KingsDeclarationInfo kingsDec )
    {
      Game.Instance.NPCManager.PalaceKingsGuardCount = 0;
      List<KingsGuard> kingsGuards = new List<KingsGuard>( Game.Instance.KingsGuards );
      foreach ( KingsGuard kingsGuard in kingsGuards )
      {
        if ( kingsGuard.GetTile().Category == TileCategory.Palace )
        {
          var desertionAction = new Action( () =>
          {
            Game.Instance.CreatureManager.ResetAndRemoveNPC( kingsGuard );
          } );

          AddApplySequenceElement( desertionAction, kingsGuard.MapPos );
        }
      }
    }

    /// <summary>
    /// One action gives the prestige leader's hero and the King 1 Health each.
    /// </summary>
    void LifeSupport( KingsDeclarationInfo kingsDec )
    {
      Player prestigeLeader = Game.Instance.PrestigeLeader;

      var prestigeLeaderAction = new Action( () =>
      {
        // Increases Hero and King's Health by 1 (this might put over the max - and we don't care)
        ChangeStatFromKingsDec( prestigeLeader.Hero.CreatureStats, CreatureStatsType.Health, 1 );
        ChangeStatFromKingsDec( Game.Instance.King.CreatureStats, CreatureStatsType.Health, 1 );
      } );

      AddApplySequenceElement( prestigeLeaderAction, prestigeLeader.Hero.MapPos );
    }

    /// <summary>
    /// Both guard counts are zeroed at once. Each guard on a palace tile is later removed and, on
    /// the authority, replaced by a Bane.
    /// </summary>
    void DarkArmy( KingsDeclarationInfo kingsDec )
    {
      NPCManager npcManager = Game.Instance.NPCManager;

      npcManager.WorldKingsGuardCount = 0;
      npcManager.PalaceKingsGuardCount = 0;

      List<KingsGuard> kingsGuards = new List<KingsGuard>( Game.Instance.KingsGuards );
      foreach ( KingsGuard kingsGuard in kingsGuards )
      {
        if ( kingsGuard.GetTile().Category == TileCategory.Palace )
        {
          var spawnBaneAction = new Action( () =>
          {
            // The position is read before removal so the Bane spawns where the guard stood.
            Pos guardPos = kingsGuard.MapPos;

            Game.Instance.CreatureManager.ResetAndRemoveNPC( kingsGuard );
            if ( Game.Instance.IsAuthority )
              NetworkGameEvent<NetworkGameEvents.SpawnBane, InstanceId, Pos, bool, InstanceId>.SendAsAuthority( Game.Instance.GenerateInstanceId(),
                                                                                                      guardPos, true, InstanceId.Invalid );
          } );

          AddApplySequenceElement( spawnBaneAction, kingsGuard.MapPos );
        }
      }
    }

    /// <summary>
    /// Every hero pays 2 Gold if it has at least 2, otherwise loses 2 Health through RemoveBody.
    /// </summary>
    void TotalFamine( KingsDeclarationInfo kingsDec )
    {
      List<Player> orderedPlayers = Game.Instance.Players;
      foreach ( Player player in orderedPlayers )
      {
        var famineAction = new Action( () =>
        {
          CreatureStats stats = player.Hero.CreatureStats;
          if ( stats.Gold >= 2 )
          {
            ChangeStatFromKingsDec( stats, CreatureStatsType.Gold, -2 );
          }
          else
          {
            RemoveBody( stats, 2 );
          }

        } );
        AddApplySequenceElement( famineAction, player.Hero.MapPos );
      }
    }

    /// <summary>
    /// The prestige leader gets a bounty with true as the second argument, where PalaceLockdown and
    /// WarMarch pass false.
    /// </summary>
    void RoyalChallengeBegin( KingsDeclarationInfo kingsDec )
    {
      Player prestigeLeader = Game.Instance.PrestigeLeader;
      var applyBountyAction = new Action( () =>
      {
        Game.Instance.King.RequestApplyBounty( prestigeLeader.Hero, true );
      } );

      AddApplySequenceElement( applyBountyAction, prestigeLeader.Hero.MapPos );
    }

    /// <summary>
    /// On removal, every hero still holding an active challenge bounty has it claimed, with the
    /// hero passed as both arguments.
    /// </summary>
    void RoyalChallengeEnd( KingsDeclarationInfo kingsDec )
    {
      foreach ( Player player in Game.Instance.Players )
      {
        if ( player.Hero.Bounty.IsActive && player.Hero.Bounty.IsChallengeBounty )
        {
          Game.Instance.King.RequestClaimBounty( player.Hero, player.Hero );
        }
      }
    }

    /// <summary>
    /// Only the authority broadcasts the start event; no sequence element is queued.
    /// </summary>
    void NightManeuversBeginAsAuthority( KingsDeclarationInfo kingsDec )
    {
      if ( Game.Instance.IsAuthority )
        NetworkGameEvent<NetworkGameEvents.BeginNightManeuvers>.SendAsAuthority();
    }

    /// <summary>
    /// The matching end broadcast, run through _effectUnequipMap on removal.
    /// </summary>
    void NightManeuversEndAsAuthority( KingsDeclarationInfo kingsDec )
    {
      if ( Game.Instance.IsAuthority )
        NetworkGameEvent<NetworkGameEvents.EndNightManeuvers>.SendAsAuthority();
    }

    /// <summary>
    /// The King's Fight drops by 2 first, because that element is queued before the preplanned
    /// palace cards.
    /// </summary>
    void TheTollBellsSing( KingsDeclarationInfo kingsDec )
    {
      King king = Game.Instance.King;
      var applyKingDamageAction = new Action( () =>
      {
        ChangeStatFromKingsDec( king.CreatureStats, CreatureStatsType.Fight, -2 );
      } );

      AddApplySequenceElement( applyKingDamageAction, king.MapPos );

      // Try to play everything in the PlanSpecificCardPlayToPalace
      PlayPreplannedCards( kingsDec );
    }

    /// <summary>
    /// Takes effect at once, with no sequence element; ForRoyalEyesOnlyEnd removes the same two
    /// tile types.
    /// </summary>
    void ForRoyalEyesOnlyBegin( KingsDeclarationInfo kingsDec )
    {
      // Do not eat intrigue cards on To The Stone Circles or To The Dungeon
      Game.Instance.King.AddForbiddenTileTypes( new List<TileType>() { TileType.StoneCircle, TileType.Dungeon } );
    }

    void ForRoyalEyesOnlyEnd( KingsDeclarationInfo kingsDec )
    {
      // Allow  eat intrigue cards on To The Stone Circles or To The Dungeon
      Game.Instance.King.RemoveForbiddenTileTypes( new List<TileType>() { TileType.StoneCircle, TileType.Dungeon } );
    }

    /// <summary>
    /// One action shuffles all player hands, focused on the local player's hero.
    /// </summary>
    void PawsOfFate( KingsDeclarationInfo kingsDec )
    {
      var shuffleHands = new Action( () =>
      {
        Game.Instance.King.ShufflePlayerHands();
      } );

      AddApplySequenceElement( shuffleHands, Game.Instance.LocalPlayer.Hero.MapPos );
    }

    /// <summary>
    /// Raises both bounty values at once, with no sequence element and no remove delegate.
    /// </summary>
    void KingsBounties( KingsDeclarationInfo kingsDec )
    {
      // Increase bounties on peril and palace perils
      Game.Instance.King.ChangeBountyValue( 1, 1 );
    }

    /// <summary>
    /// The config change is made at once, while queuing. Banes already in the list get +1 Fight and
    /// +1 refill action points through queued actions.
    /// </summary>
    void TerrorAwakened( KingsDeclarationInfo kingsDec )
    {
      // Increase all future Banes fight by 1 and Refill by 1
      Game.Instance.NPCManager.BaneStatsConfig.Fight = Game.Instance.NPCManager.BaneStatsConfig.Fight + 1;
      Game.Instance.NPCManager.BaneStatsConfig.RefillActionPoints += 1;

      List<Bane> banes = Game.Instance.Banes;
      foreach ( var bane in banes )
      {
        var terrorUnleashedAction = new Action( () =>
        {
          ChangeStatFromKingsDec( bane.CreatureStats, CreatureStatsType.Fight, 1 );
          ChangeStatFromKingsDec( bane.CreatureStats, CreatureStatsType.RefillActionPoints, 1 );
        } );

        AddApplySequenceElement( terrorUnleashedAction, bane.MapPos );
      }
    }

    /// <summary>
    /// Lowers Body in both configs at once. Then each hero loses 1 Body, and a final element,
    /// focused on the King, lowers Body by 1 for every King's Guard and Bane present when it runs.
    /// </summary>
    void RottenChoir( KingsDeclarationInfo kingsDec )
    {
      // Decrease all future Banes and Kings Guards body by 1
      Game.Instance.NPCManager.BaneStatsConfig.Body--;
      Game.Instance.NPCManager.KingsGuardStatsConfig.Body--;

      List<Player> players = Game.Instance.Players;
      foreach ( var player in players )
      {
        var applyBodyAction = new Action( () =>
        {
          ChangeStatFromKingsDec( player.Hero.CreatureStats, CreatureStatsType.Body, -1 );
        } );

        AddApplySequenceElement( applyBodyAction, player.Hero.MapPos );
      }

      var applyBaneStatsAction = new Action( () =>
      {
        foreach ( NPC npc in Game.Instance.NPCs )
        {
          if ( ( npc is KingsGuard || npc is Bane ) )
          {
            ChangeStatFromKingsDec( npc.CreatureStats, CreatureStatsType.Body, -1 );
          }
        }
      } );
      AddApplySequenceElement( applyBaneStatsAction, Game.Instance.King.MapPos );
    }

    /// <summary>
    /// Night-start handler that gives every King's Guard, Bane and Hero the chosen declaration's
    /// status effect.
    /// </summary>
    void DarkestNightStealthExistingCreatures()
    {
      foreach ( Creature creature in Game.Instance.Creatures )
      {
        if ( creature is KingsGuard || creature is Bane || creature is Hero )
        {
          // Reads the config from KingsDecManager.ChosenDeclaration rather than from
          // _currentKingsDec.
          creature.AddStatusEffect( Game.Instance.KingsDecManager.ChosenDeclaration.StatusEffectConfig );
        }
      }
    }

    /// <summary>
    /// Covers Banes added during the night, after the night-start handler has already run; NPCs
    /// added in other phases are left alone.
    /// </summary>
    void DarkestNightStealthNewBane( NPC npc )
    {
      if ( npc is Bane && Game.Instance.TurnManager.CurrentPhase == PhaseType.Night )
      {
        npc.AddStatusEffect( Game.Instance.KingsDecManager.ChosenDeclaration.StatusEffectConfig );
      }
    }


    /// <summary>
    /// Lowers Health by amount, not the Body stat.
    /// </summary>
    void RemoveBody( CreatureStats stats, int amount )
    {
      ChangeStatFromKingsDec( stats, CreatureStatsType.Health, -amount );
    }

    /// <summary>
    /// Every ChangeStatRelative call in this class goes through here, so each change is tagged with
    /// the KingsDec health and resource sources.
    /// </summary>
    void ChangeStatFromKingsDec( CreatureStats stats, CreatureStatsType statType, int amount )
    {
      stats.ChangeStatRelative( statType, amount, CreatureHealthChangeSource.KingsDec,
                                CreatureResourceChangeSource.KingsDec, null, null, true );
    }

    /// <summary>
    /// Called by SaveGameSerializer when save game is starting to save.
    /// </summary>
    public void OnSaveGamePreSerialize()
    {
      // Only the declaration's asset id is saved; Invalid marks that none is equipped.
      _serializedCurrentKingsDecAssetId = _currentKingsDec != null ? _currentKingsDec.AssetId : GameDatabaseAssetId.Invalid;
    }

    /// <summary>
    /// Called by SaveGameDeserializer when save game is finished loading.
    /// </summary>
    public void OnSaveGameDeserialized()
    {
      // Looks the declaration up again by asset id and re-hooks its lasting handlers, since the
      // message register itself is not part of the saved data.
      _currentKingsDec = Game.Instance.KingsDecManager.GetKingsDeclarationInfoByAssetId( _serializedCurrentKingsDecAssetId );
      if ( _currentKingsDec != null )
      {
        RegisterMessages( _currentKingsDec.Effect );
      }
    }

    #endregion

    #region Apply

    /// <summary>
    /// One queued step of the apply sequence: a focus position for listeners and the action to run
    /// there.
    /// </summary>
    public class ApplyEffectSequenceElement
    {
      public Pos FocusPos;
      public Action ApplyAction;

      /// <summary>
      /// Accepts the caller's transaction and asks listeners to prepare at FocusPos. Only once they
      /// complete the prepare transaction does it move on to CompleteApply.
      /// </summary>
      public void Apply( SimpleTransaction applyTransaction )
      {
        applyTransaction.Accept();

        var onPrepareApply = SimpleTransaction.Create( () =>
        {
          CompleteApply( applyTransaction.Complete );
        } );

        Message.PrepareToApplyEffectInSequence.Send( FocusPos, onPrepareApply, LogTag.KingsDec );
      }

      /// <summary>
      /// Sends ApplyEffectInSequence before running the action. onComplete, which continues the
      /// sequence, runs when that message's transaction completes.
      /// </summary>
      public void CompleteApply( Action onComplete )
      {
        SimpleTransaction applyComplete = SimpleTransaction.Create( onComplete );
        Message.ApplyEffectInSequence.Send( applyComplete, LogTag.KingsDec );
        ApplyAction();
      }
    }

    /// <summary>
    /// The signature shared by every apply delegate; they receive the declaration, but most read
    /// their targets from Game.Instance or _currentPrecalculatedResult.
    /// </summary>
    delegate void ApplyEffectDelegate( KingsDeclarationInfo kingsDec );
    delegate void RemoveEffectDelegate( KingsDeclarationInfo kingsDec );
    #endregion

    #region Private data

    /// <summary>
    /// Holds the handlers added by RegisterMessages, so they can be removed per effect or all at
    /// once by Reset.
    /// </summary>
    MessageRegister _messageRegister = new MessageRegister();

    Dictionary<Effect, ApplyEffectDelegate> _effectMap;
    Dictionary<Effect, RemoveEffectDelegate> _effectUnequipMap;

    /// <summary>
    /// Set by EquipKingsDeclarationEffect or by loading a save; RemoveLastEffect removes whatever
    /// it holds.
    /// </summary>
    KingsDeclarationInfo _currentKingsDec;
    PrecalculatedEffectResult _currentPrecalculatedResult;

    // Msgs in progress
    SimpleTransaction _equipTransaction;
    /// <summary>
    /// Completed after _equipTransaction in OnEquipComplete, if set.
    /// </summary>
    SimpleTransaction _equipFinishedTransaction;
    /// <summary>
    /// Open from RemoveKingsDeclarationEffect until its onRemoveComplete action runs.
    /// </summary>
    SimpleTransaction _removeTransaction;
    /// <summary>
    /// Open while the apply sequence plays; cleared when ApplyNextEffect finds the list empty.
    /// </summary>
    SimpleTransaction _applyEffectTransaction;

    /// <summary>
    /// Replaced on each equip whose effect has a delegate; ApplyNextEffect empties it from the
    /// front.
    /// </summary>
    List<ApplyEffectSequenceElement> _applyEffectSequenceList;

    /// <summary>
    /// The only serialized member; written by OnSaveGamePreSerialize and read by
    /// OnSaveGameDeserialized.
    /// </summary>
    [JsonProperty]
    GameDatabaseAssetId _serializedCurrentKingsDecAssetId = GameDatabaseAssetId.Invalid;
    #endregion
  }
}
