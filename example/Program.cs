// The game's part: the engine puts a PayManager with wired events into the scene, and the script
// manager registers the bindings and runs a Lua script.
using System;
using KeraLua;
using UnityEngine;

PayManager payManager = new GameObject("PayManager").AddComponent<PayManager>();
payManager.onInitedEvent.AddListener(() => Console.WriteLine("onInitedEvent"));
payManager.onGooglePlayLicenseFailed.AddListener(() => Console.WriteLine("onGooglePlayLicenseFailed"));
payManager.onPayError.AddListener(reason => Console.WriteLine("onPayError " + reason));
payManager.onPaySuccess.AddListener(productId => Console.WriteLine("onPaySuccess " + productId));
payManager.onUnfinishedOrderChecked.AddListener(productIds => Console.WriteLine(string.Join(" ", ["onUnfinishedOrderChecked", .. productIds])));

using Lua lua = new Lua();
PayManagerWrap.Register(lua.Handle);
LuaScriptMgr.PushObject(lua.Handle, payManager);
lua.SetGlobal("payManager");
if (lua.DoFile(args[0]))
{
    Console.Error.WriteLine(lua.ToString(-1));
    return 1;
}
return 0;
