/*
 * Drives the Bluetooth match calls of GameInfoInterface: finding a device, inviting, accepting or
 * refusing, authentication and user checks, exchanging packets and callbacks into managed code.
 * Start creates the engine, registers five callbacks that log into calls, names the device and
 * starts as server or client. Connect also invites device 0 and accepts it. The callbacks arrive
 * through Bluetooth_Update, so the tests check calls only after updating.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;
using G = ZalviDor.BattleCore.GameInfoInterface;

namespace ZalviDor.BattleCore.Tests
{
	public class BluetoothTests
	{
		// ネイティブ側が呼ぶ間、デリゲートはフィールドで保持する
		List<string> calls = new List<string>();
		G.onInvitationReceivedDelegate on_invitation;
		G.onErrorDialogShownDelegate on_error;
		G.onPrefighterInfoReceivedDelegate on_prefighter;
		G.onMenuFightClickedDelegate on_menu_fight;
		G.onRematchDialogShownDelegate on_rematch;
		/// <summary>
		/// Holds the last prefighter info passed to the callback.
		/// </summary>
		G.BluetoothPrefighterInfo prefighter;

		/// <summary>
		/// Reads size ANSI bytes from a native buffer; a zero pointer maps to null, so absent
		/// entries can be asserted as null.
		/// </summary>
		static string Text(IntPtr ptr, int size) { return ptr == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(ptr, size); }

		void Start(bool server)
		{
			Engine.Create();
			on_invitation = (name, size) => calls.Add("invitation " + Text(name, size));
			on_error = code => calls.Add("error " + code);
			on_prefighter = info => { prefighter = info; calls.Add("prefighter"); };
			on_menu_fight = () => calls.Add("menu fight");
			on_rematch = () => calls.Add("rematch");
			G.SetDelegate_OnInvitationReceived(on_invitation);
			G.SetDelegate_OnErrorDialogShown(on_error);
			G.SetDelegate_OnPrefighterInfoReceivedDelegate(on_prefighter);
			G.SetDelegate_OnMenuFightClickedDelegate(on_menu_fight);
			G.SetDelegate_OnRematchDialogShownDelegate(on_rematch);
			G.Bluetooth_Initialize();
			// One ANSI buffer supplies the display name, with its length of 5, and the version,
			// and is freed after both calls.
			IntPtr name = Marshal.StringToHGlobalAnsi("Rival");
			G.Bluetooth_SetDisplayName(name, 5);
			G.Bluetooth_SetVersion(name);
			Marshal.FreeHGlobal(name);
			if (server) G.Bluetooth_StartServer(); else G.Bluetooth_StartClient();
		}

		void Connect(bool server)
		{
			Start(server);
			// Inviting device 0 and accepting connects at once, as host when Start was given true.
			G.Bluetooth_SendInvitationToChild(0);
			G.Bluetooth_AcceptInvitation();
		}

		[Fact]
		public void FindAndJoinAnOpponent()
		{
			Start(true);
			int size;
			// The started side lists one device, named with the display name set in Start; index 1
			// gives a zero pointer.
			Assert.Equal(1, G.Bluetooth_GetDeviceInfoNum());
			Assert.Equal("Rival", Text(G.Bluetooth_GetDeviceInfo(0, out size), size));
			Assert.Null(Text(G.Bluetooth_GetDeviceInfo(1, out size), size));
			G.Bluetooth_GetChildDeviceList();
			G.Bluetooth_SendInvitationToChild(0);
			G.Bluetooth_Update();
			Assert.Equal(new[] { "invitation Rival" }, calls);
			// Nothing connects until the invitation is accepted, and CheckAuth fails while
			// unconnected.
			Assert.Equal(0, G.Bluetooth_IsConnected());
			Assert.Equal(0, G.Bluetooth_CheckAuth());
			G.Bluetooth_AcceptInvitation();
			Assert.Equal(1, G.Bluetooth_IsConnected());
			Assert.Equal(1, G.Bluetooth_IsHost());
			// The host plays as player 0.
			Assert.Equal(0, Engine.GetMyPlayerNo());
			Assert.Equal(1, G.Bluetooth_StopBrowsing());
			// Auth counts as cleared only after a successful CheckAuth, which also clears it for
			// the server.
			Assert.Equal(0, G.Bluetooth_IsAuthCleared());
			Assert.Equal(1, G.Bluetooth_CheckAuth());
			Assert.Equal(1, G.Bluetooth_IsAuthCleared());
			Assert.Equal(1, G.Bluetooth_IsServerAuthCleared());
			G.Bluetooth_SendUserCheckPacket();
			Assert.Equal(1, G.Bluetooth_CheckUser());
			// ResetUserCheck undoes the user-check packet.
			G.Bluetooth_ResetUserCheck();
			Assert.Equal(0, G.Bluetooth_CheckUser());
			G.Bluetooth_Disconnect();
			Assert.Equal(0, G.Bluetooth_IsConnected());
			G.Bluetooth_Cleanup();
			// Cleanup empties the device list.
			Assert.Equal(0, G.Bluetooth_GetDeviceInfoNum());
		}

		[Fact]
		public void DeniedOrCancelledInvitationDoesNotConnect()
		{
			Start(false);
			G.Bluetooth_SendInvitationToChild(0);
			// After a deny, or a cancel followed by an update, accepting does nothing and no
			// invitation callback fires.
			G.Bluetooth_DenayInvitation();
			G.Bluetooth_AcceptInvitation();
			Assert.Equal(0, G.Bluetooth_IsConnected());
			G.Bluetooth_Search();
			G.Bluetooth_SendInvitationToChild(0);
			G.Bluetooth_Cancel();
			G.Bluetooth_Update();
			G.Bluetooth_AcceptInvitation();
			Assert.Equal(0, G.Bluetooth_IsConnected());
			Assert.Empty(calls);

			// クライアントとしてつながると自分は 1P 側
			G.Bluetooth_SendInvitationToChild(0);
			G.Bluetooth_AcceptInvitation();
			Assert.Equal(1, G.Bluetooth_IsConnected());
			Assert.Equal(0, G.Bluetooth_IsHost());
			Assert.Equal(1, Engine.GetMyPlayerNo());
		}

		[Fact]
		public void PlayABluetoothMatch()
		{
			Connect(true);
			int result, size;
			foreach (var text in new[] { "A1", "B22" })
			{
				IntPtr buf = Marshal.StringToHGlobalAnsi(text);
				G.Bluetooth_SendPacket(buf, text.Length);
				Marshal.FreeHGlobal(buf);
			}
			// Packets come back in the order sent, each with result 1; an empty queue gives
			// IntPtr.Zero and result 0.
			Assert.Equal("A1", Text(G.Bluetooth_GetPacket(out result, out size), size));
			Assert.Equal(1, result);
			Assert.Equal("B22", Text(G.Bluetooth_GetPacket(out result, out size), size));
			Assert.Equal(IntPtr.Zero, G.Bluetooth_GetPacket(out result, out size));
			Assert.Equal(0, result);

			G.Bluetooth_SetDelayFrame(3);
			G.Bluetooth_SetMaxReservedFrames(5);
			G.Bluetooth_SetRoomIndex(2);
			// Each setting can be read as key=value text at its own debug-string index.
			Assert.Equal("delay_frame=3", Text(G.Bluetooth_GetDebugString(0, out size), size));
			Assert.Equal("max_reserved_frames=5", Text(G.Bluetooth_GetDebugString(1, out size), size));
			Assert.Equal("room_index=2", Text(G.Bluetooth_GetDebugString(2, out size), size));
			EngineEvent.SetStage(4, 0);
			// The stage id set through EngineEvent.SetStage is what Bluetooth reports.
			Assert.Equal(4, G.Bluetooth_GetStageId());

			// Sends character id, rarity, attribute, power, life, level and nine waza types; the
			// received struct holds life as a float and the waza types as shorts, so -9 comes
			// through.
			G.Bluetooth_SendPrefighterInfo(11, 3, 2, 1.5f, 900, 40, new[] { 1, 2, 3, 4, 5, 6, 7, 8, -9 });
			G.Bluetooth_SendMenuFightClickPacket(1);
			G.Bluetooth_SendRematch(2);
			// IsRematch returns the value sent, 2, until OnRematchEndClicked sets it back to 0.
			Assert.Equal(2, G.Bluetooth_IsRematch());
			// Two updates deliver the three queued callbacks in the order they were sent.
			G.Bluetooth_Update();
			G.Bluetooth_Update();
			Assert.Equal(new[] { "prefighter", "menu fight", "rematch" }, calls);
			Assert.Equal(new object[] { 11, 3, 2, 1.5f, 900f, 40 }, new object[] { prefighter.m_chara_id, prefighter.m_chara_rarity, prefighter.m_attribute, prefighter.m_power, prefighter.m_life, prefighter.m_level });
			Assert.Equal(new short[] { 1, 2, 3, 4, 5, 6, 7, 8, -9 }, prefighter.waza_type);
			G.Bluetooth_OnRematchEndClicked();
			Assert.Equal(0, G.Bluetooth_IsRematch());
		}

		[Fact]
		public void PacketWhileNotConnectedRaisesTheErrorDialog()
		{
			Start(true);
			IntPtr buf = Marshal.AllocHGlobal(4);
			// Sending while unconnected delivers no packet and raises error 1 for the dialog
			// callback instead.
			G.Bluetooth_SendPacket(buf, 4);
			G.Bluetooth_Update();
			G.Bluetooth_Update();
			Assert.Equal(new[] { "error 1" }, calls);
			int result, size;
			Assert.Equal(IntPtr.Zero, G.Bluetooth_GetPacket(out result, out size));
			G.Bluetooth_OnErrorDialogClicked();
			// After the dialog is dismissed, another send raises the error again after a single
			// update.
			G.Bluetooth_SendPacket(buf, 4);
			Marshal.FreeHGlobal(buf);
			G.Bluetooth_Update();
			Assert.Equal(new[] { "error 1", "error 1" }, calls);
		}
	}
}
