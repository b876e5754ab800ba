/*
 * Exercises the battle flow through EngineEvent, Engine and GameInfoInterface: setting up a
 * battle, ticking frames, time-up and give-up endings, pausing, the camera, shared memory and
 * debug options. Most tests start with Stub.Battle, which leaves an engine with two fighters whose
 * values the asserts read back. Stub.LastEvent returns the bytes, type and pointer of the most
 * recent event, so tests can check exactly what EngineEvent sent.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace ZalviDor.BattleCore.Tests
{
	public class BattleTests
	{
		/// <summary>
		/// Advances n frames of 1/60 s each and ignores whether Tick reports the round as still
		/// running.
		/// </summary>
		static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Tick(1f / 60, false); }

		[Fact]
		public void SetUpABattle()
		{
			// The argument sets the round clock, here 90 seconds.
			Stub.Battle(90);
			EngineEvent.SetStage(3, 7);
			var p1 = new BattleCorePlayerInterface(1);
			Assert.Equal(90, GameInfoInterface.GetBattleTime());
			Assert.Equal("Bob", p1.getPlayerName());
			Assert.Equal(800, p1.getLife());
			Assert.Equal(2, p1.getWinRoundCountMax());
			Assert.Equal(150, p1.getSpecialAttackPointMax());
			Assert.Equal(5.5f, p1.getWallLimitSize());
			Assert.Equal(8, p1.getPlayerDistanceLimit());
			Assert.Equal(7, (int)p1.getBuffInfo(1).type);
			// Motion names are null until StartLoadMothead has run.
			Assert.Null(p1.getMotheadNameList());
			EngineEvent.StartLoadMothead();
			Assert.Equal(new[] { "punch", "kick", "throw" }, p1.getMotheadNameList());

			EngineEvent.PlayMothead(1, "appear");
			Frames(60);
			EngineEvent.GoNextRound();
			// ResetAll after GoNextRound puts the round number back to 1, restores the 90 seconds,
			// refills life from 800 to 1000 and clears the key dump.
			EngineEvent.ResetAll();
			Assert.Equal(1, GameInfoInterface.GetRoundNo());
			Assert.Equal(90, GameInfoInterface.GetBattleTime());
			Assert.Equal(1000, p1.getLife());
			Assert.Equal("", p1.getKeyDumpData());
		}

		[Fact]
		public void RunTheBattleFrameByFrame()
		{
			Stub.Battle(2);
			// At speed 2 each tick takes twice its delta off the clock: ticking 0.25 s leaves 2 -
			// 0.5 = 1.5 s.
			GameInfoInterface.SetGameSpeed(2);
			Assert.Equal(2, GameInfoInterface.GetGameSpeed());
			Assert.True(Engine.Tick(0.25f, false));
			Assert.Equal(0.25f, Engine.GetTickTime());
			Assert.Equal(1.5f, GameInfoInterface.GetBattleTime(), 3);
			Assert.Equal(1, GameInfoInterface.CanGamePause());
			Assert.False(Engine.IsSequenceEnd());
			// -1 means there is no winner yet.
			Assert.Equal(-1, GameInfoInterface.GetWinnerPlayerNo());

			int ticks = 0;
			while (Engine.Tick(0.125f, false)) ticks++;
			// At 0.125 s × 2 = 0.25 game seconds per tick, the remaining 1.5 s yields six ticks
			// that return true before Tick returns false.
			Assert.Equal(6, ticks);
			Assert.True(Engine.IsSequenceEnd());
			Assert.Equal(0, GameInfoInterface.GetBattleTime());
			Assert.Equal(0, GameInfoInterface.GetWinnerPlayerNo());
			GamePlayLog log;
			GameInfoInterface.GetGamePlayLog(out log);
			Assert.Equal(1, log.round_num);
			Assert.Equal(0, log.winner_player_no);
			// play_second sums the unscaled deltas: 0.25 + 6 × 0.125 = 1.
			Assert.Equal(1f, log.play_second, 3);

			// 次のラウンドは幕間が終わるまでポーズできない
			EngineEvent.GoNextRound();
			// GoNextRound starts round 2 with the full 2 s clock and an unfinished sequence.
			Assert.Equal(2, GameInfoInterface.GetRoundNo());
			Assert.Equal(2, GameInfoInterface.GetBattleTime());
			Assert.False(Engine.IsSequenceEnd());
			Assert.Equal(0, GameInfoInterface.CanGamePause());
			EngineEvent.FinishMakuai();
			Assert.Equal(1, GameInfoInterface.CanGamePause());

			// Giving up ends the round at once and awards it to player 1, so each player has one
			// round won.
			EngineEvent.RequestGiveUp();
			Assert.True(Engine.IsSequenceEnd());
			Assert.Equal(1, GameInfoInterface.GetWinnerPlayerNo());
			Assert.Equal(1, new BattleCorePlayerInterface(1).getWinRoundCount());
			Assert.Equal(1, new BattleCorePlayerInterface(0).getWinRoundCount());
		}

		[Fact]
		public void TimeUpPicksTheFighterWithMoreLife()
		{
			Stub.Battle(1);
			Stub.Fighter(1, "Bob", 1000);
			// Player 1 kicks and so has more life when the 1-second clock runs out after 61
			// frames, making player 1 the winner.
			EngineEvent.PlayWaza(1, "kick");
			Frames(61);
			Assert.Equal(1, GameInfoInterface.GetWinnerPlayerNo());
			// 同じライフなら勝者なし
			EngineEvent.GoNextRound();
			// In the next round neither fighter is hit, so time-up with equal life gives no winner
			// and player 1's win count stays at 1.
			Frames(61);
			Assert.True(Engine.IsSequenceEnd());
			Assert.Equal(-1, GameInfoInterface.GetWinnerPlayerNo());
			Assert.Equal(1, new BattleCorePlayerInterface(1).getWinRoundCount());
		}

		[Fact]
		public void PauseStopsTheClock()
		{
			Stub.Battle(10);
			// Either kind of pause blocks Tick: it returns false and the clock stays at 10.
			EngineEvent.SetPause(true);
			Assert.Equal(1, GameInfoInterface.IsGamePaused());
			Assert.False(Engine.Tick(1, false));
			Assert.Equal(10, GameInfoInterface.GetBattleTime());
			EngineEvent.SetPause(false);
			Assert.Equal(0, GameInfoInterface.IsGamePaused());
			EngineEvent.SetDebugPause(true);
			Assert.False(Engine.Tick(1, false));
			EngineEvent.SetDebugPause(false);
			// Once both pauses are cleared, one 1-second tick takes the clock to 9.
			Assert.True(Engine.Tick(1, false));
			Assert.Equal(9, GameInfoInterface.GetBattleTime());
		}

		[Fact]
		public void FollowTheCamera()
		{
			Stub.Battle();
			Vector pos;
			Quaternion rot;
			float fov;
			// Without a Bluetooth connection the local player is 0.
			Assert.Equal(0, Engine.GetMyPlayerNo());
			var info = new GameInfoInterface.AnimationCameraInfo();
			GameInfoInterface.GetAnimationCameraInfo(ref info);
			// Before any mothead plays, the animation camera name is empty.
			Assert.Equal("", info.animation_name);

			EngineEvent.SetPosition(0, 2, 4);
			Engine.GetCameraInfo(out pos, out rot, out fov);
			// The camera stays on x = 0 with identity rotation and a 45-degree field of view.
			Assert.Equal(0, pos.x);
			Assert.True(pos.y > 0);
			Assert.Equal(1, rot.w);
			Assert.Equal(45, fov);
			EngineEvent.PlayMothead(0, "appear");
			Frames(30);
			GameInfoInterface.GetAnimationCameraInfo(ref info);
			Assert.Equal("appear", info.animation_name);
			// After 30 of the appear motion's 60 frames, the camera reports frame 30.
			Assert.Equal(30, info.animation_frame, 2);
			Assert.Equal(60, info.animation_frame_max);

			// 読むとリセットされる
			Vector move;
			// Each read returns the translation built up since the previous read and resets it, so
			// a second read gives 0.
			GameInfoInterface.GetAndResetAnimationCameraTranslate(1, out move);
			Assert.Equal(2, move.x);
			GameInfoInterface.GetAndResetAnimationCameraTranslate(1, out move);
			Assert.Equal(0, move.x);
			EngineEvent.SetPosition(0, 2, 1);
			GameInfoInterface.GetAndResetAnimationCameraTranslate(0, out move);
			Assert.Equal(-0.5f, move.x);
		}

		[Fact]
		public void ShareMemoryWithTheEngine()
		{
			Engine.Create();
			// A block can be locked only once: a second lock of id 7 gives IntPtr.Zero until it is
			// unlocked, while id 8 locks on its own.
			IntPtr block = Engine.LockSharedMemory(7);
			Assert.NotEqual(IntPtr.Zero, block);
			Assert.Equal(IntPtr.Zero, Engine.LockSharedMemory(7));
			Assert.NotEqual(IntPtr.Zero, Engine.LockSharedMemory(8));
			// A value written at offset 255 - 3 = 252 is still there after unlocking and locking
			// again, so the block keeps its contents.
			Marshal.WriteInt32(block, 255 - 3, 0x12345678);
			Engine.UnlockSharedMemory(7);
			block = Engine.LockSharedMemory(7);
			Assert.Equal(0x12345678, Marshal.ReadInt32(block, 252));
			Engine.UnlockSharedMemory(7);
		}

		[Fact]
		public void DebugTheBattle()
		{
			Stub.Battle();
			EngineEvent.Type id;
			IntPtr ptr;
			var opt = EngineEvent.GetDebugOption();
			Assert.Equal(1, opt.result_code);
			Assert.Equal(0, opt.battle_no_damage);
			opt.system_show_fps = 1;
			opt.hit_show_showcase_hit = 1;
			// SetDebugOption stores the whole option set, and SetNoDamage writes battle_no_damage
			// into that same set.
			EngineEvent.SetDebugOption(opt);
			EngineEvent.SetNoDamage(1);
			opt = EngineEvent.GetDebugOption();
			Assert.Equal(1, opt.system_show_fps);
			Assert.Equal(1, opt.hit_show_showcase_hit);
			Assert.Equal(1, opt.battle_no_damage);
			Assert.Equal(0, opt.battle_kill_player);

			// Setting and unsetting flags sends the flag bits as the event's pointer value,
			// 0x80000001 and 4 here.
			EngineEvent.SetDebugFlag((DebugFlag)0x80000001u);
			Stub.LastEvent(out id, out ptr);
			Assert.Equal(EngineEvent.Type.SetDebugFlag, id);
			Assert.Equal(0x80000001L, ptr.ToInt64());
			EngineEvent.UnsetDebugFlag((DebugFlag)4u);
			Stub.LastEvent(out id, out ptr);
			Assert.Equal(EngineEvent.Type.UnsetDebugFlag, id);
			Assert.Equal(4L, ptr.ToInt64());

			EngineEvent.RequestReloadMotHead(3);
			// All reload requests share one event type; the first int chooses what is reloaded: 0
			// for a mothead, whose id 3 is in the next int, 1 for game parameters and 2 for the
			// event list.
			var data = Stub.LastEvent(out id, out ptr);
			Assert.Equal(new byte[] { 0, 0, 0, 0, 3, 0, 0, 0, 0, 0, 0, 0 }, data);
			EngineEvent.RequestReloadGameParameter();
			Assert.Equal(1, Stub.LastEvent(out id, out ptr)[0]);
			EngineEvent.RequestReloadEventlist();
			Assert.Equal(2, Stub.LastEvent(out id, out ptr)[0]);
			Assert.Equal(EngineEvent.Type.RequestReload, id);

			// The second and third arguments of SetPosition come back as the fighter's wall
			// distance and enemy distance.
			EngineEvent.SetPosition(1, 1.5f, 3);
			var p1 = new BattleCorePlayerInterface(1);
			Assert.Equal(1.5f, p1.getWallDistance());
			Assert.Equal(3, p1.getEnemyDistance());
			Assert.Equal(0, new BattleCorePlayerInterface(0).getWallDistance());
		}
	}
}
