// BattleCore のスタンドイン（代用品）。本物のネイティブバトルエンジンではない。
// src/ の DllImport が名指すエントリポイントだけを extern "C" で出し、送られた値を保持して
// 対応するゲッターで返す。ルールは ../shared/STANDIN.md に書かれたものだけ。
// テスト補助として BattleCoreStub_GetLastEvent を一つだけ追加で出す。
#include <cstdint>
#include <cstdlib>
#include <cstring>
#include <map>
#include <string>
#include <vector>

#define API extern "C" __attribute__((visibility("default")))

struct Vec { float x, y, z, w; };
struct Quat { float x, y, z, w; };

// エンジン全体の状態。Create で丸ごと作り直す
struct SharedBlock { unsigned char data[256]; bool locked; };

struct State {
	bool exists = false;
	int game_mode = 0;
	int width = 0, height = 0;
	float tick_time = 0;
	std::map<int, SharedBlock> shared;

	// 最後の SendEvent（テスト補助用）
	int last_id = 0;
	std::vector<unsigned char> last_data;
	void* last_ptr = nullptr;
};

static State g;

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
	return g.exists ? 1 : 0;
}

API int BattleCoreEngineIsSequenceEnd() { return 0; }
API int BattleCoreEngineGetMyPlayerNo() { return 0; }

API void BattleCoreEngineGetCameraInfo(Vec* pos, Quat* rot, float* fov)
{
	*pos = Vec{0, 0, 0, 0};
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
	return sizeof(State) + g.shared.size() * sizeof(SharedBlock) + g.last_data.size();
}

///////////////////////////////////////////////////////////
// SendEvent: イベント ID で振り分ける
///////////////////////////////////////////////////////////
API void BattleCoreEngineSendEvent(int event_id, void* data, unsigned data_size)
{
	g.last_id = event_id;
	g.last_ptr = data;
	g.last_data.assign((unsigned char*) data, (unsigned char*) data + (data ? data_size : 0));

	switch (event_id)
	{
	default: break;
	}
}

// テスト補助: 最後のイベントの ID、サイズ、データのコピー（サイズ 0 ならポインタ値）
API void BattleCoreStub_GetLastEvent(int* id, void** data, unsigned* size)
{
	*id = g.last_id;
	*size = (unsigned) g.last_data.size();
	*data = g.last_data.empty() ? g.last_ptr : g.last_data.data();
}
