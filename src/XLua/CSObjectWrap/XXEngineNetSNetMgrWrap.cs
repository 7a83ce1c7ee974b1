/*
 * Binds the static networking API of XXEngine.Net.SNetMgr to Lua through xLua. __Register puts
 * eight functions and a ReceiveCallBack getter/setter pair on the class table. Each callback
 * converts its Lua arguments, calls the static SNetMgr member and reports how many values it
 * pushed. Instances can be constructed from Lua but expose no members, so all use goes through the
 * class table. Connect and ReConnect choose a form by argument count and type and pass null for an
 * omitted callback. The translator turns Lua functions into C# delegates, and ReceiveCallBack
 * holds an Action<SReadPacket> that Lua can read back or replace.
 */
using System;

namespace XLua.CSObjectWrap
{
    public class XXEngineNetSNetMgrWrap
    {
        public static void __Register(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Type type = typeof(XXEngine.Net.SNetMgr);
            Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0, -1);
            Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);

            // The two trailing 1s reserve one static getter and one static setter, for the
            // ReceiveCallBack pair registered below.
            Utils.BeginClassRegister(type, L, __CreateInstance, 9, 1, 1);
            // Index -4 is the class table, so these become static functions called as
            // SNetMgr.Connect(...) and so on.
            Utils.RegisterFunc(L, -4, "Init", _m_Init_xlua_st_);
            Utils.RegisterFunc(L, -4, "SetBlock", _m_SetBlock_xlua_st_);
            Utils.RegisterFunc(L, -4, "SetBlockTime", _m_SetBlockTime_xlua_st_);
            Utils.RegisterFunc(L, -4, "AddBlockMesg", _m_AddBlockMesg_xlua_st_);
            Utils.RegisterFunc(L, -4, "Connect", _m_Connect_xlua_st_);
            Utils.RegisterFunc(L, -4, "ReConnect", _m_ReConnect_xlua_st_);
            Utils.RegisterFunc(L, -4, "Disconnect", _m_Disconnect_xlua_st_);
            Utils.RegisterFunc(L, -4, "SendMessage", _m_SendMessage_xlua_st_);

            // Both entries use the same name, so Lua reads and assigns SNetMgr.ReceiveCallBack
            // like a field.
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "ReceiveCallBack", _g_get_ReceiveCallBack);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "ReceiveCallBack", _s_set_ReceiveCallBack);
            Utils.EndClassRegister(type, L, translator);
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // Under Lua's __call convention the class table itself is the first stack value. A
                // stack holding only that value means no constructor arguments were given, and any
                // extra argument falls through to the invalid-arguments error.
                if (LuaDLL.Lua.lua_gettop(L) == 1)
                {
                    XXEngine.Net.SNetMgr instance = new XXEngine.Net.SNetMgr();
                    translator.Push(L, instance);
                    return 1;
                }
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to XXEngine.Net.SNetMgr constructor!");
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_Init_xlua_st_(IntPtr L)
        {
            try
            {
                // lua_tostring turns a number into its text form, so Init(80) passes "80".
                string ip = LuaDLL.Lua.lua_tostring(L, 1);
                XXEngine.Net.SNetMgr.Init(ip);
                return 0;
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_SetBlock_xlua_st_(IntPtr L)
        {
            try
            {
                // Lua truthiness applies: only nil and false read as false. SetBlock(0) therefore
                // passes true, and SetBlock() with no argument passes false.
                bool block = LuaDLL.Lua.lua_toboolean(L, 1);
                XXEngine.Net.SNetMgr.SetBlock(block);
                return 0;
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_SetBlockTime_xlua_st_(IntPtr L)
        {
            try
            {
                // lua_tonumber yields 0 for a value that is neither a number nor a numeric string.
                // The double is then narrowed to float, so 0.1 arrives as the nearest float value.
                float time = (float)LuaDLL.Lua.lua_tonumber(L, 1);
                XXEngine.Net.SNetMgr.SetBlockTime(time);
                return 0;
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_AddBlockMesg_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // Argument 1 must convert to an int array through the translator. A result of
                // another type makes the cast throw, and the catch turns that into a Lua error.
                int[] blockids = (int[])translator.GetObject(L, 1, typeof(int[]));
                XXEngine.Net.SNetMgr.AddBlockMesg(blockids);
                return 0;
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_Connect_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                int paramCount = LuaDLL.Lua.lua_gettop(L);

                // The three-argument form expects a nil or string address, a number port and a
                // value assignable to Action. Because lua_type is checked, a number in position 1
                // is rejected even though lua_tostring could convert it.
                if (paramCount == 3
                    && (LuaDLL.Lua.lua_isnil(L, 1) || LuaDLL.Lua.lua_type(L, 1) == LuaTypes.LUA_TSTRING)
                    && LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TNUMBER
                    && translator.Assignable<Action>(L, 3))
                {
                    string ip = LuaDLL.Lua.lua_tostring(L, 1);
                    int port = LuaDLL.Lua.xlua_tointeger(L, 2);
                    // GetDelegate wraps the Lua function in an Action that the C# side can call
                    // later.
                    Action callBack = translator.GetDelegate<Action>(L, 3);
                    XXEngine.Net.SNetMgr.Connect(ip, port, callBack);
                    return 0;
                }
                // The two-argument form passes a null callback. Connect(host, 8000) lands here,
                // while Connect(host, "8000") matches neither form because the port is a string.
                if (paramCount == 2
                    && (LuaDLL.Lua.lua_isnil(L, 1) || LuaDLL.Lua.lua_type(L, 1) == LuaTypes.LUA_TSTRING)
                    && LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TNUMBER)
                {
                    string ip = LuaDLL.Lua.lua_tostring(L, 1);
                    int port = LuaDLL.Lua.xlua_tointeger(L, 2);
                    XXEngine.Net.SNetMgr.Connect(ip, port, null);
                    return 0;
                }
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }

            // This is reached when the argument count or types match neither form, including calls
            // with one argument or four.
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to XXEngine.Net.SNetMgr.Connect!");
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_ReConnect_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                int paramCount = LuaDLL.Lua.lua_gettop(L);

                // ReConnect(fn) passes fn as an Action and ReConnect() passes null. Anything else
                // reaches the error below.
                if (paramCount == 1 && translator.Assignable<Action>(L, 1))
                {
                    Action action = translator.GetDelegate<Action>(L, 1);
                    XXEngine.Net.SNetMgr.ReConnect(action);
                    return 0;
                }
                if (paramCount == 0)
                {
                    XXEngine.Net.SNetMgr.ReConnect(null);
                    return 0;
                }
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }

            return LuaDLL.Lua.luaL_error(L, "invalid arguments to XXEngine.Net.SNetMgr.ReConnect!");
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_Disconnect_xlua_st_(IntPtr L)
        {
            try
            {
                XXEngine.Net.SNetMgr.Disconnect();
                return 0;
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_SendMessage_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // The packet must convert to SPacket; a wrong type makes the cast throw into the
                // catch.
                XXEngine.Net.SPacket packet = (XXEngine.Net.SPacket)translator.GetObject(L, 1, typeof(XXEngine.Net.SPacket));
                XXEngine.Net.SNetMgr.SendMessage(packet);
                return 0;
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_ReceiveCallBack(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // Pushes the current delegate value. Returning 1 after the try tells Lua that one
                // value was produced.
                translator.Push(L, XXEngine.Net.SNetMgr.ReceiveCallBack);
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_ReceiveCallBack(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // For this static setter the assigned value sits at stack index 1. It is converted
                // to Action<SReadPacket> and replaces the previous delegate.
                XXEngine.Net.SNetMgr.ReceiveCallBack = translator.GetDelegate<Action<XXEngine.Net.SReadPacket>>(L, 1);
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
            return 0;
        }
    }
}
