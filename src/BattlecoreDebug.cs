/*
 * Gives managed callers a typed way to drive the native battle engine. Each EngineEvent helper
 * packs its arguments into a struct or an integer, then passes a Type code, a pointer and a byte
 * size to Engine.SendEvent. Two transport patterns are used. Blittable structs live on the stack
 * and are passed by address. Structs holding strings are copied into CoTaskMem with
 * Marshal.StructureToPtr, then destroyed and freed once the call returns. A few events carry their
 * single value in the pointer itself with size 0, and DebugFuncs separately unpacks the channels
 * of a packed debug color.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviDor.BattleCore
{
	public class DebugFuncs
	{
		/// <summary>
		/// The color is read as a 32-bit value: red in the low byte, green in bits 8-15, blue in
		/// bits 16-23 and alpha in the top byte. For 0x80FF4020 this yields red 0x20, green 0x40,
		/// blue 0xFF and alpha 0x80.
		/// </summary>
		public static byte GetRedFromDebugColor(DebugColor col) { return (byte) (((uint) col) & 0xff); }
		public static byte GetBlueFromDebugColor(DebugColor col) { return (byte) ((((uint) col) >> 16) & 0xff); }
		public static byte GetGreenFromDebugColor(DebugColor col) { return (byte) ((((uint) col) >> 8) & 0xff); }
		public static byte GetAlphaFromDebugColor(DebugColor col) { return (byte) ((((uint) col) >> 24) & 0xff); }
	}

	public partial class EngineEvent
	{
		/// <summary>
		/// Points at caller-owned bytes instead of holding a copy; see ApplyGameParam for how long
		/// that pointer stays valid.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct ApplyGameParamArg
		{
			public IntPtr ptr;
			public int length;
		}

		/// <summary>
		/// One deck entry as laid out inside SetPlayerCharacterArg. mothead_name is marshalled as
		/// an ANSI string pointer, so the struct is not blittable and must go through
		/// Marshal.StructureToPtr.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct DeckCardInfo
		{
			public uint card_id;
			[MarshalAs(UnmanagedType.LPStr)] public string mothead_name;
			public int cool_time;
			public int attrib;
			public int rarity;
			public int level;
			public int waza_type;
			public int buff_index;
			public float damage;
			public float chip_damage;
		};

		/// <summary>
		/// Has no StructLayout attribute, but C# structs default to sequential layout, which is the
		/// order the marshalled copy follows.
		/// </summary>
		public struct SetPlayerCharacterArg
		{
			public int player_no;
			public int chara_id;
			public int chara_var;
			public Constants.PlayerCharacterAttribute chara_attr;
			public int cpu_management_group_id;
			public int cpu_action_set_id;
			public int chara_rarity;
			public int buff_index;
			public float life;
			public float life_max;
			public int rage_bonus;
			public int level;
			public int usable_card_num;
			[MarshalAs(UnmanagedType.LPStr)] public string name;
			[MarshalAs(UnmanagedType.LPStr)] public string settings;
			[MarshalAs(UnmanagedType.LPStr)] public string hidden_settings;
			[MarshalAs(UnmanagedType.LPStr)] public string additional_settings;
			/// <summary>
			/// Both arrays are inline fixed blocks: the marshalled struct reserves room for exactly
			/// 9 cards and 17 item ids, which is why SetPlayerCharacter resizes both arrays first.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)] public DeckCardInfo[] card_info;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)] public uint[] equip_item_list;
		};

		/// <summary>
		/// Because arg is passed by ref, the resized arrays replace the caller's own. The
		/// marshalled copy, including the unmanaged strings StructureToPtr allocates, exists only
		/// for the duration of SendEvent.
		/// </summary>
		public static void SetPlayerCharacter(ref SetPlayerCharacterArg arg)
		{
			// A missing array becomes nine default entries. A wrong-length array is copied into a
			// new nine-slot array, so 4 cards keep their order and gain 5 zeroed slots, while 12
			// cards keep only the first 9.
			if (arg.card_info == null)
			{
				arg.card_info = new DeckCardInfo[9];
			}
			else if (arg.card_info.Length != 9)
			{
				DeckCardInfo[] tmp = arg.card_info;
				arg.card_info = new DeckCardInfo[9];
				for (int i = 0; i < Math.Min(tmp.Length, 9); i++)
				{
					arg.card_info[i] = tmp[i];
				}
			}
			// Same normalisation for the 17 equipment ids: a missing or short list is zero-filled,
			// and a longer list is cut to its first 17 values.
			if (arg.equip_item_list == null)
			{
				arg.equip_item_list = new uint[17];
			}
			else if (arg.equip_item_list.Length != 17)
			{
				uint[] tmp = arg.equip_item_list;
				arg.equip_item_list = new uint[17];
				for (int i = 0; i < Math.Min(tmp.Length, 17); i++)
				{
					arg.equip_item_list[i] = tmp[i];
				}
			}

			IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(SetPlayerCharacterArg)));
			Marshal.StructureToPtr(arg, ptr, false);
			Engine.SendEvent(EngineEvent.Type.SetPlayerCharacter, ptr, (uint) Marshal.SizeOf(typeof(SetPlayerCharacterArg)));
			// DestroyStructure must run before FreeCoTaskMem, because it frees the string copies
			// referenced from inside the block; freeing the block first would lose those pointers.
			Marshal.DestroyStructure(ptr, typeof(SetPlayerCharacterArg));
			Marshal.FreeCoTaskMem(ptr);
		}

		/// <summary>
		/// Events with no payload pass IntPtr.Zero and size 0.
		/// </summary>
		public static void StartLoadMothead()
		{
			Engine.SendEvent(EngineEvent.Type.StartLoadMothead, IntPtr.Zero, 0);
		}

		public static void ResetAll()
		{
			Engine.SendEvent(EngineEvent.Type.ResetAll, IntPtr.Zero, 0);
		}

		public static void GoNextRound()
		{
			Engine.SendEvent(EngineEvent.Type.GoNextRound, IntPtr.Zero, 0);
		}

		private struct SetNoDamageArg
		{
			public int mode;
		};

		/// <summary>
		/// param is a blittable local, so its address can be handed over directly without pinning
		/// or copying. That pointer is only meaningful until SendEvent returns.
		/// </summary>
		public static unsafe void SetNoDamage(int mode)
		{
			SetNoDamageArg param;
			param.mode = mode;
			Engine.SendEvent(Type.SetNoDamage, new IntPtr(&param), (uint)sizeof(SetNoDamageArg));
		}

		private struct SetGameEnvArg
		{
			public int game_type;
			public int battle_time;
			public int main_rule;
			public uint sub_rule;
		};

		/// <summary>
		/// The rule enums are narrowed to the native field types: main_rule as int, sub_rule as
		/// uint.
		/// </summary>
		public static unsafe void SetGameEnv(int game_type, int battle_time, GameMainRule main_rule, GameSubRule sub_rule)
		{
			SetGameEnvArg param;
			param.game_type = game_type;
			param.battle_time = battle_time;
			param.main_rule = (int)main_rule;
			param.sub_rule = (uint)sub_rule;
			Engine.SendEvent(Type.SetGameEnv, new IntPtr(&param), (uint)sizeof(SetGameEnvArg));
		}

		private struct SetStageArg
		{
			public int stage_no;
			public int buff_index;
		};

		public static unsafe void SetStage(int stage_no, int buff_index)
		{
			SetStageArg param;
			param.stage_no = stage_no;
			param.buff_index = buff_index;
			Engine.SendEvent(Type.SetStage, new IntPtr(&param), (uint)sizeof(SetStageArg));
		}

		private struct PlayWazaArg
		{
			public int player_no;
			[MarshalAs(UnmanagedType.LPStr)] public string mothead_name;
		};

		/// <summary>
		/// Uses the same allocate, marshal, send, destroy, free sequence as SetPlayerCharacter,
		/// because mothead_name must be converted to an unmanaged ANSI string.
		/// </summary>
		public static void PlayWaza(int player_no, string mothead_name)
		{
			PlayWazaArg param = new PlayWazaArg();
			param.player_no = player_no;
			param.mothead_name = mothead_name;

			IntPtr param_ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(param));
			Marshal.StructureToPtr(param, param_ptr, false);
			Engine.SendEvent(Type.PlayWaza, param_ptr, (uint)Marshal.SizeOf(typeof(PlayWazaArg)));
			Marshal.DestroyStructure(param_ptr, typeof(PlayWazaArg));
			Marshal.FreeCoTaskMem(param_ptr);
		}

		private struct ShowModelForViewerArg
		{
			public int player_no;
			public int is_show;
		};

		public static unsafe void ShowModelForViewer(int player_no, bool is_show)
		{
			ShowModelForViewerArg param;
			param.player_no = player_no;
			// The bool is sent as int 1 or 0, so the field keeps a fixed four-byte size in the
			// struct.
			param.is_show = is_show ? 1 : 0;
			Engine.SendEvent(Type.ShowModelForViewer, new IntPtr(&param), (uint)sizeof(ShowModelForViewerArg));
		}

		/// <summary>
		/// The string is encoded as UTF-8 without a trailing zero byte, so the length field is what
		/// bounds the data. A null string throws from GetBytes before any event is sent.
		/// </summary>
		public static void ApplyGameParam(String param_data)
		{
			ApplyGameParam(System.Text.Encoding.UTF8.GetBytes(param_data));
		}

		/// <summary>
		/// fixed pins the array so the garbage collector cannot move it while SendEvent reads it;
		/// the pointer stored in param is valid only inside the fixed block. An empty array gives a
		/// null pointer with length 0, and a null array throws at param_data.Length.
		/// </summary>
		public static unsafe void ApplyGameParam(byte[] param_data)
		{
			ApplyGameParamArg param;
			fixed (byte* data = param_data)
			{
				param.ptr = new IntPtr(data);
				param.length = param_data.Length;
				Engine.SendEvent(Type.ApplyGameParam, new IntPtr(&param), (uint)sizeof(ApplyGameParamArg));
			}
		}

		/// <summary>
		/// The flag travels as the pointer value itself (1 or 0) with size 0, so no buffer is
		/// involved.
		/// </summary>
		public static void SetPause(bool pause_f)
		{
			Engine.SendEvent(EngineEvent.Type.SetPause, new IntPtr(pause_f ? 1 : 0), 0);
		}

		public static void RequestGiveUp()
		{
			Engine.SendEvent(EngineEvent.Type.GiveUp, IntPtr.Zero, 0);
		}

		public static void FinishMakuai()
		{
			Engine.SendEvent(EngineEvent.Type.FinishMakuai, IntPtr.Zero, 0);
		}

		private struct SetCardDealModeArg
		{
			public int player_no;
			public int mode;
		};

		public static unsafe void SetCardDealMode(int player_no, int mode)
		{
			SetCardDealModeArg param;
			param.player_no = player_no;
			param.mode = mode;
			Engine.SendEvent(Type.SetCardDealMode, new IntPtr(&param), (uint)sizeof(SetCardDealModeArg));
		}

		private struct DealCardArg
		{
			public int player_no;
			public int card_id;
			public int is_full;
		};
		
		public static unsafe void DealCard(int player_no, int card_id, bool is_full)
		{
			DealCardArg param;
			param.player_no = player_no;
			param.card_id = card_id;
			param.is_full = is_full ? 1 : 0;
			Engine.SendEvent(Type.DealCard, new IntPtr(&param), (uint)sizeof(DealCardArg));
		}

		private struct SetAutoRecoveryLifeModeArg
		{
			public int player_no;
			public int sw;
		}

		public static unsafe void SetAutoRecoveryLifeMode(int player_no, bool enable)
		{
			SetAutoRecoveryLifeModeArg param;
			param.player_no = player_no;
			param.sw = enable ? 1 : 0;
			Engine.SendEvent(Type.SetAutoRecoveryLifeMode, new IntPtr(&param), (uint)sizeof(SetAutoRecoveryLifeModeArg));
		}

		private struct PlayMotheadArg
		{
			public int player_no;
			[MarshalAs(UnmanagedType.LPStr)] public string mothead_name;
		};

		public static void PlayMothead(int player_no, string mothead_name)
		{
			PlayMotheadArg param = new PlayMotheadArg();
			param.player_no = player_no;
			param.mothead_name = mothead_name;
			IntPtr param_ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(param));
			Marshal.StructureToPtr(param, param_ptr, false);
			Engine.SendEvent(Type.PlayMothead, param_ptr, (uint)Marshal.SizeOf(typeof(PlayMotheadArg)));
			Marshal.DestroyStructure(param_ptr, typeof(PlayMotheadArg));
			Marshal.FreeCoTaskMem(param_ptr);
		}

		/// <summary>
		/// Every field is a byte and the layout is sequential, so the struct is blittable and its
		/// in-memory form matches Marshal.SizeOf. GetDebugOption relies on this by passing the
		/// address of a managed instance. Adding, removing or reordering fields changes that
		/// layout.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct DebugOptionData
		{
			public byte result_code;

			public byte system_show_fps;
			public byte system_show_battlecore_tick;
			public byte system_show_used_memory;
			public byte system_show_load_info;
			public byte system_show_lod_level;
			public byte system_restrict_lod;
			public byte system_emulate_2p;
			public byte system_send_battlecore_event;

			public byte battle_mothead_monitor;
			public byte battle_position_reset;
			public byte battle_no_damage;
			public byte battle_delay_frame;
			public byte battle_end_request;
			public byte battle_enable_interpol;
			public byte battle_kill_player;
			public byte battle_play_appear;
			public byte battle_play_win;
			public byte battle_play_backbattle;
			public byte battle_disable_auto_guard;
			public byte battle_force_auto_guard;
			public byte battle_output_eventlog;
			public byte battle_unlimit_special_attack;
			public byte battle_card_point_full;
			public byte battle_disable_shuffle_cards;
			public byte battle_display_calcbone_time;

			public byte hit_show_attack_hit;
			public byte hit_show_yarare_hit;
			public byte hit_show_body_hit;
			public byte hit_show_attackyarare_hit;
			public byte hit_show_showcase_hit;

			/// <summary>
			/// VERSION.NO is sent with both the get and the set request, alongside the buffer, so
			/// the native side can match the layout it receives.
			/// </summary>
			public enum VERSION : int
			{
				NO = 13,
			};
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct GetDebugOptionDataArg
		{
			public IntPtr outbuf;
			public uint outbuf_size;
			public int outbuf_version;
		}

		/// <summary>
		/// r is zeroed and result_code set to 0 before the call. The struct is returned by value,
		/// so the caller gets whatever was stored in r during SendEvent, or all zeros if nothing
		/// was.
		/// </summary>
		public static unsafe DebugOptionData GetDebugOption()
		{
			DebugOptionData r = new DebugOptionData();

			r.result_code = 0;
			GetDebugOptionDataArg param;
			// outbuf_size tells the receiver how many bytes it may write at outbuf.
			param.outbuf_size = (uint)Marshal.SizeOf(typeof(DebugOptionData));
			param.outbuf_version = (int)DebugOptionData.VERSION.NO;
			param.outbuf = new IntPtr(&r);

			Engine.SendEvent(Type.GetDebugOption, new IntPtr(&param), (uint)Marshal.SizeOf(typeof(GetDebugOptionDataArg)));
			return r;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct SetDebugOptionDataArg
		{
			public int outbuf_version;
			public DebugOptionData data;
		}

		/// <summary>
		/// The options are copied by value into param after the version number, so the whole
		/// request travels as one contiguous block.
		/// </summary>
		public static unsafe void SetDebugOption(DebugOptionData data)
		{
			SetDebugOptionDataArg param;
			param.outbuf_version = (int)DebugOptionData.VERSION.NO;
			param.data = data;

			Engine.SendEvent(Type.SetDebugOption, new IntPtr(&param), (uint)Marshal.SizeOf(param));
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct RequestReloadArg
		{
			public enum RequestType : int
			{
				TYPE_MOTHEAD = 0,
				TYPE_GAMEPARAM = 1,
				TYPE_EVENTLIST = 2,
			};

			public RequestType type;
			public int param0;
			public int param1;
		}

		/// <summary>
		/// Only the mothead reload uses param0, carrying player_no_bit unchanged; the other two
		/// reload requests set both params to 0.
		/// </summary>
		public static unsafe void RequestReloadMotHead(int player_no_bit)
		{
			RequestReloadArg param;
			param.type = RequestReloadArg.RequestType.TYPE_MOTHEAD;
			param.param0 = player_no_bit;
			param.param1 = 0;

			Engine.SendEvent(Type.RequestReload, new IntPtr(&param), (uint)Marshal.SizeOf(param));
		}

		public static unsafe void RequestReloadGameParameter()
		{
			RequestReloadArg param;
			param.type = RequestReloadArg.RequestType.TYPE_GAMEPARAM;
			param.param0 = 0;
			param.param1 = 0;

			Engine.SendEvent(Type.RequestReload, new IntPtr(&param), (uint)Marshal.SizeOf(param));
		}

		public static unsafe void RequestReloadEventlist()
		{
			RequestReloadArg param;
			param.type = RequestReloadArg.RequestType.TYPE_EVENTLIST;
			param.param0 = 0;
			param.param1 = 0;

			Engine.SendEvent(Type.RequestReload, new IntPtr(&param), (uint)Marshal.SizeOf(param));
		}

		/// <summary>
		/// Declared as a class with sequential layout, so StructureToPtr marshals its fields as it
		/// would a struct. The -1 and 0 defaults are what the engine receives for any field the
		/// caller leaves untouched.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class RequestMotionViewerArg
		{
			public int player_no = -1;
			public int chara_id = -1;
			public int chara_var = -1;

			[MarshalAs(UnmanagedType.LPStr)]
			public string motion_name;
			public float frame = -1;
			public float speed = -1;
			public sbyte loop = -1;
			public sbyte pause = -1;
			public sbyte reverse = -1;
			public sbyte refresh = -1;

			public sbyte stepplay = 0;
		}

		/// <summary>
		/// arg must not be null: Marshal.SizeOf on a null instance throws before anything is
		/// allocated.
		/// </summary>
		public static void RequestMotionViewer(RequestMotionViewerArg arg)
		{
			IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(arg));
			Marshal.StructureToPtr(arg, ptr, false);
			Engine.SendEvent(EngineEvent.Type.RequestMotionViewer, ptr, (uint) Marshal.SizeOf(typeof(RequestMotionViewerArg)));
			Marshal.DestroyStructure(ptr, typeof(RequestMotionViewerArg));
			Marshal.FreeCoTaskMem(ptr);
		}

		public static void SetDebugPause(bool pause_f)
		{
			Engine.SendEvent(EngineEvent.Type.SetDebugPause, (pause_f) ? new IntPtr(1) : IntPtr.Zero, 0);
		}

		/// <summary>
		/// The flag value is carried in the pointer argument with size 0. The uint cast keeps it
		/// non-negative when it is widened into the IntPtr.
		/// </summary>
		public static void SetDebugFlag(DebugFlag flag)
		{
			Engine.SendEvent(EngineEvent.Type.SetDebugFlag, new IntPtr((uint) flag) , 0);
		}

		public static void UnsetDebugFlag(DebugFlag flag)
		{
			Engine.SendEvent(EngineEvent.Type.UnsetDebugFlag, new IntPtr((uint) flag) , 0);
		}

		/// <summary>
		/// The player number is passed as the pointer value, not as a buffer.
		/// </summary>
		public static void ResetCard(int player_no)
		{
			Engine.SendEvent(EngineEvent.Type.ResetCard, new IntPtr(player_no) , 0);
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct SetPositionArg
		{
			public int player_no;
			public float distance_wall;
			public float distance_chara;
		}

		public static unsafe void SetPosition(int player_no, float distance_wall, float distance_chara)
		{
			SetPositionArg param;
			param.player_no = player_no;
			param.distance_wall = distance_wall;
			param.distance_chara = distance_chara;

			Engine.SendEvent(Type.SetPosition, new IntPtr(&param), (uint)Marshal.SizeOf(param));
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct RegisterWeaponTraceData
		{
			public int player_no;
			public int id;
			public float pos_top_x;
			public float pos_top_y;
			public float pos_top_z;
			public float pos_bottom_x;
			public float pos_bottom_y;
			public float pos_bottom_z;
			[MarshalAs(UnmanagedType.LPStr)] public string parent_bone_name;
		}

		/// <summary>
		/// Only the x, y and z of each point are copied, flattened into six floats. parent is
		/// marshalled as an ANSI string, so the CoTaskMem path is used.
		/// </summary>
		public static void RegisterWeaponTrace(int player_no, int id, string parent, Vector pos_top, Vector pos_bottom)
		{
			RegisterWeaponTraceData arg = new RegisterWeaponTraceData();
			arg.player_no = player_no;
			arg.id = id;
			arg.parent_bone_name = parent;
			arg.pos_top_x = pos_top.x;
			arg.pos_top_y = pos_top.y;
			arg.pos_top_z = pos_top.z;
			arg.pos_bottom_x = pos_bottom.x;
			arg.pos_bottom_y = pos_bottom.y;
			arg.pos_bottom_z = pos_bottom.z;

			IntPtr param_ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(arg));
			Marshal.StructureToPtr(arg, param_ptr, false);
			Engine.SendEvent(Type.RegisterWeaponTrace, param_ptr, (uint)Marshal.SizeOf(arg));
			Marshal.DestroyStructure(param_ptr, typeof(RegisterWeaponTraceData));
			Marshal.FreeCoTaskMem(param_ptr);
		}

		/// <summary>
		/// Values are passed unchanged as event_id to BattleCoreEngineSendEvent, so each must match
		/// the number the native side expects. The codes below 0x00010000 and those from 0x00010000
		/// up form two separate groups.
		/// </summary>
		public enum Type
		{
			SetPlayerCharacter = 0x00000001,
			StartLoadMothead = 0x00000002,
			ResetAll = 0x00000003,
			GoNextRound = 0x00000004,
			SetNoDamage = 0x00000005,
			SetGameEnv = 0x00000006,
			SetStage = 0x00000007,
			PlayWaza = 0x00000008,
			ShowModelForViewer = 0x0000000A,
			ApplyGameParam = 0x0000000B,
			SetPause = 0x0000000C,
			GiveUp = 0x0000000D,
			FinishMakuai = 0x0000000E,
			SetCardDealMode = 0x0000000F,
			DealCard = 0x00000010,
			SetAutoRecoveryLifeMode = 0x00000011,
			StartLuaGC = 0x00000012,
			RegisterWeaponTrace = 0x00000013,

			PlayMothead = 0x00010000,
			GetDebugOption = 0x00010001,
			SetDebugOption = 0x00010002,
			RequestReload = 0x00010003,
			RequestMotionViewer = 0x00010004,
			SetDebugPause = 0x00010005,
			SetDebugFlag = 0x00010006,
			UnsetDebugFlag = 0x00010007,
			ResetCard = 0x00010008,
			SetPosition = 0x00010009,
		}
	}
}
