using System;

namespace ZalviDor.BattleCore
{
	// 値はエンジンとそのまま数値でやり取りする
	public class Constants
	{
		// バフタイプ
		public enum BuffType : int
		{
		}

		// キャラクター属性
		public enum PlayerCharacterAttribute : int
		{
		}
	}

	// ゲームモード
	public enum GameMode : int
	{
	}

	// メインルール
	public enum GameMainRule : int
	{
	}

	// サブルール（ビットフラグ）
	[Flags]
	public enum GameSubRule : uint
	{
	}

	// デバッグカラー（下位バイトから R, G, B, A）
	public enum DebugColor : uint
	{
	}

	// デバッグフラグ（ビットフラグ）
	[Flags]
	public enum DebugFlag : uint
	{
	}
}
