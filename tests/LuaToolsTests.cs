/*
 * Runs Lua chunks through LuaMgr that call LuaTools by way of CS.XXEngine.Lua.LuaTools, and checks
 * the values the chunks return as converted to C#.
 */
using System;
using System.Collections.Generic;
using Xunit;
using XXEngine.Lua;

namespace XXEngine.Tests
{
	public class LuaToolsTests
	{
		[Fact]
		public void ScriptsMakeClassesObjectsAndSingletons()
		{
			// Dog finds Speak through its metatable Animal and returns Dog.sound, "woof"; the
			// Animal and Dog singletons differ since each is kept in its own class table.
			object[] results = LuaMgr.Start(@"
				local LuaTools = CS.XXEngine.Lua.LuaTools
				local Animal = LuaTools.NewLuaClass('Animal')
				function Animal:Speak() return self.sound end
				local Dog = LuaTools.NewLuaClassByBase('Dog', 'Animal')
				Dog.sound = 'woof'
				local dog = LuaTools.NewTable('Dog')
				local animal = LuaTools.NewLuaSingleton('Animal')
				local single = LuaTools.NewLuaSingleton('Dog')
				LuaTools.LuaAttributes({'head', 'tail'}, dog)
				return Dog == _G.Dog, dog:Speak(), getmetatable(dog) == Dog, single == LuaTools.NewLuaSingleton('Dog'),
					single ~= dog, type(dog.head), type(dog.tail), animal ~= single");
			Assert.Equal(new object[] { true, "woof", true, true, true, "table", "table", true }, results);
		}

		[Fact]
		public void CollectionsBecomeLuaTables()
		{
			LuaMgr.Start("");
			LuaMgr.luaEnv.Global.Set("list", new List<int> { 4, 5, 6 });
			LuaMgr.luaEnv.Global.Set("dictionary", new Dictionary<string, int> { ["a"] = 1, ["b"] = 2 });
			object[] results = LuaMgr.luaEnv.DoString(@"
				local LuaTools = CS.XXEngine.Lua.LuaTools
				local t, d = LuaTools.ToLuaTable(list), LuaTools.ToLuaTable(dictionary)
				local c, e = LuaTools.CreateLuaTable(dictionary), LuaTools.CreateLuaTable(list)
				return #t, t[1], t[3], d.a, d.b, c.a, #e, e[2], next(LuaTools.CreateLuaTable())");
			// Lua integers come back as long, hence 3L, and next on an empty table gives nil.
			Assert.Equal(new object[] { 3L, 4L, 6L, 1L, 2L, 1L, 3L, 5L, null }, results);
			// A plain Lua table is taken by no ToLuaTable overload, and the error it raises
			// reaches C# as the exception's message.
			Exception e = Assert.ThrowsAny<Exception>(() => LuaMgr.luaEnv.DoString("CS.XXEngine.Lua.LuaTools.ToLuaTable({1})"));
			Assert.Equal("invalid arguments to XXEngine.Lua.LuaTools.ToLuaTable!", e.Message);
		}
	}
}
