using System;
using System.Runtime.InteropServices;
using Xunit;

// テストは一つのネイティブエンジンを共有するので並列に走らせない
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalviDor.BattleCore.Tests
{
	// スタンドインのテスト補助: 最後の SendEvent の中身
	static class Stub
	{
		[DllImport("BattleCore", EntryPoint = "BattleCoreStub_GetLastEvent")]
		private static extern void GetLastEvent_cpp(out int id, out IntPtr data, out uint size);

		public static byte[] LastEvent(out EngineEvent.Type id, out IntPtr ptr)
		{
			int raw;
			uint size;
			GetLastEvent_cpp(out raw, out ptr, out size);
			id = (EngineEvent.Type)raw;
			var ret = new byte[size];
			if (size > 0) Marshal.Copy(ptr, ret, 0, (int)size);
			return ret;
		}
	}
}
