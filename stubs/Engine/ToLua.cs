// Stand-in for ToLua's runtime (namespace LuaInterface) over KeraLua's real Lua 5.4: only the members that the
// game's scripts call. A class table is the metatable of its objects' userdata; C# objects live in one table here
// and the userdata holds their index.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using KeraLua;

namespace LuaInterface
{
	public delegate int LuaCSFunction(IntPtr L);

	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute {
		public MonoPInvokeCallbackAttribute(Type type){}
	}

	public class LuaByteBuffer {
		public byte[] buffer;
		public LuaByteBuffer(byte[] buf){ buffer = buf; }
	}

	public class LuaState {
		//注册函数外包一层Lua闭包：C#回调不能自己抛Lua错误（longjmp会穿过托管栈），遇到标记再由闭包调用error
		private const string Runtime = @"
local reg, log = debug.getregistry(), ...
local mark = {}
reg.tolua_mark = mark
print = function(...)
	local t = table.pack(...)
	for i = 1, t.n do t[i] = tostring(t[i]) end
	log(table.concat(t, '\t'))
end
reg.tolua_wrap = function(f)
	return function(...)
		local r = table.pack(f(...))
		if r[1] == mark then error(r[2], 2) end
		return table.unpack(r, 1, r.n)
	end
end
reg.tolua_class = function(T, gets, sets, name)
	local function index(t, k)
		local v = rawget(T, k)
		if v ~= nil then return v end
		local g = gets[k]
		if g then return g(t) end
	end
	local function newindex(t, k, v)
		local s = sets[k]
		if s then s(t, v) else rawset(t, k, v) end
	end
	T.__index, T.__newindex = index, newindex
	setmetatable(T, { __index = index, __newindex = newindex })
	_G[name] = T
end";

		internal readonly Lua L = new Lua();
		private readonly List<KeraLua.LuaFunction> keep = new List<KeraLua.LuaFunction>();	//交给原生代码的委托要一直引用着
		private Type classType;

		public LuaState(){
			L.LoadString(Runtime, "tolua");
			Push(new KeraLua.LuaFunction(state => { UnityEngine.Debug.Log(Lua.FromIntPtr(state).ToString(1, false)); return 0; }));
			L.Call(1, 0);
		}

		private void Push(KeraLua.LuaFunction fn){
			keep.Add(fn);
			L.PushCFunction(fn);
		}

		private void PushWrapped(LuaCSFunction fn){
			L.GetField(LuaRegistry.Index, "tolua_wrap");
			Push(new KeraLua.LuaFunction(fn));
			L.Call(1, 1);
		}

		/// <summary>
		/// Ignores baseType and name: no base class table is linked, and EndClass names the Lua
		/// global after the type's Name, whereas ToLua uses both arguments.
		/// </summary>
		public void BeginClass(Type t, Type baseType, string name = null){
			classType = t;
			L.NewMetaTable(t.FullName);
			L.NewTable();
			L.NewTable();
		}

		public void RegFunction(string name, LuaCSFunction func){
			PushWrapped(func);
			L.SetField(-4, name);
		}

		public void RegVar(string name, LuaCSFunction get, LuaCSFunction set){
			PushWrapped(get);
			L.SetField(-3, name);
			PushWrapped(set);
			L.SetField(-2, name);
		}

		public void EndClass(){
			L.GetField(LuaRegistry.Index, "tolua_class");
			L.Insert(-4);
			L.PushString(classType.Name);
			L.Call(4, 0);
		}

		public void DoString(string chunk, string chunkName = "LuaState.DoString"){
			if(L.LoadString(chunk, chunkName) != LuaStatus.OK || L.PCall(0, 0, 0) != LuaStatus.OK){
				throw ToLua.PopError(L);
			}
		}

		//没有这个全局函数时返回null
		public LuaFunction GetFunction(string name){
			if(L.GetGlobal(name) != LuaType.Function){
				L.Pop(1);
				return null;
			}
			return new LuaFunction(L, L.Ref(LuaRegistry.Index));
		}
	}

	public class LuaFunction {
		private readonly Lua L;
		private readonly int reference;

		internal LuaFunction(Lua l, int reference){
			L = l;
			this.reference = reference;
		}

		//保护调用：Lua错误变成异常
		public void Call(params object[] args){
			L.RawGetInteger(LuaRegistry.Index, reference);
			foreach(object arg in args){
				ToLua.PushValue(L, arg);
			}
			if(L.PCall(args.Length, 0, 0) != LuaStatus.OK){
				throw ToLua.PopError(L);
			}
		}
	}

	public class LuaClient : UnityEngine.MonoBehaviour {
		private static LuaState mainState;

		protected void Awake(){
			mainState = new LuaState();
		}

		public static LuaState GetMainState(){
			return mainState;
		}
	}

	public static class ToLua {
		private static readonly List<object> objects = new List<object>();

		internal static Exception PopError(Lua l){
			string message = l.ToString(-1, false);
			l.Pop(1);
			return new Exception(message);
		}

		internal static void PushValue(Lua l, object o){
			switch(o){
				case null: l.PushNil(); break;
				case bool b: l.PushBoolean(b); break;
				case string s: l.PushString(s); break;
				case LuaByteBuffer bb: l.PushBuffer(bb.buffer); break;
				case int i: l.PushInteger(i); break;
				case long n: l.PushInteger(n); break;
				case float or double: l.PushNumber(Convert.ToDouble(o)); break;
				case UnityEngine.Object uo when uo == null: l.PushNil(); break;
				default:
					objects.Add(o);
					Marshal.WriteInt32(l.NewUserData(sizeof(int)), objects.Count - 1);
					for(Type t = o.GetType(); t != null; t = t.BaseType){
						if(l.GetMetaTable(t.FullName) == LuaType.Table){
							l.SetMetaTable(-2);
							break;
						}
						l.Pop(1);
					}
					break;
			}
		}

		//已销毁或为null的对象推入nil
		public static void Push(IntPtr L, UnityEngine.Object obj){
			PushValue(Lua.FromIntPtr(L), obj);
		}

		public static void CheckArgsCount(IntPtr L, int count){
			int top = Lua.FromIntPtr(L).GetTop();
			if(top != count){
				throw new Exception(string.Format("no overload for method takes '{0}' arguments", top));
			}
		}

		//数字、字符串、布尔值原样返回，nil为null
		public static object ToObject(IntPtr L, int stackPos){
			Lua l = Lua.FromIntPtr(L);
			switch(l.Type(stackPos)){
				case LuaType.Number: return l.ToNumber(stackPos);
				case LuaType.String: return l.ToString(stackPos, false);
				case LuaType.Boolean: return l.ToBoolean(stackPos);
				case LuaType.UserData: return objects[Marshal.ReadInt32(l.ToUserData(stackPos))];
				default: return null;
			}
		}

		public static object CheckObject<T>(IntPtr L, int stackPos){
			Lua l = Lua.FromIntPtr(L);
			object o = ToObject(L, stackPos);
			if(l.Type(stackPos) == LuaType.Nil || o is T){
				return o;
			}
			throw new Exception(string.Format("expected {0}, got {1}", typeof(T).Name, l.TypeName(l.Type(stackPos))));
		}

		public static string CheckString(IntPtr L, int stackPos){
			Lua l = Lua.FromIntPtr(L);
			if(l.Type(stackPos) != LuaType.String){
				throw new Exception("string expected, got " + l.TypeName(l.Type(stackPos)));
			}
			return l.ToString(stackPos, false);
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int op_ToString(IntPtr L){
			object o = ToObject(L, 1);
			Lua.FromIntPtr(L).PushString(o == null ? "null" : o.ToString());
			return 1;
		}
	}

	public static class LuaDLL {
		//推入错误标记和消息，由注册函数外层的闭包抛出Lua错误
		public static int toluaL_exception(IntPtr L, Exception e, string msg = null){
			Lua l = Lua.FromIntPtr(L);
			l.GetField(LuaRegistry.Index, "tolua_mark");
			l.PushString(msg ?? e.Message);
			return 2;
		}

		public static void lua_pushboolean(IntPtr L, bool value){
			Lua.FromIntPtr(L).PushBoolean(value);
		}
	}
}
