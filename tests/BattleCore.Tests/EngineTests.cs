/*
 * Covers the engine lifecycle, the Vector and Matrix indexers, the debug color channels, and the
 * bytes EngineEvent sends for player characters and game parameters, read back with
 * Stub.LastEvent. The SetPlayerCharacter test shows that both lists have a fixed size: card_info
 * is padded or cut to nine entries and equip_item_list to seventeen, and null lists are sent as
 * zeros.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;

namespace ZalviDor.BattleCore.Tests
{
	public class EngineTests
	{
		[Fact]
		public void CreateAndDeleteTheEngine()
		{
			Engine.Create();
			Assert.True(Engine.IsExist());
			Engine.SetGameMode((GameMode)2);
			Engine.SetResolution(1280, 720);
			Assert.True(Engine.GetUsedMemorySize() > 0);
			Engine.Delete();
			Assert.False(Engine.IsExist());
			// After Delete the engine no longer exists and Tick returns false.
			Assert.False(Engine.Tick(1f / 60, false));
		}

		[Fact]
		public void VectorAndMatrixIndexers()
		{
			var v = new Vector();
			// Index 0 is x and 3 is w; a matrix index 0–3 picks the row vx–vw, and [row, column]
			// goes through that row, so [2, 1] is vz.y.
			v[0] = 1; v[3] = 4;
			Assert.Equal(1, v.x);
			Assert.Equal(4, v[3]);
			var m = new Matrix();
			m[2, 1] = 7;
			Assert.Equal(7, m.vz.y);
			Assert.Equal(7, m[2][1]);
			m[3] = v;
			Assert.Equal(4, m.vw.w);
			// Indexes outside 0–3 throw IndexOutOfRangeException, both when reading and when
			// writing.
			Assert.Throws<IndexOutOfRangeException>(() => v[4]);
			Assert.Throws<IndexOutOfRangeException>(() => m[-1]);
			Assert.Throws<IndexOutOfRangeException>(() => m[0, 4]);
			Assert.Throws<IndexOutOfRangeException>(() => { m[4, 0] = 1; });
		}

		[Fact]
		public void DebugColorChannels()
		{
			// For 0x80FF4020 the low byte 0x20 is red, then 0x40 is green, 0xFF is blue and the
			// top byte 0x80 is alpha.
			var col = (DebugColor)0x80FF4020u;
			Assert.Equal(0x20, DebugFuncs.GetRedFromDebugColor(col));
			Assert.Equal(0x40, DebugFuncs.GetGreenFromDebugColor(col));
			Assert.Equal(0xFF, DebugFuncs.GetBlueFromDebugColor(col));
			Assert.Equal(0x80, DebugFuncs.GetAlphaFromDebugColor(col));
		}

		// card_info は 48 バイト × 9、その後に equip_item_list が 17 個
		static uint[] SentCardIds(byte[] data) { return Enumerable.Range(0, 9).Select(i => BitConverter.ToUInt32(data, 88 + 48 * i)).ToArray(); }
		/// <summary>
		/// The equip ids start at 88 + 9 × 48 = 520, right after the nine cards.
		/// </summary>
		static uint[] SentEquips(byte[] data) { return Enumerable.Range(0, 17).Select(i => BitConverter.ToUInt32(data, 520 + 4 * i)).ToArray(); }

		[Fact]
		public void SetPlayerCharacterPadsAndTruncatesTheLists()
		{
			Engine.Create();
			EngineEvent.Type id;
			IntPtr ptr;
			var arg = new EngineEvent.SetPlayerCharacterArg { player_no = 1, name = "A" };
			arg.card_info = Enumerable.Range(1, 11).Select(i => new EngineEvent.DeckCardInfo { card_id = (uint)i }).ToArray();
			arg.equip_item_list = new uint[] { 5, 6 };
			EngineEvent.SetPlayerCharacter(ref arg);
			var data = Stub.LastEvent(out id, out ptr);
			Assert.Equal(EngineEvent.Type.SetPlayerCharacter, id);
			// The argument arrives as 592 bytes; the equip list ends at 520 + 17 × 4 = 588.
			Assert.Equal(592, data.Length);
			// Eleven cards are cut to the first nine; two equip ids are padded with fifteen zeros.
			Assert.Equal(Enumerable.Range(1, 9).Select(i => (uint)i), SentCardIds(data));
			Assert.Equal(new uint[] { 5, 6 }.Concat(new uint[15]), SentEquips(data));

			arg.card_info = new[] { new EngineEvent.DeckCardInfo { card_id = 3 } };
			arg.equip_item_list = Enumerable.Range(1, 20).Select(i => (uint)i).ToArray();
			EngineEvent.SetPlayerCharacter(ref arg);
			data = Stub.LastEvent(out id, out ptr);
			Assert.Equal(new uint[] { 3, 0, 0, 0, 0, 0, 0, 0, 0 }, SentCardIds(data));
			Assert.Equal(Enumerable.Range(1, 17).Select(i => (uint)i), SentEquips(data));
			// Because the argument goes by ref, card_info comes back resized to nine entries.
			Assert.Equal(9, arg.card_info.Length);

			arg.card_info = null;
			arg.equip_item_list = null;
			EngineEvent.SetPlayerCharacter(ref arg);
			data = Stub.LastEvent(out id, out ptr);
			// Null lists are sent as all zeros.
			Assert.All(SentCardIds(data).Concat(SentEquips(data)), x => Assert.Equal(0u, x));
		}

		[Fact]
		public void ApplyGameParamSendsUtf8WithoutTerminator()
		{
			Engine.Create();
			EngineEvent.Type id;
			IntPtr ptr;
			var text = "wall_limit_size=3\n名前=値";
			EngineEvent.ApplyGameParam(text);
			var data = Stub.LastEvent(out id, out ptr);
			Assert.Equal(EngineEvent.Type.ApplyGameParam, id);
			// The int at offset 8 holds the UTF-8 byte count without a terminator; with the
			// non-ASCII key this differs from text.Length.
			Assert.Equal(Encoding.UTF8.GetByteCount(text), BitConverter.ToInt32(data, 8));
		}
	}
}
