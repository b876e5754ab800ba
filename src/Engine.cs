/*
 * Declares the P/Invoke surface of the native BattleCore library, plus thin wrappers around it.
 * Native functions that answer yes or no return int, and the public wrappers turn that into bool
 * by comparing with zero; Tick likewise sends its bool flag as 1 or 0. Every EngineEvent helper
 * ends in SendEvent, which forwards an event id, a pointer and a byte size.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviDor.BattleCore
{
	public class Engine
	{
		/// <summary>
		/// Library name shared by every DllImport; the runtime resolves it to the platform's native
		/// library file when the first import is called.
		/// </summary>
		public const string DLLNAME = "BattleCore";

		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineCreate")] public static extern void Create();
		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineDelete")] public static extern void Delete();
		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineIsExist")]
		private static extern int IsExist_cpp();
		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineSetGameMode")] public static extern void SetGameMode(GameMode mode);
		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineTick")]
		private static extern int Tick_cpp(float delta_second, int is_multi_call);
		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineSetResolution")] public static extern void SetResolution(int width, int height);
		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineGetMyPlayerNo")] public static extern int GetMyPlayerNo();
		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineGetCameraInfo")] public static extern void GetCameraInfo(out Vector pos, out Quaternion rot, out float fov);
		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineGetTickTime")] public static extern float GetTickTime();
		/// <summary>
		/// data must stay valid for the length of this call. Callers pass stack addresses, pinned
		/// arrays or CoTaskMem blocks that are freed right after it returns.
		/// </summary>
		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineSendEvent")] public static extern void SendEvent(EngineEvent.Type event_id, IntPtr data, uint data_size);
		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineIsSequenceEnd")]
		private static extern int IsSequenceEnd_cpp();
		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineLockSharedMemory")] public static extern IntPtr LockSharedMemory(int uid);
		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineUnlockSharedMemory")] public static extern void UnlockSharedMemory(int uid);
		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineSetFrameExecModeExternal")]
		private static extern void SetFrameExecModeExternal();
		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineSetFrameExecModeInternal")]
		private static extern void SetFrameExecModeInternal();
		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineSetFrameRate")]
		private static extern void SetFrameRate(float frames_per_second);
		[DllImport(DLLNAME, EntryPoint="BattleCoreEngineGetUsedMemorySize")] public static extern ulong GetUsedMemorySize();

		public static bool IsExist() { return IsExist_cpp() != 0; }
		/// <summary>
		/// is_multi_call is sent as 1 or 0, and any nonzero native result is reported as true.
		/// </summary>
		public static bool Tick(float delta_second, bool is_multi_call) { return Tick_cpp(delta_second, is_multi_call ? 1 : 0) != 0; }
		public static bool IsSequenceEnd() { return IsSequenceEnd_cpp() != 0; }
	}
}
