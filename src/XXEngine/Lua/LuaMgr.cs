using XLua;
using XLua.CSObjectWrap;

namespace XXEngine.Lua
{
	/// <summary>
	/// Holds the engine's Lua environment: Start makes it, registers the bindings and runs a script.
	/// </summary>
	public static class LuaMgr
	{
		public static LuaEnv luaEnv;

		public static object[] Start(string script)
		{
			luaEnv = new LuaEnv();
			XXEngineEventControlWrap.__Register(luaEnv.L);
			XXEngineJoystickDataWrap.__Register(luaEnv.L);
			XXEngineLuaLuaToolsWrap.__Register(luaEnv.L);
			XXEngineNetSNetMgrWrap.__Register(luaEnv.L);
			return luaEnv.DoString(script);
		}
	}
}
