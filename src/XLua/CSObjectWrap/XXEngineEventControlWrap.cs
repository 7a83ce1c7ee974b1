/*
 * Exposes the engine's event control type to Lua as a class with no instance members: scripts can
 * read its shared Instance object but cannot construct one.
 */
using System;
using XLua;
using XXEngine;

namespace XLua.CSObjectWrap
{
    public class XXEngineEventControlWrap
    {

        public XXEngineEventControlWrap()
        {
        }

		public static void __Register(IntPtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(XXEngine.EventControl);
			Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0,-1);
			Utils.EndObjectRegister(type, L, translator, null, null,
			    null, null, null);

			Utils.BeginClassRegister(type, L, __CreateInstance, 2, 0, 0);
			Utils.RegisterObject(L, translator, -4, "Instance", XXEngine.EventControl.Instance);
			Utils.EndClassRegister(type, L, translator);
        }
		
		
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int __CreateInstance(IntPtr L)
        {
            
           	// luaL_error raises a Lua error and does not return normally, so this return value
           	// only satisfies the delegate signature.
           	return LuaDLL.Lua.luaL_error(L, "XXEngine.EventControl does not have a constructor!");
        }
		

	}
}
