// Stand-in for the Lua binding layer that PayManagerWrap calls (LuaScriptMgr, LuaMethod, LuaField,
// LuaInterface): no registry serves it. It holds only the members that the wrapper calls, over the
// real Lua 5.4 of the KeraLua package.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using KeraLua;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr L);

    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }

    public enum LuaTypes
    {
        /// <summary>
        /// Only the table type is named here, unlike the LuaInterface enum, which names every Lua
        /// type; other results of lua_type come through as unnamed values.
        /// </summary>
        LUA_TTABLE = (int)LuaType.Table,
    }

    public static class LuaDLL
    {
        // A Lua error can't cross .NET frames, so it travels as an exception to the catch that
        // LuaScriptMgr puts around each function it hands to Lua.
        public static void luaL_error(IntPtr L, string message)
        {
            throw new Exception(message);
        }

        public static LuaTypes lua_type(IntPtr L, int index)
        {
            return (LuaTypes)Lua.FromIntPtr(L).Type(index);
        }
    }
}

public class LuaMethod
{
    public string name;
    public LuaInterface.LuaCSFunction func;

    public LuaMethod(string name, LuaInterface.LuaCSFunction func)
    {
        this.name = name;
        this.func = func;
    }
}

public class LuaField
{
    public string name;
    public LuaInterface.LuaCSFunction getter;
    public LuaInterface.LuaCSFunction setter;

    public LuaField(string name, LuaInterface.LuaCSFunction getter, LuaInterface.LuaCSFunction setter)
    {
        this.name = name;
        this.getter = getter;
        this.setter = setter;
    }
}

public static class LuaScriptMgr
{
    // Registry table of the userdata already pushed, by object id, so that one object is one Lua value.
    private const string PushedObjects = "LuaScriptMgr.objects";

    // Turns the (false, message) of a function that failed into a Lua error at its caller.
    private const string ErrorWrapper = @"local f = ...
local function check(ok, ...) if ok then return ... end error((...), 2) end
return function(...) return check(f(...)) end";

    // Lua calls back through these delegates, so they are kept from the collector.
    private static readonly List<LuaFunction> functions = new List<LuaFunction>();
    private static readonly List<object> objects = new List<object>();
    private static readonly Dictionary<object, int> objectIds = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);

    public static void RegisterLib(IntPtr L, string libName, Type t, LuaMethod[] regs, LuaField[] fields, Type baseType)
    {
        Lua lua = Lua.FromIntPtr(L);
        lua.NewMetaTable(t.FullName);
        lua.PushCopy(-1);
        lua.SetMetaTable(-2);
        foreach (LuaMethod method in regs)
        {
            PushFunction(lua, method.func);
            lua.SetField(-2, method.name);
        }
        PushFunction(lua, state =>
        {
            Lua index = Lua.FromIntPtr(state);
            index.GetMetaTable(t.FullName);
            index.PushCopy(2);
            if (index.RawGet(-2) != LuaType.Nil)
            {
                return 1;
            }
            index.SetTop(2);
            return FindField(index, fields).getter(state);
        });
        lua.SetField(-2, "__index");
        PushFunction(lua, state => FindField(Lua.FromIntPtr(state), fields).setter(state));
        lua.SetField(-2, "__newindex");
        lua.SetGlobal(libName);
    }

    private static LuaField FindField(Lua lua, LuaField[] fields)
    {
        string name = lua.ToString(2);
        return Array.Find(fields, field => field.name == name) ?? throw new Exception("unknown member name " + name);
    }

    private static void PushFunction(Lua lua, LuaInterface.LuaCSFunction function)
    {
        LuaFunction guarded = L =>
        {
            Lua state = Lua.FromIntPtr(L);
            try
            {
                int results = function(L);
                state.PushBoolean(true);
                state.Insert(-results - 1);
                return results + 1;
            }
            catch (Exception e)
            {
                state.PushBoolean(false);
                state.PushString(e.Message);
                return 2;
            }
        };
        functions.Add(guarded);
        lua.LoadString(ErrorWrapper);
        lua.PushCFunction(guarded);
        lua.Call(1, 1);
    }

    public static void PushObject(IntPtr L, object o)
    {
        Lua lua = Lua.FromIntPtr(L);
        if (o == null)
        {
            lua.PushNil();
            return;
        }
        if (!objectIds.TryGetValue(o, out int id))
        {
            id = objects.Count;
            objects.Add(o);
            objectIds.Add(o, id);
        }
        lua.NewMetaTable(PushedObjects);
        if (lua.RawGetInteger(-1, id) == LuaType.Nil)
        {
            lua.Pop(1);
            Marshal.WriteInt32(lua.NewUserData(sizeof(int)), id);
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                if (lua.GetMetaTable(t.FullName) != LuaType.Nil)
                {
                    lua.SetMetaTable(-2);
                    break;
                }
                lua.Pop(1);
            }
            lua.PushCopy(-1);
            lua.RawSetInteger(-3, id);
        }
        lua.Remove(-2);
    }

    public static void Push(IntPtr L, Type t)
    {
        PushObject(L, t);
    }

    public static void Push(IntPtr L, bool b)
    {
        Lua.FromIntPtr(L).PushBoolean(b);
    }

    public static object GetLuaObject(IntPtr L, int pos)
    {
        Lua lua = Lua.FromIntPtr(L);
        return lua.Type(pos) == LuaType.UserData ? objects[Marshal.ReadInt32(lua.ToUserData(pos))] : null;
    }

    public static object GetNetObject(IntPtr L, int pos, Type t)
    {
        Lua lua = Lua.FromIntPtr(L);
        object o = GetLuaObject(L, pos);
        if (lua.IsNil(pos) || t.IsInstanceOfType(o))
        {
            return o;
        }
        throw new Exception(t.FullName + " expected, got " + lua.TypeName(pos));
    }

    public static string GetLuaString(IntPtr L, int pos)
    {
        Lua lua = Lua.FromIntPtr(L);
        if (lua.Type(pos) != LuaType.String)
        {
            throw new Exception("string expected at argument " + pos + ", got " + lua.TypeName(pos));
        }
        return lua.ToString(pos);
    }

    public static void CheckArgsCount(IntPtr L, int count)
    {
        int given = Lua.FromIntPtr(L).GetTop();
        if (given != count)
        {
            throw new Exception(count + " arguments expected, got " + given);
        }
    }
}
