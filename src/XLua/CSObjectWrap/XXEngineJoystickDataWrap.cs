/*
 * Binds the engine's joystick data type to Lua so scripts can create one and read or write its six
 * numeric fields. __Register must run for a Lua state before scripts there use the type; it
 * records one getter and one setter callback per field, plus a constructor that takes no
 * arguments. Each callback finds the translator for the state and takes the C# object from stack
 * slot 1. It then either pushes one field as a Lua number or stores slot 2 into that field as a
 * float. Any C# exception inside a callback becomes a Lua error carrying the exception text.
 */
using System;
using XLua;
using XXEngine;

namespace XLua.CSObjectWrap
{
    public class XXEngineJoystickDataWrap
    {

        public XXEngineJoystickDataWrap()
        {
        }

		public static void __Register(IntPtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(XXEngine.JoystickData);
			// The two 6s match the six getter and six setter registrations below, so keep them in
			// step when a field is added or removed.
			Utils.BeginObjectRegister(type, L, translator, 0, 0, 6, 6,-1);
			
			// Getters and setters are keyed by the field name Lua uses, so a script reading or
			// writing data.x reaches _g_get_x or _s_set_x.
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "radians", _g_get_radians);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "angle", _g_get_angle);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "angle360", _g_get_angle360);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "power", _g_get_power);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "x", _g_get_x);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "y", _g_get_y);
			
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "radians", _s_set_radians);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "angle", _s_set_angle);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "angle360", _s_set_angle360);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "power", _s_set_power);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "x", _s_set_x);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "y", _s_set_y);
            
			Utils.EndObjectRegister(type, L, translator, null, null,
			    null, null, null);

			// No static members are registered between Begin and End, so the class table offers
			// construction and nothing else.
			Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
			
			
			Utils.EndClassRegister(type, L, translator);
        }
		
		
		/// <summary>
		/// The attribute marks the method as a native callback, so ahead-of-time compiled builds
		/// can hand it to the Lua runtime.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(IntPtr L)
        {
            
            try {
            	ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            	// Lua calls the class table with itself as the first stack value, so a top of 1
            	// means no constructor arguments. Any other count falls through to the
            	// invalid-arguments error below.
            	if(LuaDLL.Lua.lua_gettop(L) == 1)
            	{
            				
					XXEngine.JoystickData gen_ret = new XXEngine.JoystickData();
					// Push leaves one value on the Lua stack for the new object, and returning 1
					// tells Lua to take it as the call's result.
					translator.Push(L, gen_ret);
					
					
					
					return 1;
				}
            } catch(System.Exception gen_e) {
                // Adding the exception text to the error passes the C# message and stack trace to
                // the script; luaL_error does not return normally.
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to XXEngine.JoystickData constructor!");
        }
        
		
        
		
        
        
        
        
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_radians(IntPtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    // Slot 1 holds the object being indexed; a C# object of another type makes the
			    // cast throw, and the catch turns that into a Lua error.
			    XXEngine.JoystickData gen_to_be_invoked = (XXEngine.JoystickData)translator.FastGetCSObj(L, 1);
			
                // The float field is widened to a double Lua number, so a stored 0.5f reads back
                // exactly as 0.5, while 0.1f reads back as about 0.10000000149.
                LuaDLL.Lua.lua_pushnumber(L, gen_to_be_invoked.radians);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            // The count of one refers to the number pushed above.
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_angle(IntPtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    XXEngine.JoystickData gen_to_be_invoked = (XXEngine.JoystickData)translator.FastGetCSObj(L, 1);
			
                LuaDLL.Lua.lua_pushnumber(L, gen_to_be_invoked.angle);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_angle360(IntPtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    // The wrapper does no conversion between angle, angle360 and radians; each getter
			    // passes through whatever the C# member returns.
			    XXEngine.JoystickData gen_to_be_invoked = (XXEngine.JoystickData)translator.FastGetCSObj(L, 1);
			
                LuaDLL.Lua.lua_pushnumber(L, gen_to_be_invoked.angle360);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_power(IntPtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    XXEngine.JoystickData gen_to_be_invoked = (XXEngine.JoystickData)translator.FastGetCSObj(L, 1);
			
                LuaDLL.Lua.lua_pushnumber(L, gen_to_be_invoked.power);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_x(IntPtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    XXEngine.JoystickData gen_to_be_invoked = (XXEngine.JoystickData)translator.FastGetCSObj(L, 1);
			
                LuaDLL.Lua.lua_pushnumber(L, gen_to_be_invoked.x);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_y(IntPtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    XXEngine.JoystickData gen_to_be_invoked = (XXEngine.JoystickData)translator.FastGetCSObj(L, 1);
			
                LuaDLL.Lua.lua_pushnumber(L, gen_to_be_invoked.y);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_radians(IntPtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    XXEngine.JoystickData gen_to_be_invoked = (XXEngine.JoystickData)translator.FastGetCSObj(L, 1);
			    // lua_tonumber yields 0 for a value that is neither a number nor a numeric string,
			    // so assigning nil or a table sets the field to 0 instead of failing. The cast to
			    // float then drops precision: for example, 1/3 is stored as about 0.33333334.
			    gen_to_be_invoked.radians = (float)LuaDLL.Lua.lua_tonumber(L, 2);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            // Setters push nothing, so they report zero results.
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_angle(IntPtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    XXEngine.JoystickData gen_to_be_invoked = (XXEngine.JoystickData)translator.FastGetCSObj(L, 1);
			    gen_to_be_invoked.angle = (float)LuaDLL.Lua.lua_tonumber(L, 2);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_angle360(IntPtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    XXEngine.JoystickData gen_to_be_invoked = (XXEngine.JoystickData)translator.FastGetCSObj(L, 1);
			    gen_to_be_invoked.angle360 = (float)LuaDLL.Lua.lua_tonumber(L, 2);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_power(IntPtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    XXEngine.JoystickData gen_to_be_invoked = (XXEngine.JoystickData)translator.FastGetCSObj(L, 1);
			    gen_to_be_invoked.power = (float)LuaDLL.Lua.lua_tonumber(L, 2);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_x(IntPtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    XXEngine.JoystickData gen_to_be_invoked = (XXEngine.JoystickData)translator.FastGetCSObj(L, 1);
			    // This uses the same conversion as the other setters: a Lua string "2.5" is
			    // coerced to 2.5, and a non-numeric value becomes 0.
			    gen_to_be_invoked.x = (float)LuaDLL.Lua.lua_tonumber(L, 2);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_y(IntPtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    XXEngine.JoystickData gen_to_be_invoked = (XXEngine.JoystickData)translator.FastGetCSObj(L, 1);
			    gen_to_be_invoked.y = (float)LuaDLL.Lua.lua_tonumber(L, 2);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
		
		
    }
}
