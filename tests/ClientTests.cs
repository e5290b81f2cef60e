/*
 * Runs the client end to end without the engine. Each test captures console output, points Unity's
 * folders at new temporary directories, and steps frames with RunFrames until the scene or output
 * it expects appears. HTTP goes through the process-wide default proxy, either to a local server
 * process or to a socket listener written in the test. The scene name, proxy, coroutines and main
 * Lua state are static and outlive a test, so the constructor clears the scene name and two tests
 * stop leftover coroutines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using LuaFramework;
using LuaInterface;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ClientTests : IDisposable {
	private Process server;
	private StringWriter output = new StringWriter();

	public ClientTests(){
		Console.SetOut(output);
		SceneManager.loadedScene = null;
	}

	public void Dispose(){
		if(server != null){
			server.Kill();
			server.WaitForExit();
		}
	}

	/// <summary>
	/// Binding to port 0 lets the OS pick a free loopback port; it is released at once, so tests
	/// also use it as an address where nothing listens.
	/// </summary>
	private static int FreePort(){
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	//所有HTTP请求都走这个代理，就像设置了 http_proxy
	private static void UseProxy(string url){
		// WWW makes a new HttpClient for each request, so a new default proxy takes effect from
		// the next request on.
		HttpClient.DefaultProxy = new WebProxy(url);
#pragma warning disable SYSLIB0014
		WebRequest.DefaultWebProxy = HttpClient.DefaultProxy;
#pragma warning restore SYSLIB0014
	}

	//启动服务器替身，返回它的地址
	private string StartServer(string folder){
		int port = FreePort();
		string url = "http://127.0.0.1:" + port;
		ProcessStartInfo info = new ProcessStartInfo("dotnet") { ArgumentList = { Path.Combine(AppContext.BaseDirectory, "Server.dll"), folder, url } };
		info.Environment["Logging__LogLevel__Default"] = "Warning";
		server = Process.Start(info);
		// Tries to connect up to 300 times, 100 ms apart, which gives the server about 30 seconds
		// to start listening.
		for(int i = 0; i < 300; i++){
			try{
				using(new TcpClient("127.0.0.1", port)){
					return url;
				}
			}catch(SocketException){
				Thread.Sleep(100);
			}
		}
		throw new TimeoutException("server did not start");
	}

	private static string NewDir(){
		return Directory.CreateTempSubdirectory().FullName;
	}

	private static void WriteZip(string zipPath, params string[] namesAndTexts){
		using(ZipOutputStream zip = new ZipOutputStream(File.Create(zipPath)) { Password = "ZIP_PASSWORD_PLACEHOLDER" }){
			for(int i = 0; i < namesAndTexts.Length; i += 2){
				zip.PutNextEntry(new ZipEntry(namesAndTexts[i]));
				byte[] bytes = Encoding.UTF8.GetBytes(namesAndTexts[i + 1]);
				zip.Write(bytes, 0, bytes.Length);
			}
		}
	}

	/// <summary>
	/// Same lowercase hex form as Util.md5file, so it fits the hash column of verfiles.txt.
	/// </summary>
	private static string Md5(string text){
		return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text)));
	}

	[Fact]
	public void FirstStartUnpacksThenUpdatesAndLaterStartSkipsUnpack(){
		string streaming = NewDir(), site = NewDir(), data = Path.Combine(NewDir(), "data");
		Directory.CreateDirectory(data);
		// Package in StreamingAssets: extra.txt exists only here, so its absence after the second
		// start shows the package was not unpacked again.
		WriteZip(Path.Combine(streaming, "packageres.zip"), "lua/main.lua", "old", "same.txt", "same", "extra.txt", "extra");
		string res = Directory.CreateDirectory(Path.Combine(site, "res", "android")).FullName;
		WriteZip(Path.Combine(res, "main.zip"), "main.lua", "new");
		WriteZip(Path.Combine(res, "outside.zip"), "outside.txt", "outside");
		// One path|md5|size line per file: lua/main.lua has new content and main.zip's size,
		// same.txt matches the unpacked copy, and ../outside.txt points above the data folder.
		File.WriteAllText(Path.Combine(res, "verfiles.txt"), "lua/main.lua|" + Md5("new") + "|" + new FileInfo(Path.Combine(res, "main.zip")).Length
			+ "\nsame.txt|" + Md5("same") + "|4\n../outside.txt|" + Md5("outside") + "|7\n");
		UseProxy(StartServer(site));
		Application.streamingAssetsPath = streaming;
		Application.persistentDataPath = data;

		ResUpdate update = Program.CreateUpdateScreen();
		Assert.True(MonoBehaviour.RunFrames(() => SceneManager.loadedScene == "MainScene", 30));
		Assert.Contains("正在解压资源 100%", output.ToString());
		Assert.StartsWith("Updating Resources: ", update.dlProgressNum.text);
		Assert.Equal("new", File.ReadAllText(Path.Combine(data, "lua", "main.lua")));
		Assert.Equal("same", File.ReadAllText(Path.Combine(data, "same.txt")));	//没有 same.zip：下载了就会出错
		Assert.False(File.Exists(Path.Combine(data, "..", "outside.txt")));
		Assert.Equal(1, PlayerPrefs.GetInt("isZipStreamData"));

		// Removing a file that only the package supplies would make a second unpack visible.
		File.Delete(Path.Combine(data, "extra.txt"));
		SceneManager.loadedScene = null;
		Program.CreateUpdateScreen();
		Assert.True(MonoBehaviour.RunFrames(() => SceneManager.loadedScene == "MainScene", 30));
		Assert.False(File.Exists(Path.Combine(data, "extra.txt")));
	}

	[Fact]
	public void UpdateGoesOnToMainSceneWhenADownloadFails(){
		//一次回答一个请求的代理：cut.zip 只发出一部分就断开，没有 lost.zip
		TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
		proxy.Start();
		Task.Run(() => {
			while(true){
				// Serves one connection at a time and reads only the first receive, at most 4096
				// bytes, which is enough for a request line and headers.
				using(Socket s = proxy.AcceptSocket()){
					byte[] buffer = new byte[4096];
					string request = Encoding.ASCII.GetString(buffer, 0, s.Receive(buffer));
					string body = request.Contains("verfiles") ? "cut.txt|x|100\nlost.txt|x|1\n" : "0123456789";
					string head = request.Contains("lost") ? "404 Not Found" : "200 OK";
					// The cut request promises 100 bytes but only 10 arrive before the socket
					// closes; the lost request gets 404 with the same ten bytes.
					s.Send(Encoding.ASCII.GetBytes("HTTP/1.1 " + head + "\r\nContent-Length: " + (request.Contains("cut") ? 100 : body.Length) + "\r\n\r\n" + body));
				}
			}
		});
		UseProxy("http://" + proxy.LocalEndpoint);
		Application.streamingAssetsPath = NewDir();
		Application.persistentDataPath = NewDir();
		ResUpdate update = Program.CreateUpdateScreen();
		update.curLanguageBack("zh|CN");
		Assert.True(MonoBehaviour.RunFrames(() => SceneManager.loadedScene == "MainScene", 10));
		// The truncated cut download reaches the unzip, which logs its failure, and the scene
		// still loads.
		Assert.Contains("zipError", output.ToString());
		// The coroutine list is static, so waiting coroutines would otherwise resume during later
		// tests' frames.
		update.StopAllCoroutines();
		proxy.Stop();
	}

	[Fact]
	public void LanguageCallbackLoadsMainSceneAtOnceWhenNoServerAnswers(){
		UseProxy("http://127.0.0.1:" + FreePort());
		Application.streamingAssetsPath = NewDir();
		Application.persistentDataPath = NewDir();
		ResUpdate update = Program.CreateUpdateScreen();
		// Static flag that earlier tests may have set; clearing it lets the assertion below prove
		// that this call set it.
		GlobalSettings.isLangBack = false;
		update.curLanguageBack("zh|CN");
		Assert.True(GlobalSettings.isLangBack);
		Assert.True(MonoBehaviour.RunFrames(() => SceneManager.loadedScene == "MainScene", 10));
		Assert.DoesNotContain("www.error", output.ToString());	//Start自己的流程还在等待
		update.StopAllCoroutines();
	}

	[Fact]
	public void PhpRequestsAreAnsweredInOrder(){
		string url = StartServer(NewDir());
		LuaState lua = Program.StartMainScene();
		lua.DoString("function onPhp(code, data) print(code .. ':' .. data) end");
		TEPHPClient client = TEPHPClient.getInstance();
		UseProxy("http://127.0.0.1:" + FreePort());	//没有服务器：请求失败也要回调
		client.pushPHPRequestToQuene(new TEPHPRequest(new LuaByteBuffer(Encoding.UTF8.GetBytes("lost")), url + "/api.php", lua.GetFunction("onPhp")));
		Assert.True(MonoBehaviour.RunFrames(() => output.ToString().Contains("0:"), 10));
		UseProxy(url);
		client.pushPHPRequestToQuene(new TEPHPRequest(new LuaByteBuffer(Encoding.UTF8.GetBytes("first")), url + "/api.php", lua.GetFunction("onPhp")));
		// requestData is replaced with text that is not base64; the test expects its echo back as
		// a code 0 callback carrying that same text.
		client.pushPHPRequestToQuene(new TEPHPRequest(new LuaByteBuffer(new byte[0]), url + "/api.php", lua.GetFunction("onPhp")) { requestData = Encoding.UTF8.GetBytes("not base64!") });
		client.pushPHPRequestToQuene(new TEPHPRequest(new LuaByteBuffer(Encoding.UTF8.GetBytes("second")), url + "/api.php", lua.GetFunction("onPhp")));
		Assert.True(MonoBehaviour.RunFrames(() => output.ToString().Contains("1:second"), 10));
		Assert.Matches("^0:.+\n1:first\n0:not base64!\n1:second\n$", output.ToString());
	}

	[Fact]
	public void TouchEventsReachLuaListenersByName(){
		LuaState lua = Program.StartMainScene();
		// Defines one global per kind that saves the gesture in last and prints the kind,
		// registers onTouch twice, and checks the instance property, tostring and the argument
		// errors.
		lua.DoString(@"
			local m = TouchManager.instance
			for _, kind in ipairs({ 'Touch', '2Fingers', 'Pinch', 'LongTap', 'SampleTap' }) do
				_G['on' .. kind] = function(g) last = g print(kind) end
				m['add' .. kind .. 'EventListener'](m, 'on' .. kind)
			end
			m:addTouchEventListener('onTouch')
			assert(m == TouchManager.instance)
			assert(tostring(m) == 'TouchManager (TouchManager)')
			local ok, err = pcall(m.addTouchEventListener, m)
			assert(not ok and err:find('arguments'))
			ok, err = pcall(m.addTouchEventListener, m, 5)
			assert(not ok and err:find('string expected'))");
		void RaiseAll(){
			foreach(string ev in new[] { "On_TouchStart", "On_DragStart", "On_TouchStart2Fingers", "On_Pinch", "On_LongTapStart", "On_SimpleTap", "On_DoubleTap" }){
				HedgehogTeam.EasyTouch.EasyTouch.Raise(ev, new HedgehogTeam.EasyTouch.Gesture());
			}
		}
		RaiseAll();
		lua.DoString(@"
			local m = TouchManager.instance
			m:On_LongTapStart(last)
			for _, kind in ipairs({ 'Touch', '2Fingers', 'Pinch', 'LongTap', 'SampleTap' }) do
				m['remove' .. kind .. 'EventListener'](m, 'on' .. kind)
			end
			m:On_TouchStart(last)
			TouchManager.instance = nil
			assert(TouchManager.instance == nil)
			TouchManager.instance = m");
		RaiseAll();
		// Seven lines come from the first RaiseAll, with drag start also reaching onTouch and
		// double tap reaching onSampleTap, then LongTap from the direct call; nothing follows
		// removal, and the duplicate onTouch ran once per event.
		Assert.Equal("Touch\nTouch\n2Fingers\nPinch\nLongTap\nSampleTap\nSampleTap\nLongTap\n", output.ToString());
		// Destroy runs OnDestroy, which unsubscribes from EasyTouch, and Lua then sees the
		// destroyed instance as nil.
		UnityEngine.Object.Destroy(TouchManager.instance);
		lua.DoString("assert(TouchManager.instance == nil)");
	}
}
