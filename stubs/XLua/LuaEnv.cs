// Stand-in for the xLua library: a Lua state with its translator, and tables held from C#, on KeraLua.
using System;
using System.Text;
using KeraLua;

namespace XLua
{
    public class LuaEnv : IDisposable
    {
        public readonly IntPtr L;
        public readonly LuaTable Global;
        readonly Lua lua = new Lua(true);
        readonly ObjectTranslator translator;

        public LuaEnv()
        {
            lua.Encoding = Encoding.UTF8;
            L = lua.Handle;
            translator = new ObjectTranslator(lua);
            lua.PushGlobalTable();
            Global = new LuaTable(lua.Ref(LuaRegistry.Index), translator);
        }

        /// <summary>
        /// xLua's DoString also takes a chunk name and an environment; here the name is always
        /// "chunk".
        /// </summary>
        public object[] DoString(string chunk)
        {
            lock (translator.gate)
            {
                int top = lua.GetTop();
                return translator.Call(top, 0, lua.LoadString(chunk, "chunk"));
            }
        }

        public LuaTable NewTable()
        {
            lua.NewTable();
            return new LuaTable(lua.Ref(LuaRegistry.Index), translator);
        }

        /// <summary>
        /// Unlike xLua, which throws here while delegates made from Lua functions are still alive,
        /// this stub disposes without checking.
        /// </summary>
        public void Dispose()
        {
            lock (translator.gate)
            {
                ObjectTranslatorPool.Instance.Remove(L);
                lua.Dispose();
            }
        }
    }

    public class LuaTable
    {
        internal readonly int reference;
        readonly ObjectTranslator translator;

        internal LuaTable(int reference, ObjectTranslator translator)
        {
            this.reference = reference;
            this.translator = translator;
        }

        public T Get<T>(object key)
        {
            Lua lua = translator.lua;
            lua.RawGetInteger(LuaRegistry.Index, reference);
            translator.Push(lua.Handle, key);
            lua.RawGet(-2);
            T value = (T)translator.GetObject(lua.Handle, -1, typeof(T));
            lua.Pop(2);
            return value;
        }

        public void Set(object key, object value)
        {
            Lua lua = translator.lua;
            lua.RawGetInteger(LuaRegistry.Index, reference);
            translator.Push(lua.Handle, key);
            translator.Push(lua.Handle, value);
            lua.RawSet(-3);
            lua.Pop(1);
        }

        public void SetMetaTable(LuaTable metaTable)
        {
            Lua lua = translator.lua;
            lua.RawGetInteger(LuaRegistry.Index, reference);
            translator.Push(lua.Handle, metaTable);
            lua.SetMetaTable(-2);
            lua.Pop(1);
        }
    }
}
