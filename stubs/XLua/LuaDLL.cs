// Stand-in for the xLua library: the Lua C API calls that the bindings make, on KeraLua.
using System;

namespace XLua
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }

    public enum LuaTypes
    {
        LUA_TNIL = 0,
        LUA_TBOOLEAN = 1,
        LUA_TLIGHTUSERDATA = 2,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUSERDATA = 7,
    }
}

namespace XLua.LuaDLL
{
    public delegate int lua_CSFunction(IntPtr L);

    public static class Lua
    {
        /// <summary>
        /// Leaves the error marker and the message as the function's results: the closure that
        /// every function registered from C# is called through turns them into error(message), so
        /// no Lua error is raised across managed frames.
        /// </summary>
        public static int luaL_error(IntPtr L, string message)
        {
            KeraLua.Lua lua = KeraLua.Lua.FromIntPtr(L);
            lua.GetField(KeraLua.LuaRegistry.Index, Utils.ERROR_MARKER);
            lua.PushString(message);
            return 2;
        }

        public static int lua_gettop(IntPtr L)
        {
            return KeraLua.Lua.FromIntPtr(L).GetTop();
        }

        public static void lua_pushnumber(IntPtr L, double number)
        {
            KeraLua.Lua.FromIntPtr(L).PushNumber(number);
        }

        public static double lua_tonumber(IntPtr L, int index)
        {
            return KeraLua.Lua.FromIntPtr(L).ToNumber(index);
        }

        public static string lua_tostring(IntPtr L, int index)
        {
            return KeraLua.Lua.FromIntPtr(L).ToString(index, false);
        }

        public static bool lua_toboolean(IntPtr L, int index)
        {
            return KeraLua.Lua.FromIntPtr(L).ToBoolean(index);
        }

        public static int xlua_tointeger(IntPtr L, int index)
        {
            return (int)KeraLua.Lua.FromIntPtr(L).ToNumber(index);
        }

        public static bool lua_isnil(IntPtr L, int index)
        {
            return KeraLua.Lua.FromIntPtr(L).IsNil(index);
        }

        public static LuaTypes lua_type(IntPtr L, int index)
        {
            return (LuaTypes)KeraLua.Lua.FromIntPtr(L).Type(index);
        }
    }
}
