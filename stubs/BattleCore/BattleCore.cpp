// BattleCore のスタンドイン（代用品）。本物のネイティブバトルエンジンではない。
// src/ の DllImport が名指すエントリポイントだけを extern "C" で出し、送られた値を保持して
// 対応するゲッターで返す。ルールは単純なものだけで、本物の戦闘計算はしない。
// テスト補助として BattleCoreStub_GetLastEvent を一つだけ追加で出す。
#include <cmath>
#include <cstdint>
#include <cstdlib>
#include <cstring>
#include <algorithm>
#include <map>
#include <sstream>
#include <string>
#include <vector>

#define API extern "C" __attribute__((visibility("default")))

struct Vec { float x, y, z, w; };
struct Quat { float x, y, z, w; };
struct Mat { Vec v[4]; };
struct Xform { Vec translate; Quat rotate; Vec scale; };
struct Color { float r, g, b, a; };

// C# の SetPlayerCharacterArg / DeckCardInfo と同じ並び
struct DeckCardInfo {
	unsigned card_id; const char* mothead_name;
	int cool_time, attrib, rarity, level, waza_type, buff_index;
	float damage, chip_damage;
};
struct SetPlayerCharacterArg {
	int player_no, chara_id, chara_var, chara_attr, cpu_management_group_id, cpu_action_set_id, chara_rarity, buff_index;
	float life, life_max;
	int rage_bonus, level, usable_card_num;
	const char *name, *settings, *hidden_settings, *additional_settings;
	DeckCardInfo card_info[9];
	unsigned equip_item_list[17];
};

static std::string str(const char* s) { return s ? s : ""; }
static const char* cstr(const std::string& s) { return s.empty() ? nullptr : s.c_str(); }

// C# の WazaCardInfo / BuffInfo / HitObjectInfo / SCTraceInfo_internal と同じ並び
struct WazaCardInfo { unsigned id; int point, point_max, waza_type, guide, rarity; float precede_frame; };
struct BuffInfo { int type, icon, frame, frame_max; };
struct HitObjectInfo {
	short group_no, index_no, attr, type;
	int parent;
	float offset_x, offset_y, offset_z, len_x, len_y, len_z, radius, radius_min, rate, height;
};
enum { ATTR_ATTACK_HIT = 0, ST_REQUEST_DELETE = 10 };
struct SCTraceInfo { Vec* vertex; float* frame_speed; int vert_num; float bright; };

// C# の PlayerInfo_internal と同じ並び
struct FlagInfo { const char* name; int value; };
struct ModeInfo { const char* name; const char* value; };
struct IntInfo { const char* name; int value; };
struct FloatInfo { const char* name; float value; };
struct PlayerInfo {
	Vec pos; float dir; const char *hdr_rscname, *hdr_name;
	float frame; int frame_max, abs_frame;
	const char* mot_name; float mot_frame; int mot_frame_max;
	const char* hdr_reserve; float life, life_max;
	int combo_num, chain_num, wazarush_num, air_combo_num;
	const char* facial_mot_name; float facial_mot_frame; int facial_mot_frame_max;
	const char* finger_mot_name_left; float finger_mot_frame_left; int finger_mot_frame_max_left;
	const char* finger_mot_name_right; float finger_mot_frame_right; int finger_mot_frame_max_right;
	struct { const char* hdr_name; int frame; } hdr_history[20];
	int flag_info_num, mode_info_num, int_info_num, float_info_num;
	FlagInfo* flag_info; ModeInfo* mode_info; IntInfo* int_info; FloatInfo* float_info;
	const char* damage_adjust_str;
};

struct Trace {
	Vec top, bottom;
	std::vector<Vec> vertex;
	std::vector<float> speed;	// 頂点の組ごと
	SCTraceInfo out;
	void add(float frame_speed) { vertex.push_back(top); vertex.push_back(bottom); speed.push_back(frame_speed); }
};

struct Card {
	unsigned id; std::string mothead;
	int point_max, waza_type, rarity, point;
	float damage;
	bool dealt;
};

struct Player {
	bool set = false;
	SetPlayerCharacterArg rec = {};		// 文字列ポインタは使わない（下の std::string に写す）
	std::string name, settings, hidden_settings, additional_settings;
	std::vector<Card> deck;
	bool mothead_loaded = false;
	int wins = 0;
	float x = 0, wall = 0;
	Vec cam_move = {};
	std::string mothead;
	float mothead_start = 0;
	std::vector<std::pair<std::string, int>> history;	// 新しい順、最大 20
	std::string key_dump;
	int combo = 0, chain = 0, special_attack_point = 0;
	int cpu_management_id = 0, cpu_action_set_id = 0;
	bool cpu_input_valid = false;
	std::vector<int> damage;
	bool auto_recovery = false, model_visible = true;
	std::string mot_name;
	float mot_frame = 0;
	std::vector<HitObjectInfo> hits;
	std::map<int, Trace> traces;

	// 返したメモリは次に変わるまで有効
	std::vector<WazaCardInfo> card_out;
	BuffInfo buff[4] = {};
	unsigned char flags[4] = {};
	std::vector<const char*> names;
	Mat mat[3];
	Xform xform[3];
	FlagInfo flag_info[2];
	ModeInfo mode_info[3];
	IntInfo int_info[2];
	FloatInfo float_info[2];
};

// C# の CPU-AI テーブルと同じ並び
struct CpuAIInfo { float distance; int counter_card_delay_min, counter_card_delay_max, counter_right_back_percent; float wall_back_distance; };
struct CpuAIManagementData { int id, cpu_management_group_id, rest[39]; };
struct CommandData { int id, command, waza_type, waza_card_id; };
struct ActionData { int id, action_set_id, action_type, character_id, action_group_id, guard_cancel, having_command_id, frame_length, odds; };
struct CpuAICharacterData { int id, character_id; float near_distance, middle_distance, far_distance; };

// Bluetooth: ループバックの相手が一人いるだけ
struct PrefighterInfo { int chara_id, chara_rarity, attribute; float power, life; int level; int16_t waza_type[9]; };

struct Bluetooth {
	bool on = false, found = false, browsing = false, host_started = false;
	bool invited = false, invitation_pending = false, connected = false, host = false, auth_cleared = false;
	int user_check = 0, delay_frame = 0, max_reserved_frames = 0, room_index = 0, rematch = 0, error_code = 0;
	bool error_shown = false, prefighter_pending = false, menu_fight_pending = false, rematch_pending = false;
	std::string display_name, version, debug_string;
	std::vector<std::vector<char>> packets;
	std::vector<char> packet_out;
	PrefighterInfo prefighter = {};
	void (*on_error_dialog_shown)(int) = nullptr;
	void (*on_invitation_received)(const char*, int) = nullptr;
	void (*on_rematch_dialog_shown)() = nullptr;
	void (*on_menu_fight_clicked)() = nullptr;
	void (*on_prefighter_info_received)(PrefighterInfo) = nullptr;
};

// エンジン全体の状態。Create で丸ごと作り直す
struct SharedBlock { unsigned char data[256]; bool locked; };
enum { OPT_SIZE = 31, OPT_VERSION = 13, OPT_NO_DAMAGE = 11 };

struct State {
	bool exists = false;
	int game_mode = 0;
	int width = 0, height = 0;
	float tick_time = 0;
	std::map<int, SharedBlock> shared;

	Player pl[2];
	int game_type = 0, battle_time = 0, main_rule = 0;
	unsigned sub_rule = 0;
	int stage_no = 0, stage_buff = 0;
	float time = 0, speed = 1, frames = 0;
	int round = 1, winner = -1, rounds_played = 0;
	float seconds_played = 0;
	bool paused = false, makuai = false, round_over = false;
	int win_round_count_max = 0, special_attack_point_max = 0;
	float wall_limit_size = 0, player_distance_limit = 0;
	unsigned char opt[OPT_SIZE] = {};	// デバッグオプション
	CpuAIInfo cpu_ai_info = {};
	std::vector<CpuAIManagementData> cpu_management_db;
	std::vector<CommandData> command_db;
	std::vector<ActionData> action_db;
	std::vector<CpuAICharacterData> character_db;
	bool gles_constructed = false;
	Bluetooth bt;

	// 最後の SendEvent（テスト補助用）
	int last_id = 0;
	std::vector<unsigned char> last_data;
	void* last_ptr = nullptr;
};

static State g;

static bool valid(int no) { return no == 0 || no == 1; }
// 記録のあるプレイヤーだけを返す
static Player* P(int no) { return valid(no) && g.pl[no].set ? &g.pl[no] : nullptr; }
static bool rage(const Player* p) { return p->rec.life <= p->rec.life_max / 2; }
static int my_player_no();

static void end_round(int winner)
{
	g.round_over = true;
	g.winner = winner;
	g.rounds_played++;
	if (winner >= 0) g.pl[winner].wins++;
}

// ラウンド開始時の時間とライフ
static void reset_round()
{
	g.time = (float) g.battle_time;
	g.round_over = false;
	for (Player& p : g.pl) p.rec.life = p.rec.life_max;
}

static void move_player(int no, float x)
{
	g.pl[no].cam_move.x += x - g.pl[no].x;
	g.pl[no].x = x;
}

static void set_player_character(const SetPlayerCharacterArg* a)
{
	if (!valid(a->player_no)) return;
	Player& p = g.pl[a->player_no];
	float x = p.x, wall = p.wall;
	p = Player();
	p.set = true;
	p.rec = *a;
	p.name = str(a->name);
	p.settings = str(a->settings);
	p.hidden_settings = str(a->hidden_settings);
	p.additional_settings = str(a->additional_settings);
	for (const DeckCardInfo& c : a->card_info)
	{
		if (c.card_id == 0) continue;
		p.deck.push_back(Card{c.card_id, str(c.mothead_name), c.cool_time, c.waza_type, c.rarity, c.cool_time, c.damage, true});
	}
	p.x = x;
	p.wall = wall;
	p.cpu_management_id = a->cpu_management_group_id;
	p.cpu_action_set_id = a->cpu_action_set_id;
	p.buff[0].type = p.buff[0].icon = a->buff_index;
	p.buff[1].type = p.buff[1].icon = g.stage_buff;
}

static bool usable(const Player* p, int i)
{
	return i >= 0 && i < (int) p->deck.size() && i < p->rec.usable_card_num
		&& p->deck[i].dealt && p->deck[i].point == p->deck[i].point_max;
}

// モーションヘッダーを再生（履歴とキーダンプに残す）
static void play_mothead(Player* p, const char* name)
{
	p->mothead = str(name);
	p->mothead_start = g.frames;
	p->history.insert(p->history.begin(), {p->mothead, (int) g.frames});
	if (p->history.size() > 20) p->history.resize(20);
	p->combo++;
	p->key_dump += p->mothead + "\n";
}

// デッキのカードのワザなら、そのカードを使って相手にダメージ
static void play_waza(int player_no, const char* name)
{
	Player* p = P(player_no);
	if (!p) return;
	play_mothead(p, name);
	for (size_t i = 0; i < p->deck.size(); i++)
	{
		Card& c = p->deck[i];
		if (c.mothead != p->mothead || !usable(p, (int) i)) continue;
		c.point = 0;
		p->chain++;
		Player& o = g.pl[1 - player_no];
		if (!g.opt[OPT_NO_DAMAGE]) o.rec.life -= c.damage;
		o.damage.assign(1, (int) c.damage);
		p->special_attack_point = std::min(p->special_attack_point + (int) c.damage, g.special_attack_point_max);
		break;
	}
}

// name=value の行（スタンドイン独自の書式）
static void apply_game_param(const char* ptr, int length)
{
	std::istringstream in(std::string(ptr ? ptr : "", ptr ? length : 0));
	std::string line;
	while (std::getline(in, line))
	{
		size_t eq = line.find('=');
		if (eq == std::string::npos) continue;
		std::string name = line.substr(0, eq);
		float v = strtof(line.c_str() + eq + 1, nullptr);
		if (name == "win_round_count_max") g.win_round_count_max = (int) v;
		else if (name == "special_attack_point_max") g.special_attack_point_max = (int) v;
		else if (name == "wall_limit_size") g.wall_limit_size = v;
		else if (name == "player_distance_limit") g.player_distance_limit = v;
	}
}

///////////////////////////////////////////////////////////
// Engine
///////////////////////////////////////////////////////////
API void BattleCoreEngineCreate() { g = State(); g.exists = true; }
API void BattleCoreEngineDelete() { g.exists = false; }
API int BattleCoreEngineIsExist() { return g.exists ? 1 : 0; }
API void BattleCoreEngineSetGameMode(int mode) { g.game_mode = mode; }
API void BattleCoreEngineSetResolution(int width, int height) { g.width = width; g.height = height; }
API float BattleCoreEngineGetTickTime() { return g.tick_time; }

API int BattleCoreEngineTick(float delta_second, int is_multi_call)
{
	g.tick_time = delta_second;
	if (!g.exists || g.paused || g.round_over) return 0;
	g.time -= delta_second * g.speed;
	g.frames += delta_second * 60;
	g.seconds_played += delta_second;
	for (Player& p : g.pl)
	{
		if (p.auto_recovery) p.rec.life = p.rec.life_max;
		for (auto& t : p.traces) t.second.add(g.speed);
	}
	if (g.time <= 0)
	{
		g.time = 0;
		float l0 = g.pl[0].rec.life, l1 = g.pl[1].rec.life;
		end_round(l0 > l1 ? 0 : l1 > l0 ? 1 : -1);
	}
	return 1;
}

API int BattleCoreEngineIsSequenceEnd() { return g.round_over ? 1 : 0; }
API int BattleCoreEngineGetMyPlayerNo() { return my_player_no(); }

// 二人の中間、少し上から
API void BattleCoreEngineGetCameraInfo(Vec* pos, Quat* rot, float* fov)
{
	*pos = Vec{(g.pl[0].x + g.pl[1].x) / 2, 1.5f, 0, 0};
	*rot = Quat{0, 0, 0, 1};
	*fov = 45.0f;
}

API void* BattleCoreEngineLockSharedMemory(int uid)
{
	SharedBlock& b = g.shared[uid];
	if (b.locked) return nullptr;
	b.locked = true;
	return b.data;
}

API void BattleCoreEngineUnlockSharedMemory(int uid)
{
	auto it = g.shared.find(uid);
	if (it != g.shared.end()) it->second.locked = false;
}

API unsigned long long BattleCoreEngineGetUsedMemorySize()
{
	unsigned long long n = sizeof(State) + g.shared.size() * sizeof(SharedBlock) + g.last_data.size();
	for (Player& p : g.pl) n += p.deck.size() * sizeof(Card) + p.history.size() * 40 + p.key_dump.size();
	return n;
}

///////////////////////////////////////////////////////////
// GameInfoInterface: バトル進行
///////////////////////////////////////////////////////////
struct GamePlayLog { int round_num, winner_player_no; float play_second; };
struct AnimationCameraInfo { const char* animation_name; float animation_frame, animation_frame_max; };

API float BattleCoreGameInfoInterface_getBattleTime() { return g.time; }
API float BattleCoreGameInfoInterface_getGameSpeed() { return g.speed; }
API void BattleCoreGameInfoInterface_setGameSpeed(float speed) { g.speed = speed; }
API int BattleCoreGameInfoInterface_isGamePaused() { return g.paused ? 1 : 0; }
API int BattleCoreGameInfoInterface_getWinnerPlayerNo() { return g.winner; }
API int BattleCoreGameInfoInterface_getRoundNo() { return g.round; }
API int BattleCoreGameInfoInterface_canGamePause() { return g.makuai ? 0 : 1; }

API void BattleCoreGameInfoInterface_getGamePlayLog(GamePlayLog* log)
{
	*log = GamePlayLog{g.rounds_played, g.winner, g.seconds_played};
}

// 自分のプレイヤーの今のモーションヘッダー、60 フレームの長さ
API void BattleCoreGameInfoInterface_getAnimationCameraInfo(AnimationCameraInfo* info)
{
	const Player& p = g.pl[my_player_no()];
	*info = AnimationCameraInfo{cstr(p.mothead), p.mothead.empty() ? 0 : g.frames - p.mothead_start, 60};
}

API void BattleCoreGameInfoInterface_getAndResetAnimationCameraTranslate(int player_no, Vec* outbuf)
{
	*outbuf = Vec{};
	if (!valid(player_no)) return;
	*outbuf = g.pl[player_no].cam_move;
	g.pl[player_no].cam_move = Vec{};
}

///////////////////////////////////////////////////////////
// BattleCorePlayerInterface
///////////////////////////////////////////////////////////
#define PLAYER_GET(type, name, value, bad) \
	API type BattleCorePlayerInterface_##name(int player_no) { Player* p = P(player_no); return p ? (type) (value) : (bad); }

PLAYER_GET(float, GetLife, p->rec.life, 0)
PLAYER_GET(float, GetLifeMax, p->rec.life_max, 0)
PLAYER_GET(float, GetLifeExtra, p->rec.life > p->rec.life_max ? p->rec.life - p->rec.life_max : 0, 0)
PLAYER_GET(int, GetRarity, p->rec.chara_rarity, 0)
PLAYER_GET(int, GetLevel, p->rec.level, 0)
PLAYER_GET(int, GetCharaVariation, p->rec.chara_var, 0)
PLAYER_GET(float, GetCharacterAttribute, p->rec.chara_attr, 0)
PLAYER_GET(const char*, GetPlayerName, cstr(p->name), nullptr)
PLAYER_GET(int, GetCharacterID, p->rec.chara_id, 0)
PLAYER_GET(int, GetUsableCardMax, p->rec.usable_card_num, 0)
PLAYER_GET(int, GetWazaCardNum, p->deck.size(), 0)
PLAYER_GET(int, GetSpecialAttackPoint, p->special_attack_point, 0)
PLAYER_GET(int, GetSpecialAttackPointMax, g.special_attack_point_max, 0)
PLAYER_GET(int, GetComboNum, p->combo, 0)
PLAYER_GET(int, GetChainNum, p->chain, 0)
PLAYER_GET(int, GetWazaRushNum, 0, 0)
PLAYER_GET(int, IsRage, rage(p), 0)
PLAYER_GET(float, GetEnemyDistance, std::fabs(g.pl[0].x - g.pl[1].x), 0)
PLAYER_GET(float, GetWallDistance, p->wall, 0)
PLAYER_GET(float, GetWallLimitSize, g.wall_limit_size, 0)
PLAYER_GET(float, GetPlayerDistanceLimit, g.player_distance_limit, 0)
PLAYER_GET(int, GetWinRoundCount, p->wins, 0)
PLAYER_GET(int, GetWinRoundCountMax, g.win_round_count_max, 0)
PLAYER_GET(int, GetRecoveryFrame, 0, 0)
PLAYER_GET(int, GetJuggleFrame, 0, 0)
PLAYER_GET(unsigned, GetModelFlag, 0, 0)
PLAYER_GET(int, GetHedronVisible, 0, 0)
PLAYER_GET(float, GetSkinnyScale, 1.0f, 0)
PLAYER_GET(int, GetModelVisible, p->model_visible, 0)
PLAYER_GET(const char*, GetMotheadName, cstr(p->mothead), nullptr)
PLAYER_GET(const char*, GetKeyDumpData, cstr(p->key_dump), nullptr)

API void BattleCorePlayerInterface_GetFresnelColor(int player_no, Color* col) { *col = Color{}; }

// カード
static WazaCardInfo* card_infos(Player* p)
{
	p->card_out.resize(p->deck.size());
	for (size_t i = 0; i < p->deck.size(); i++)
	{
		const Card& c = p->deck[i];
		p->card_out[i] = WazaCardInfo{c.id, c.point, c.point_max, c.waza_type, 0, c.rarity, 0};
	}
	return p->card_out.data();
}

API WazaCardInfo* BattleCorePlayerInterface_GetWazaCardInfo(int player_no, int index)
{
	Player* p = P(player_no);
	if (!p || index < 0 || index >= (int) p->deck.size()) return nullptr;
	return card_infos(p) + index;
}

API WazaCardInfo* BattleCorePlayerInterface_GetWazaCardArray(int player_no, int* num)
{
	Player* p = P(player_no);
	*num = p ? (int) p->deck.size() : 0;
	return p ? card_infos(p) : nullptr;
}

API int BattleCorePlayerInterface_IsUsableCard(int player_no, int index) { Player* p = P(player_no); return p && usable(p, index); }

// 使えるカードのうち条件に合うものの数、または最初の番号（なければ -1）
template <class F> static int count_usable(int player_no, F match)
{
	Player* p = P(player_no);
	int n = 0;
	for (int i = 0; p && i < (int) p->deck.size(); i++) n += usable(p, i) && match(p->deck[i]);
	return n;
}
template <class F> static int find_usable(int player_no, F match)
{
	Player* p = P(player_no);
	for (int i = 0; p && i < (int) p->deck.size(); i++)
		if (usable(p, i) && match(p->deck[i])) return i;
	return -1;
}

API int BattleCorePlayerInterface_GetEffectiveCardNumByWazaType(int player_no, int waza_type) { return count_usable(player_no, [=](const Card& c) { return c.waza_type == waza_type; }); }
API int BattleCorePlayerInterface_GetEffectiveCardNumByWazaCardId(int player_no, int id) { return count_usable(player_no, [=](const Card& c) { return c.id == (unsigned) id; }); }
API int BattleCorePlayerInterface_GetEffectiveCardIndexByWazaType(int player_no, int waza_type) { return find_usable(player_no, [=](const Card& c) { return c.waza_type == waza_type; }); }
API int BattleCorePlayerInterface_GetEffectiveCardIndexByWazaCardId(int player_no, int id) { return find_usable(player_no, [=](const Card& c) { return c.id == (unsigned) id; }); }
API int BattleCorePlayerInterface_GetEffectiveCardIndex(int player_no) { return find_usable(player_no, [](const Card&) { return true; }); }
API int BattleCorePlayerInterface_GetCounterCardIndex(int player_no, int flag)
{
	return find_usable(player_no, [=](const Card& c) { return c.waza_type >= 0 && c.waza_type < 32 && ((unsigned) flag >> c.waza_type & 1); });
}

API int BattleCorePlayerInterface_GetWazaCardType(int card_index)
{
	Player* p = P(my_player_no());
	return p && card_index >= 0 && card_index < (int) p->deck.size() ? p->deck[card_index].waza_type : -1;
}

API BuffInfo* BattleCorePlayerInterface_GetBuffInfo(int player_no, int index)
{
	Player* p = P(player_no);
	return p && index >= 0 && index < 4 ? &p->buff[index] : nullptr;
}

API int* BattleCorePlayerInterface_GetDamageArray(int player_no, int* num)
{
	Player* p = P(player_no);
	*num = p ? (int) p->damage.size() : 0;
	return p && !p->damage.empty() ? p->damage.data() : nullptr;
}

// no_damage, auto recovery, model visible, rage
API unsigned char* BattleCorePlayerInterface_GetFlagArray(int player_no, int* num)
{
	Player* p = P(player_no);
	*num = p ? 4 : 0;
	if (!p) return nullptr;
	unsigned char f[4] = {g.opt[OPT_NO_DAMAGE], p->auto_recovery, p->model_visible, rage(p)};
	memcpy(p->flags, f, 4);
	return p->flags;
}

// StartLoadMothead の後はデッキのモーションヘッダー名
API const char** BattleCorePlayerInterface_GetMotheadNameList(int player_no, int* num)
{
	Player* p = P(player_no);
	*num = 0;
	if (!p || !p->mothead_loaded) return nullptr;
	p->names.clear();
	for (const Card& c : p->deck) p->names.push_back(c.mothead.c_str());
	*num = (int) p->names.size();
	return p->names.data();
}

API int BattleCorePlayerInterface_GetPlayerInfo(int player_no, PlayerInfo* out)
{
	Player* p = P(player_no);
	*out = PlayerInfo{};
	if (!p) return 0;
	p->flag_info[0] = FlagInfo{"no_damage", g.opt[OPT_NO_DAMAGE]};
	p->flag_info[1] = FlagInfo{"auto_recovery_life", p->auto_recovery};
	p->mode_info[0] = ModeInfo{"settings", p->settings.c_str()};
	p->mode_info[1] = ModeInfo{"hidden_settings", p->hidden_settings.c_str()};
	p->mode_info[2] = ModeInfo{"additional_settings", p->additional_settings.c_str()};
	p->int_info[0] = IntInfo{"level", p->rec.level};
	p->int_info[1] = IntInfo{"rage_bonus", p->rec.rage_bonus};
	p->float_info[0] = FloatInfo{"life", p->rec.life};
	p->float_info[1] = FloatInfo{"life_max", p->rec.life_max};
	out->pos = Vec{p->x, 0, 0, 0};
	out->hdr_name = cstr(p->mothead);
	out->mot_name = cstr(p->mot_name);
	out->mot_frame = p->mot_frame;
	out->life = p->rec.life;
	out->life_max = p->rec.life_max;
	out->combo_num = p->combo;
	out->chain_num = p->chain;
	for (size_t i = 0; i < p->history.size(); i++)
	{
		out->hdr_history[i].hdr_name = p->history[i].first.c_str();
		out->hdr_history[i].frame = p->history[i].second;
	}
	out->flag_info_num = 2; out->flag_info = p->flag_info;
	out->mode_info_num = 3; out->mode_info = p->mode_info;
	out->int_info_num = 2; out->int_info = p->int_info;
	out->float_info_num = 2; out->float_info = p->float_info;
	return 1;
}

// 骨格: root, spine, head をプレイヤーの位置に縦に並べる
static const char* const bone_names[3] = {"root", "spine", "head"};

API Mat* BattleCorePlayerInterface_GetCharacterMatrix(int player_no, int* num)
{
	Player* p = P(player_no);
	*num = p ? 3 : 0;
	if (!p) return nullptr;
	for (int i = 0; i < 3; i++) p->mat[i] = Mat{{{1, 0, 0, 0}, {0, 1, 0, 0}, {0, 0, 1, 0}, {p->x, (float) i, 0, 1}}};
	return p->mat;
}

API Xform* BattleCorePlayerInterface_GetCharacterTransform(int player_no, int* num)
{
	Player* p = P(player_no);
	*num = p ? 3 : 0;
	if (!p) return nullptr;
	for (int i = 0; i < 3; i++) p->xform[i] = Xform{{p->x, (float) i, 0, 0}, {0, 0, 0, 1}, {1, 1, 1, 0}};
	return p->xform;
}

API int BattleCorePlayerInterface_GetMatrixHierarchy(int player_no, int* outbuf, int bufnum)
{
	int n = P(player_no) ? std::min(3, bufnum) : 0;
	for (int i = 0; i < n; i++) outbuf[i] = i - 1;
	return std::max(n, 0);
}

API const char* BattleCorePlayerInterface_GetBoneName(int player_no, int index)
{
	return P(player_no) && index >= 0 && index < 3 ? bone_names[index] : nullptr;
}

// 当たり: 同じ group_no と index_no は置き換え、ST_REQUEST_DELETE は消す
API void BattleCorePlayerInterface_SetHitObjectInfo(int player_no, HitObjectInfo info)
{
	Player* p = P(player_no);
	if (!p) return;
	auto it = std::find_if(p->hits.begin(), p->hits.end(), [&](const HitObjectInfo& h) { return h.group_no == info.group_no && h.index_no == info.index_no; });
	if (info.type == ST_REQUEST_DELETE) { if (it != p->hits.end()) p->hits.erase(it); }
	else if (it != p->hits.end()) *it = info;
	else p->hits.push_back(info);
}

API HitObjectInfo* BattleCorePlayerInterface_GetHitObjectInfo(int player_no, int* num)
{
	Player* p = P(player_no);
	*num = p ? (int) p->hits.size() : 0;
	return p && !p->hits.empty() ? p->hits.data() : nullptr;
}

API int BattleCorePlayerInterface_IsCurrentAttackObjectNear(int player_no, float target_x, float distance)
{
	Player* p = P(player_no);
	for (size_t i = 0; p && i < p->hits.size(); i++)
		if (p->hits[i].attr == ATTR_ATTACK_HIT && std::fabs(p->x + p->hits[i].offset_x - target_x) <= distance) return 1;
	return 0;
}

API SCTraceInfo* BattleCorePlayerInterface_GetSCTraceInfo(int player_no, int id)
{
	Player* p = P(player_no);
	if (!p || !p->traces.count(id)) return nullptr;
	Trace& t = p->traces[id];
	t.out = SCTraceInfo{t.vertex.data(), t.speed.data(), (int) t.vertex.size(), 1.0f};
	return &t.out;
}

API void BattleCorePlayerInterface_UnresiterAllItems(int player_no) { if (Player* p = P(player_no)) p->traces.clear(); }

///////////////////////////////////////////////////////////
// CPU-AI: CPU は自分でない方のプレイヤー
///////////////////////////////////////////////////////////
template <class T> static void setup_table(std::vector<T>& table, const T* rows, int num) { table.assign(rows, rows + (rows && num > 0 ? num : 0)); }

API void BattleCoreGameInfoInterface_CpuAI_SetupCpuAIInfo(const CpuAIInfo* info) { g.cpu_ai_info = *info; }
API void BattleCoreGameInfoInterface_CpuAI_SetupCommandDB(const CommandData* db, int num) { setup_table(g.command_db, db, num); }
API void BattleCoreGameInfoInterface_CpuAI_SetupActionDB(const ActionData* db, int num) { setup_table(g.action_db, db, num); }
API void BattleCoreGameInfoInterface_CpuAI_SetupCpuAIManagementDB(const CpuAIManagementData* db, int num) { setup_table(g.cpu_management_db, db, num); }
API void BattleCoreGameInfoInterface_CpuAI_SetupCharacterDB(const CpuAICharacterData* db, int num) { setup_table(g.character_db, db, num); }

API int BattleCorePlayerInterface_ChangeAI(int player_no, int cpu_management_id, int action_set_id)
{
	Player* p = P(player_no);
	if (!p) return 0;
	p->cpu_management_id = cpu_management_id;
	p->cpu_action_set_id = action_set_id;
	return 1;
}

API int BattleCorePlayerInterface_SetCpuPlayerInputValid(int player_no, int is_valid)
{
	Player* p = P(player_no);
	if (p) p->cpu_input_valid = is_valid != 0;
	return p ? 1 : 0;
}

static Player* cpu() { return P(1 - my_player_no()); }

static const ActionData* cpu_action()
{
	Player* p = cpu();
	for (const ActionData& a : g.action_db)
		if (p && a.action_set_id == p->cpu_action_set_id) return &a;
	return nullptr;
}

API int BattleCorePlayerInterface_GetCurrentAIGroupId()
{
	Player* p = cpu();
	for (const CpuAIManagementData& m : g.cpu_management_db)
		if (p && m.id == p->cpu_management_id) return m.cpu_management_group_id;
	return -1;
}

API int BattleCorePlayerInterface_GetCurrentActionGroupId() { const ActionData* a = cpu_action(); return a ? a->action_group_id : -1; }

API int BattleCorePlayerInterface_GetCurrentCommandId()
{
	const ActionData* a = cpu_action();
	for (const CommandData& c : g.command_db)
		if (a && c.id == a->having_command_id) return c.command;
	return -1;
}

API int BattleCorePlayerInterface_GetActionPlaying() { return cpu() && cpu()->cpu_input_valid && cpu_action(); }

///////////////////////////////////////////////////////////
// GLES: Construct で文字列を入れ、Destruct で消す
///////////////////////////////////////////////////////////
static void gles_event(int event_id)
{
	if (event_id == 0) g.gles_constructed = true;
	else if (event_id == 1) g.gles_constructed = false;
}

API void* BattleCoreGameInfoInterface_GLES_RegisterEventFunc() { return (void*) gles_event; }
API const char* BattleCoreGameInfoInterface_GLES_GetVendor() { return g.gles_constructed ? "BattleCore stand-in" : nullptr; }
API const char* BattleCoreGameInfoInterface_GLES_GetRenderer() { return g.gles_constructed ? "stand-in renderer (draws nothing)" : nullptr; }
API const char* BattleCoreGameInfoInterface_GLES_GetVersion() { return g.gles_constructed ? "OpenGL ES 2.0 stand-in" : nullptr; }
API const char* BattleCoreGameInfoInterface_GLES_GetExtensions() { return g.gles_constructed ? "GL_OES_stand_in" : nullptr; }

///////////////////////////////////////////////////////////
// Bluetooth: ループバックの相手。コールバックは Update から呼ぶ
///////////////////////////////////////////////////////////
#define BT(name) BattleCoreGameInfoInterface_Bluetooth_##name

static void bt_browse(bool host) { if (g.bt.on) { g.bt.found = g.bt.browsing = true; g.bt.host_started = host; } }

API void BT(Initialize)() { g.bt.on = true; }
API void BT(Cleanup)() { g.bt = Bluetooth(); }
API void BT(SetDisplayName)(const char* name, int size) { g.bt.display_name.assign(name ? name : "", name && size > 0 ? size : 0); }
API void BT(SetVersion)(const char* version) { g.bt.version = str(version); }
API void BT(Search)() { bt_browse(g.bt.host_started); }
API void BT(StartServer)() { bt_browse(true); }
API void BT(StartClient)() { bt_browse(false); }
API void BT(GetChildDeviceList)() { if (g.bt.on) g.bt.found = true; }
API int BT(GetDeviceInfoNum)() { return g.bt.found ? 1 : 0; }
API int BT(StopBrowsing)() { int was = g.bt.browsing; g.bt.browsing = false; return was; }

API const char* BT(GetDeviceInfo)(int index, int* size)
{
	bool ok = g.bt.found && index == 0;
	*size = ok ? (int) g.bt.display_name.size() : 0;
	return ok ? g.bt.display_name.data() : nullptr;
}

API void BT(SendInvitationToChild)(int index) { if (g.bt.found && index == 0) g.bt.invited = g.bt.invitation_pending = true; }
API void BT(AcceptInvitation)()
{
	if (!g.bt.invited) return;
	g.bt.invited = g.bt.invitation_pending = false;
	g.bt.connected = true;
	g.bt.host = g.bt.host_started;
}
API void BT(DenayInvitation)() { g.bt.invited = g.bt.invitation_pending = false; }
API void BT(Cancel)() { g.bt.invited = g.bt.invitation_pending = g.bt.browsing = false; }
API void BT(Disconnect)() { g.bt.connected = g.bt.auth_cleared = false; }
API int BT(IsConnected)() { return g.bt.connected; }
API int BT(IsHost)() { return g.bt.connected && g.bt.host; }
API int BT(CheckAuth)() { if (g.bt.connected) g.bt.auth_cleared = true; return g.bt.auth_cleared; }
API int BT(IsAuthCleared)() { return g.bt.auth_cleared; }
API int BT(IsServerAuthCleared)() { return g.bt.auth_cleared; }
API void BT(SendUserCheckPacket)() { g.bt.user_check = 1; }
API int BT(CheckUser)() { return g.bt.user_check; }
API void BT(ResetUserCheck)() { g.bt.user_check = 0; }

// つながっていなければ次の Update でエラー 1
API void BT(SendPacket)(const char* buffer, int size)
{
	if (g.bt.connected) g.bt.packets.emplace_back(buffer, buffer + (size > 0 ? size : 0));
	else g.bt.error_code = 1;
}

API const char* BT(GetPacket)(int* result, int* size)
{
	*result = *size = 0;
	if (g.bt.packets.empty()) return nullptr;
	g.bt.packet_out = g.bt.packets.front();
	g.bt.packets.erase(g.bt.packets.begin());
	*result = 1;
	*size = (int) g.bt.packet_out.size();
	return g.bt.packet_out.data();
}

API void BT(SetDelayFrame)(int value) { g.bt.delay_frame = value; }
API void BT(SetMaxReservedFrames)(int value) { g.bt.max_reserved_frames = value; }
API void BT(SetRoomIndex)(int index) { g.bt.room_index = index; }
API int BT(GetStageId)() { return g.stage_no; }

API const char* BT(GetDebugString)(int index, int* size)
{
	static const char* const names[3] = {"delay_frame=", "max_reserved_frames=", "room_index="};
	int values[3] = {g.bt.delay_frame, g.bt.max_reserved_frames, g.bt.room_index};
	*size = 0;
	if (index < 0 || index >= 3) return nullptr;
	g.bt.debug_string = names[index] + std::to_string(values[index]);
	*size = (int) g.bt.debug_string.size();
	return g.bt.debug_string.data();
}

API void BattleCoreGameInfoInterface_SendPrefighterInfo(int chara_id, int rarity, int attribute, float power, float life, int level, const int* card_type)
{
	PrefighterInfo& f = g.bt.prefighter;
	f = PrefighterInfo{chara_id, rarity, attribute, power, life, level, {}};
	for (int i = 0; i < 9 && card_type; i++) f.waza_type[i] = (int16_t) card_type[i];
	g.bt.prefighter_pending = true;
}

API void BT(SendMenuFightClickPacket)(int mode) { g.bt.menu_fight_pending = true; }
API void BT(SendRematch)(int mode) { g.bt.rematch = mode; g.bt.rematch_pending = true; }
API int BT(IsRematch)() { return g.bt.rematch; }
API void BT(OnRematchEndClicked)() { g.bt.rematch = 0; }
API void BT(OnErrorDialogClicked)() { g.bt.error_code = 0; g.bt.error_shown = false; }

#define SET_DELEGATE(name, field) \
	API void BattleCoreGameInfoInterface_SetDelegate_##name(decltype(Bluetooth::field) func) { g.bt.field = func; }
SET_DELEGATE(OnErrorDialogShown, on_error_dialog_shown)
SET_DELEGATE(OnInvitationReceived, on_invitation_received)
SET_DELEGATE(OnRematchDialogShownDelegate, on_rematch_dialog_shown)
SET_DELEGATE(OnMenuFightClickedDelegate, on_menu_fight_clicked)
SET_DELEGATE(OnPrefighterInfoReceivedDelegate, on_prefighter_info_received)

// 待っている知らせを一度ずつコールバックに渡す
API void BT(Update)()
{
	Bluetooth& b = g.bt;
	if (b.invitation_pending && b.on_invitation_received) b.on_invitation_received(b.display_name.data(), (int) b.display_name.size());
	if (b.error_code && !b.error_shown && b.on_error_dialog_shown) b.on_error_dialog_shown(b.error_code);
	if (b.prefighter_pending && b.on_prefighter_info_received) b.on_prefighter_info_received(b.prefighter);
	if (b.menu_fight_pending && b.on_menu_fight_clicked) b.on_menu_fight_clicked();
	if (b.rematch_pending && b.on_rematch_dialog_shown) b.on_rematch_dialog_shown();
	b.invitation_pending = b.prefighter_pending = b.menu_fight_pending = b.rematch_pending = false;
	b.error_shown = b.error_code != 0;
}

///////////////////////////////////////////////////////////
// SendEvent: イベント ID で振り分ける
///////////////////////////////////////////////////////////
enum EventType {
	SetPlayerCharacter = 0x01, StartLoadMothead = 0x02, ResetAll = 0x03, GoNextRound = 0x04, SetNoDamage = 0x05,
	SetGameEnv = 0x06, SetStage = 0x07, PlayWaza = 0x08, ShowModelForViewer = 0x0A, ApplyGameParam = 0x0B,
	SetPause = 0x0C, GiveUp = 0x0D, FinishMakuai = 0x0E, SetCardDealMode = 0x0F, DealCard = 0x10,
	SetAutoRecoveryLifeMode = 0x11, RegisterWeaponTrace = 0x13,
	PlayMothead = 0x10000, GetDebugOption = 0x10001, SetDebugOption = 0x10002, RequestReload = 0x10003,
	RequestMotionViewer = 0x10004, SetDebugPause = 0x10005, SetDebugFlag = 0x10006, UnsetDebugFlag = 0x10007,
	ResetCard = 0x10008, SetPosition = 0x10009,
};

struct GameEnvArg { int game_type, battle_time, main_rule; unsigned sub_rule; };
struct StageArg { int stage_no, buff_index; };
struct ApplyGameParamArg { const char* ptr; int length; };
struct GetDebugOptionArg { unsigned char* outbuf; unsigned outbuf_size; int outbuf_version; };
struct SetDebugOptionArg { int outbuf_version; unsigned char data[OPT_SIZE]; };
struct SetPositionArg { int player_no; float distance_wall, distance_chara; };
struct PlayerNameArg { int player_no; const char* name; };
struct PlayerValueArg { int player_no, value; };
struct DealCardArg { int player_no, card_id, is_full; };
struct MotionViewerArg {
	int player_no, chara_id, chara_var;
	const char* motion_name;
	float frame, speed;
	signed char loop, pause, reverse, refresh, stepplay;
};
struct WeaponTraceArg { int player_no, id; float top_x, top_y, top_z, bottom_x, bottom_y, bottom_z; const char* parent_bone_name; };

API void BattleCoreEngineSendEvent(int event_id, void* data, unsigned data_size)
{
	g.last_id = event_id;
	g.last_ptr = data;
	g.last_data.assign((unsigned char*) data, (unsigned char*) data + (data ? data_size : 0));

	switch (event_id)
	{
	case SetPlayerCharacter: set_player_character((SetPlayerCharacterArg*) data); break;
	case StartLoadMothead: for (Player& p : g.pl) p.mothead_loaded = true; break;
	case ResetAll:
		g.round = 1;
		g.makuai = false;
		reset_round();
		for (Player& p : g.pl)
		{
			for (Card& c : p.deck) c.point = c.point_max;
			p.history.clear();
			p.key_dump.clear();
		}
		break;
	case GoNextRound: g.round++; reset_round(); g.makuai = true; break;
	case FinishMakuai: g.makuai = false; break;
	case SetNoDamage: g.opt[OPT_NO_DAMAGE] = ((int*) data)[0] != 0; break;
	case SetGameEnv: {
		GameEnvArg* a = (GameEnvArg*) data;
		g.game_type = a->game_type;
		g.battle_time = a->battle_time;
		g.main_rule = a->main_rule;
		g.sub_rule = a->sub_rule;
		g.time = (float) a->battle_time;
		break;
	}
	case SetStage:
		g.stage_no = ((StageArg*) data)->stage_no;
		g.stage_buff = ((StageArg*) data)->buff_index;
		for (Player& p : g.pl) p.buff[1].type = p.buff[1].icon = g.stage_buff;
		break;
	case PlayWaza: play_waza(((PlayerNameArg*) data)->player_no, ((PlayerNameArg*) data)->name); break;
	case PlayMothead: if (Player* p = P(((PlayerNameArg*) data)->player_no)) play_mothead(p, ((PlayerNameArg*) data)->name); break;
	case ShowModelForViewer: if (Player* p = P(((PlayerValueArg*) data)->player_no)) p->model_visible = ((PlayerValueArg*) data)->value != 0; break;
	case SetAutoRecoveryLifeMode: if (Player* p = P(((PlayerValueArg*) data)->player_no)) p->auto_recovery = ((PlayerValueArg*) data)->value != 0; break;
	case SetCardDealMode:
		// 0 はデッキ全部を配る。ほかは DealCard まで配らない
		if (Player* p = P(((PlayerValueArg*) data)->player_no))
			for (Card& c : p->deck) { c.dealt = ((PlayerValueArg*) data)->value == 0; c.point = c.dealt ? c.point_max : 0; }
		break;
	case DealCard: {
		DealCardArg* a = (DealCardArg*) data;
		if (Player* p = P(a->player_no))
			for (Card& c : p->deck)
				if (c.id == (unsigned) a->card_id) { c.dealt = true; c.point = a->is_full ? c.point_max : 0; break; }
		break;
	}
	case ResetCard: if (Player* p = P((int) (intptr_t) data)) for (Card& c : p->deck) c.point = c.point_max; break;
	case RequestMotionViewer: {
		MotionViewerArg* a = (MotionViewerArg*) data;
		Player* p = P(a->player_no);
		if (!p) break;
		if (a->chara_id != -1) p->rec.chara_id = a->chara_id;
		p->mot_name = str(a->motion_name);
		if (a->frame != -1) p->mot_frame = a->frame;
		break;
	}
	case RegisterWeaponTrace: {
		WeaponTraceArg* a = (WeaponTraceArg*) data;
		Player* p = P(a->player_no);
		if (!p) break;
		Trace& t = p->traces[a->id] = Trace();
		t.top = Vec{a->top_x, a->top_y, a->top_z, 0};
		t.bottom = Vec{a->bottom_x, a->bottom_y, a->bottom_z, 0};
		t.add(g.speed);
		break;
	}
	case ApplyGameParam: apply_game_param(((ApplyGameParamArg*) data)->ptr, ((ApplyGameParamArg*) data)->length); break;
	case SetPause: case SetDebugPause: g.paused = data != nullptr; break;
	case GiveUp: if (!g.round_over) end_round(1 - my_player_no()); break;
	case GetDebugOption: {
		GetDebugOptionArg* a = (GetDebugOptionArg*) data;
		if (a->outbuf_size != OPT_SIZE || a->outbuf_version != OPT_VERSION) break;
		memcpy(a->outbuf, g.opt, OPT_SIZE);
		a->outbuf[0] = 1;
		break;
	}
	case SetDebugOption: {
		SetDebugOptionArg* a = (SetDebugOptionArg*) data;
		if (data_size != sizeof(SetDebugOptionArg) || a->outbuf_version != OPT_VERSION) break;
		memcpy(g.opt, a->data, OPT_SIZE);
		g.opt[0] = 0;
		break;
	}
	case SetPosition: {
		SetPositionArg* a = (SetPositionArg*) data;
		if (!valid(a->player_no)) break;
		g.pl[a->player_no].wall = a->distance_wall;
		move_player(0, -a->distance_chara / 2);
		move_player(1, a->distance_chara / 2);
		break;
	}
	default: break;	// SetDebugFlag, UnsetDebugFlag, RequestReload は最後のイベントとして残るだけ
	}
}

// Bluetooth でクライアントとしてつながっている間は 1
static int my_player_no() { return g.bt.connected && !g.bt.host ? 1 : 0; }

// テスト補助: 最後のイベントの ID、サイズ、データのコピー（サイズ 0 ならポインタ値）
API void BattleCoreStub_GetLastEvent(int* id, void** data, unsigned* size)
{
	*id = g.last_id;
	*size = (unsigned) g.last_data.size();
	*data = g.last_data.empty() ? g.last_ptr : g.last_data.data();
}
