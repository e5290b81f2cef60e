/*
 * Runs the game's startup in place of the engine. It sets Unity's StreamingAssets and persistent
 * data folders from the first two arguments, builds the update screen and a ThirdPluginMgr, then
 * steps frames until the loaded scene is MainScene, exiting with 1 if that takes more than 600
 * seconds. After that it sets up the main scene's Lua state and runs main.lua, or the script named
 * by the third argument. Finally it raises one EasyTouch event per console line, by name, until
 * input ends.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LuaInterface;
using HedgehogTeam.EasyTouch;

//启动：代替引擎做场景的事
//dotnet run --project example -- STREAMING_DIR DATA_DIR [main.lua]
public static class Program {
	public static int Main(string[] args){
		Application.streamingAssetsPath = Path.GetFullPath(args[0]);
		Application.persistentDataPath = Path.GetFullPath(args[1]);
		Directory.CreateDirectory(Application.persistentDataPath);

		CreateUpdateScreen();
		new GameObject("ThirdPluginMgr").AddComponent<ThirdPluginMgr>();
		if(!MonoBehaviour.RunFrames(() => SceneManager.loadedScene == "MainScene", 600)){
			return 1;
		}

		LuaState lua = StartMainScene();
		lua.DoString(File.ReadAllText(args.Length > 2 ? args[2] : LuaConst.luaResDir + "/main.lua"));
		//每行输入一个EasyTouch事件名
		string line;
		while((line = Console.ReadLine()) != null){
			EasyTouch.Raise(line.Trim(), new Gesture());
		}
		return 0;
	}

	//更新界面：ResUpdate和它的面板、进度条、文字、图标
	public static ResUpdate CreateUpdateScreen(){
		ResUpdate update = new GameObject("ResUpdate").AddComponent<ResUpdate>();
		update.dlPanel = new GameObject("dlPanel");
		update.dlProgressSlider = new GameObject("dlProgressSlider").AddComponent<Slider>();
		update.dlProgressNum = new GameObject("dlProgressNum").AddComponent<Text>();
		update.dlIcon = new GameObject("dlIcon").AddComponent<RectTransform>();
		update.dlSliderFillArea = new GameObject("Fill Area").AddComponent<RectTransform>();
		update.dlSliderFillArea.rect = new Rect { width = 400 };
		return update;
	}

	//MainScene：Lua虚拟机、TouchManager的Lua绑定和TouchManager
	public static LuaState StartMainScene(){
		new GameObject("LuaClient").AddComponent<LuaClient>();
		// Needs the LuaState that LuaClient's Awake created on the line above.
		TouchManagerWrap.Register(LuaClient.GetMainState());
		new GameObject("TouchManager").AddComponent<TouchManager>();
		return LuaClient.GetMainState();
	}
}
