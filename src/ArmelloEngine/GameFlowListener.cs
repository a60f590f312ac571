using RaldeRa.Common;

namespace RaldeRa.ArmelloEngine
{
	/// <summary>
	/// Takes the game-flow messages whose transaction a listener must accept (the board's views, which
	/// would finish them once shown) and finishes them at once, doing the work they hand over: the game
	/// runs on without views.
	/// </summary>
	public static class GameFlowListener
	{
		private static SimpleTransaction _kingsDecApplyEffect;
		private static SimpleTransaction _kingsDecStep;

		public static void Register(MessageRegister register)
		{
			TurnManager.Message.PrepareToChangePhase.Register(register, (phase, transaction) => transaction.AcceptAndComplete());
			TurnManager.Message.ActivateNewTurnTaker.Register(register, (turnTaker, transaction) => transaction.AcceptAndComplete());
			Game.Message.SpawnNightSpiritStone.Register(register, (stoneCircle, transaction) => stoneCircle.SpawnSpiritStone(null, transaction));
			Game.Message.NetworkLaunchDice.Register(register, OnNetworkLaunchDice);
			Creature.Message.MoveStart.Register(register, (creature, moveType, transaction) => transaction.AcceptAndComplete());
			Creature.Message.SnapPosition.Register(register, (creature, transaction) => transaction.AcceptAndComplete());
			Creature.Message.DeathBegin.Register(register, (creature, transaction) => transaction.AcceptAndComplete());
			Creature.Message.BowStrike.Register(register, (creature, target, animationTransaction, strikeTransaction) => animationTransaction.AcceptAndComplete());
			Creature.Message.NinjaStealth.Register(register, (creature, animationTransaction) => animationTransaction.AcceptAndComplete());
			// A declaration's equip finishes once its steps have played. Each step is played whole: its
			// focus is done, it applies, and only then is it complete and the next one starts.
			KingsDeclarationEffects.Message.ApplyEffect.Register(register, (kingsDec, transaction) => { transaction.Accept(); _kingsDecApplyEffect = transaction; });
			KingsDeclarationEffects.Message.ApplySequenceComplete.Register(register, () => _kingsDecApplyEffect.Complete());
			KingsDeclarationEffects.Message.ApplyEffectInSequence.Register(register, transaction => { transaction.Accept(); _kingsDecStep = transaction; });
			KingsDeclarationEffects.Message.PrepareToApplyEffectInSequence.Register(register, (focusPos, transaction) =>
			{
				transaction.AcceptAndComplete();
				_kingsDecStep.Complete();
			});
		}

		/// <summary>The launched dice land on the symbols they were launched with; the authority resolves each.</summary>
		private static void OnNetworkLaunchDice(NetworkGameEvent networkGameEvent, SimpleTransaction transaction, InstanceId creatureInstanceId, Side side, NetworkDiceLaunchInfo[] launchInfos)
		{
			if (Game.Instance.IsAuthority)
			{
				foreach (NetworkDiceLaunchInfo launchInfo in launchInfos)
				{
					NetworkGameEvent<NetworkGameEvents.ResolveDie, InstanceId, InstanceId, bool, DiceSymbol>.SendAsAuthority(creatureInstanceId, launchInfo.DieInstanceId, true, launchInfo.Symbol);
				}
			}
			transaction.AcceptAndComplete();
		}
	}
}
