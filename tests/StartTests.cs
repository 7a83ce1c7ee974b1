/*
 * These tests check that scripts started with LuaMgr.Start can reach engine types through the CS
 * table: the engine's EventControl instance, JoystickData fields, and the messages raised by
 * constructor errors. The assembly attribute keeps every test class from running in parallel.
 */
using System;
using Xunit;
using XXEngine;
using XXEngine.Lua;

// The tests share LuaMgr's and SNetMgr's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XXEngine.Tests
{
	public class StartTests
	{
		[Fact]
		public void ScriptGetsTheEngineEventControlAndCannotMakeOne()
		{
			// Start returns the script's return values, so element 0 is the object Lua got.
			Assert.Same(EventControl.Instance, LuaMgr.Start("return CS.XXEngine.EventControl.Instance")[0]);
			Exception e = Assert.ThrowsAny<Exception>(() => LuaMgr.luaEnv.DoString("CS.XXEngine.EventControl()"));
			Assert.Equal("XXEngine.EventControl does not have a constructor!", e.Message);
		}

		[Fact]
		public void ScriptSetsAndReadsJoystickData()
		{
			object[] results = LuaMgr.Start(@"
				local data = CS.XXEngine.JoystickData()
				data.radians, data.angle, data.angle360 = 0.1, 90, 400
				data.power, data.x, data.y = -1, 'abc', 2.5
				return data.radians, data.angle, data.angle360, data.power, data.x, data.y");
			// radians reads back as the float 0.1 widened to double, and the string 'abc' written
			// to x reads back as 0.
			Assert.Equal(new object[] { (double)0.1f, 90.0, 400.0, -1.0, 0.0, 2.5 }, results);
			Exception e = Assert.ThrowsAny<Exception>(() => LuaMgr.luaEnv.DoString("CS.XXEngine.JoystickData(1)"));
			Assert.Equal("invalid arguments to XXEngine.JoystickData constructor!", e.Message);
		}

		[Fact]
		public void LuaErrorsReachCSharpWithLuaMessageEveryTime()
		{
			Assert.Contains("boom", Assert.ThrowsAny<Exception>(() => LuaMgr.Start("error('boom')")).Message);
			// Three rounds check that the same message comes back on every call, not only on the
			// first one.
			for (int i = 0; i < 3; i++)
			{
				Exception e = Assert.ThrowsAny<Exception>(() => LuaMgr.luaEnv.DoString("CS.XXEngine.Lua.LuaTools()"));
				Assert.Equal("XXEngine.Lua.LuaTools does not have a constructor!", e.Message);
			}
			// pcall catches the error inside Lua, so nothing is thrown to C#, and the Lua integer
			// 3 arrives as a long.
			Assert.Equal(new object[] { false, "XXEngine.EventControl does not have a constructor!", 3L },
				LuaMgr.luaEnv.DoString("local ok, message = pcall(CS.XXEngine.EventControl) return ok, message, 3"));
		}
	}
}
