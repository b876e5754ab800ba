using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;

namespace ZalviDor.BattleCore
{
	public class BattleCorePlayerInterface
	{
		public struct HitObjectInfo
		{
			public short group_no;	// グループ番号
			public short index_no;	// 個体番号
			public AttrType attr;		// 属性
			public HitType type;		// 形状の種類
			public int parent;		// 親アドレス
			public float offset_x;	// オフセットＸ
			public float offset_y;	// オフセットＹ
			public float offset_z;	// オフセットＺ
			public float len_x;		// 中心点-Ｘ軸の長さ
			public float len_y;		// 中心点-Ｙ軸の長さ
			public float len_z;		// 中心点-Ｚ軸の長さ
			public float radius;	// 半径
			public float radius_min;// 最小の半径
			public float rate;		// 更新レート
			public float height;	// 高さ

			public enum AttrType : short
			{
				ATTR_ATTACK_HIT = 0,		// 攻撃当たり
				ATTR_YARARE_HIT,		// やられ当たり

				ATTR_BODY_HIT,		// 物体当たり
				ATTR_SHOWCASE_HIT,	// ケース当たり

				ATTR_GROUND_HIT,		// 地面当たり
				ATTR_WALL_HIT,		// 壁当たり

				ATTR_ENERGY_HIT,	// エネルギー当たり
				ATTR_ATTACK_YARARE_HIT,	// 攻撃用やられ
				ATTR_SHOT_WALL_HIT,	// 射撃用壁当たり

				ATTR_MAX,
			};

			public enum HitType : short
			{
				ST_BASE = 0,//当たり判定基底クラス
				ST_SPHERE,//球
				ST_CYLINDER_ALIGNED_Y,//Ｙ軸に沿った中空の筒
				ST_SOFTCYLINDER_ALINED_Y,//Ｙ軸に沿った高さ無限の柔らかいシリンダ
				ST_AABB,//ＡＡＢＢ
				ST_OBB,//ＯＢＢ
				ST_INFINITE_PLANE,//無限大平面
				ST_INV_ELLIPSE_PILLAR,//逆楕円柱
				ST_CAPSULE,//カプセル型
				ST_MAX,
				ST_REQUEST_DELETE,
			};
		}

		public enum ModelFlag : uint
		{
			cla_ShowTattoo = 0x01,	//!< クラッツ刺青表示
			asa_ShowChainSaw = 0x02,	//!< アサルトのチェンソー表示
			asa_ShowRocketL = 0x04,	//!< アサルトのロケット弾　左表示
			asa_ShowRocketR = 0x08,	//!< アサルトのロケット弾　右表示
			asa_BurnierBack = 0x10,	//!< アサルトの背中バーニア（輝度０で消えているかどうかの判定していた部分が変更になりました
			asa_BurnierLegLeft = 0x20,	//!< アサルトの足バーニア左（輝度０で消えているかどうかの判定していた部分が変更になりました
			asa_BurnierLegRight = 0x40,	//!< アサルトの足バーニア右（輝度０で消えているかどうかの判定していた部分が変更になりました
			asa_Head = 0x80,	//!< アサルトの頭の表示
			asa_Arm = 0x100,	//!< アサルトの手の表示
			mrx_Eye = 0x200,	//!< ミラージ目の表示　無しならmrx命令を使った時こそ表示ってイメージです
			yos_KatanaL = 0x400,	//!< ヨスガ刀の左側の表示
			yos_KatanaR = 0x800,	//!< ヨスガ刀の右側の表示　yosのaはkの逆です
			yos_KatanaLBack = 0x1000,	//!< 背中にしまった時に使用する
			yos_KatanaRBack = 0x2000,	//!< 背中にしまった時に使用する
			asa_SplitLeft = 0x4000,	//!< アサルトの分割パーツの左
			asa_SplitRight = 0x8000, //!< アサルトの分割パーツの右
			asa_SplitHead = 0x10000,	//!<アサルトの分割パーツの頭
			asa_SplitHip = 0x20000,	//!<アサルトの分割パーツの腰
		}

		[StructLayout(LayoutKind.Sequential)]
		public class WazaCardInfo
		{
			public uint id;//!< ワザカードの１固有のＩＤ
			public int point;//!< 消耗ポイント
			public int point_max;//!< 消耗ポイント最大数
			public int waza_type;//!< カードの属性
			public int guide;//!< ガイドゲージ増加量
			public int rarity;//!< カードレアリティ レアスペシャルとかのレアリティは、協力関係に有るのでそちらをサポートしてください
			public float precede_frame;//!< 先行入力可能
		};

		[StructLayout(LayoutKind.Sequential)]
		public class BuffInfo
		{
			public Constants.BuffType type;	// バフタイプ
			public int icon;	// バフアイコンの番号
			public int frame; //!< 残りフレーム数
			public int frame_max;//!< 最大フレーム数
		};

		[StructLayout(LayoutKind.Sequential)]
		private struct PlayerInfo_internal
		{
			public Vector pos;							// 座標  
			public float dir;							// 向き  
			public IntPtr hdr_rscname;					// メインモーションヘッダーの資源名
			public IntPtr hdr_name;						// 現在のメインモーションヘッダー

			public float frame;							// メインモーションフレーム
			public int frame_max;						// メインモーションフレーム カンスト延命時 std::numeric_limits<int>::max()
			public int abs_frame;						// ダメージ補正無視のフレーム数

			public IntPtr mot_name;						// 現在のメインモーション名
			public float mot_frame;						// メインモーションの時間
			public int mot_frame_max;					// メインモーションの時間のMaxフレーム

			public IntPtr hdr_reserve;					// メインモーションの中断前の状態
			public float life;							// ライフ
			public float life_max;						// Max ライフ
			public int combo_num;						// 通常コンボ回数
			public int chain_num;						// コンボチェイン回数
			public int wazarush_num;					// 行動隙キャンセル回数
			public int air_combo_num;					// 空中コンボ数

			public IntPtr facial_mot_name;				// 表情モーション名（contains?）
			public float facial_mot_frame;				// 表情モーションのフレーム
			public int facial_mot_frame_max;			// 表情モーションのMAXフレーム
			public IntPtr finger_mot_name_left;			// 左手表情モーション名（contains?）
			public float finger_mot_frame_left;			// 左手表情モーションのフレーム
			public int finger_mot_frame_max_left;		// 左手表情モーションのMAXフレーム
			public IntPtr finger_mot_name_right;		// 右手表情モーション名（contains?）
			public float finger_mot_frame_right;		// 右手表情モーションのフレーム
			public int finger_mot_frame_max_right;		// 右手表情モーションのMAXフレーム

			[MarshalAs(UnmanagedType.ByValArray, SizeConst=20)]
			public MotHeadHistory[] hdr_history;

			public int flag_info_num;
			public int mode_info_num;
			public int int_info_num;
			public int float_info_num;

			public IntPtr flag_info;
			public IntPtr mode_info;
			public IntPtr int_info;
			public IntPtr float_info;
			
			public IntPtr damage_adjust_str;				// ダメージ補正記憶

			public struct MotHeadHistory
			{
				public IntPtr hdr_name;
				public int frame;
			}

			public struct FlagInfo
			{
				public IntPtr name;
				[MarshalAs(UnmanagedType.Bool)] public bool value;
			}

			public struct ModeInfo
			{
				public IntPtr name;
				public IntPtr value;
			}

			public struct IntInfo
			{
				public IntPtr name;
				public int value;
			}

			public struct FloatInfo
			{
				public IntPtr name;
				public float value;
			}
			
		}

		public struct PlayerInfo
		{
			// モーションヘッダー履歴  
			public struct MotHeadHistory
			{
				public string hdr_name;	// 再生していたメインモーションヘッダー 
				public int frame;		// ヘッダーを切り替えたフレーム 
			};
		
			public Vector pos;							// 座標  
			public float dir;							// 向き  
			public string hdr_rscname;					// メインモーションヘッダーの資源名
			public string hdr_name;						// 現在のメインモーションヘッダー

			public float frame;							// メインモーションフレーム
			public int frame_max;						// メインモーションフレーム カンスト延命時 std::numeric_limits<int>::max()
			public int abs_frame;						// ダメージ補正無視のフレーム数

			public string mot_name;						// 現在のメインモーション名
			public float mot_frame;						// メインモーションの時間
			public int mot_frame_max;					// メインモーションの時間のMaxフレーム

			public string hdr_reserve;					// メインモーションの中断前の状態
			public float life;							// ライフ
			public float life_max;						// Max ライフ
			public int combo_num;						// 通常コンボ回数
			public int chain_num;						// コンボチェイン回数
			public int wazarush_num;					// 行動隙キャンセル回数
			public int air_combo_num;					// 空中コンボ数

			public string facial_mot_name;				// 表情モーション名（contains?）
			public float facial_mot_frame;				// 表情モーションのフレーム
			public int facial_mot_frame_max;			// 表情モーションのMAXフレーム
			public string finger_mot_name_left;			// 左手表情モーション名（contains?）
			public float finger_mot_frame_left;			// 左手表情モーションのフレーム
			public int finger_mot_frame_max_left;		// 左手表情モーションのMAXフレーム
			public string finger_mot_name_right;		// 右手表情モーション名（contains?）
			public float finger_mot_frame_right;		// 右手表情モーションのフレーム
			public int finger_mot_frame_max_right;		// 右手表情モーションのMAXフレーム

			public MotHeadHistory[] hdr_history;

			// フラグ情報  
			public struct FlagInfo
			{
				public string name;
				public bool value;
			}

			// モード情報  
			public struct ModeInfo
			{
				public string name;
				public string value;
			}

			// 数値情報  
			public struct IntInfo
			{
				public string name;
				public int value;
			}

			// 数値情報  
			public struct FloatInfo
			{
				public string name;
				public float value;
			}

			public FlagInfo[] flag_info;
			public ModeInfo[] mode_info;
			public IntInfo[] int_info;
			public FloatInfo[] float_info;
			
			public string damage_adjust_str;
		};

		private int[] m_damage_array = new int[1];
		private static int[] m_damage_zero_array = Enumerable.Empty<int>().ToArray();
		
		private WazaCardInfo[] m_waza_card_info;
		private BuffInfo[] m_buff_info;
		private bool[] m_flag_array;

		public BattleCorePlayerInterface(int player_no)
		{
			m_player_no = player_no;
		}

		public Matrix[] getCharacterMatrix()
		{
			int num;
			IntPtr ptr = GetCharacterMatrix_cpp(m_player_no, out num);
			if (ptr == IntPtr.Zero || num <= 0)
			{
				return null;
			}

			// memcpyのほうが早い
			Matrix[] ret = new Matrix[num];
			unsafe
			{
				var src = (Matrix *)ptr.ToPointer();
				fixed (Matrix* destptr = ret)	// MatrixがUnsafe指定でしか使えなくて罠
				{
					var dest = destptr;
					for (int i = 0; i < num; ++i)
						*dest++ = *src++;
				}
			}

			return ret;
		}

		public int getCharacterTransform(ref Transform[] outbuf)
		{
			int num;
			IntPtr ptr = GetCharacterTransform_cpp(m_player_no, out num);
			if (ptr == IntPtr.Zero || num <= 0)
			{
				return 0;
			}

			// memcpyのほうが早い
			if (outbuf == null || outbuf.Length < num)
			{
				outbuf = new Transform[num];
			}
			unsafe
			{
				var src = (Transform*)ptr.ToPointer();
				fixed (Transform* destptr = outbuf)	// TransformがUnsafe指定でしか使えなくて罠
				{
					var dest = destptr;
					for (int i = 0; i < num; ++i)
						*dest++ = *src++;
				}
			}

			return num;
		}

		public int getMatrixHierarchy([Out]int[] outbuf, int bufnum)
		{
			return GetMatrixHierarchy_cpp(m_player_no, outbuf, bufnum);
		}

		public string getBoneName(int index)
		{
			IntPtr ptr = GetBoneName_cpp(m_player_no, index);
			if (ptr != IntPtr.Zero)
			{
				return Marshal.PtrToStringAnsi(ptr);
			}
			return "";
		}

		public float getLife()
		{
			return GetLife_cpp(m_player_no);
		}

		public int getRarity()
		{
			return GetRarity_cpp(m_player_no);
		}

		public int getLevel()
		{
			return GetLevel_cpp(m_player_no);
		}

		public int getCharaVariation()
		{
			return GetCharaVariation_cpp(m_player_no);
		}

		public float getLifeMax()
		{
			return GetLifeMax_cpp(m_player_no);
		}

		public float getLifeExtra()
		{
			return GetLifeExtra_cpp(m_player_no);
		}

		public Constants.PlayerCharacterAttribute getCharacterAttribute()
		{
			return (Constants.PlayerCharacterAttribute)GetCharacterAttribute_cpp(m_player_no);
		}

		public string getPlayerName()
		{
			IntPtr ptr = GetPlayerName_cpp(m_player_no);
			if (ptr != IntPtr.Zero)
			{
				return Marshal.PtrToStringAnsi(ptr);
			}
			return "";
		}

		public WazaCardInfo getWazaCardInfo(int index)
		{
			var num = GetWazaCardNum_cpp(m_player_no);
			if (m_waza_card_info == null || m_waza_card_info.Length != num)
			{
				if (num > 0)
				{
					m_waza_card_info = new WazaCardInfo[num];
					for (var i = 0; i < num; ++i)
					{
						m_waza_card_info[i] = new WazaCardInfo();
					}
				}
				else
				{
					return null;
				}
			}
			var ptr = GetWazaCardInfo_cpp(m_player_no, index);
			if (ptr == IntPtr.Zero)
			{
				return null;
			}
			var info = m_waza_card_info[index];
			Marshal.PtrToStructure(ptr, info);
			return info;
		}

		public int getWazaCardNum()
		{
			return GetWazaCardNum_cpp(m_player_no);
		}

		public int getEffectiveCardNumByWazaType(int waza_type)
		{
			return GetEffectiveCardNumByWazaType_cpp(m_player_no, waza_type);
		}

		public int getEffectiveCardNumByWazaCardId(int waza_card_id)
		{
			return GetEffectiveCardNumByWazaCardId_cpp(m_player_no, waza_card_id);
		}

		public int getEffectiveCardIndexByWazaType(int waza_type)
		{
			return GetEffectiveCardIndexByWazaType_cpp(m_player_no, waza_type);
		}

		public int getEffectiveCardIndexByWazaCardId(int waza_card_id)
		{
			return GetEffectiveCardIndexByWazaCardId_cpp(m_player_no, waza_card_id);
		}

		public int getEffectiveCardIndex()
		{
			return GetEffectiveCardIndex_cpp(m_player_no);
		}

		public int getCounterCardIndex(int flag)
		{
			return GetCounterCardIndex_cpp(m_player_no, flag);
		}

		public int getUsableCardMax()
		{
			return GetUsableCardMax_cpp(m_player_no);
		}

		public bool isUsableCard(int index)
		{
			return IsUsableCard_cpp(m_player_no, index);
		}

		public void setCpuPlayerInputValid(bool isValid)
		{
			SetCpuPlayerInputValid_cpp(m_player_no, isValid ? 1 : 0);
		}

		public void ChangeAI(int cpu_management_id, int action_set_id)
		{
			ChangeAI_cpp(m_player_no, cpu_management_id, action_set_id);
		}

		public bool getModelVisible()
		{
			return GetModelVisible_cpp(m_player_no)!=0;
		}

		public int getSpecialAttackPoint()
		{
			return GetSpecialAttackPoint_cpp(m_player_no);
		}

		public int getSpecialAttackPointMax()
		{
			return GetSpecialAttackPointMax_cpp(m_player_no);
		}

		public int getComboNum()
		{
			return GetComboNum_cpp(m_player_no);
		}

		public int getChainNum()
		{
			return GetChainNum_cpp(m_player_no);
		}

		public int getWazaRushNum()
		{
			return GetWazaRushNum_cpp(m_player_no);
		}

		public int getCharacterID()
		{
			return GetCharacterID_cpp(m_player_no);
		}

		// 多様性系で必要なもの
		public WazaCardInfo[] getWazaCardArray()
		{
			int num;
			IntPtr ptr = GetWazaCardArray_cpp(m_player_no, out num);

			WazaCardInfo[] ret = new WazaCardInfo[num];

			if (ptr == IntPtr.Zero)
			{
				return null;
			}

			for (var i = 0; i < num; ++i)
			{
				ret[i] = (WazaCardInfo)Marshal.PtrToStructure(ptr, typeof(WazaCardInfo));
				ptr = new IntPtr(ptr.ToInt64() + Marshal.SizeOf(typeof(WazaCardInfo)));
			}
			return ret;
		}

		public int[] getDamageArray()
		{
			unsafe
			{
				int num;
				IntPtr ptr = GetDamageArray_cpp(m_player_no, out num);
				if (ptr == IntPtr.Zero || num == 0)
					return m_damage_zero_array;
				
				int[] ret;
				// サイズ固定取得保証(std::array)の場合は、memset/memcpyに劣るので、content_hit_numのみのケースを特化しておく。
				if (num == 1)
				{
					ret = m_damage_array;
				}
				else
				{
					ret = new int[num];
				}
				
				// イテレータ方が早い・・・？
				fixed (int* ptrfixed = &ret[0])
				{
					int* psrc = (int*) ptr.ToPointer();
					int* pdest = ptrfixed;
					while(num-- > 0)
					{
						*pdest++ = *psrc++;
					}
				}

				return ret;
			}
		}

		public bool isRage()
		{
			return IsRage_cpp(m_player_no) != 0;
		}

		public float getEnemyDistance()
		{
			return GetEnemyDistance_cpp(m_player_no);
		}

		public float getWallDistance()
		{
			return GetWallDistance_cpp(m_player_no);
		}

		public float getWallLimitSize()
		{
			return GetWallLimitSize_cpp(m_player_no);
		}

		public float getPlayerDistanceLimit()
		{
			return GetPlayerDistanceLimit_cpp(m_player_no);
		}

		public bool[] getFlagArray()
		{
			unsafe
			{
				int num;
				var ptr = GetFlagArray_cpp(m_player_no, out num);
				if (ptr == IntPtr.Zero || num == 0)
				{
					return Enumerable.Empty<bool>().ToArray();
				}

				if (m_flag_array == null || m_flag_array.Length != num)
				{
					m_flag_array = new bool[num];
				}
				fixed (bool* ptrfixed = &m_flag_array[0])
				{
					byte* psrc = (byte*)ptr.ToPointer();
					bool* pdest = ptrfixed;
					while(num-- > 0)
					{
						*pdest++ = *psrc++ != 0;
					}
				}

				return m_flag_array;
			}
		}

		public int getRecoveryFrame()
		{
			return GetRecoveryFrame_cpp(m_player_no);
		}

		public int getJuggleFrame()
		{
			return GetJuggleFrame_cpp(m_player_no);
		}

		public void getFresnelColor(out Color col)
		{
			GetFresnelColor_cpp(m_player_no, out col);
		}

		public bool getHedronVisible()
		{
			return GetHedronVisible_cpp(m_player_no) != 0;
		}

		public int getWinRoundCount()
		{
			return GetWinRoundCount_cpp(m_player_no);
		}

		public int getWinRoundCountMax()
		{
			return GetWinRoundCountMax_cpp(m_player_no);
		}
			
		public BuffInfo getBuffInfo(int index)
		{
			if (index < 0 || index >= 4)
			{
				return null;
			}

			if (m_buff_info == null)
			{
				m_buff_info = new BuffInfo[4];
				for (var i = 0; i < 4; ++i)
				{
					m_buff_info[i] = new BuffInfo();
				}
			}
			var ptr = getBuffInfo_cpp(m_player_no, index);
			if (ptr == IntPtr.Zero)
			{
				return null;
			}
			Marshal.PtrToStructure(ptr, m_buff_info[index]);
			return m_buff_info[index];
		}

		public uint getModelFlag()
		{
			return getModelFlag_cpp(m_player_no);
		}

		public void unregisterAllItems()
		{
			unregisterAllItems_cpp(m_player_no);
		}

		public struct SCTraceInfo
		{
			public List<Vector> vertex;
			public List<float> frame_speed;
			public float bright;
		};
		
		// for marshalling because you can't get instance of List from C++ .dll;
		[StructLayout(LayoutKind.Sequential)]
		struct SCTraceInfo_internal
		{
			public IntPtr vertex;   // 頂点  
			public IntPtr frame_speed;  // 頂点毎のスピード  
			public int vert_num;        // 頂点数  
			public float bright;    // 基本輝度  
		};

		// trueのとき、devkit側で座標情報処理がなされている
		// falseのとき、管理外で残像が駆動している
		public bool getSCTraceInfo(int id, ref SCTraceInfo info)
		{
			IntPtr ptr = getSCTraceInfo_cpp(m_player_no, id);
			if (ptr == IntPtr.Zero)
			{
				return false;
			}
			unsafe
			{
				SCTraceInfo_internal* src = (SCTraceInfo_internal*)ptr.ToPointer();
				if (info.vertex.Capacity < src->vert_num)
				{
					info.vertex.Capacity = src->vert_num;
				}
				if (info.frame_speed.Capacity < src->vert_num / 2)
				{
					info.frame_speed.Capacity = src->vert_num / 2;
				}
				info.bright = src->bright;
				info.vertex.Clear();
				info.frame_speed.Clear();
				Vector* vP = (Vector*)src->vertex.ToPointer();
				float* fP = (float*)src->frame_speed.ToPointer();
				for (var i = 0; i < src->vert_num / 2; ++i)
				{
					info.vertex.Add(*vP++);
					info.vertex.Add(*vP++);
					info.frame_speed.Add(*fP++);
				}
				return true;
			}
		}

		public float getSkinnyScale()
		{
			return getSkinnyScale_cpp(m_player_no);
		}

		public string getMotheadName()
		{
			return Marshal.PtrToStringAnsi(GetMotheadName_cpp(m_player_no));
		}
		
		public string[] getMotheadNameList()
		{
			unsafe
			{
				int num;
				IntPtr ptr = GetMotheadNameList_cpp(m_player_no, out num);
				if(ptr == IntPtr.Zero || num == 0)
				{
					return null;
				}
				
				var ret = new string[num];
				var psrc = (char**)ptr.ToPointer();
				for (var i = 0; i < num; i++)
				{
					ret[i] = Marshal.PtrToStringAnsi(new IntPtr(*psrc++));	// ** for marshalling char[] from c++;
				}

				return ret;
			}
		}

		public bool getPlayerInfo(ref PlayerInfo info)
		{
			PlayerInfo_internal src;
			if(GetPlayerInfo_cpp(m_player_no, out src) != 0)
			{
				info.pos				= src.pos;							// 座標  
				info.dir				= src.dir;							// 向き  
				info.hdr_rscname		= src.hdr_rscname!=IntPtr.Zero ? Marshal.PtrToStringAnsi(src.hdr_rscname):"";					// メインモーションヘッダーの資源名
				info.hdr_name			= src.hdr_name!=IntPtr.Zero ? Marshal.PtrToStringAnsi(src.hdr_name):"";						// 現在のメインモーションヘッダー

				info.frame				= src.frame;						// メインモーションフレーム
				info.frame_max			= src.frame_max;					// メインモーションフレーム カンスト延命時 std::numeric_limits<int>::max()
				info.abs_frame			= src.abs_frame;					// ダメージ補正無視のフレーム数

				info.mot_name			= src.mot_name!=IntPtr.Zero ? Marshal.PtrToStringAnsi(src.mot_name):"";				// 現在のメインモーション名
				info.mot_frame			= src.mot_frame;					// メインモーションの時間
				info.mot_frame_max		= src.mot_frame_max;				// メインモーションの時間のMaxフレーム

				info.hdr_reserve		= src.hdr_reserve!=IntPtr.Zero ? Marshal.PtrToStringAnsi(src.hdr_reserve):"";				// メインモーションの中断前の状態
				info.life				= src.life;							// ライフ
				info.life_max			= src.life_max;						// Max ライフ
				info.combo_num			= src.combo_num;					// 通常コンボ回数
				info.chain_num			= src.chain_num;					// コンボチェイン回数
				info.wazarush_num		= src.wazarush_num;					// 行動隙キャンセル回数
				info.air_combo_num		= src.air_combo_num;					// 空中コンボ数

				info.facial_mot_name	= src.facial_mot_name!=IntPtr.Zero ? Marshal.PtrToStringAnsi(src.facial_mot_name):"";				// 表情モーション名（contains?）
				info.facial_mot_frame	= src.facial_mot_frame;				// 表情モーションのフレーム
				info.facial_mot_frame_max = src.facial_mot_frame_max;		// 表情モーションのMAXフレーム
				info.finger_mot_name_left = src.finger_mot_name_left!=IntPtr.Zero ? Marshal.PtrToStringAnsi(src.finger_mot_name_left):"";			// 左手表情モーション名（contains?）
				info.finger_mot_frame_left = src.finger_mot_frame_left;		// 左手表情モーションのフレーム
				info.finger_mot_frame_max_left = src.finger_mot_frame_max_left;		// 左手表情モーションのMAXフレーム
				info.finger_mot_name_right = src.finger_mot_name_right!=IntPtr.Zero ? Marshal.PtrToStringAnsi(src.finger_mot_name_right):"";		// 右手表情モーション名（contains?）
				info.finger_mot_frame_right = src.finger_mot_frame_right;	// 右手表情モーションのフレーム
				info.finger_mot_frame_max_right = src.finger_mot_frame_max_right;	// 右手表情モーションのMAXフレーム

				{
					var count = 0;
					foreach (var history in src.hdr_history)
					{
						if (history.hdr_name==IntPtr.Zero)
						{
							break;
						}
						++count;
					}
					info.hdr_history = new PlayerInfo.MotHeadHistory[count];
					for (var i = 0; i < count; i++)
					{
						info.hdr_history[i].hdr_name = Marshal.PtrToStringAnsi(src.hdr_history[i].hdr_name);
						info.hdr_history[i].frame = src.hdr_history[i].frame;
					}
				}

				if (info.flag_info == null || info.flag_info.Length != src.flag_info_num || info.mode_info?.Length != src.mode_info_num
					|| info.int_info?.Length != src.int_info_num || info.float_info?.Length != src.float_info_num)
				{
					info.flag_info = new PlayerInfo.FlagInfo[src.flag_info_num];
					info.mode_info = new PlayerInfo.ModeInfo[src.mode_info_num];
					info.int_info = new PlayerInfo.IntInfo[src.int_info_num];
					info.float_info = new PlayerInfo.FloatInfo[src.float_info_num];
				}

				{
					unsafe
					{
						PlayerInfo_internal.FlagInfo* src2ptr = (PlayerInfo_internal.FlagInfo*)src.flag_info.ToPointer();
						if (src2ptr != null)
						{
							for (var i = 0; i < src.flag_info_num; ++i, ++src2ptr)
							{
								if (string.IsNullOrEmpty(info.flag_info[i].name))
								{
									info.flag_info[i].name = src2ptr->name!=IntPtr.Zero ? Marshal.PtrToStringAnsi(src2ptr->name):"";
								}
								info.flag_info[i].value = src2ptr->value;
							}
						}
					}
				}
				
				{
					unsafe
					{
						PlayerInfo_internal.ModeInfo* src2ptr = (PlayerInfo_internal.ModeInfo*)src.mode_info.ToPointer();
						if (src2ptr != null)
						{
							for (var i = 0; i < src.mode_info_num; ++i, ++src2ptr)
							{
								if (string.IsNullOrEmpty(info.mode_info[i].name))
								{
									info.mode_info[i].name = src2ptr->name!=IntPtr.Zero ? Marshal.PtrToStringAnsi(src2ptr->name):"";
								}
								info.mode_info[i].value = src2ptr->value!=IntPtr.Zero ? Marshal.PtrToStringAnsi(src2ptr->value):"";
							}
						}
					}
				}
				
				{
					unsafe
					{
						PlayerInfo_internal.IntInfo* src2ptr = (PlayerInfo_internal.IntInfo*)src.int_info.ToPointer();
						if (src2ptr != null)
						{
							for (var i = 0; i < src.int_info_num; ++i, ++src2ptr)
							{
								if (string.IsNullOrEmpty(info.int_info[i].name))
								{
									info.int_info[i].name = src2ptr->name!=IntPtr.Zero ? Marshal.PtrToStringAnsi(src2ptr->name):"";
								}
								info.int_info[i].value = src2ptr->value;
							}
						}
					}
				}
				
				{
					unsafe
					{
						PlayerInfo_internal.FloatInfo* src2ptr = (PlayerInfo_internal.FloatInfo*)src.float_info.ToPointer();
						if (src2ptr != null)
						{
							for (var i = 0; i < src.float_info_num; ++i, ++src2ptr)
							{
								if (string.IsNullOrEmpty(info.float_info[i].name))
								{
									info.float_info[i].name = src2ptr->name!=IntPtr.Zero ? Marshal.PtrToStringAnsi(src2ptr->name):"";
								}
								info.float_info[i].value = src2ptr->value;
							}
						}
					}
				}

				info.damage_adjust_str	= src.damage_adjust_str!=IntPtr.Zero ? Marshal.PtrToStringAnsi(src.damage_adjust_str):"";				// ダメージ補正記憶
				return true;
			}

			info = default(PlayerInfo);
			return false;
		}
		
	    public bool getHitObjectInfo(ref HitObjectInfo[] infobuf)
	    {
			unsafe
			{
				int num;
				IntPtr ptr = GetHitObjectInfo_cpp(m_player_no, out num);
				if (ptr == IntPtr.Zero || num == 0)
				{
					infobuf = null;
					return false;
				}

				if (infobuf == null || infobuf.Length != num)
				{
					infobuf = new HitObjectInfo[num];
				}

				var src = (HitObjectInfo*)ptr.ToPointer();
				fixed (HitObjectInfo* destptr = infobuf)
				{
					var dest = destptr;
					for (int i = 0; i < num; ++i)
						*dest++ = *src++;
				}
					
				return true;
			}
	    }
	    
	    public void setHitObjectInfo(ref HitObjectInfo info)
	    {
	        SetHitObjectInfo_cpp(m_player_no, info);
	    }
	    
	    public string getKeyDumpData()
	    {
	        IntPtr ptr = GetKeyDumpData_cpp(m_player_no);
			if (ptr != IntPtr.Zero)
			{
				return Marshal.PtrToStringAnsi(ptr);
			}
			return "";
	    }
	    
	    public bool IsCurrentAttackObjectNear(float targetX, float distance)
	    {
	        return IsCurrentAttackObjectNear_cpp(m_player_no, targetX, distance);
	    }



#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetCharacterMatrix")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetCharacterMatrix")]
#endif
		private static extern IntPtr GetCharacterMatrix_cpp(int player_no, out int matrix_num);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetCharacterTransform")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetCharacterTransform")]
#endif
		private static extern IntPtr GetCharacterTransform_cpp(int player_no, out int num);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetMatrixHierarchy")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetMatrixHierarchy")]
#endif
		private static extern int GetMatrixHierarchy_cpp(int player_no, [Out]int[] outbuf, int bufnum);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetBoneName")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetBoneName")]
#endif
		private static extern IntPtr GetBoneName_cpp(int player_no, int index);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetLife")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetLife")]
#endif
		private static extern float GetLife_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetRarity")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetRarity")]
#endif
		private static extern int GetRarity_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetLevel")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetLevel")]
#endif
		private static extern int GetLevel_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetCharaVariation")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetCharaVariation")]
#endif
		private static extern int GetCharaVariation_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetLifeMax")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetLifeMax")]
#endif
		private static extern float GetLifeMax_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetLifeExtra")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetLifeExtra")]
#endif
		private static extern float GetLifeExtra_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetCharacterAttribute")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetCharacterAttribute")]
#endif
		private static extern float GetCharacterAttribute_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetPlayerName")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetPlayerName")]
#endif
		private static extern IntPtr GetPlayerName_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetWazaCardInfo")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetWazaCardInfo")]
#endif
		private static extern IntPtr GetWazaCardInfo_cpp(int player_no, int index);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetWazaCardNum")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetWazaCardNum")]
#endif
		private static extern int GetWazaCardNum_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetEffectiveCardNumByWazaType")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetEffectiveCardNumByWazaType")]
#endif
		private static extern int GetEffectiveCardNumByWazaType_cpp(int player_no, int waza_type);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetEffectiveCardNumByWazaCardId")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetEffectiveCardNumByWazaCardId")]
#endif
		private static extern int GetEffectiveCardNumByWazaCardId_cpp(int player_no, int waza_card_id);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetEffectiveCardIndexByWazaType")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetEffectiveCardIndexByWazaType")]
#endif
		private static extern int GetEffectiveCardIndexByWazaType_cpp(int player_no, int waza_type);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetEffectiveCardIndexByWazaCardId")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetEffectiveCardIndexByWazaCardId")]
#endif
		private static extern int GetEffectiveCardIndexByWazaCardId_cpp(int player_no, int waza_card_id);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetEffectiveCardIndex")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetEffectiveCardIndex")]
#endif
		private static extern int GetEffectiveCardIndex_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetCounterCardIndex")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetCounterCardIndex")]
#endif
		private static extern int GetCounterCardIndex_cpp(int player_no, int flag);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetUsableCardMax")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetUsableCardMax")]
#endif
		private static extern int GetUsableCardMax_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_IsUsableCard")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_IsUsableCard")]
#endif
		private static extern bool IsUsableCard_cpp(int player_no, int index);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_SetCpuPlayerInputValid")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_SetCpuPlayerInputValid")]
#endif
		private static extern int SetCpuPlayerInputValid_cpp(int player_no, int isValid);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_ChangeAI")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_ChangeAI")]
#endif
		private static extern int ChangeAI_cpp(int player_no, int cpu_management_id, int action_set_id);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetModelVisible")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetModelVisible")]
#endif
		private static extern int GetModelVisible_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetSpecialAttackPoint")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetSpecialAttackPoint")]
#endif
		private static extern int GetSpecialAttackPoint_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetSpecialAttackPointMax")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetSpecialAttackPointMax")]
#endif
		private static extern int GetSpecialAttackPointMax_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetComboNum")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetComboNum")]
#endif
		private static extern int GetComboNum_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetChainNum")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetChainNum")]
#endif
		private static extern int GetChainNum_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetWazaRushNum")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetWazaRushNum")]
#endif
		private static extern int GetWazaRushNum_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetCharacterID")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetCharacterID")]
#endif
		private static extern int GetCharacterID_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetWazaCardArray")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetWazaCardArray")]
#endif
		private static extern IntPtr GetWazaCardArray_cpp(int player_no, out int num);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetDamageArray")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetDamageArray")]
#endif
		private static extern IntPtr GetDamageArray_cpp(int player_no, out int num);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_IsRage")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_IsRage")]
#endif
		private static extern int IsRage_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetEnemyDistance")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetEnemyDistance")]
#endif
		private static extern float GetEnemyDistance_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetWallDistance")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetWallDistance")]
#endif
		private static extern float GetWallDistance_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetWallLimitSize")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetWallLimitSize")]
#endif
		private static extern float GetWallLimitSize_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport("__Internal", EntryPoint = "BattleCorePlayerInterface_GetPlayerDistanceLimit")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetPlayerDistanceLimit")]
#endif
		private static extern float GetPlayerDistanceLimit_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetFlagArray")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetFlagArray")]
#endif
		private static extern IntPtr GetFlagArray_cpp(int player_no, out int num);

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetRecoveryFrame")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetRecoveryFrame")]
#endif
		private static extern int GetRecoveryFrame_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetJuggleFrame")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetJuggleFrame")]
#endif
		private static extern int GetJuggleFrame_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetFresnelColor")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetFresnelColor")]
#endif
		private static extern void GetFresnelColor_cpp(int player_no, out Color col);

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetHedronVisible")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetHedronVisible")]
#endif
		private static extern int GetHedronVisible_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetWinRoundCount")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetWinRoundCount")]
#endif
		private static extern int GetWinRoundCount_cpp(int player_no);
#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetWinRoundCountMax")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetWinRoundCountMax")]
#endif
		private static extern int GetWinRoundCountMax_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetBuffInfo")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetBuffInfo")]
#endif
		public static extern IntPtr getBuffInfo_cpp(int player_no, int index);

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetModelFlag")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetModelFlag")]
#endif
		public static extern uint getModelFlag_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_UnresiterAllItems")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_UnresiterAllItems")]
#endif
		public static extern void unregisterAllItems_cpp(int player_no);

		// 受け取ったパラメータが不明な受け渡しのため、戻り値はbrightとvertexのセンチネル構造体へのポインタにしています。
#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetSCTraceInfo")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetSCTraceInfo")]
#endif
		public static extern IntPtr getSCTraceInfo_cpp(int player_no, int id);

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetSkinnyScale")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetSkinnyScale")]
#endif
		public static extern float getSkinnyScale_cpp(int player_no);
		
#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetMotheadName")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetMotheadName")]
#endif
		private static extern IntPtr GetMotheadName_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetCurrentAIGroupId")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetCurrentAIGroupId")]
#endif
	    public static extern int getCurrentAIGroupId();
	    
#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetCurrentActionGroupId")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetCurrentActionGroupId")]
#endif
	    public static extern int getCurrentActionGroupId();
	    
#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetCurrentCommandId")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetCurrentCommandId")]
#endif
	    public static extern int getCurrentCommandId();
	    
#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetActionPlaying")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetActionPlaying")]
#endif
	    public static extern bool getActionPlaying();

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetWazaCardType")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetWazaCardType")]
#endif
		public static extern int getWazaCardType(int cardIndex);

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetMotheadNameList")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetMotheadNameList")]
#endif
		private static extern IntPtr GetMotheadNameList_cpp(int player_no, out int num);

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetPlayerInfo")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetPlayerInfo")]
#endif
		private static extern int GetPlayerInfo_cpp(int player_no, out PlayerInfo_internal outbuf);

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetHitObjectInfo")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetHitObjectInfo")]
#endif
		// 正しくどんな戻り値が返ってくるか不明なため、とりあえずブラックボックスIntPtr戻り値のにしています。
		private static extern IntPtr GetHitObjectInfo_cpp(int player_no, out int num);
		
#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_SetHitObjectInfo")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_SetHitObjectInfo")]
#endif
		private static extern void SetHitObjectInfo_cpp(int player_no, [In]HitObjectInfo hitobj);

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_GetKeyDumpData")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetKeyDumpData")]
#endif
		private static extern IntPtr GetKeyDumpData_cpp(int player_no);

#if DLL_IMPORT_UNITY
		[DllImport ("__Internal", EntryPoint = "BattleCorePlayerInterface_IsCurrentAttackObjectNear")]
#else
		[DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_IsCurrentAttackObjectNear")]
#endif
		private static extern bool IsCurrentAttackObjectNear_cpp(int player_no, float targetX, float distance);

		private int m_player_no = -1;
	}
}
