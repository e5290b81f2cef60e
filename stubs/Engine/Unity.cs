// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): only the members
// that the game's scripts call, plus MonoBehaviour.RunFrames, the frame loop that the start and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Object {
		public string name { get; set; }
		private bool destroyed;

		//Unity的规则：已销毁的对象等于null
		public static bool operator ==(Object a, Object b){
			if(a is null || a.destroyed){
				return b is null || b.destroyed;
			}
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b){ return !(a == b); }
		public static implicit operator bool(Object o){ return o != null; }
		public override bool Equals(object o){ return o is Object other && this == other; }
		public override int GetHashCode(){ return base.GetHashCode(); }
		public override string ToString(){ return name + " (" + GetType().FullName + ")"; }

		/// <summary>
		/// Marks the object destroyed and runs OnDestroy at once, whereas Unity delays destruction
		/// until after the current frame's update.
		/// </summary>
		public static void Destroy(Object o){
			if(o == null){
				return;
			}
			o.destroyed = true;
			Send(o, "OnDestroy");
		}
		/// <summary>
		/// Empty in this stub; Unity keeps the object alive across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object o){}

		//调用脚本的消息方法（Awake、Start、OnDestroy和协程方法），没有则返回null
		internal static object Send(object target, string method){
			MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return m == null ? null : m.Invoke(target, null);
		}
	}

	public class GameObject : Object {
		public bool activeSelf = true;

		public GameObject(){ name = "New Game Object"; }
		public GameObject(string name){ this.name = name; }

		//Awake立即执行，Start在下一帧前执行
		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			// Copied once here; in Unity a component's name is its GameObject's name, so renaming
			// either one renames both.
			c.name = name;
			Send(c, "Awake");
			if(c is MonoBehaviour mb){
				MonoBehaviour.pendingStarts.Add(mb);
			}
			return c;
		}
		public void SetActive(bool value){ activeSelf = value; }
	}

	public class Component : Object {
		public GameObject gameObject;
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal double resumeAt;
		internal WWW www;
	}

	public class MonoBehaviour : Component {
		internal static List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
		private static List<Coroutine> running = new List<Coroutine>();
		private static Stopwatch clock = Stopwatch.StartNew();

		public Coroutine StartCoroutine(string methodName){
			return StartCoroutine((IEnumerator)Send(this, methodName));
		}

		//和Unity一样，协程立即执行到第一个yield
		public Coroutine StartCoroutine(IEnumerator routine){
			Coroutine co = new Coroutine { owner = this, routine = routine };
			Step(co);
			return co;
		}

		public void StopAllCoroutines(){
			running.RemoveAll(co => co.owner == this);
		}

		private static void Step(Coroutine co){
			if(!co.routine.MoveNext()){
				return;
			}
			object wait = co.routine.Current;
			co.resumeAt = clock.Elapsed.TotalSeconds + (wait is WaitForSeconds ws ? ws.seconds : 0);
			co.www = wait as WWW;
			running.Add(co);
		}

		//逐帧运行，直到条件成立（返回true）或超时（返回false）
		public static bool RunFrames(Func<bool> until, double seconds){
			double end = clock.Elapsed.TotalSeconds + seconds;
			while(!until()){
				if(clock.Elapsed.TotalSeconds > end){
					return false;
				}
				Coroutine[] frame = running.ToArray();
				foreach(MonoBehaviour mb in pendingStarts.ToArray()){
					pendingStarts.Remove(mb);
					Send(mb, "Start");
				}
				foreach(Coroutine co in frame){
					if(clock.Elapsed.TotalSeconds >= co.resumeAt && (co.www == null || co.www.isDone) && running.Remove(co)){
						Step(co);
					}
				}
				Thread.Sleep(10);
			}
			return true;
		}
	}

	public class ScriptableObject : Object {}

	public abstract class PropertyAttribute : Attribute {}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds){ this.seconds = seconds; }
	}
	public class WaitForFixedUpdate {}
	public class WaitForEndOfFrame {}

	public static class Resources {
		private static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

		//读取程序旁的 Resources/<path>.json
		public static T Load<T>(string path) where T : Object {
			// Reads a JSON file beside the program, while Unity loads assets built from Resources
			// folders; both give null when nothing matches.
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			return File.Exists(file) ? JsonSerializer.Deserialize<T>(File.ReadAllText(file), options) : null;
		}
	}

	public enum SystemLanguage { Chinese, English }

	public static class Application {
		/// <summary>
		/// Plain writable fields here; in Unity these paths are read-only properties set by the
		/// engine.
		/// </summary>
		public static string dataPath = AppContext.BaseDirectory;
		public static string persistentDataPath;
		public static string streamingAssetsPath;
		/// <summary>
		/// Only Chinese or English here, taken from the current UI culture; Unity's SystemLanguage
		/// has many more values.
		/// </summary>
		public static SystemLanguage systemLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? SystemLanguage.Chinese : SystemLanguage.English;
	}

	public static class Debug {
		public static void Log(object message){ Console.WriteLine(message); }
		public static void LogError(object message){ Console.Error.WriteLine(message); }
	}

	//保存在持久化目录下的文件里，下次启动仍可读到
	public static class PlayerPrefs {
		private static Dictionary<string, int> prefs;
		private static string loadedFrom;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		private static Dictionary<string, int> Prefs {
			get {
				if(loadedFrom != FilePath){
					loadedFrom = FilePath;
					prefs = File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(kv => kv[0], kv => int.Parse(kv[1])) : new Dictionary<string, int>();
				}
				return prefs;
			}
		}

		public static bool HasKey(string key){ return Prefs.ContainsKey(key); }
		public static int GetInt(string key){ return Prefs.TryGetValue(key, out int v) ? v : 0; }
		public static void SetInt(string key, int value){ Prefs[key] = value; }
		public static void Save(){ File.WriteAllLines(FilePath, Prefs.Select(kv => kv.Key + "=" + kv.Value)); }
	}

	//file:// 直接读文件，http 在工作线程上 GET 或 POST
	public class WWW {
		public volatile bool isDone;
		public string error;
		public byte[] bytes;
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }

		public WWW(string url) : this(url, null) {}
		public WWW(string url, byte[] postData){
			if(url.StartsWith("file://")){
				try{
					bytes = File.ReadAllBytes(url.Substring("file://".Length));
				}catch(Exception e){
					error = e.Message;
				}
				isDone = true;
			}else{
				Task.Run(() => Fetch(url, postData));
			}
		}

		private async Task Fetch(string url, byte[] postData){
			try{
				using(HttpClient client = new HttpClient()){
					HttpResponseMessage r = postData == null ? await client.GetAsync(url) : await client.PostAsync(url, new ByteArrayContent(postData));
					bytes = await r.Content.ReadAsByteArrayAsync();
					if(!r.IsSuccessStatusCode){
						error = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
				}
			}catch(Exception e){
				error = e.Message;
			}
			isDone = true;
		}
	}

	public static class Mathf {
		public static int FloorToInt(float f){ return (int)Math.Floor(f); }
	}

	public struct Vector2 {
		public float x;
		public float y;
		public Vector2(float x, float y){ this.x = x; this.y = y; }
	}

	public struct Rect {
		public float width;
	}

	public class RectTransform : Component {
		public Vector2 anchoredPosition;
		public Rect rect;
	}

	//没有Java虚拟机：GetStatic得到null
	public class AndroidJavaObject {
		public void Call(string methodName, params object[] args){}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className){}
		public T GetStatic<T>(string fieldName){ return default(T); }
	}
}

namespace UnityEngine.UI
{
	public class Slider : MonoBehaviour {
		/// <summary>
		/// Stored as given, whereas Unity's Slider clamps value between its minimum and maximum.
		/// </summary>
		public float value;
	}

	//每次换新文字都打印出来，控制台上就能看到更新界面
	public class Text : MonoBehaviour {
		private string _text;
		public string text {
			get { return _text; }
			set {
				if(value != _text){
					Debug.Log(value);
				}
				_text = value;
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	//场景没有写出来：只记下并打印场景名
	public static class SceneManager {
		public static string loadedScene;
		public static void LoadScene(string sceneName){
			loadedScene = sceneName;
			Debug.Log("LoadScene " + sceneName);
		}
	}
}
