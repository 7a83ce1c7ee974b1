/*
 * Builds Lua classes, instances and singletons and copies C# collections into Lua tables, all in
 * LuaMgr.luaEnv, so LuaMgr.Start must have run first. A class is kept as a global, and
 * NewLuaClassByBase, NewTable and NewLuaSingleton look classes up by that global name when they
 * run. ToLuaTable and CreateLuaTable give a new table: dictionaries keep their keys, other
 * sequences fill indexes from 1.
 */
using System.Collections;
using System.Collections.Generic;
using XLua;

namespace XXEngine.Lua
{
	/// <summary>
	/// Lua classes and tables for scripts, in LuaMgr's environment. A class is a table whose
	/// __index is itself; an object is a table whose metatable is its class.
	/// </summary>
	public static class LuaTools
	{
		const string SingletonKey = "__singleton";

		public static LuaTable NewLuaSingleton(string luaName)
		{
			LuaTable luaClass = LuaMgr.luaEnv.Global.Get<LuaTable>(luaName);
			LuaTable singleton = luaClass.Get<LuaTable>(SingletonKey);
			// The instance is stored under SingletonKey in the class table, so later calls with
			// the same name return the same table.
			if (singleton == null)
			{
				singleton = NewTable(luaName);
				luaClass.Set(SingletonKey, singleton);
			}
			return singleton;
		}

		public static LuaTable NewLuaClass(string luaName)
		{
			LuaTable luaClass = LuaMgr.luaEnv.NewTable();
			// Pointing __index at the class lets tables that use it as metatable find its fields
			// and methods.
			luaClass.Set("__index", luaClass);
			LuaMgr.luaEnv.Global.Set(luaName, luaClass);
			return luaClass;
		}

		public static LuaTable NewLuaClassByBase(string luaName, string baseName)
		{
			LuaTable luaClass = NewLuaClass(luaName);
			// The base is read from the globals now, so a base defined later is not linked.
			luaClass.SetMetaTable(LuaMgr.luaEnv.Global.Get<LuaTable>(baseName));
			return luaClass;
		}

		public static LuaTable NewTable(string className)
		{
			LuaTable table = LuaMgr.luaEnv.NewTable();
			table.SetMetaTable(LuaMgr.luaEnv.Global.Get<LuaTable>(className));
			return table;
		}

		public static void LuaAttributes(List<string> childNameList, LuaTable lt)
		{
			foreach (string name in childNameList)
			{
				lt.Set(name, LuaMgr.luaEnv.NewTable());
			}
		}

		public static LuaTable ToLuaTable(IEnumerable collection)
		{
			if (collection is IDictionary dictionary)
			{
				return ToLuaTable(dictionary);
			}
			LuaTable table = LuaMgr.luaEnv.NewTable();
			int index = 1;
			foreach (object item in collection)
			{
				table.Set(index++, item);
			}
			return table;
		}

		public static LuaTable ToLuaTable(IList list)
		{
			return ToLuaTable((IEnumerable)list);
		}

		public static LuaTable ToLuaTable(IDictionary dictionary)
		{
			LuaTable table = LuaMgr.luaEnv.NewTable();
			foreach (DictionaryEntry entry in dictionary)
			{
				table.Set(entry.Key, entry.Value);
			}
			return table;
		}

		public static LuaTable CreateLuaTable()
		{
			return LuaMgr.luaEnv.NewTable();
		}

		public static LuaTable CreateLuaTable(IEnumerable collection)
		{
			return ToLuaTable(collection);
		}

		public static LuaTable CreateLuaTable(IDictionary dictionary)
		{
			return ToLuaTable(dictionary);
		}
	}
}
