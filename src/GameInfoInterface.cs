/*
 * Declares the native BattleCore library to C# through static P/Invoke entries on
 * GameInfoInterface, together with the structs that cross that boundary. The calls cover battle
 * state queries, camera animation, GLES driver strings, Bluetooth match setup and packet exchange,
 * and loading CPU-AI data tables. GetAnimationCameraInfo is the one method with a managed body: it
 * reads a native struct holding a text pointer and copies it into a managed struct with a real
 * string. Native code notifies managed code through delegates registered with the SetDelegate_
 * functions, and these delegate types are declared alongside them.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviDor.BattleCore
{
	// プレイ情報（エンジンが書き込む）
	[StructLayout(LayoutKind.Sequential)]
	public struct GamePlayLog
	{
		/// <summary>
		/// Native code fills this struct through GetGamePlayLog, and Sequential layout copies the
		/// fields in declared order, so reordering, retyping or adding a field here breaks that
		/// copy.
		/// </summary>
		public int round_num;			// 戦ったラウンド数
		public int winner_player_no;	// 勝者
		public float play_second;		// プレイ秒数
	}

	///////////////////////////////////////////////////////////
	// ゲーム状態系のインターフェース
	///////////////////////////////////////////////////////////
	public class GameInfoInterface {
		///////////////////////////////////////////////////////////
		// 基本関数
		///////////////////////////////////////////////////////////
		// バトル時間取得
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_getBattleTime")]
		public static extern float GetBattleTime();
	
		// ゲームスピード取得
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_getGameSpeed")]
		public static extern float GetGameSpeed();
		
		// ゲームスピード設定
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_setGameSpeed")]
		public static extern void SetGameSpeed(float speed);
		
		// ポーズ状態取得
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_isGamePaused")]
		public static extern int IsGamePaused();
		
		// 勝者取得
		[DllImport("BattleCore", EntryPoint="BattleCoreGameInfoInterface_getWinnerPlayerNo")]
		public static extern int GetWinnerPlayerNo();
		
		// プレイ情報取得
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_getGamePlayLog")]
		public static extern void GetGamePlayLog(out GamePlayLog log);
		
		// ラウンド数取得
		[DllImport("BattleCore", EntryPoint="BattleCoreGameInfoInterface_getRoundNo")]
		public static extern int GetRoundNo();
		
		// ゲーム中のポーズ許可
		[DllImport("BattleCore", EntryPoint="BattleCoreGameInfoInterface_canGamePause")]
		public static extern int CanGamePause();
		
		/// <summary>
		/// Raw entry that hands back the name as an unmanaged pointer; managed callers normally go
		/// through GetAnimationCameraInfo, which turns that pointer into a string.
		/// </summary>
		[DllImport("BattleCore", EntryPoint="BattleCoreGameInfoInterface_getAnimationCameraInfo")]
		public static extern void GetAnimationCameraInfo_cpp(out AnimationCameraInfo_internal info);
		
		/// <summary>
		/// Wrapper that fetches the native camera info and copies it into the caller's struct. It
		/// overwrites all three fields, so nothing from the caller's previous value survives, and
		/// animation_name is never null.
		/// </summary>
		public static void GetAnimationCameraInfo(ref AnimationCameraInfo info){
			AnimationCameraInfo_internal i_info;
			
			// The native call must fill i_info before any field is read, because the local is only
			// definitely assigned through this out parameter.
			GetAnimationCameraInfo_cpp(out i_info);
			
			// Marshal.PtrToStringAnsi returns null for a zero pointer, so this branch maps "no
			// name" to an empty string, and callers can compare the name without a null check.
			if(i_info.animation_name == IntPtr.Zero){
				info.animation_name = "";
			} else {
				// Copies the ANSI bytes up to the first null into a new managed string, so the
				// result no longer depends on the native memory it came from.
				info.animation_name = Marshal.PtrToStringAnsi(i_info.animation_name);
			}
			info.animation_frame = i_info.animation_frame;
			info.animation_frame_max = i_info.animation_frame_max;
		}

		// カメラアニメーション情報
		public struct AnimationCameraInfo
		{
			/// <summary>
			/// Managed-only counterpart of AnimationCameraInfo_internal: it holds a string instead
			/// of a pointer and is filled by GetAnimationCameraInfo, never passed to native code
			/// directly.
			/// </summary>
			public string animation_name;
			public float animation_frame;
			public float animation_frame_max;
		}

		/// <summary>
		/// Layout that native code writes: a pointer followed by two floats. The field order must
		/// match the native struct exactly.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct AnimationCameraInfo_internal
		{
			/// <summary>
			/// Address of native null-terminated text, or zero when there is no name;
			/// GetAnimationCameraInfo handles both cases.
			/// </summary>
			public IntPtr animation_name;
			public float animation_frame;
			public float animation_frame_max;
		}
		
		/// <summary>
		/// Writes four floats into outbuf for player_no. Vector holds only float fields, so native
		/// code can write it directly without conversion.
		/// </summary>
		[DllImport("BattleCore", EntryPoint="BattleCoreGameInfoInterface_getAndResetAnimationCameraTranslate")]
		public static extern void GetAndResetAnimationCameraTranslate(int player_no, out Vector outbuf);
		
		///////////////////////////////////////////////////////////
		// GLES系
		///////////////////////////////////////////////////////////
		[DllImport("BattleCore", EntryPoint="BattleCoreGameInfoInterface_GLES_GetVendor", CharSet = CharSet.Ansi)]
		public static extern IntPtr GLES_GetVendor();
		/// <summary>
		/// Like GLES_GetVendor, this returns a raw pointer rather than a string. Callers convert it
		/// themselves, for example with Marshal.PtrToStringAnsi after a zero check, as
		/// GetAnimationCameraInfo does.
		/// </summary>
		[DllImport("BattleCore", EntryPoint="BattleCoreGameInfoInterface_GLES_GetRenderer", CharSet = CharSet.Ansi)]
		public static extern IntPtr GLES_GetRenderer();
		[DllImport("BattleCore", EntryPoint="BattleCoreGameInfoInterface_GLES_GetVersion", CharSet = CharSet.Ansi)]
		public static extern IntPtr GLES_GetVersion();
		[DllImport("BattleCore", EntryPoint="BattleCoreGameInfoInterface_GLES_GetExtensions", CharSet = CharSet.Ansi)]
		public static extern IntPtr GLES_GetExtensions();
		
		/// <summary>
		/// The explicit values fix the integer each name stands for, so reordering the members does
		/// not change them.
		/// </summary>
		public enum GLES_EventID {
			Construct = 0,
			Destruct  = 1
		};
		[DllImport("BattleCore", EntryPoint="BattleCoreGameInfoInterface_GLES_RegisterEventFunc")]
		public static extern IntPtr GLES_RegisterEventFunc();
		
		///////////////////////////////////////////////////////////
		// Bluetooth系
		///////////////////////////////////////////////////////////
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_SetDelayFrame")]
		public static extern void Bluetooth_SetDelayFrame(int value);

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_Disconnect")]
		public static extern void Bluetooth_Disconnect();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_SetRoomIndex")]
		public static extern void Bluetooth_SetRoomIndex(int index);
		
		/// <summary>
		/// Returns a pointer and reports its length through size. Copy size bytes out, for example
		/// with Marshal.Copy into a new byte[size], to keep them as managed data.
		/// </summary>
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_GetDebugString")]
		public static extern IntPtr Bluetooth_GetDebugString(int index, out int size);

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_SetMaxReservedFrames")]
		public static extern void Bluetooth_SetMaxReservedFrames(int value);

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_SendUserCheckPacket")]
		public static extern void Bluetooth_SendUserCheckPacket();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_CheckUser")]
		public static extern int Bluetooth_CheckUser();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_ResetUserCheck")]
		public static extern void Bluetooth_ResetUserCheck();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_Search")]
		public static extern void Bluetooth_Search();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_StartClient")]
		public static extern void Bluetooth_StartClient();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_StartServer")]
		public static extern void Bluetooth_StartServer();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_IsServerAuthCleared")]
		public static extern int Bluetooth_IsServerAuthCleared();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_GetStageId")]
		public static extern int Bluetooth_GetStageId();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_CheckAuth")]
		public static extern int Bluetooth_CheckAuth();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_IsAuthCleared")]
		public static extern int Bluetooth_IsAuthCleared();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_GetDeviceInfoNum")]
		public static extern int Bluetooth_GetDeviceInfoNum();

		/// <summary>
		/// Uses the same pointer-plus-size pattern as Bluetooth_GetDebugString, selected by index;
		/// Bluetooth_GetDeviceInfoNum returns an int count alongside it.
		/// </summary>
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_GetDeviceInfo")]
		public static extern IntPtr Bluetooth_GetDeviceInfo(int index, out int size);

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_SendInvitationToChild")]
		public static extern void Bluetooth_SendInvitationToChild(int index);

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_AcceptInvitation")]
		public static extern void Bluetooth_AcceptInvitation();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_Initialize")]
		public static extern void Bluetooth_Initialize();

		/// <summary>
		/// Name kept as declared; EntryPoint must match the exported native symbol character for
		/// character, so renaming the C# method is possible only if EntryPoint stays as it is.
		/// </summary>
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_DenayInvitation")]
		public static extern void Bluetooth_DenayInvitation();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_Cancel")]
		public static extern void Bluetooth_Cancel();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_GetChildDeviceList")]
		public static extern void Bluetooth_GetChildDeviceList();

		/// <summary>
		/// The name is not marshaled automatically. The caller supplies an unmanaged buffer and
		/// passes its length in size, for example bytes copied into memory from
		/// Marshal.AllocHGlobal.
		/// </summary>
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_SetDisplayName")]
		public static extern void Bluetooth_SetDisplayName(IntPtr name, int size);

		/// <summary>
		/// Unlike Bluetooth_SetDisplayName, no length goes with this pointer.
		/// </summary>
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_SetVersion")]
		public static extern void Bluetooth_SetVersion(IntPtr version);

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_IsConnected")]
		public static extern int Bluetooth_IsConnected();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_StopBrowsing")]
		public static extern int Bluetooth_StopBrowsing();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_Cleanup")]
		public static extern void Bluetooth_Cleanup();

		/// <summary>
		/// The caller supplies an unmanaged buffer and its byte count. A managed byte[] must first
		/// be pinned, for example with GCHandle, or copied into allocated unmanaged memory.
		/// </summary>
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_SendPacket")]
		public static extern void Bluetooth_SendPacket(IntPtr buffer, int buffer_size);

		/// <summary>
		/// Besides the returned pointer, result and size come back through out parameters; size
		/// gives how many bytes to copy out with Marshal.Copy.
		/// </summary>
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_GetPacket")]
		public static extern IntPtr Bluetooth_GetPacket(out int result, out int size);

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_Update")]
		public static extern void Bluetooth_Update();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_SendRematch")]
		public static extern void Bluetooth_SendRematch(int mode);

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_IsRematch")]
		public static extern int Bluetooth_IsRematch();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_OnRematchEndClicked")]
		public static extern void Bluetooth_OnRematchEndClicked();

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_OnErrorDialogClicked")]
		public static extern void Bluetooth_OnErrorDialogClicked();
		
		/// <summary>
		/// A delegate passed to any SetDelegate_ function must stay referenced from managed code,
		/// for example in a static field, for as long as native code may call it. Otherwise the
		/// garbage collector can collect it, and the native callback then points at freed code.
		/// </summary>
		public delegate void onErrorDialogShownDelegate(int errorCode);
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_SetDelegate_OnErrorDialogShown")]
		public static extern void SetDelegate_OnErrorDialogShown(onErrorDialogShownDelegate func);

		/// <summary>
		/// The inviter's name arrives as a pointer plus length, mirroring Bluetooth_SetDisplayName,
		/// and must be converted inside the callback.
		/// </summary>
		public delegate void onInvitationReceivedDelegate(IntPtr name, int size);
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_SetDelegate_OnInvitationReceived")]
		public static extern void SetDelegate_OnInvitationReceived(onInvitationReceivedDelegate func);

		public delegate void onRematchDialogShownDelegate();
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_SetDelegate_OnRematchDialogShownDelegate")]
		public static extern void SetDelegate_OnRematchDialogShownDelegate(onRematchDialogShownDelegate func);

		public delegate void onMenuFightClickedDelegate();
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_SetDelegate_OnMenuFightClickedDelegate")]
		public static extern void SetDelegate_OnMenuFightClickedDelegate(onMenuFightClickedDelegate func);

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_SendMenuFightClickPacket")]
		public static extern void Bluetooth_SendMenuFightClickPacket(int mode);


		/// <summary>
		/// Received by value through onPrefighterInfoReceivedDelegate; Sequential layout means the
		/// field order here must match the native struct.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct BluetoothPrefighterInfo {
			public int          m_chara_id;
			public int          m_chara_rarity;
			public int          m_attribute;
			public float        m_power;
			public float        m_life;
			public int          m_level;
			/// <summary>
			/// ByValArray embeds exactly 9 Int16 values inline in the struct instead of a pointer,
			/// so the marshaler copies them into a new managed array on each callback.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
			public Int16[]      waza_type;
		};

		/// <summary>
		/// The fighter's fields are sent as separate arguments rather than as
		/// BluetoothPrefighterInfo. card_type is marshaled as a pointer to its first element, and
		/// no length argument goes with it.
		/// </summary>
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_SendPrefighterInfo")]
		public static extern void Bluetooth_SendPrefighterInfo(int chara_id, int rarity, int attribute, float power, float life, int level, int[] card_type);

		/// <summary>
		/// The struct arrives by value, so changes made to info inside the handler stay on the
		/// managed copy.
		/// </summary>
		public delegate void onPrefighterInfoReceivedDelegate(BluetoothPrefighterInfo info);
		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_SetDelegate_OnPrefighterInfoReceivedDelegate")]
		public static extern void SetDelegate_OnPrefighterInfoReceivedDelegate(onPrefighterInfoReceivedDelegate func);

		[DllImport ("BattleCore", EntryPoint="BattleCoreGameInfoInterface_Bluetooth_IsHost")]
		public static extern int Bluetooth_IsHost();

		///////////////////////////////////////////////////////////
		// CPU-AI系
		///////////////////////////////////////////////////////////
		[Serializable]
		public struct CpuAIInfo
		{
			/// <summary>
			/// C# structs get sequential layout by default, so even without the attribute the field
			/// order is what CpuAI_SetupCpuAIInfo hands to native code by reference.
			/// </summary>
			public float distance;			// カード構え時の距離
			public int counter_card_delay_min;// カウンターカードの反応遅延時間（FPF）（下限）
			public int counter_card_delay_max;// カウンターカードの反応遅延時間（FPF）（上限）
			public int counter_right_back_percent;// カウンターカードが決まった時に相手が自機に向く判定の割合（0～100で確率を表す）
			public float wall_back_distance;	// 壁判定からのcpu専用後方距離
		}

		[Serializable]
		public struct CpuAIManagementData
		{
			/// <summary>
			/// Made only of int fields, so arrays of this struct are blittable and can be passed to
			/// CpuAI_SetupCpuAIManagementDB without per-element conversion; the field order must
			/// match the native table.
			/// </summary>
			public int              id;                         // ID
			public int              cpu_management_group_id;    // 管理グループID
			public int              threshold_hp;               // 行動移行HP閾値割合(HP% 0 - 100)
			public int              threshold_time;             // 行動タイムリミット(FPF)
			public int              odds_normal_attack;         // 通常攻撃発動確率(0 - 100)
			public int              odds_tap_combo;             // タップコンボ攻撃発動確率(0 - 100)
			public int              odds_hold;                  // ホールド攻撃発動確率(0 - 100)
			public int              odds_card;                  // カード攻撃発動確率(0 - 100)
			public int              odds_finish_blow;           // フィニッシュ攻撃発動確率(0 - 100)
			public int              odds_special_attack;        // 必殺技発動確率(0 - 100)
			public int              no_card_action_set_id;      // NoCard時使用ActionSetID
			public int              override_action_set_id;     // 上書きActionSetID
			public int              opponent_down_ai_group_id;  // 相手ダウン時AIグループID

			public int              counter_attack_by_guard_odds;
			public int              counter_attack_by_card_odds;
			public int              counter_hold_odds;
			public int              counter_card_odds;
			public int              counter_special_attack_by_guard_odds;
			public int              counter_back;

			public int              biattack_air;
			public int              biattack_stun;
			public int              biattack_guard_stun;
			public int              standup_guard_odds;

			public int              counter_attack_by_action_odds;
			public int              counter_attack_action_set_id;
			public int              counter_hold_by_action_odds;
			public int              counter_hold_action_set_id;
			public int              counter_card_by_action_odds;
			public int              counter_card_action_set_id;
			public int              counter_special_by_action_odds;
			public int              counter_special_action_set_id;
			public int              counter_shot_by_action_odds;
			public int              counter_shot_action_set_id;
			public int              counter_rasing_demon_by_action_odds;
			public int              counter_rasing_demon_action_set_id;
			public int              biattack_air_by_action_odds;
			public int              biattack_air_action_set_id;
			public int              biattack_stun_by_action_odds;
			public int              biattack_stun_action_set_id;
			public int              biattack_guard_stun_by_action_odds;
			public int              biattack_guard_stun__action_set_id;
		};

		[Serializable]
		public struct CommandData
		{
			/// <summary>
			/// Same rule as CpuAIManagementData: all ints, blittable, order fixed by the native
			/// table that CpuAI_SetupCommandDB loads.
			/// </summary>
			public int id;					// ID
			public int command;				// コマンドID
			public int waza_type;			// 技種別
			public int waza_card_id;		// 技カードID
		};

		[Serializable]
		public struct ActionData
		{
			public int id;					// ID
			public int action_set_id;		// ActionSetID
			public int action_type;			// ActionType
			public int character_id;		// 使用キャラクターID
			public int action_group_id;		// ActionGroupID
			public int guard_cancel;		// ガードキャンセル可
			public int having_command_id;	// 必要コマンド
			public int frame_length;		// フレーム長
			public int odds;				// トリガー割合
		};
		
		[Serializable]
		public struct CpuAICharacterData
		{
			/// <summary>
			/// Mixes int and float fields, all blittable, so CpuAI_SetupCharacterDB receives the
			/// array as one block.
			/// </summary>
			public int          id;                     // ID
			public int          character_id;           // キャラクターID
			public float        near_distance;          // 至近距離
			public float        middle_distance;        // 中距離
			public float        far_distance;           // 遠距離
		};

		/// <summary>
		/// Passed by ref, so native code reads the caller's struct in place rather than a boxed
		/// copy.
		/// </summary>
		[DllImport("BattleCore", EntryPoint="BattleCoreGameInfoInterface_CpuAI_SetupCpuAIInfo")]
		public static extern void CpuAI_SetupCpuAIInfo(ref CpuAIInfo info);

		/// <summary>
		/// Each Setup*DB call takes an array plus a separate count; pass array.Length so the count
		/// never exceeds the number of elements actually marshaled.
		/// </summary>
		[DllImport("BattleCore", EntryPoint="BattleCoreGameInfoInterface_CpuAI_SetupCommandDB")]
		public static extern void CpuAI_SetupCommandDB(CommandData[] commandDB, int command_num);

		/// <summary>
		/// Method name kept as declared; it maps to the CpuAI_SetupActionDB entry point through
		/// EntryPoint.
		/// </summary>
		[DllImport("BattleCore", EntryPoint="BattleCoreGameInfoInterface_CpuAI_SetupActionDB")]
		public static extern void CpuAI_SetupAcitonDB(ActionData[] actionDB, int action_num);

		[DllImport("BattleCore", EntryPoint="BattleCoreGameInfoInterface_CpuAI_SetupCpuAIManagementDB")]
		public static extern void CpuAI_SetupCpuAIManagementDB(CpuAIManagementData[] managementDB, int management_num);

		[DllImport("BattleCore", EntryPoint="BattleCoreGameInfoInterface_CpuAI_SetupCharacterDB")]
		public static extern void CpuAI_SetupCharacterDB(CpuAICharacterData[] characterDB, int character_num);

	};
}
