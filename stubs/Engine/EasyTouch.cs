// Stand-in for EasyTouch (HedgehogTeam.EasyTouch): the gesture events that TouchManager listens to. There is no
// touch device here: EasyTouch.Raise fires an event by its name, for the start and the tests.
using System;
using System.Reflection;

namespace HedgehogTeam.EasyTouch
{
	public class Gesture {}

	public class EasyTouch {
		public static event Action<Gesture> On_TouchStart, On_DragStart, On_LongTapStart, On_DoubleTap, On_SimpleTap, On_TouchStart2Fingers, On_Pinch;

		//按事件名触发，没有这个事件时什么也不做
		public static void Raise(string evName, Gesture gesture){
			FieldInfo field = typeof(EasyTouch).GetField(evName, BindingFlags.Static | BindingFlags.NonPublic);
			Action<Gesture> handler = field == null ? null : field.GetValue(null) as Action<Gesture>;
			if(handler != null){
				handler(gesture);
			}
		}
	}
}
