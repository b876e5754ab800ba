/*
 * Reads and drives single fighters through BattleCorePlayerInterface instances for players 0 and
 * 1. Tests cover status values, waza cards and their usability, buffs, motions and the PlayerInfo
 * snapshot, the skeleton, hit objects, weapon traces, damage and flag arrays, and the empty
 * results for a player with no battle set. Moves are played by name with EngineEvent.PlayWaza, and
 * their effects are read back from the opponent's interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using HitObjectInfo = ZalviDor.BattleCore.BattleCorePlayerInterface.HitObjectInfo;

namespace ZalviDor.BattleCore.Tests
{
	public class PlayerTests
	{
		/// <summary>
		/// Field initialisers run before each test body sets up the engine, so these interfaces
		/// read whatever the engine holds when called, not a state captured when they were built.
		/// </summary>
		BattleCorePlayerInterface p0 = new BattleCorePlayerInterface(0);
		BattleCorePlayerInterface p1 = new BattleCorePlayerInterface(1);

		[Fact]
		public void ReadAFightersStatus()
		{
			Stub.Battle();
			// Alice's life of 1200 is above her maximum of 1000, which shows up as 200 extra life.
			Stub.Fighter(0, "Alice", 1200);
			EngineEvent.SetPosition(0, 1, 3);
			EngineEvent.PlayWaza(0, "kick");
			// The kick takes player 1 from 800 down to 550.
			Assert.Equal(1200, p0.getLife());
			Assert.Equal(1000, p0.getLifeMax());
			Assert.Equal(200, p0.getLifeExtra());
			Assert.Equal(0, p1.getLifeExtra());
			Assert.Equal(550, p1.getLife());
			Assert.Equal(4, p0.getRarity());
			Assert.Equal(31, p1.getLevel());
			Assert.Equal(2, p0.getCharaVariation());
			Assert.Equal(3, (int)p0.getCharacterAttribute());
			Assert.Equal("Alice", p0.getPlayerName());
			Assert.Equal(11, p1.getCharacterID());
			Assert.Equal(150, p0.getSpecialAttackPoint());
			Assert.Equal(150, p0.getSpecialAttackPointMax());
			Assert.Equal(0, p1.getSpecialAttackPoint());
			Assert.False(p1.isRage());
			// A second hit puts player 1 into rage and counts a two-hit combo and chain for Alice.
			EngineEvent.PlayWaza(0, "punch");
			Assert.True(p1.isRage());
			Assert.Equal(2, p0.getComboNum());
			Assert.Equal(2, p0.getChainNum());
			Assert.Equal(0, p0.getWazaRushNum());
			Assert.Equal(3, p1.getEnemyDistance());
			Assert.Equal(1, p0.getWallDistance());
			Assert.Equal(5.5f, p0.getWallLimitSize());
			Assert.Equal(8, p1.getPlayerDistanceLimit());
			Assert.Equal(0, p0.getWinRoundCount());
			Assert.Equal(2, p0.getWinRoundCountMax());
			Assert.Equal(0, p0.getRecoveryFrame());
			Assert.Equal(0, p0.getJuggleFrame());
			Assert.Equal(0u, p0.getModelFlag());
			Assert.False(p0.getHedronVisible());
			Color col;
			p1.getFresnelColor(out col);
			Assert.Equal(0, col.a);
			Assert.Equal(1, p1.getSkinnyScale());
		}

		[Fact]
		public void UseWazaCards()
		{
			Stub.Battle();
			// Card index 1 is the kick card 102 with 5 of 5 points; indexes outside 0–2 give null.
			var info = p0.getWazaCardInfo(1);
			Assert.Equal(new object[] { 102u, 5, 5, 2, 3 }, new object[] { info.id, info.point, info.point_max, info.waza_type, info.rarity });
			Assert.Equal(3, p0.getWazaCardNum());
			Assert.Equal(new uint[] { 101, 102, 103 }, p0.getWazaCardArray().Select(c => c.id));
			Assert.Null(p0.getWazaCardInfo(3));
			Assert.Null(p0.getWazaCardInfo(-1));
			// The usable maximum is 2, and card index 2 reads as not usable.
			Assert.Equal(2, p0.getUsableCardMax());
			Assert.True(p0.isUsableCard(0));
			Assert.False(p0.isUsableCard(2));
			Assert.Equal(1, p0.getEffectiveCardNumByWazaType(2));
			Assert.Equal(1, p0.getEffectiveCardNumByWazaCardId(101));
			Assert.Equal(1, p0.getEffectiveCardIndexByWazaType(2));
			Assert.Equal(-1, p0.getEffectiveCardIndexByWazaCardId(103));
			Assert.Equal(0, p0.getEffectiveCardIndex());
			// getCounterCardIndex takes a bit mask of waza types: bit 2 matches card 1, whose type
			// is 2, and bit 5 matches no card.
			Assert.Equal(1, p0.getCounterCardIndex(1 << 2));
			Assert.Equal(-1, p0.getCounterCardIndex(1 << 5));
			Assert.Equal(2, BattleCorePlayerInterface.getWazaCardType(1));
			Assert.Equal(-1, BattleCorePlayerInterface.getWazaCardType(3));

			// 使ったカードは満タンで配られるかリセットされるまで使えない
			EngineEvent.PlayWaza(0, "punch");
			Assert.False(p0.isUsableCard(0));
			Assert.Equal(0, p0.getWazaCardInfo(0).point);
			// With card 0 spent, the effective card moves to index 1.
			Assert.Equal(1, p0.getEffectiveCardIndex());
			EngineEvent.ResetCard(0);
			Assert.True(p0.isUsableCard(0));
			EngineEvent.PlayWaza(0, "punch");
			// Dealing card 101 with the full flag makes it usable again without ResetCard.
			EngineEvent.DealCard(0, 101, true);
			Assert.True(p0.isUsableCard(0));

			// In deal mode 1 there is no effective card, and 102 dealt without the full flag stays
			// unusable; dealt full it becomes the effective card. Card 0 stays unusable until mode
			// 0 is set back.
			EngineEvent.SetCardDealMode(0, 1);
			Assert.Equal(-1, p0.getEffectiveCardIndex());
			EngineEvent.DealCard(0, 102, false);
			Assert.False(p0.isUsableCard(1));
			EngineEvent.DealCard(0, 102, true);
			Assert.Equal(1, p0.getEffectiveCardIndex());
			Assert.False(p0.isUsableCard(0));
			EngineEvent.SetCardDealMode(0, 0);
			Assert.True(p0.isUsableCard(0));
		}

		[Fact]
		public void DeckOfMoreThanNineCardsArrivesAsNine()
		{
			// 三枚のデッキを読んだ同じインタフェースで、次のデッキを読む
			Stub.Battle();
			Assert.Equal(103u, p1.getWazaCardInfo(2).id);
			var arg = new EngineEvent.SetPlayerCharacterArg { player_no = 1 };
			arg.card_info = Enumerable.Range(101, 11).Select(i => new EngineEvent.DeckCardInfo { card_id = (uint)i }).ToArray();
			EngineEvent.SetPlayerCharacter(ref arg);
			// The eleven cards arrive as the first nine, ids 101 to 109.
			Assert.Equal(9, p1.getWazaCardNum());
			Assert.Equal(109u, p1.getWazaCardInfo(8).id);
		}

		[Fact]
		public void ReadBuffs()
		{
			Stub.Battle();
			EngineEvent.SetStage(3, 7);
			Assert.Equal(9, (int)p0.getBuffInfo(0).type);
			Assert.Equal(7, p1.getBuffInfo(1).icon);
			// Buff indexes 0–3 exist for each player, and unset ones read as type 0; index 4,
			// index -1 and player 2 give null.
			Assert.Equal(0, (int)p1.getBuffInfo(3).type);
			Assert.Null(p1.getBuffInfo(4));
			Assert.Null(p1.getBuffInfo(-1));
			Assert.Null(new BattleCorePlayerInterface(2).getBuffInfo(0));
		}

		[Fact]
		public void PlayMotions()
		{
			Stub.Battle();
			EngineEvent.PlayWaza(1, "kick");
			EngineEvent.PlayMothead(1, "taunt");
			Assert.Equal("taunt", p1.getMotheadName());
			// Player 0 is at 750 of 1000 after player 1's 250-damage kick.
			Assert.Equal(750, p0.getLife());
			// The viewer request gives player 1 character id 55 and the motion and frame that
			// PlayerInfo then reports.
			EngineEvent.RequestMotionViewer(new EngineEvent.RequestMotionViewerArg { player_no = 1, chara_id = 55, motion_name = "idle", frame = 12 });
			EngineEvent.ShowModelForViewer(1, false);
			Assert.False(p1.getModelVisible());
			Assert.True(p0.getModelVisible());
			Assert.Equal(55, p1.getCharacterID());

			var info = new BattleCorePlayerInterface.PlayerInfo();
			Assert.True(p1.getPlayerInfo(ref info));
			Assert.Equal("taunt", info.hdr_name);
			// hdr_history lists the motions newest first.
			Assert.Equal(new[] { "taunt", "kick" }, info.hdr_history.Select(h => h.hdr_name));
			Assert.Equal("idle", info.mot_name);
			Assert.Equal(12, info.mot_frame);
			Assert.Equal(2, info.combo_num);
			Assert.Equal(1, info.chain_num);
			Assert.Equal("hidden_settings", info.mode_info[1].name);
			Assert.Equal("h", info.mode_info[1].value);
			Assert.Equal(31, info.int_info.Single(i => i.name == "level").value);
			Assert.Equal(800, info.float_info.Single(i => i.name == "life").value);
			Assert.Equal("no_damage", info.flag_info[0].name);
			Assert.False(info.flag_info[0].value);

			// 二度目の呼び出しは同じ配列に値を入れ直す
			var flags = info.flag_info;
			EngineEvent.SetNoDamage(1);
			Assert.True(p1.getPlayerInfo(ref info));
			Assert.Same(flags, info.flag_info);
			Assert.True(info.flag_info[0].value);
			Assert.Equal("no_damage", info.flag_info[0].name);

			// 前回と数の違う配列は作り直す
			info.mode_info = new BattleCorePlayerInterface.PlayerInfo.ModeInfo[1];
			Assert.True(p1.getPlayerInfo(ref info));
			// The one-element mode_info is replaced by a full-size array, which has an index 2.
			Assert.Equal("additional_settings", info.mode_info[2].name);
		}

		[Fact]
		public void ReadTheSkeleton()
		{
			Stub.Battle();
			EngineEvent.SetPosition(0, 0, 4);
			// There is one matrix per bone; the third bone's translation row, vw, holds 2 in both
			// x and y.
			var mat = p1.getCharacterMatrix();
			Assert.Equal(3, mat.Length);
			Assert.Equal(2, mat[2][3, 0]);
			Assert.Equal(2, mat[2].vw.y);
			Transform[] buf = null;
			// Given a null buffer, it allocates one and returns the bone count.
			Assert.Equal(3, p0.getCharacterTransform(ref buf));
			Assert.Equal(-2, buf[1].translate.x);
			Assert.Equal(1, buf[1].rotate.w);
			var parents = new int[8];
			// Fills in parent indices, with -1 for the root, and returns no more than the given
			// capacity: three bones give 3 with room for 8 and 2 with room for 2.
			Assert.Equal(3, p0.getMatrixHierarchy(parents, 8));
			Assert.Equal(new[] { -1, 0, 1 }, parents.Take(3));
			Assert.Equal(2, p0.getMatrixHierarchy(parents, 2));
			Assert.Equal("head", p0.getBoneName(2));
			// A bone index past the last bone gives an empty name.
			Assert.Equal("", p0.getBoneName(3));
		}

		static HitObjectInfo Hit(short index, HitObjectInfo.AttrType attr, HitObjectInfo.HitType type, float offset_x)
		{
			// Every test object is in group 1 with radius 0.5; only index, attribute, type and x
			// offset vary.
			return new HitObjectInfo { group_no = 1, index_no = index, attr = attr, type = type, offset_x = offset_x, radius = 0.5f };
		}

		[Fact]
		public void HitObjects()
		{
			Stub.Battle();
			EngineEvent.SetPosition(0, 0, 2);
			var attack = Hit(0, HitObjectInfo.AttrType.ATTR_ATTACK_HIT, HitObjectInfo.HitType.ST_SPHERE, 1);
			var body = Hit(1, HitObjectInfo.AttrType.ATTR_YARARE_HIT, HitObjectInfo.HitType.ST_CAPSULE, 5);
			p0.setHitObjectInfo(ref attack);
			p0.setHitObjectInfo(ref body);
			attack.offset_x = 2;
			// Setting an object with the same group and index replaces it instead of adding
			// another, so two objects remain.
			p0.setHitObjectInfo(ref attack);
			HitObjectInfo[] buf = null;
			Assert.True(p0.getHitObjectInfo(ref buf));
			Assert.Equal(2, buf.Length);
			Assert.Equal(2, buf[0].offset_x);
			Assert.Equal(HitObjectInfo.HitType.ST_CAPSULE, buf[1].type);
			// Only player 0 has an attack object: it is near for 1.5 with 0.6 but not for 4 with
			// 0.5.
			Assert.True(p0.IsCurrentAttackObjectNear(1.5f, 0.6f));
			Assert.False(p0.IsCurrentAttackObjectNear(4, 0.5f));
			Assert.False(p1.IsCurrentAttackObjectNear(1, 1));

			// A type of ST_REQUEST_DELETE removes the object with that group and index.
			attack.type = HitObjectInfo.HitType.ST_REQUEST_DELETE;
			p0.setHitObjectInfo(ref attack);
			Assert.True(p0.getHitObjectInfo(ref buf));
			Assert.Equal(5, buf.Single().offset_x);
			Assert.False(p0.IsCurrentAttackObjectNear(1.5f, 0.6f));
			body.type = HitObjectInfo.HitType.ST_REQUEST_DELETE;
			p0.setHitObjectInfo(ref body);
			// With no objects left the call returns false and sets the buffer to null.
			Assert.False(p0.getHitObjectInfo(ref buf));
			Assert.Null(buf);
		}

		[Fact]
		public void WeaponTraces()
		{
			Stub.Battle();
			// Trace 3 starts with two vertices, the registered points; each tick adds another
			// pair, so two ticks give six vertices and three speed entries, with the newest pair
			// at 4 and 5.
			EngineEvent.RegisterWeaponTrace(0, 3, "hand", new Vector { y = 1 }, new Vector { x = 0.5f });
			var info = new BattleCorePlayerInterface.SCTraceInfo { vertex = new List<Vector>(), frame_speed = new List<float>() };
			Assert.True(p0.getSCTraceInfo(3, ref info));
			Assert.Equal(2, info.vertex.Count);
			Engine.Tick(1f / 60, false);
			Engine.Tick(1f / 60, false);
			Assert.True(p0.getSCTraceInfo(3, ref info));
			Assert.Equal(6, info.vertex.Count);
			Assert.Equal(3, info.frame_speed.Count);
			Assert.Equal(1, info.vertex[4].y);
			Assert.Equal(0.5f, info.vertex[5].x);
			Assert.False(p0.getSCTraceInfo(4, ref info));
			Assert.False(p1.getSCTraceInfo(3, ref info));
			// unregisterAllItems removes the trace.
			p0.unregisterAllItems();
			Assert.False(p0.getSCTraceInfo(3, ref info));
		}

		[Fact]
		public void DamageFlagsAndKeyDump()
		{
			Stub.Battle();
			EngineEvent.PlayWaza(0, "kick");
			// The kick's 250 damage lands in player 1's damage array, and the attacker's array
			// stays empty.
			Assert.Equal(new[] { 250 }, p1.getDamageArray());
			Assert.Empty(p0.getDamageArray());
			Assert.Equal(new[] { false, false, true, false }, p1.getFlagArray());
			// The key dump records each waza name followed by a newline.
			Assert.Equal("kick\n", p0.getKeyDumpData());

			// ダメージなしではライフが減らない
			EngineEvent.SetNoDamage(1);
			EngineEvent.PlayWaza(0, "punch");
			// With no damage on, life stays at 550, yet the punch's 100 damage is still recorded.
			Assert.Equal(550, p1.getLife());
			Assert.Equal(new[] { 100 }, p1.getDamageArray());
			Assert.Equal("kick\npunch\n", p0.getKeyDumpData());
			EngineEvent.SetNoDamage(0);
			// The first punch spent card 0, so it is reset before punching again.
			EngineEvent.ResetCard(0);
			EngineEvent.PlayWaza(0, "punch");
			Assert.Equal(450, p1.getLife());
			Assert.Equal(new[] { false, false, true, true }, p1.getFlagArray());

			// 自動回復は毎フレーム最大まで戻す
			EngineEvent.SetAutoRecoveryLifeMode(1, true);
			Engine.Tick(1f / 60, false);
			Assert.Equal(1000, p1.getLife());
			Assert.Equal(new[] { false, true, true, false }, p1.getFlagArray());
			// Player 0, never hit here, also reads 1000.
			Assert.Equal(1000, p0.getLife());
		}

		[Fact]
		public void PlayerWithNothingSetGivesEmptyResults()
		{
			// With only Engine.Create and no fighters, every getter gives an empty result: empty
			// strings and arrays, false, null or 0.
			Engine.Create();
			var info = new BattleCorePlayerInterface.PlayerInfo();
			HitObjectInfo[] hits = null;
			Assert.Equal("", p0.getPlayerName());
			Assert.Equal(0, p0.getLife());
			Assert.Empty(p0.getDamageArray());
			Assert.Empty(p0.getFlagArray());
			Assert.Equal("", p0.getKeyDumpData());
			Assert.Equal("", p0.getBoneName(0));
			Assert.False(p0.getPlayerInfo(ref info));
			Assert.False(p0.getHitObjectInfo(ref hits));
			Assert.False(p0.isUsableCard(0));
			Assert.False(p0.getModelVisible());
			Assert.Null(p0.getCharacterMatrix());
			Assert.Null(p0.getWazaCardInfo(0));
			Assert.Null(p0.getWazaCardArray());
			Assert.Equal(0, p0.getMatrixHierarchy(new int[3], 3));
		}
	}
}
