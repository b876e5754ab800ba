/*
 * Checks the CPU fighter's AI tables and the GLES graphics hooks. SetupTables loads management,
 * action, command and character rows. The static getters of BattleCorePlayerInterface then report
 * a chain: management id to AI group, action set to action group, and that action's command id to
 * its command value. The Graphics test drives the renderer through the event function pointer the
 * library returns.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;
using G = ZalviDor.BattleCore.GameInfoInterface;

namespace ZalviDor.BattleCore.Tests
{
	public class CpuAndGraphicsTests
	{
		// 管理 1 → グループ 100、ActionSet 5 → グループ 50 / コマンド 7 → 70、2 と 6 も同様
		static void SetupTables()
		{
			// Every table call takes the row count next to its array.
			var info = new G.CpuAIInfo { distance = 2, counter_right_back_percent = 50 };
			G.CpuAI_SetupCpuAIInfo(ref info);
			G.CpuAI_SetupCpuAIManagementDB(new[]
			{
				new G.CpuAIManagementData { id = 1, cpu_management_group_id = 100 },
				new G.CpuAIManagementData { id = 2, cpu_management_group_id = 200 },
			}, 2);
			G.CpuAI_SetupAcitonDB(new[]
			{
				new G.ActionData { id = 1, action_set_id = 5, action_group_id = 50, having_command_id = 7 },
				new G.ActionData { id = 2, action_set_id = 6, action_group_id = 60, having_command_id = 8 },
			}, 2);
			G.CpuAI_SetupCommandDB(new[] { new G.CommandData { id = 7, command = 70 }, new G.CommandData { id = 8, command = 80 } }, 2);
			G.CpuAI_SetupCharacterDB(new[] { new G.CpuAICharacterData { id = 1, character_id = 11, near_distance = 1 } }, 1);
		}

		[Fact]
		public void DriveTheCpuFighter()
		{
			Stub.Battle();
			SetupTables();
			var cpu = new BattleCorePlayerInterface(1);
			// With no ChangeAI yet, the getters already report the rows for management 1 and
			// action set 5.
			Assert.Equal(100, BattleCorePlayerInterface.getCurrentAIGroupId());
			Assert.Equal(50, BattleCorePlayerInterface.getCurrentActionGroupId());
			Assert.Equal(70, BattleCorePlayerInterface.getCurrentCommandId());
			// 入力が有効でない CPU は行動しない
			Assert.False(BattleCorePlayerInterface.getActionPlaying());
			cpu.setCpuPlayerInputValid(true);
			Assert.True(BattleCorePlayerInterface.getActionPlaying());

			// ChangeAI(2, 6) picks the other rows: group 200, action group 60, and command 8,
			// which maps to 80.
			cpu.ChangeAI(2, 6);
			Assert.Equal(200, BattleCorePlayerInterface.getCurrentAIGroupId());
			Assert.Equal(60, BattleCorePlayerInterface.getCurrentActionGroupId());
			Assert.Equal(80, BattleCorePlayerInterface.getCurrentCommandId());
			cpu.setCpuPlayerInputValid(false);
			Assert.False(BattleCorePlayerInterface.getActionPlaying());
		}

		[Fact]
		public void CpuWithNoMatchingRowsReportsNone()
		{
			Stub.Battle();
			SetupTables();
			var cpu = new BattleCorePlayerInterface(1);
			cpu.setCpuPlayerInputValid(true);
			// Ids 3 and 7 match no management row or action set, so each lookup gives -1 and the
			// CPU doesn't act even with its input valid.
			cpu.ChangeAI(3, 7);
			Assert.Equal(-1, BattleCorePlayerInterface.getCurrentAIGroupId());
			Assert.Equal(-1, BattleCorePlayerInterface.getCurrentActionGroupId());
			Assert.Equal(-1, BattleCorePlayerInterface.getCurrentCommandId());
			Assert.False(BattleCorePlayerInterface.getActionPlaying());
		}

		/// <summary>
		/// Native signature of the function GLES_RegisterEventFunc returns.
		/// </summary>
		delegate void GlesEventFunc(G.GLES_EventID event_id);

		[Fact]
		public void Graphics()
		{
			Engine.Create();
			// The strings exist only between the Construct and Destruct events; outside them the
			// getters return IntPtr.Zero.
			Assert.Equal(IntPtr.Zero, G.GLES_GetVendor());
			var func = Marshal.GetDelegateForFunctionPointer<GlesEventFunc>(G.GLES_RegisterEventFunc());
			func(G.GLES_EventID.Construct);
			foreach (var text in new[] { G.GLES_GetVendor(), G.GLES_GetRenderer(), G.GLES_GetVersion(), G.GLES_GetExtensions() })
				Assert.False(string.IsNullOrEmpty(Marshal.PtrToStringAnsi(text)));
			func(G.GLES_EventID.Destruct);
			Assert.Equal(IntPtr.Zero, G.GLES_GetRenderer());
			Assert.Equal(IntPtr.Zero, G.GLES_GetExtensions());
		}
	}
}
