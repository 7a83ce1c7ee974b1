// Stand-in for the xLua library: moves values between C# and Lua, on KeraLua.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using KeraLua;

namespace XLua
{
    public class ObjectTranslatorPool
    {
        public static readonly ObjectTranslatorPool Instance = new ObjectTranslatorPool();

        readonly ConcurrentDictionary<IntPtr, ObjectTranslator> translators = new ConcurrentDictionary<IntPtr, ObjectTranslator>();

        public ObjectTranslator Find(IntPtr L)
        {
            return translators[Lua.FromIntPtr(L).MainThread.Handle];
        }

        internal void Add(IntPtr L, ObjectTranslator translator)
        {
            translators[L] = translator;
        }

        internal void Remove(IntPtr L)
        {
            translators.TryRemove(L, out _);
        }
    }

    public class ObjectTranslator
    {
        // Held while C# calls into the state, since callbacks may come from other threads.
        internal readonly object gate = new object();
        internal readonly Lua lua;
        readonly Dictionary<int, object> objects = new Dictionary<int, object>();
        readonly Dictionary<Type, int> metaTables = new Dictionary<Type, int>();
        readonly Dictionary<Delegate, int> functions = new Dictionary<Delegate, int>();
        readonly LuaFunction collect;
        int nextObject;

        internal ObjectTranslator(Lua lua)
        {
            this.lua = lua;
            collect = Collect;
            lua.DoString(Utils.HELPERS);
            // Objects of a type with no binding show their public fields and properties.
            PushNewMetaTable(lua);
            Utils.PushFunction(lua, IndexByReflection);
            lua.SetField(-2, "__index");
            SetMetaTable(typeof(object), lua.Ref(LuaRegistry.Index));
            ObjectTranslatorPool.Instance.Add(lua.Handle, this);
        }

        public void Push(IntPtr L, object o)
        {
            Lua state = Lua.FromIntPtr(L);
            if (o == null)
            {
                state.PushNil();
            }
            else if (o is string text)
            {
                state.PushString(text);
            }
            else if (o is bool boolean)
            {
                state.PushBoolean(boolean);
            }
            else if (o is byte[] bytes)
            {
                state.PushBuffer(bytes);
            }
            else if (o is double || o is float || o is decimal)
            {
                // A decimal is pushed as a plain Lua number here, losing precision, whereas xLua
                // pushes decimals as userdata.
                state.PushNumber(Convert.ToDouble(o));
            }
            else if (o.GetType().IsPrimitive)
            {
                state.PushInteger(Convert.ToInt64(o));
            }
            else if (o is LuaTable table)
            {
                state.RawGetInteger(LuaRegistry.Index, table.reference);
            }
            else if (o is Delegate function && functions.TryGetValue(function, out int reference))
            {
                state.RawGetInteger(LuaRegistry.Index, reference);
            }
            else
            {
                // Each push makes a new userdata, so the same C# object pushed twice gives two
                // unequal Lua values; xLua reuses one userdata per object.
                objects[nextObject] = o;
                Marshal.WriteInt32(state.NewUserData(sizeof(int)), nextObject++);
                Type type = o.GetType();
                while (!metaTables.ContainsKey(type))
                {
                    type = type.BaseType;
                }
                state.RawGetInteger(LuaRegistry.Index, metaTables[type]);
                state.SetMetaTable(-2);
            }
        }

        public object FastGetCSObj(IntPtr L, int index)
        {
            IntPtr data = Lua.FromIntPtr(L).ToUserData(index);
            return data == IntPtr.Zero ? null : objects.GetValueOrDefault(Marshal.ReadInt32(data));
        }

        public object GetObject(IntPtr L, int index, Type type)
        {
            Lua state = Lua.FromIntPtr(L);
            index = state.AbsIndex(index);
            switch (state.Type(index))
            {
                case LuaType.Boolean:
                    return state.ToBoolean(index);
                case LuaType.Number:
                    if (type == typeof(object))
                    {
                        return state.IsInteger(index) ? (object)state.ToInteger(index) : state.ToNumber(index);
                    }
                    return Convert.ChangeType(state.ToNumber(index), type);
                case LuaType.String:
                    return type == typeof(byte[]) ? state.ToBuffer(index, false) : state.ToString(index, false);
                case LuaType.UserData:
                    return FastGetCSObj(L, index);
                case LuaType.Table:
                    return GetTable(state, index, type);
                default:
                    return null;
            }
        }

        public bool Assignable<T>(IntPtr L, int index)
        {
            Lua state = Lua.FromIntPtr(L);
            switch (state.Type(index))
            {
                case LuaType.Nil:
                    return true;
                case LuaType.UserData:
                    return FastGetCSObj(L, index) is T;
                case LuaType.Function:
                    return typeof(Delegate).IsAssignableFrom(typeof(T));
                case LuaType.Table:
                    return typeof(T) == typeof(LuaTable) || typeof(T).IsArray || IsList(typeof(T));
                default:
                    return false;
            }
        }

        /// <summary>
        /// A delegate of type T that calls the Lua function at index with its arguments.
        /// </summary>
        public T GetDelegate<T>(IntPtr L, int index) where T : class
        {
            Lua state = Lua.FromIntPtr(L);
            if (state.IsNoneOrNil(index))
            {
                return null;
            }
            state.PushCopy(index);
            int reference = state.Ref(LuaRegistry.Index);
            ParameterExpression[] parameters = typeof(T).GetMethod("Invoke").GetParameters()
                .Select(parameter => Expression.Parameter(parameter.ParameterType)).ToArray();
            Expression call = Expression.Call(Expression.Constant(this),
                typeof(ObjectTranslator).GetMethod(nameof(CallFunction), BindingFlags.NonPublic | BindingFlags.Instance),
                Expression.Constant(reference),
                Expression.NewArrayInit(typeof(object), parameters.Select(parameter => Expression.Convert(parameter, typeof(object)))));
            T result = Expression.Lambda<T>(call, parameters).Compile();
            functions[(Delegate)(object)result] = reference;
            return result;
        }

        internal void PushNewMetaTable(Lua state)
        {
            state.NewTable();
            state.PushCFunction(collect);
            state.SetField(-2, "__gc");
        }

        internal void SetMetaTable(Type type, int reference)
        {
            metaTables[type] = reference;
        }

        /// <summary>
        /// Calls the function below the top nargs values, loaded with status, and gives its
        /// results; a Lua error becomes a C# exception with Lua's message.
        /// </summary>
        internal object[] Call(int top, int nargs, LuaStatus status = LuaStatus.OK)
        {
            if (status != LuaStatus.OK || lua.PCall(nargs, -1, 0) != LuaStatus.OK)
            {
                string message = lua.ToString(-1, false);
                lua.SetTop(top);
                throw new Exception(message);
            }
            object[] results = new object[lua.GetTop() - top];
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = GetObject(lua.Handle, top + 1 + i, typeof(object));
            }
            lua.SetTop(top);
            return results;
        }

        void CallFunction(int reference, object[] args)
        {
            lock (gate)
            {
                int top = lua.GetTop();
                lua.RawGetInteger(LuaRegistry.Index, reference);
                foreach (object arg in args)
                {
                    Push(lua.Handle, arg);
                }
                Call(top, args.Length);
            }
        }

        object GetTable(Lua state, int index, Type type)
        {
            if (type.IsAssignableFrom(typeof(LuaTable)))
            {
                state.PushCopy(index);
                return new LuaTable(state.Ref(LuaRegistry.Index), this);
            }
            if (type.IsArray || IsList(type))
            {
                Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                Array items = Array.CreateInstance(itemType, (int)state.RawLen(index));
                for (int i = 0; i < items.Length; i++)
                {
                    state.RawGetInteger(index, i + 1);
                    items.SetValue(GetObject(state.Handle, -1, itemType), i);
                    state.Pop(1);
                }
                return type.IsArray ? items : Activator.CreateInstance(type, items);
            }
            object obj = Activator.CreateInstance(type);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                state.GetField(index, field.Name);
                if (!state.IsNil(-1))
                {
                    field.SetValue(obj, GetObject(state.Handle, -1, field.FieldType));
                }
                state.Pop(1);
            }
            return obj;
        }

        static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>
        /// For types with no generated binding this stub exposes only public fields and properties,
        /// while xLua's reflection also lets scripts call their methods.
        /// </summary>
        int IndexByReflection(IntPtr L)
        {
            try
            {
                object obj = FastGetCSObj(L, 1);
                string name = LuaDLL.Lua.lua_tostring(L, 2);
                FieldInfo field = obj.GetType().GetField(name);
                PropertyInfo property = field == null ? obj.GetType().GetProperty(name) : null;
                Push(L, field != null ? field.GetValue(obj) : property?.GetValue(obj));
                return 1;
            }
            catch (Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
        }

        int Collect(IntPtr L)
        {
            objects.Remove(Marshal.ReadInt32(Lua.FromIntPtr(L).ToUserData(1)));
            return 0;
        }
    }
}
