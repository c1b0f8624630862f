using System;
using System.Collections.Generic;
using KeraLua;
using UnityEngine;
using Xunit;

// One class: the stand-ins hold static state, so these tests must not run in parallel.
public class PayManagerTests : IDisposable
{
    private readonly Lua lua = new Lua();
    private readonly PayManager payManager = new GameObject("PayManager").AddComponent<PayManager>();
    private readonly List<string> fired = new List<string>();

    public PayManagerTests()
    {
        // Paid is static and an earlier test may have set it true, so each test starts unpaid.
        GooglePlayBilling.Paid = false;
        payManager.onInitedEvent.AddListener(() => fired.Add("onInitedEvent"));
        payManager.onGooglePlayLicenseFailed.AddListener(() => fired.Add("onGooglePlayLicenseFailed"));
        payManager.onPayError.AddListener(reason => fired.Add("onPayError " + reason));
        payManager.onPaySuccess.AddListener(productId => fired.Add("onPaySuccess " + productId));
        // With no ids the joined text is just the event name, which is how the tests see an empty
        // check.
        payManager.onUnfinishedOrderChecked.AddListener(productIds => fired.Add(string.Join(" ", ["onUnfinishedOrderChecked", .. productIds])));
        PayManagerWrap.Register(lua.Handle);
        SetGlobal("payManager", payManager);
    }

    public void Dispose()
    {
        lua.Dispose();
    }

    private void SetGlobal(string name, object o)
    {
        LuaScriptMgr.PushObject(lua.Handle, o);
        lua.SetGlobal(name);
    }

    // Runs a chunk and gives its Lua error, or null.
    private string Run(string chunk)
    {
        // KeraLua's DoString returns true on failure and leaves the error message on top of the
        // stack.
        return lua.DoString(chunk) ? lua.ToString(-1) : null;
    }

    [Fact]
    public void InitFiresOnInitedEvent()
    {
        Assert.Null(Run("PayManager.Init()"));
        Assert.Equal(["onInitedEvent"], fired);
    }

    [Fact]
    public void PayFailsUnpaidAndSucceedsPaidWithNothingLeftUnfinished()
    {
        Assert.Null(Run("PayManager.Init() PayManager.Pay('gold_100')"));
        GooglePlayBilling.Paid = true;
        // Pay consumes what it bought, so the check that follows finds nothing left and reports no
        // ids.
        Assert.Null(Run("PayManager.Pay('gold_100') PayManager.CheckUnfinishedOrder()"));
        Assert.Equal(["onInitedEvent", "onPayError unpaid", "onPaySuccess gold_100", "onUnfinishedOrderChecked"], fired);
    }

    [Fact]
    public void CheckUnfinishedOrderHandsOverALeftPurchaseOnce()
    {
        Assert.Null(Run("PayManager.Init()"));
        GooglePlayBilling.Paid = true;
        // Purchasing past PayManager leaves gem_50 unconsumed; the first check consumes and
        // reports it, and the second finds nothing.
        Assert.Null(GooglePlayBilling.Purchase("gem_50"));
        Assert.Null(Run("PayManager.CheckUnfinishedOrder() PayManager.CheckUnfinishedOrder()"));
        Assert.Equal(["onInitedEvent", "onUnfinishedOrderChecked gem_50", "onUnfinishedOrderChecked"], fired);
    }

    [Fact]
    public void CheckGooglePlayLicenseIsRefused()
    {
        Assert.Null(Run("PayManager.CheckGooglePlayLicense()"));
        Assert.Equal(["onGooglePlayLicenseFailed"], fired);
    }

    [Fact]
    public void PayAfterCleanIsNotConnected()
    {
        GooglePlayBilling.Paid = true;
        // Clean disconnects, so Purchase answers not connected even though Paid is set.
        Assert.Null(Run("PayManager.Init() PayManager.Clean() PayManager.Pay('gold_100')"));
        Assert.Equal(["onInitedEvent", "onPayError not connected"], fired);
    }

    [Fact]
    public void NewIsALuaError()
    {
        Assert.Contains("PayManager class does not have a constructor function", Run("PayManager.New()"));
    }

    [Fact]
    public void GetClassTypeGivesPayManager()
    {
        Assert.Null(Run("classType = PayManager.GetClassType()"));
        lua.GetGlobal("classType");
        // GetLuaObject maps the userdata back through its stored id, so the same Type object comes
        // out.
        Assert.Same(typeof(PayManager), LuaScriptMgr.GetLuaObject(lua.Handle, -1));
    }

    [Fact]
    public void EventFieldsAreReadAssignedAndCleared()
    {
        PayManager.PayErrorEvent other = new PayManager.PayErrorEvent();
        PayManager.PaySuccessEvent onPaySuccess = payManager.onPaySuccess;
        UnityEngine.Events.UnityEvent onInitedEvent = payManager.onInitedEvent;
        SetGlobal("other", other);
        // PushObject keeps one userdata per object in the registry, so two reads of the field
        // compare equal in Lua.
        Assert.Null(Run("assert(payManager.onPaySuccess == payManager.onPaySuccess) read = payManager.onPaySuccess"));
        lua.GetGlobal("read");
        Assert.Same(onPaySuccess, LuaScriptMgr.GetLuaObject(lua.Handle, -1));

        Assert.Null(Run("payManager.onPayError = other payManager.onPaySuccess = nil"));
        Assert.Same(other, payManager.onPayError);
        Assert.Null(payManager.onPaySuccess);

        // Reading an instance field through the class table is a Lua error.
        Assert.Contains("unknown member name onPayError", Run("return PayManager.onPayError"));
        Assert.Contains("UnityEngine.Events.UnityEvent expected", Run("payManager.onInitedEvent = other"));
        // The rejected assignment leaves the field as it was.
        Assert.Same(onInitedEvent, payManager.onInitedEvent);
    }

    [Fact]
    public void EqualityComparesPayManagers()
    {
        // Built without AddComponent, this PayManager gets no Awake and does not replace the
        // instance; as a distinct object it gets its own userdata, so the two compare unequal.
        SetGlobal("other", new PayManager());
        Assert.Null(Run("assert(payManager == payManager) assert(payManager ~= other)"));
    }

    [Fact]
    public void WrongArgumentsAreLuaErrors()
    {
        Assert.Contains("0 arguments expected, got 1", Run("PayManager.Init(1)"));
        Assert.Contains("1 arguments expected, got 0", Run("PayManager.Pay()"));
        Assert.Contains("string expected", Run("PayManager.Pay(100)"));
        // None of the rejected calls fires an event.
        Assert.Empty(fired);
    }
}
