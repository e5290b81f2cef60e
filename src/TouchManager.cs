/*
 * Connects EasyTouch gesture events to Lua. Lua code registers the names of global functions in
 * one of five lists, and each subscribed gesture handler looks those names up in the main Lua
 * state and calls them with the Gesture. Subscriptions are made in Awake and undone in OnDestroy,
 * and Lua reaches the manager through the static instance. Drag start shares the single-finger
 * list, and double tap shares the tap list.
 */
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using HedgehogTeam.EasyTouch;

//触摸管理：EasyTouch的手势事件转给Lua里按名字注册的函数
public class TouchManager : MonoBehaviour {
	/// <summary>
	/// Set by the latest Awake and never cleared; after Destroy it holds a destroyed object, which
	/// compares equal to null.
	/// </summary>
	public static TouchManager instance;

	private List<string> touchListeners = new List<string>();		//单指触摸
	private List<string> twoFingersListeners = new List<string>();	//双指触摸
	private List<string> pinchListeners = new List<string>();		//缩放
	private List<string> longTapListeners = new List<string>();		//长按
	private List<string> sampleTapListeners = new List<string>();	//点击

	void Awake(){
		instance = this;
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_DragStart += On_DragStart;
		EasyTouch.On_LongTapStart += On_LongTapStart;
		EasyTouch.On_DoubleTap += On_DoubleTap;
		EasyTouch.On_SimpleTap += On_SimpleTap;
		EasyTouch.On_TouchStart2Fingers += On_TouchStart2Fingers;
		EasyTouch.On_Pinch += On_Pinch;
	}

	void OnDestroy(){
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_DragStart -= On_DragStart;
		EasyTouch.On_LongTapStart -= On_LongTapStart;
		EasyTouch.On_DoubleTap -= On_DoubleTap;
		EasyTouch.On_SimpleTap -= On_SimpleTap;
		EasyTouch.On_TouchStart2Fingers -= On_TouchStart2Fingers;
		EasyTouch.On_Pinch -= On_Pinch;
	}

	public void addTouchEventListener(string funName){ addListener(touchListeners, funName); }
	public void removeTouchEventListener(string funName){ touchListeners.Remove(funName); }
	public void add2FingersEventListener(string funName){ addListener(twoFingersListeners, funName); }
	public void remove2FingersEventListener(string funName){ twoFingersListeners.Remove(funName); }
	public void addPinchEventListener(string funName){ addListener(pinchListeners, funName); }
	public void removePinchEventListener(string funName){ pinchListeners.Remove(funName); }
	public void addLongTapEventListener(string funName){ addListener(longTapListeners, funName); }
	public void removeLongTapEventListener(string funName){ longTapListeners.Remove(funName); }
	public void addSampleTapEventListener(string funName){ addListener(sampleTapListeners, funName); }
	public void removeSampleTapEventListener(string funName){ sampleTapListeners.Remove(funName); }

	private static void addListener(List<string> listeners, string funName){
		// Duplicates are ignored, so a name added twice is still called once per event, and a
		// single remove drops it.
		if(!listeners.Contains(funName)){
			listeners.Add(funName);
		}
	}

	//遍历副本，回调里可以移除自己
	private static void callListeners(List<string> listeners, Gesture gesture){
		LuaState lua = LuaClient.GetMainState();
		foreach(string funName in listeners.ToArray()){
			// A Lua error in a listener comes out of Call as an exception, so later listeners get
			// no call for this gesture.
			lua.GetFunction(funName).Call(gesture);
		}
	}

	public void On_TouchStart(Gesture gesture){ callListeners(touchListeners, gesture); }
	public void On_DragStart(Gesture gesture){ callListeners(touchListeners, gesture); }
	public void On_LongTapStart(Gesture gesture){ callListeners(longTapListeners, gesture); }
	public void On_DoubleTap(Gesture gesture){ callListeners(sampleTapListeners, gesture); }
	private void On_SimpleTap(Gesture gesture){ callListeners(sampleTapListeners, gesture); }
	private void On_TouchStart2Fingers(Gesture gesture){ callListeners(twoFingersListeners, gesture); }
	private void On_Pinch(Gesture gesture){ callListeners(pinchListeners, gesture); }
}
