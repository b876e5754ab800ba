/*
 * Test helpers that rebuild the native engine with a fixed two-fighter battle and read back the
 * last event it recorded. Battle creates the engine, applies parameters and environment, then
 * places both fighters through Fighter; LastEvent copies that event's payload into a managed
 * array.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

// テストは一つのネイティブエンジンを共有するので並列に走らせない
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalviDor.BattleCore.Tests
{
	// スタンドインのテスト補助: 最後の SendEvent の中身
	static class Stub
	{
		/// <summary>
		/// Fills the event id, a pointer to its payload and the payload size in bytes.
		/// </summary>
		[DllImport("BattleCore", EntryPoint = "BattleCoreStub_GetLastEvent")]
		private static extern void GetLastEvent_cpp(out int id, out IntPtr data, out uint size);

		// エンジンを作り直し、二人のファイターをデッキ付きで置く
		public static void Battle(int battle_time = 60)
		{
			Engine.Create();
			// Parameters are newline-separated key=value pairs, applied after Create.
			EngineEvent.ApplyGameParam("win_round_count_max=2\nspecial_attack_point_max=150\nwall_limit_size=5.5\nplayer_distance_limit=8");
			EngineEvent.SetGameEnv(1, battle_time, (GameMainRule)0, (GameSubRule)0);
			Fighter(0, "Alice", 1000);
			Fighter(1, "Bob", 800);
		}

		/// <summary>
		/// Ids derive from player_no, so player 1 gets chara_id 11 and level 31; the arg is
		/// returned for comparison.
		/// </summary>
		public static EngineEvent.SetPlayerCharacterArg Fighter(int player_no, string name, float life)
		{
			var arg = new EngineEvent.SetPlayerCharacterArg
			{
				player_no = player_no, chara_id = 10 + player_no, chara_var = 2, chara_attr = (Constants.PlayerCharacterAttribute)3,
				cpu_management_group_id = 1, cpu_action_set_id = 5, chara_rarity = 4, buff_index = 9,
				life = life, life_max = 1000, rage_bonus = 7, level = 30 + player_no, usable_card_num = 2,
				name = name, settings = "s", hidden_settings = "h", additional_settings = "a",
				card_info = new[]
				{
					new EngineEvent.DeckCardInfo { card_id = 101, mothead_name = "punch", cool_time = 3, waza_type = 1, rarity = 2, damage = 100 },
					new EngineEvent.DeckCardInfo { card_id = 102, mothead_name = "kick", cool_time = 5, waza_type = 2, rarity = 3, damage = 250 },
					new EngineEvent.DeckCardInfo { card_id = 103, mothead_name = "throw", cool_time = 4, waza_type = 2, damage = 50 },
				},
			};
			EngineEvent.SetPlayerCharacter(ref arg);
			return arg;
		}

		public static byte[] LastEvent(out EngineEvent.Type id, out IntPtr ptr)
		{
			int raw;
			uint size;
			GetLastEvent_cpp(out raw, out ptr, out size);
			id = (EngineEvent.Type)raw;
			var ret = new byte[size];
			// With size zero no copy happens and an empty array is returned, so ptr is never read.
			if (size > 0) Marshal.Copy(ptr, ret, 0, (int)size);
			return ret;
		}
	}
}
