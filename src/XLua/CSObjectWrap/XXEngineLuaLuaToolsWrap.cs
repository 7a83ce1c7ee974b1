/*
 * Exposes the static helpers of XXEngine.Lua.LuaTools to Lua through xLua. __Register puts seven
 * static functions on the class table. Each function reads its arguments from the Lua stack, calls
 * the matching LuaTools method and pushes any result back. Every callback looks up the
 * ObjectTranslator for the calling state, which converts values between Lua and C# in both
 * directions. C# exceptions are caught and raised again as Lua errors, so a failure inside
 * LuaTools surfaces in the Lua caller. ToLuaTable and CreateLuaTable choose among C# overloads by
 * the count and kinds of their arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace XLua.CSObjectWrap
{
    public class XXEngineLuaLuaToolsWrap
    {
        public static void __Register(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Type type = typeof(XXEngine.Lua.LuaTools);
            // The zero counts give instances no methods, getters or setters on the Lua side, so
            // only the static members registered below are reachable.
            Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0, -1);
            Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);

            // __CreateInstance fills the constructor slot, so calling the class from Lua reports
            // an error instead of building an object.
            Utils.BeginClassRegister(type, L, __CreateInstance, 8, 0, 0);
            // Index -4 addresses the class table that BeginClassRegister leaves on the stack,
            // which makes each name a static member called as LuaTools.Name(...).
            Utils.RegisterFunc(L, -4, "NewLuaSingleton", _m_NewLuaSingleton_xlua_st_);
            Utils.RegisterFunc(L, -4, "NewLuaClass", _m_NewLuaClass_xlua_st_);
            Utils.RegisterFunc(L, -4, "NewLuaClassByBase", _m_NewLuaClassByBase_xlua_st_);
            Utils.RegisterFunc(L, -4, "NewTable", _m_NewTable_xlua_st_);
            Utils.RegisterFunc(L, -4, "LuaAttributes", _m_LuaAttributes_xlua_st_);
            Utils.RegisterFunc(L, -4, "ToLuaTable", _m_ToLuaTable_xlua_st_);
            Utils.RegisterFunc(L, -4, "CreateLuaTable", _m_CreateLuaTable_xlua_st_);
            Utils.EndClassRegister(type, L, translator);
        }

        /// <summary>
        /// The attribute marks the method as a native callback so Lua can invoke it under
        /// ahead-of-time compilation as well.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(IntPtr L)
        {
            return LuaDLL.Lua.luaL_error(L, "XXEngine.Lua.LuaTools does not have a constructor!");
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_NewLuaSingleton_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // lua_tostring reads argument 1, so a Lua number is accepted and arrives as its
                // text form.
                string luaName = LuaDLL.Lua.lua_tostring(L, 1);

                LuaTable result = XXEngine.Lua.LuaTools.NewLuaSingleton(luaName);
                translator.Push(L, result);
                // The return value is the count of results left on the Lua stack, here one: the
                // pushed table.
                return 1;
            }
            catch (Exception e)
            {
                // An exception from the lookup, the conversion or the LuaTools call becomes a Lua
                // error whose text is this prefix followed by the exception's type, message and
                // stack trace.
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_NewLuaClass_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                string luaName = LuaDLL.Lua.lua_tostring(L, 1);

                LuaTable result = XXEngine.Lua.LuaTools.NewLuaClass(luaName);
                translator.Push(L, result);
                return 1;
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_NewLuaClassByBase_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                string luaName = LuaDLL.Lua.lua_tostring(L, 1);
                // Names come from fixed positions, so NewLuaClassByBase("Child", "Base") passes
                // "Child" as luaName and "Base" as baseName.
                string baseName = LuaDLL.Lua.lua_tostring(L, 2);

                LuaTable result = XXEngine.Lua.LuaTools.NewLuaClassByBase(luaName, baseName);
                translator.Push(L, result);
                return 1;
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_NewTable_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                string className = LuaDLL.Lua.lua_tostring(L, 1);

                LuaTable result = XXEngine.Lua.LuaTools.NewTable(className);
                translator.Push(L, result);
                return 1;
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_LuaAttributes_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // The translator converts argument 1 to a List<string> and argument 2 to a
                // LuaTable. A result of another type makes the cast throw into the catch below.
                List<string> childNameList = (List<string>)translator.GetObject(L, 1, typeof(List<string>));
                LuaTable lt = (LuaTable)translator.GetObject(L, 2, typeof(LuaTable));

                XXEngine.Lua.LuaTools.LuaAttributes(childNameList, lt);
                // LuaAttributes produces nothing for Lua, so zero results are reported.
                return 0;
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_ToLuaTable_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // The number of Lua arguments selects the overload, and only a single argument is
                // accepted.
                int paramCount = LuaDLL.Lua.lua_gettop(L);

                // Branches are tried in order, and the first whose Assignable check accepts
                // argument 1 decides which ToLuaTable overload runs. C# list and dictionary types
                // also implement IEnumerable.
                if (paramCount == 1 && translator.Assignable<IEnumerable>(L, 1))
                {
                    IEnumerable param = (IEnumerable)translator.GetObject(L, 1, typeof(IEnumerable));
                    LuaTable result = XXEngine.Lua.LuaTools.ToLuaTable(param);
                    translator.Push(L, result);
                    return 1;
                }
                if (paramCount == 1 && translator.Assignable<IList>(L, 1))
                {
                    IList param = (IList)translator.GetObject(L, 1, typeof(IList));
                    LuaTable result = XXEngine.Lua.LuaTools.ToLuaTable(param);
                    translator.Push(L, result);
                    return 1;
                }
                if (paramCount == 1 && translator.Assignable<IDictionary>(L, 1))
                {
                    IDictionary param = (IDictionary)translator.GetObject(L, 1, typeof(IDictionary));
                    LuaTable result = XXEngine.Lua.LuaTools.ToLuaTable(param);
                    translator.Push(L, result);
                    return 1;
                }
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }

            // This is reached only when no branch matched, for example ToLuaTable() with no
            // arguments or with two.
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to XXEngine.Lua.LuaTools.ToLuaTable!");
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_CreateLuaTable_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                int paramCount = LuaDLL.Lua.lua_gettop(L);

                // CreateLuaTable() with no arguments calls the parameterless overload. One
                // argument goes through the same ordered type checks as ToLuaTable.
                if (paramCount == 0)
                {
                    LuaTable result = XXEngine.Lua.LuaTools.CreateLuaTable();
                    translator.Push(L, result);
                    return 1;
                }
                if (paramCount == 1 && translator.Assignable<IEnumerable>(L, 1))
                {
                    IEnumerable param = (IEnumerable)translator.GetObject(L, 1, typeof(IEnumerable));
                    LuaTable result = XXEngine.Lua.LuaTools.CreateLuaTable(param);
                    translator.Push(L, result);
                    return 1;
                }
                if (paramCount == 1 && translator.Assignable<IDictionary>(L, 1))
                {
                    IDictionary param = (IDictionary)translator.GetObject(L, 1, typeof(IDictionary));
                    LuaTable result = XXEngine.Lua.LuaTools.CreateLuaTable(param);
                    translator.Push(L, result);
                    return 1;
                }
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }

            return LuaDLL.Lua.luaL_error(L, "invalid arguments to XXEngine.Lua.LuaTools.CreateLuaTable!");
        }
    }
}
