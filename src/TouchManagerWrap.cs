/// <summary>
/// Exposes TouchManager to Lua scripts through ToLua. Register builds the Lua class table once and
/// binds each Lua-visible name to a static callback here. Every callback takes the raw Lua state
/// pointer, reads and checks its arguments from the Lua stack, calls the matching TouchManager
/// member and returns how many values it pushed back. Five pairs of add/remove methods take a
/// string handler, four On_ methods take an EasyTouch Gesture, and the static instance field is
/// exposed as a read/write variable. Any C# exception is turned into a Lua error instead of
/// escaping into native code.
/// </summary>
public class TouchManagerWrap
{
	public TouchManagerWrap()
	{
	}

	/// <summary>
	/// Must run between the state's module setup and script use; the calls inside are
	/// order-sensitive because every RegFunction and RegVar attaches to the class opened by
	/// BeginClass, and EndClass closes it, so another class's registration cannot be interleaved
	/// here.
	/// </summary>
	public static void Register(LuaInterface.LuaState L)
	{
		// Declaring MonoBehaviour as the base lets Lua look up inherited members on the base
		// class's table, provided that base is registered too; the null argument means no extra
		// metatable is supplied.
		L.BeginClass(typeof(TouchManager), typeof(UnityEngine.MonoBehaviour), null);
		// Each add/remove pair below maps a Lua name to a callback of the same name, so the Lua
		// API and the C# API keep identical spelling.
		L.RegFunction("addTouchEventListener", new LuaInterface.LuaCSFunction(TouchManagerWrap.addTouchEventListener));
		L.RegFunction("removeTouchEventListener", new LuaInterface.LuaCSFunction(TouchManagerWrap.removeTouchEventListener));
		L.RegFunction("add2FingersEventListener", new LuaInterface.LuaCSFunction(TouchManagerWrap.add2FingersEventListener));
		L.RegFunction("remove2FingersEventListener", new LuaInterface.LuaCSFunction(TouchManagerWrap.remove2FingersEventListener));
		L.RegFunction("addPinchEventListener", new LuaInterface.LuaCSFunction(TouchManagerWrap.addPinchEventListener));
		L.RegFunction("removePinchEventListener", new LuaInterface.LuaCSFunction(TouchManagerWrap.removePinchEventListener));
		L.RegFunction("addLongTapEventListener", new LuaInterface.LuaCSFunction(TouchManagerWrap.addLongTapEventListener));
		L.RegFunction("removeLongTapEventListener", new LuaInterface.LuaCSFunction(TouchManagerWrap.removeLongTapEventListener));
		L.RegFunction("addSampleTapEventListener", new LuaInterface.LuaCSFunction(TouchManagerWrap.addSampleTapEventListener));
		L.RegFunction("removeSampleTapEventListener", new LuaInterface.LuaCSFunction(TouchManagerWrap.removeSampleTapEventListener));
		L.RegFunction("On_TouchStart", new LuaInterface.LuaCSFunction(TouchManagerWrap.On_TouchStart));
		L.RegFunction("On_DragStart", new LuaInterface.LuaCSFunction(TouchManagerWrap.On_DragStart));
		L.RegFunction("On_LongTapStart", new LuaInterface.LuaCSFunction(TouchManagerWrap.On_LongTapStart));
		L.RegFunction("On_DoubleTap", new LuaInterface.LuaCSFunction(TouchManagerWrap.On_DoubleTap));
		// Installing __eq makes Lua's == on two TouchManager values run op_Equality below rather
		// than compare the userdata identities directly.
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(TouchManagerWrap.op_Equality));
		// The shared ToLua helper supplies tostring(), so this class needs no string conversion of
		// its own.
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
		// Registered as a variable rather than a function, so Lua reads and writes
		// TouchManager.instance like a field; reads go through get_instance and assignments
		// through set_instance.
		L.RegVar("instance", new LuaInterface.LuaCSFunction(TouchManagerWrap.get_instance), new LuaInterface.LuaCSFunction(TouchManagerWrap.set_instance));
		L.EndClass();
	}

	/// <summary>
	/// The attribute marks this as a callback invoked from native Lua, which ahead-of-time compiled
	/// platforms need in order to create a native entry point for a static method.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int addTouchEventListener(System.IntPtr L)
	{
		int result;
		try
		{
			// Two arguments are required because Lua's colon syntax, as in
			// manager:addTouchEventListener("name"), passes the object itself as argument 1 and
			// the handler name as argument 2; a call with a dot and one argument fails this check.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			TouchManager touchManager = (TouchManager)LuaInterface.ToLua.CheckObject<TouchManager>(L, 1);
			// CheckString raises a Lua argument error if slot 2 does not hold a string, so a
			// mistyped handler never reaches TouchManager.
			string handler = LuaInterface.ToLua.CheckString(L, 2);
			touchManager.addTouchEventListener(handler);
			// Zero means nothing was pushed, so the Lua call returns no values.
			result = 0;
		}
		catch (System.Exception ex)
		{
			// toluaL_exception converts the exception into a Lua error and its return value is
			// passed straight back; the catch exists so that no managed exception unwinds through
			// the native Lua frames.
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int removeTouchEventListener(System.IntPtr L)
	{
		int result;
		try
		{
			// Takes the same two arguments as the add call; removal is keyed by the same handler
			// string, so Lua must pass exactly the name it registered.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			TouchManager touchManager = (TouchManager)LuaInterface.ToLua.CheckObject<TouchManager>(L, 1);
			string handler = LuaInterface.ToLua.CheckString(L, 2);
			touchManager.removeTouchEventListener(handler);
			result = 0;
		}
		catch (System.Exception ex)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int add2FingersEventListener(System.IntPtr L)
	{
		int result;
		try
		{
			// Same argument layout as addTouchEventListener: the manager at slot 1, the handler
			// name at slot 2.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			TouchManager touchManager = (TouchManager)LuaInterface.ToLua.CheckObject<TouchManager>(L, 1);
			string handler = LuaInterface.ToLua.CheckString(L, 2);
			touchManager.add2FingersEventListener(handler);
			result = 0;
		}
		catch (System.Exception ex)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int remove2FingersEventListener(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			TouchManager touchManager = (TouchManager)LuaInterface.ToLua.CheckObject<TouchManager>(L, 1);
			string handler = LuaInterface.ToLua.CheckString(L, 2);
			touchManager.remove2FingersEventListener(handler);
			result = 0;
		}
		catch (System.Exception ex)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int addPinchEventListener(System.IntPtr L)
	{
		int result;
		try
		{
			// Pinch listeners follow the same string-keyed add and remove pattern as the other
			// gesture types.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			TouchManager touchManager = (TouchManager)LuaInterface.ToLua.CheckObject<TouchManager>(L, 1);
			string handler = LuaInterface.ToLua.CheckString(L, 2);
			touchManager.addPinchEventListener(handler);
			result = 0;
		}
		catch (System.Exception ex)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int removePinchEventListener(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			TouchManager touchManager = (TouchManager)LuaInterface.ToLua.CheckObject<TouchManager>(L, 1);
			string handler = LuaInterface.ToLua.CheckString(L, 2);
			touchManager.removePinchEventListener(handler);
			result = 0;
		}
		catch (System.Exception ex)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int addLongTapEventListener(System.IntPtr L)
	{
		int result;
		try
		{
			// Long-tap registration uses the same two-slot argument layout and error handling as
			// the listeners above.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			TouchManager touchManager = (TouchManager)LuaInterface.ToLua.CheckObject<TouchManager>(L, 1);
			string handler = LuaInterface.ToLua.CheckString(L, 2);
			touchManager.addLongTapEventListener(handler);
			result = 0;
		}
		catch (System.Exception ex)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int removeLongTapEventListener(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			TouchManager touchManager = (TouchManager)LuaInterface.ToLua.CheckObject<TouchManager>(L, 1);
			string handler = LuaInterface.ToLua.CheckString(L, 2);
			touchManager.removeLongTapEventListener(handler);
			result = 0;
		}
		catch (System.Exception ex)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int addSampleTapEventListener(System.IntPtr L)
	{
		int result;
		try
		{
			// Same layout again; the string is passed through to TouchManager unchanged, so any
			// check on the name is left to that class.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			TouchManager touchManager = (TouchManager)LuaInterface.ToLua.CheckObject<TouchManager>(L, 1);
			string handler = LuaInterface.ToLua.CheckString(L, 2);
			touchManager.addSampleTapEventListener(handler);
			result = 0;
		}
		catch (System.Exception ex)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int removeSampleTapEventListener(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			TouchManager touchManager = (TouchManager)LuaInterface.ToLua.CheckObject<TouchManager>(L, 1);
			string handler = LuaInterface.ToLua.CheckString(L, 2);
			touchManager.removeSampleTapEventListener(handler);
			result = 0;
		}
		catch (System.Exception ex)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int On_TouchStart(System.IntPtr L)
	{
		int result;
		try
		{
			// Unlike the listener methods, slot 2 must hold a Gesture object, so Lua code can
			// forward an EasyTouch gesture into the manager's handler by hand.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			TouchManager touchManager = (TouchManager)LuaInterface.ToLua.CheckObject<TouchManager>(L, 1);
			// CheckObject checks the userdata against the Gesture type and raises a Lua error if
			// it does not match.
			HedgehogTeam.EasyTouch.Gesture gesture = (HedgehogTeam.EasyTouch.Gesture)LuaInterface.ToLua.CheckObject<HedgehogTeam.EasyTouch.Gesture>(L, 2);
			touchManager.On_TouchStart(gesture);
			result = 0;
		}
		catch (System.Exception ex)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int On_DragStart(System.IntPtr L)
	{
		int result;
		try
		{
			// Same shape as On_TouchStart: manager at slot 1, Gesture at slot 2, no return values.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			TouchManager touchManager = (TouchManager)LuaInterface.ToLua.CheckObject<TouchManager>(L, 1);
			HedgehogTeam.EasyTouch.Gesture gesture = (HedgehogTeam.EasyTouch.Gesture)LuaInterface.ToLua.CheckObject<HedgehogTeam.EasyTouch.Gesture>(L, 2);
			touchManager.On_DragStart(gesture);
			result = 0;
		}
		catch (System.Exception ex)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int On_LongTapStart(System.IntPtr L)
	{
		int result;
		try
		{
			// Same shape as On_TouchStart, forwarding the gesture to the long-tap handler.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			TouchManager touchManager = (TouchManager)LuaInterface.ToLua.CheckObject<TouchManager>(L, 1);
			HedgehogTeam.EasyTouch.Gesture gesture = (HedgehogTeam.EasyTouch.Gesture)LuaInterface.ToLua.CheckObject<HedgehogTeam.EasyTouch.Gesture>(L, 2);
			touchManager.On_LongTapStart(gesture);
			result = 0;
		}
		catch (System.Exception ex)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int On_DoubleTap(System.IntPtr L)
	{
		int result;
		try
		{
			// Same shape as On_TouchStart, forwarding the gesture to the double-tap handler.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			TouchManager touchManager = (TouchManager)LuaInterface.ToLua.CheckObject<TouchManager>(L, 1);
			HedgehogTeam.EasyTouch.Gesture gesture = (HedgehogTeam.EasyTouch.Gesture)LuaInterface.ToLua.CheckObject<HedgehogTeam.EasyTouch.Gesture>(L, 2);
			touchManager.On_DoubleTap(gesture);
			result = 0;
		}
		catch (System.Exception ex)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int op_Equality(System.IntPtr L)
	{
		int result;
		try
		{
			// ToObject is used instead of CheckObject so either operand may be any object; a value
			// that is not a UnityEngine.Object makes the cast throw, which the catch turns into a
			// Lua error.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object obj = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object obj2 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			// This uses UnityEngine.Object's overloaded ==, so a destroyed TouchManager compares
			// equal to null, not just to its own reference.
			bool b = obj == obj2;
			LuaInterface.LuaDLL.lua_pushboolean(L, b);
			// One value, the boolean, was pushed, so Lua receives it as the result of ==.
			result = 1;
		}
		catch (System.Exception ex)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_instance(System.IntPtr L)
	{
		int result;
		try
		{
			// The cast selects the Push overload for UnityEngine.Object, so the static field is
			// pushed as a Unity object reference.
			LuaInterface.ToLua.Push(L, (UnityEngine.Object)TouchManager.instance);
			// A getter always leaves exactly one value on the stack for Lua to read.
			result = 1;
		}
		catch (System.Exception ex)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_instance(System.IntPtr L)
	{
		int result;
		try
		{
			// The assigned value is read from slot 2, since slot 1 holds the table or object the
			// assignment was made through; a value of the wrong type raises a Lua error and leaves
			// TouchManager.instance unchanged.
			TouchManager instance = (TouchManager)LuaInterface.ToLua.CheckObject<TouchManager>(L, 2);
			TouchManager.instance = instance;
			// Assignments produce no Lua values, so nothing is pushed.
			result = 0;
		}
		catch (System.Exception ex)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
		return result;
	}
}
