/// <summary>
/// Exposes PayManager to Lua scripts. Register builds tables of C# callbacks for its static
/// operations and its five event fields, then hands them to LuaScriptMgr.RegisterLib under the name
/// PayManager. Each callback receives the raw Lua state, reads its arguments from the Lua stack,
/// forwards them to PayManager and returns how many values it pushed back. The static operations
/// take no instance and check their argument count first. The event accessors instead look for a
/// PayManager instance in stack slot 1 and raise a Lua error when none is there.
/// </summary>
public class PayManagerWrap
{
    /// <summary>
    /// Cached once so GetClassType can push the same System.Type on every call without repeating
    /// the typeof lookup.
    /// </summary>
    private static System.Type classType = typeof(PayManager);
    public static void Register(System.IntPtr L)
    {
        // The array length must match the number of entries filled below; all eight slots are
        // assigned, so none is left null when the library is registered.
        LuaMethod[] methods = new LuaMethod[8];
        methods[0] = new LuaMethod("Init", new LuaInterface.LuaCSFunction(Init));
        methods[1] = new LuaMethod("Clean", new LuaInterface.LuaCSFunction(Clean));
        methods[2] = new LuaMethod("CheckUnfinishedOrder", new LuaInterface.LuaCSFunction(CheckUnfinishedOrder));
        methods[3] = new LuaMethod("Pay", new LuaInterface.LuaCSFunction(Pay));
        methods[4] = new LuaMethod("CheckGooglePlayLicense", new LuaInterface.LuaCSFunction(CheckGooglePlayLicense));
        // Lua reaches _CreatePayManager through PayManager.New, but that binding only raises an
        // error, so scripts cannot construct a PayManager this way.
        methods[5] = new LuaMethod("New", new LuaInterface.LuaCSFunction(_CreatePayManager));
        methods[6] = new LuaMethod("GetClassType", new LuaInterface.LuaCSFunction(GetClassType));
        // "__eq" is the Lua metamethod name, so the == operator between two PayManager values in
        // Lua runs Lua_Eq instead of comparing references.
        methods[7] = new LuaMethod("__eq", new LuaInterface.LuaCSFunction(Lua_Eq));
        // Each LuaField pairs a getter with a setter, so every one of the five event hooks can be
        // both read and replaced from Lua.
        LuaField[] fields = new LuaField[5];
        fields[0] = new LuaField("onInitedEvent", new LuaInterface.LuaCSFunction(get_onInitedEvent), new LuaInterface.LuaCSFunction(set_onInitedEvent));
        fields[1] = new LuaField("onGooglePlayLicenseFailed", new LuaInterface.LuaCSFunction(get_onGooglePlayLicenseFailed), new LuaInterface.LuaCSFunction(set_onGooglePlayLicenseFailed));
        fields[2] = new LuaField("onPayError", new LuaInterface.LuaCSFunction(get_onPayError), new LuaInterface.LuaCSFunction(set_onPayError));
        fields[3] = new LuaField("onPaySuccess", new LuaInterface.LuaCSFunction(get_onPaySuccess), new LuaInterface.LuaCSFunction(set_onPaySuccess));
        fields[4] = new LuaField("onUnfinishedOrderChecked", new LuaInterface.LuaCSFunction(get_onUnfinishedOrderChecked), new LuaInterface.LuaCSFunction(set_onUnfinishedOrderChecked));
        // Registers the bindings as a Lua library named "PayManager" with MonoBehaviour as its
        // base, so scripts see the entries of methods and the event hooks in fields as members of
        // that table.
        LuaScriptMgr.RegisterLib(L, "PayManager", typeof(PayManager), methods, fields, typeof(UnityEngine.MonoBehaviour));
    }

    /// <summary>
    /// The MonoPInvokeCallback attribute marks the static method as callable from native code,
    /// which ahead-of-time compiled Unity builds need in order to hand it to Lua as a C function.
    /// </summary>
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int _CreatePayManager(System.IntPtr L)
    {
        // luaL_error raises a Lua error with this message in the calling script. The return value
        // only satisfies the callback signature.
        LuaInterface.LuaDLL.luaL_error(L, "PayManager class does not have a constructor function");
        return 0;
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int GetClassType(System.IntPtr L)
    {
        // Pushes the Type object itself as one userdata result, which matches the returned count
        // of 1.
        LuaScriptMgr.Push(L, classType);
        return 1;
    }

    /// <summary>
    /// Indexing the onInitedEvent field from Lua runs this getter. The object being indexed is in
    /// slot 1, and the event is pushed back as a single result.
    /// </summary>
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int get_onInitedEvent(System.IntPtr L)
    {
        object luaObject = LuaScriptMgr.GetLuaObject(L, 1);
        // A non-null object of some other type makes this cast throw an InvalidCastException
        // before the null check is reached.
        PayManager payManager = (PayManager)luaObject;
        // A null result means slot 1 holds no live PayManager instance, so the getter raises a Lua
        // error instead.
        if (payManager == null)
        {
            LuaInterface.LuaTypes type = LuaInterface.LuaDLL.lua_type(L, 1);
            // A table in slot 1 means the script indexed the PayManager class table rather than an
            // instance, so the error reports an unknown member. Any other value, such as nil, gets
            // the nil-index message.
            if (type == LuaInterface.LuaTypes.LUA_TTABLE)
            {
                LuaInterface.LuaDLL.luaL_error(L, "unknown member name onInitedEvent");
            }
            else
            {
                LuaInterface.LuaDLL.luaL_error(L, "attempt to index onInitedEvent on a nil value");
            }
        }
        // PushObject wraps the UnityEvent as userdata, so Lua gets a handle to the same event
        // object and can add listeners to it.
        LuaScriptMgr.PushObject(L, payManager.onInitedEvent);
        return 1;
    }

    /// <summary>
    /// Reads onGooglePlayLicenseFailed. It follows the same instance lookup and error split as
    /// get_onInitedEvent.
    /// </summary>
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int get_onGooglePlayLicenseFailed(System.IntPtr L)
    {
        object luaObject = LuaScriptMgr.GetLuaObject(L, 1);
        PayManager payManager = (PayManager)luaObject;
        if (payManager == null)
        {
            LuaInterface.LuaTypes type = LuaInterface.LuaDLL.lua_type(L, 1);
            if (type == LuaInterface.LuaTypes.LUA_TTABLE)
            {
                LuaInterface.LuaDLL.luaL_error(L, "unknown member name onGooglePlayLicenseFailed");
            }
            else
            {
                LuaInterface.LuaDLL.luaL_error(L, "attempt to index onGooglePlayLicenseFailed on a nil value");
            }
        }
        LuaScriptMgr.PushObject(L, payManager.onGooglePlayLicenseFailed);
        return 1;
    }

    /// <summary>
    /// Reads onPayError, a PayManager.PayErrorEvent, using the same instance check as the other
    /// getters.
    /// </summary>
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int get_onPayError(System.IntPtr L)
    {
        object luaObject = LuaScriptMgr.GetLuaObject(L, 1);
        PayManager payManager = (PayManager)luaObject;
        if (payManager == null)
        {
            LuaInterface.LuaTypes type = LuaInterface.LuaDLL.lua_type(L, 1);
            if (type == LuaInterface.LuaTypes.LUA_TTABLE)
            {
                LuaInterface.LuaDLL.luaL_error(L, "unknown member name onPayError");
            }
            else
            {
                LuaInterface.LuaDLL.luaL_error(L, "attempt to index onPayError on a nil value");
            }
        }
        LuaScriptMgr.PushObject(L, payManager.onPayError);
        return 1;
    }

    /// <summary>
    /// Reads onPaySuccess, a PayManager.PaySuccessEvent, using the same instance check as the other
    /// getters.
    /// </summary>
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int get_onPaySuccess(System.IntPtr L)
    {
        object luaObject = LuaScriptMgr.GetLuaObject(L, 1);
        PayManager payManager = (PayManager)luaObject;
        if (payManager == null)
        {
            LuaInterface.LuaTypes type = LuaInterface.LuaDLL.lua_type(L, 1);
            if (type == LuaInterface.LuaTypes.LUA_TTABLE)
            {
                LuaInterface.LuaDLL.luaL_error(L, "unknown member name onPaySuccess");
            }
            else
            {
                LuaInterface.LuaDLL.luaL_error(L, "attempt to index onPaySuccess on a nil value");
            }
        }
        LuaScriptMgr.PushObject(L, payManager.onPaySuccess);
        return 1;
    }

    /// <summary>
    /// Reads onUnfinishedOrderChecked, a PayManager.UnfinishedOrderEvent, using the same instance
    /// check as the other getters.
    /// </summary>
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int get_onUnfinishedOrderChecked(System.IntPtr L)
    {
        object luaObject = LuaScriptMgr.GetLuaObject(L, 1);
        PayManager payManager = (PayManager)luaObject;
        if (payManager == null)
        {
            LuaInterface.LuaTypes type = LuaInterface.LuaDLL.lua_type(L, 1);
            if (type == LuaInterface.LuaTypes.LUA_TTABLE)
            {
                LuaInterface.LuaDLL.luaL_error(L, "unknown member name onUnfinishedOrderChecked");
            }
            else
            {
                LuaInterface.LuaDLL.luaL_error(L, "attempt to index onUnfinishedOrderChecked on a nil value");
            }
        }
        LuaScriptMgr.PushObject(L, payManager.onUnfinishedOrderChecked);
        return 1;
    }

    /// <summary>
    /// Assigning the onInitedEvent field from Lua runs this setter. It runs the same instance check
    /// as the getters and returns 0 because it pushes nothing.
    /// </summary>
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int set_onInitedEvent(System.IntPtr L)
    {
        object luaObject = LuaScriptMgr.GetLuaObject(L, 1);
        PayManager payManager = (PayManager)luaObject;
        if (payManager == null)
        {
            LuaInterface.LuaTypes type = LuaInterface.LuaDLL.lua_type(L, 1);
            if (type == LuaInterface.LuaTypes.LUA_TTABLE)
            {
                LuaInterface.LuaDLL.luaL_error(L, "unknown member name onInitedEvent");
            }
            else
            {
                LuaInterface.LuaDLL.luaL_error(L, "attempt to index onInitedEvent on a nil value");
            }
        }
        // In a field assignment the Lua stack holds the object in slot 1, the key in slot 2 and
        // the new value in slot 3, so the value is read from slot 3. GetNetObject is asked for a
        // UnityEvent, and the cast then requires exactly that type.
        payManager.onInitedEvent = (UnityEngine.Events.UnityEvent)LuaScriptMgr.GetNetObject(L, 3, typeof(UnityEngine.Events.UnityEvent));
        return 0;
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int set_onGooglePlayLicenseFailed(System.IntPtr L)
    {
        object luaObject = LuaScriptMgr.GetLuaObject(L, 1);
        PayManager payManager = (PayManager)luaObject;
        if (payManager == null)
        {
            LuaInterface.LuaTypes type = LuaInterface.LuaDLL.lua_type(L, 1);
            if (type == LuaInterface.LuaTypes.LUA_TTABLE)
            {
                LuaInterface.LuaDLL.luaL_error(L, "unknown member name onGooglePlayLicenseFailed");
            }
            else
            {
                LuaInterface.LuaDLL.luaL_error(L, "attempt to index onGooglePlayLicenseFailed on a nil value");
            }
        }
        // Replaces onGooglePlayLicenseFailed with the UnityEvent taken from stack slot 3.
        payManager.onGooglePlayLicenseFailed = (UnityEngine.Events.UnityEvent)LuaScriptMgr.GetNetObject(L, 3, typeof(UnityEngine.Events.UnityEvent));
        return 0;
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int set_onPayError(System.IntPtr L)
    {
        object luaObject = LuaScriptMgr.GetLuaObject(L, 1);
        PayManager payManager = (PayManager)luaObject;
        if (payManager == null)
        {
            LuaInterface.LuaTypes type = LuaInterface.LuaDLL.lua_type(L, 1);
            if (type == LuaInterface.LuaTypes.LUA_TTABLE)
            {
                LuaInterface.LuaDLL.luaL_error(L, "unknown member name onPayError");
            }
            else
            {
                LuaInterface.LuaDLL.luaL_error(L, "attempt to index onPayError on a nil value");
            }
        }
        // The value in slot 3 must be a PayManager.PayErrorEvent for this cast to succeed.
        payManager.onPayError = (PayManager.PayErrorEvent)LuaScriptMgr.GetNetObject(L, 3, typeof(PayManager.PayErrorEvent));
        return 0;
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int set_onPaySuccess(System.IntPtr L)
    {
        object luaObject = LuaScriptMgr.GetLuaObject(L, 1);
        PayManager payManager = (PayManager)luaObject;
        if (payManager == null)
        {
            LuaInterface.LuaTypes type = LuaInterface.LuaDLL.lua_type(L, 1);
            if (type == LuaInterface.LuaTypes.LUA_TTABLE)
            {
                LuaInterface.LuaDLL.luaL_error(L, "unknown member name onPaySuccess");
            }
            else
            {
                LuaInterface.LuaDLL.luaL_error(L, "attempt to index onPaySuccess on a nil value");
            }
        }
        // The value in slot 3 must be a PayManager.PaySuccessEvent for this cast to succeed.
        payManager.onPaySuccess = (PayManager.PaySuccessEvent)LuaScriptMgr.GetNetObject(L, 3, typeof(PayManager.PaySuccessEvent));
        return 0;
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int set_onUnfinishedOrderChecked(System.IntPtr L)
    {
        object luaObject = LuaScriptMgr.GetLuaObject(L, 1);
        PayManager payManager = (PayManager)luaObject;
        if (payManager == null)
        {
            LuaInterface.LuaTypes type = LuaInterface.LuaDLL.lua_type(L, 1);
            if (type == LuaInterface.LuaTypes.LUA_TTABLE)
            {
                LuaInterface.LuaDLL.luaL_error(L, "unknown member name onUnfinishedOrderChecked");
            }
            else
            {
                LuaInterface.LuaDLL.luaL_error(L, "attempt to index onUnfinishedOrderChecked on a nil value");
            }
        }
        // The value in slot 3 must be a PayManager.UnfinishedOrderEvent for this cast to succeed.
        payManager.onUnfinishedOrderChecked = (PayManager.UnfinishedOrderEvent)LuaScriptMgr.GetNetObject(L, 3, typeof(PayManager.UnfinishedOrderEvent));
        return 0;
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int Init(System.IntPtr L)
    {
        // Expects zero arguments, so Lua must call PayManager.Init() with a dot, not with colon
        // syntax, which would pass an extra self argument.
        LuaScriptMgr.CheckArgsCount(L, 0);
        PayManager.Init();
        return 0;
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int Clean(System.IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 0);
        // Clean is static like Init, so no instance is read from the stack.
        PayManager.Clean();
        return 0;
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int CheckUnfinishedOrder(System.IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 0);
        // Any result of the check reaches Lua only through the onUnfinishedOrderChecked event,
        // because this binding returns no values.
        PayManager.CheckUnfinishedOrder();
        return 0;
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int Pay(System.IntPtr L)
    {
        // Exactly one argument is allowed: the string in slot 1 is passed to PayManager.Pay. Its
        // outcome is reported later through onPaySuccess or onPayError rather than returned here.
        LuaScriptMgr.CheckArgsCount(L, 1);
        PayManager.Pay(LuaScriptMgr.GetLuaString(L, 1));
        return 0;
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int CheckGooglePlayLicense(System.IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 0);
        // Returns nothing to Lua; a failure can be observed through the onGooglePlayLicenseFailed
        // event.
        PayManager.CheckGooglePlayLicense();
        return 0;
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int Lua_Eq(System.IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 2);
        // The "as" cast yields null for any value that is not a UnityEngine.Object, so two such
        // values compare equal.
        UnityEngine.Object o1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
        UnityEngine.Object o2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
        // UnityEngine.Object's overloaded == is used here rather than reference equality, so a
        // destroyed object also compares equal to null.
        LuaScriptMgr.Push(L, o1 == o2);
        return 1;
    }
}
