// Stand-in for the xLua library: registers bound C# types in Lua, on KeraLua.
using System;
using System.Collections.Generic;
using KeraLua;

namespace XLua
{
    public static class Utils
    {
        public const int GETTER_IDX = -2;
        public const int SETTER_IDX = -1;
        internal const string ERROR_MARKER = "xlua_error";

        // Run once in each state: the error marker, the closure that calls a C# function and
        // turns the marker into a Lua error, and the metatables of objects and classes.
        internal const string HELPERS = @"
local registry = debug.getregistry()
local marker = {}
registry.xlua_error = marker
local function check(first, ...)
    if rawequal(first, marker) then error((...), 0) end
    return first, ...
end
registry.xlua_wrap = function(f)
    return function(...) return check(f(...)) end
end
registry.xlua_object = function(meta, methods, getters, setters)
    meta.__index = function(obj, key)
        local method = methods[key]
        if method ~= nil then return method end
        local getter = getters[key]
        if getter ~= nil then return getter(obj) end
    end
    meta.__newindex = function(obj, key, value)
        local setter = setters[key]
        if setter == nil then error('no field ' .. tostring(key) .. ' to set', 2) end
        setter(obj, value)
    end
end
registry.xlua_class = function(class, meta, getters, setters, path)
    meta.__index = function(_, key)
        local getter = getters[key]
        if getter ~= nil then return getter() end
    end
    meta.__newindex = function(t, key, value)
        local setter = setters[key]
        if setter == nil then rawset(t, key, value) else setter(value) end
    end
    setmetatable(class, meta)
    CS = CS or {}
    local parent, last = CS
    for name in path:gmatch('[^.]+') do
        if last then
            parent[last] = parent[last] or {}
            parent = parent[last]
        end
        last = name
    end
    parent[last] = class
end";

        // Function pointers handed to Lua must outlive every state that holds them.
        static readonly List<LuaFunction> functions = new List<LuaFunction>();

        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int meta_count, int method_count,
            int getter_count, int setter_count, int type_id)
        {
            Lua lua = Lua.FromIntPtr(L);
            translator.PushNewMetaTable(lua);
            lua.CreateTable(0, method_count);
            lua.CreateTable(0, getter_count);
            lua.CreateTable(0, setter_count);
        }

        /// <summary>
        /// The indexers, base type and array indexers are ignored here, so members inherited from
        /// base_type and C# indexers are not reachable from Lua, unlike in xLua.
        /// </summary>
        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, LuaDLL.lua_CSFunction csIndexer,
            LuaDLL.lua_CSFunction csNewIndexer, Type base_type, LuaDLL.lua_CSFunction arrayIndexer, LuaDLL.lua_CSFunction arrayNewIndexer)
        {
            Lua lua = Lua.FromIntPtr(L);
            CallHelper(lua, "xlua_object", type);
            lua.Pop(3);
            translator.SetMetaTable(type, lua.Ref(LuaRegistry.Index));
        }

        public static void BeginClassRegister(Type type, IntPtr L, LuaDLL.lua_CSFunction creator, int class_field_count,
            int static_getter_count, int static_setter_count)
        {
            Lua lua = Lua.FromIntPtr(L);
            lua.CreateTable(0, class_field_count);
            lua.NewTable();
            PushFunction(lua, creator);
            lua.SetField(-2, "__call");
            lua.CreateTable(0, static_getter_count);
            lua.CreateTable(0, static_setter_count);
        }

        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator)
        {
            Lua lua = Lua.FromIntPtr(L);
            CallHelper(lua, "xlua_class", type);
            lua.Pop(4);
        }

        public static void RegisterFunc(IntPtr L, int idx, string name, LuaDLL.lua_CSFunction func)
        {
            Lua lua = Lua.FromIntPtr(L);
            idx = lua.AbsIndex(idx);
            PushFunction(lua, func);
            lua.SetField(idx, name);
        }

        public static void RegisterObject(IntPtr L, ObjectTranslator translator, int idx, string name, object obj)
        {
            Lua lua = Lua.FromIntPtr(L);
            idx = lua.AbsIndex(idx);
            translator.Push(L, obj);
            lua.SetField(idx, name);
        }

        internal static void PushFunction(Lua lua, LuaDLL.lua_CSFunction func)
        {
            LuaFunction function = new LuaFunction(func);
            lock (functions)
            {
                functions.Add(function);
            }
            lua.GetField(LuaRegistry.Index, "xlua_wrap");
            lua.PushCFunction(function);
            lua.Call(1, 1);
        }

        // Calls a helper with the four tables on top of the stack and the type's full name.
        static void CallHelper(Lua lua, string helper, Type type)
        {
            lua.GetField(LuaRegistry.Index, helper);
            for (int i = 0; i < 4; i++)
            {
                lua.PushCopy(-5);
            }
            lua.PushString(type.FullName);
            lua.Call(5, 0);
        }
    }
}
