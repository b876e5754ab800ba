/*
 * Runs one two-round match in the order the engine needs its calls: create the engine, apply game
 * parameters and the environment, register both fighters, set the stage and load motions, then
 * read fighters through BattleCorePlayerInterface. It plays one card move and ticks at 60 frames a
 * second until Tick returns false. It then starts the next round, ends the intermission, gives up
 * after half a second and prints the play log before deleting the engine.
 */
using System;
using ZalviDor.BattleCore;

// ゲームと同じ順でライブラリを使う短いサンプル（エンジンは stubs/BattleCore のスタンドイン）
class Program
{
	/// <summary>
	/// Builds the same level-10, 1000-life, two-card deck for either player; only the player
	/// number, name and character id differ.
	/// </summary>
	static EngineEvent.SetPlayerCharacterArg Fighter(int player_no, string name, int chara_id)
	{
		var arg = new EngineEvent.SetPlayerCharacterArg
		{
			player_no = player_no, chara_id = chara_id, name = name, level = 10,
			life = 1000, life_max = 1000, usable_card_num = 3,
		};
		arg.card_info = new[]
		{
			new EngineEvent.DeckCardInfo { card_id = 101, mothead_name = "waza_punch", cool_time = 3, damage = 120 },
			new EngineEvent.DeckCardInfo { card_id = 102, mothead_name = "waza_kick", cool_time = 5, damage = 200 },
		};
		return arg;
	}

	static void Main()
	{
		Engine.Create();
		// Parameters go as newline-separated key=value text.
		EngineEvent.ApplyGameParam("win_round_count_max=2\nspecial_attack_point_max=300\n");
		// Zero values are cast to the rule enums, which declare no members.
		EngineEvent.SetGameEnv(0, 5, (GameMainRule)0, (GameSubRule)0);
		var p0 = Fighter(0, "Alice", 1);
		var p1 = Fighter(1, "Bob", 2);
		// The argument goes by ref; the tests show SetPlayerCharacter resizes card_info to nine
		// entries on return.
		EngineEvent.SetPlayerCharacter(ref p0);
		EngineEvent.SetPlayerCharacter(ref p1);

		EngineEvent.SetStage(1, 0);
		EngineEvent.StartLoadMothead();

		// ファイターを読み、カードのワザを一つ出す
		var alice = new BattleCorePlayerInterface(0);
		var bob = new BattleCorePlayerInterface(1);
		Console.Write("{0}: life {1}/{2}, cards", alice.getPlayerName(), alice.getLife(), alice.getLifeMax());
		foreach (var card in alice.getWazaCardArray()) Console.Write(" {0}({1}/{2})", card.id, card.point, card.point_max);
		Console.WriteLine();
		// The move is named by the deck's mothead name, not the card id; afterwards
		// isUsableCard(1) reports the kick card 102 at index 1.
		EngineEvent.PlayWaza(0, "waza_kick");
		Console.WriteLine("{0} plays {1}: {2}'s life {3}, card 102 usable: {4}", alice.getPlayerName(), alice.getMotheadName(),
			bob.getPlayerName(), bob.getLife(), alice.isUsableCard(1));

		// 時間切れまで進める
		int frames = 0;
		while (Engine.Tick(1f / 60, false)) frames++;
		// The loop stops on the first Tick that returns false, so frames counts only the ticks
		// that returned true.
		Console.WriteLine("round {0}: {1} frames ticked, time left {2}, winner player {3}",
			GameInfoInterface.GetRoundNo(), frames, GameInfoInterface.GetBattleTime(), GameInfoInterface.GetWinnerPlayerNo());

		// 次のラウンドは途中でギブアップ
		EngineEvent.GoNextRound();
		// FinishMakuai ends the new round's intermission; until then pausing is blocked, as the
		// tests show.
		EngineEvent.FinishMakuai();
		for (int i = 0; i < 30; i++) Engine.Tick(1f / 60, false);
		// Giving up ends the round at once, so the printed time still has seconds left.
		EngineEvent.RequestGiveUp();
		GamePlayLog log;
		GameInfoInterface.GetGamePlayLog(out log);
		Console.WriteLine("round {0}: given up with {1:0.0}s left, winner player {2}; {3} rounds in {4:0.0}s",
			GameInfoInterface.GetRoundNo(), GameInfoInterface.GetBattleTime(), GameInfoInterface.GetWinnerPlayerNo(),
			log.round_num, log.play_second);

		Engine.Delete();
	}
}
