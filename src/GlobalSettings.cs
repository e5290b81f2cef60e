/*
 * Holds process-wide configuration: fixed Lua paths, empty URL slots, device fields and settings
 * read from a GlobalSettingsSO asset. Each GlobalSettings accessor calls LoadScriptableObject
 * first, so the asset is loaded on first use and then shared. The language getter moves from the
 * asset default to the runtime value only once isLangBack is set.
 */
using System;
using UnityEngine;
using LuaInterface;

/// <summary>
/// Static initializers run once, top to bottom, so luaResDir takes osDir's starting value and
/// zbsDir extends luaResDir; reassigning osDir later changes neither.
/// </summary>
public static class LuaConst
{
    /// <summary>
    /// lua逻辑代码目录
    /// </summary>
    public static string luaDir = Application.dataPath + "/LuaFramework/Lua";
	/// <summary>
	/// toLua代码目录
	/// </summary>
	public static string toluaDir = Application.dataPath + "/LuaFramework/ToLua/Lua";
    /// <summary>
    /// 平台目录
    /// </summary>
    public static string osDir = "Android";
    /// <summary>
    /// 手机目录
    /// </summary>
	public static string luaResDir = string.Format("{0}/{1}/Lua", Application.persistentDataPath, osDir);
	/// <summary>
	/// 调试目录
	/// </summary>
	public static string zbsDir = luaResDir + "/mobdebug/";
	/// <summary>
	/// 开启Lua Socket日志
	/// </summary>
	public static bool openLuaSocket = true;
    /// <summary>
    /// 开启Lua Debugger
    /// </summary>
    public static bool openLuaDebugger = false;
}

public static class URLs
{
	public static string LOGINURL = string.Empty;
	public static string RECHARGEURL = string.Empty;
	public static string ORDERURL = string.Empty;
	public static string FEEDBACK = string.Empty;

	public static string ACCOUNTURL = string.Empty;
	public static string SERVERURL = string.Empty;
}

public static class GlobalSettings{
    public static bool isLangBack = false;		//是否判断过本地语言
	public static string phoneMode = string.Empty;  //手机型号
	public static string phoneRelease = string.Empty;   //手机系统版本
	public static string phoneIMEI = string.Empty;  //手机sim卡号
	public static string IosToken = string.Empty;   //IOS下的IosToken(IDFA)
	public static int reconnecttime = 0;    //重连次数

	private static GlobalSettingsSO _so;//全局配置文件

	/// <summary>
	/// Loads the "globalsetting" asset from Resources only while _so is null; if no such asset
	/// exists, Resources.Load returns null and the caller's next member access throws.
	/// </summary>
	private static void LoadScriptableObject()
	{
		if (_so == null)
			_so = Resources.Load<GlobalSettingsSO>("globalsetting");
	}

	public static ServerCode serverCode
	{
		get
		{
			LoadScriptableObject();
			return _so.serverCode;
		}
	}
	public static SystemLanguage _curLan;
	/// <summary>
	/// ResUpdate.Start sets both _curLan and isLangBack; until the flag is true the asset's
	/// defaultLangu is returned. The setter does not set the flag, so a stored value stays hidden
	/// until it is.
	/// </summary>
	public static SystemLanguage curLan
	{
		get
		{
			if(isLangBack){
				return _curLan;
			}
			else{
				LoadScriptableObject();
				return _so.defaultLangu;
			}
		}
		set{
			_curLan = value;
		}
	}

	public static string getSerIpAddr()
	{
		LoadScriptableObject();
		// LOCAL picks ipAddr_local; CN and any other ServerCode fall through to ipAddr_cn.
		if(serverCode == ServerCode.LOCAL){
			return _so.ipAddr_local;
		}
		else if(serverCode == ServerCode.CN){
			return _so.ipAddr_cn;
		}
		return _so.ipAddr_cn;
	}

	public static ResourcePath getResPath()
	{
		LoadScriptableObject();
		return _so.resPath;
	}
	public static ThirdPluginPlaform getCurPlarformId(){
		LoadScriptableObject();
		return _so.ThirdPlatformSetup;
	}
}

[Serializable]
public class GlobalSettingsSO : ScriptableObject{

	public ResourcePath resPath;		//资源路径
	public ThirdPluginPlaform ThirdPlatformSetup;		//第三方平台

	[ReadOnly]
	public ThirdPluginPlaform AndroidPluginsFolderCurSetup;	//current setup of \Plugins\Android folder

    public ServerCode serverCode = ServerCode.CN;//服务器配置

	public SystemLanguage defaultLangu = SystemLanguage.English;//游戏语言
	public string ipAddr_local = "http://192.168.1.39";
	public string ipAddr_cn = "https://gamedev.example/";

}
