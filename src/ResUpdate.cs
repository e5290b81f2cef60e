/*
 * Runs the startup resource pipeline: on first launch it unpacks a bundled archive into
 * Util.DataPath, then fetches a version list, picks files whose MD5 differs or that are missing,
 * downloads each as a zip, unpacks it and finally loads MainScene. Control passes through
 * coroutines: Start, exportLocalFiles, checkResUpdate, then DownLoadRes, which starts downfile,
 * and each downfile calls DownLoadRes again, so files come down one at a time. needUpdateFiles,
 * needDlLen and haveDlLen are shared across these steps to drive the progress bar.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using LuaInterface;
using LuaFramework;
using UnityEngine.UI;
using CLeopardZip;
using UnityEngine.SceneManagement;

public class ResUpdate : MonoBehaviour {
	private string resPath;

	private List<string> needUpdateFiles = new List<string>();//需要更新的文件
	private int needDlLen = 0;		//需要下载的大小
	 private int haveDlLen = 0;		//已经下载的大小

	//图形界面
	public GameObject dlPanel;	//下载进度条界面
	public Slider dlProgressSlider;
	public Text dlProgressNum;
	public RectTransform dlIcon;
	public RectTransform dlSliderFillArea;

	private string dlTotalStr = "";

	private bool isLocalZipFinish = false;	//本地资源解压是否完成
	private long LocalZipHaseFiles = 0;		//当前解压完成文件数
	private long LocalZipTotleFiles = 0;		//解压文件总数

	private ThreadManager threadManger = null;//解压运营线程

	void Start(){
		GlobalSettings._curLan = Application.systemLanguage;
		GlobalSettings.isLangBack = true;
		StartCoroutine("exportLocalFiles");
	}

	void getCurLanguage(){
		Debug.Log("------------getCurLanguage()");
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 

		if(jo == null){
			Debug.LogError("获得不到JAVA对象"); 
			return;
		}
		jo.Call("getSystemLanguage");
	}

	//java回调
	public void curLanguageBack(string objStr){
		// Only the first '|' field is used; Remove(1) keeps its first character and throws if that
		// field is empty.
		string[] lanArray = objStr.Split('|');
		string curStr = lanArray[0].Remove(1);

		GlobalSettings.isLangBack = true;
		StartCoroutine("checkResUpdate");
	}
	//解析本地压缩包
	IEnumerator exportLocalFiles(){
		yield return new WaitForSeconds(1f);
		// The PlayerPrefs flag is written only after a successful unzip, so a failed load of
		// packageres.zip leaves it unset and the next launch tries again.
		int isZipStreamData = 0;
		if(PlayerPrefs.HasKey("isZipStreamData")){
			isZipStreamData = PlayerPrefs.GetInt("isZipStreamData");
		}
		if(isZipStreamData != 1){
			string filePath = Util.GetRelativePath() + "packageres.zip";
			WWW www = new WWW(filePath);
			yield return www;
			if (!string.IsNullOrEmpty(www.error)) {
				Debug.Log("www.error:" + www.error);
			}else{
				threadManger = this.gameObject.AddComponent<ThreadManager>();
				ThreadEvent ev = new ThreadEvent();
				ev.Key = "UpdateUpziped";
				ev.zipData = www.bytes;
				ev.evParams.Add(Util.DataPath);
				// The event carries the archive bytes, the target directory and the archive
				// password; ThreadManager reports back through OnThreadZipedCompleted.
				ev.evParams.Add("ZIP_PASSWORD_PLACEHOLDER");

				threadManger.AddEvent(ev, OnThreadZipedCompleted);
				dlPanel.SetActive(true);
				dlProgressNum.text = "正在解压资源 " + 0 + "%";
				while(!isLocalZipFinish){
					yield return new WaitForFixedUpdate();
					// Files done over total, 0 while the total is unknown; 30 of 120 gives 0.25,
					// shown as "25%", with the icon a quarter of the way along the fill width.
					float dlP = LocalZipTotleFiles > 0 ? LocalZipHaseFiles * 1.0f / LocalZipTotleFiles : 0;
					dlProgressNum.text = "正在解压资源 " + Mathf.FloorToInt(dlP * 100) + "%";
					dlProgressSlider.value = dlP;
					dlIcon.anchoredPosition = new Vector2(dlProgressSlider.value * dlSliderFillArea.rect.width, 0);
				}
				yield return new WaitForFixedUpdate();

				PlayerPrefs.SetInt("isZipStreamData", 1);
				PlayerPrefs.Save();
			}
		}

		dlProgressSlider.gameObject.SetActive(false);
		dlProgressNum.gameObject.SetActive(false);
		dlIcon.gameObject.SetActive(false);

		yield return new WaitForSeconds(0.1f);
		//需要获得本地版本和服务器版本做比较,并且得到下载地址
		StartCoroutine("checkResUpdate");
	}

	//获取本地资源解压完成
	void OnThreadZipedCompleted(NotiData data){
		// "UpdateUpziped" ends the polling loop in exportLocalFiles; "UpdateUpzipedProgress" only
		// refreshes the counters that loop reads.
		if(data.evName == "UpdateUpziped"){
			isLocalZipFinish = true;
		}else if(data.evName == "UpdateUpzipedProgress"){
			LocalZipHaseFiles = data.haseFiles;
			LocalZipTotleFiles = data.totleFiles;
		}
	}

	IEnumerator checkResUpdate(){
		needUpdateFiles.Clear();
		yield return new WaitForFixedUpdate();
		dlPanel.SetActive(true);
		dlProgressNum.gameObject.SetActive(true);
		dlProgressNum.text = "检查更新中...";
		string dataPath = Util.DataPath;
		if(!Directory.Exists(dataPath)){
			Directory.CreateDirectory(dataPath);
		}

		resPath = "http://hotfix.example/res/android/";
		// The time query makes each URL differ so a cached copy of verfiles.txt is not returned.
		string random = DateTime.Now.ToString("yyyymmddhhmmss");
		//增加随机数的目的是为了 避免客户端读取上次版本的缓存文件。所以每次请求文件，需要额外带上个随机数，DateTime.Now当前时间做后缀即可
		string verFileURL = resPath + "verfiles.txt?v=" + random;
		Debug.Log("-----update url" + verFileURL);
		WWW www = new WWW(verFileURL);

		yield return www;
		// Without the version list the update is skipped and the game goes straight to MainScene.
		if (www.error != null){
			Debug.Log("-----update failed");
			SceneManager.LoadScene("MainScene");
			yield break;
		}
		File.WriteAllBytes(dataPath + "verfiles.txt", www.bytes);
		string filesText = www.text;
		string[] files = filesText.Split('\n');

		for(int i = 0; i < files.Length; i++){
			if(string.IsNullOrEmpty(files[i])){
				continue;
			}

			// Each line is "name|md5|size"; an existing local file needs at least two fields, a
			// file to download needs three, and a non-numeric size makes int.Parse throw.
			string[] keyValue = files[i].Split('|');
			string fileName = keyValue[0];
			string localFileFullPath = (dataPath + fileName).Trim();
			// Names that resolve outside dataPath, such as "a/../../x", are skipped before any
			// delete or download.
			if(!IsUnderDataPath(dataPath, localFileFullPath)){
				Debug.Log(">>>>> skip file outside data path: " + fileName);
				continue;
			}
			bool canUpdate = true;

			//本地存在文件
			if(File.Exists(localFileFullPath)){
				string fileMd5 = keyValue[1].Trim();
				string localMd5 =  Util.md5file(localFileFullPath);
				if(fileMd5.Equals(localMd5)){
					canUpdate = false;
				}else{
					// The stale file is deleted now, so if its download later fails the file is
					// simply missing.
					File.Delete(localFileFullPath);//删除旧文件
				}
			}
			else{
				Debug.Log(">>>>> not exit file" + localFileFullPath);
			}
			if(canUpdate){
				needUpdateFiles.Add(keyValue[0]);
				needDlLen += int.Parse(keyValue[2]);
			}
		}
		haveDlLen = 0;
		//如果需要更新，显示更新界面
		if(needUpdateFiles.Count > 0){
			if(needDlLen < 1024 * 1024){
				// Under 1 MiB the total is shown in KB rounded up: 1500 bytes gives 1 + 1 = "2K";
				// from 1 MiB on, bytes are divided by 1048576, so 3145728 gives 3.0 before
				// StrUtils formats it.
				int totalDlLen = needDlLen / 1024 + (needDlLen % 1024 > 0 ? 1 : 0);
				dlTotalStr = totalDlLen.ToString() + "K";
			}else{
				float totalDlLen = needDlLen / (1024f * 1024f);
				dlTotalStr = StrUtils.getFloatToString(0, totalDlLen, 2) + "M";
			}
			dlPanel.SetActive(true);
			dlProgressSlider.gameObject.SetActive(true);
			dlIcon.gameObject.SetActive(true);

		}
		//从服务器下载需要更新的文件
		DownLoadRes();
		yield return new WaitForEndOfFrame();
	}

	private static bool IsUnderDataPath(string baseDir, string fullPath){
		// GetFullPath resolves ".." segments, so the ordinal prefix test compares real locations;
		// an empty base counts as the current directory.
		string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
		string target = Path.GetFullPath(fullPath);
		return target.StartsWith(root, StringComparison.Ordinal);
	}

	private void DownLoadRes(){
		// An empty queue means every listed file has been handled or none was needed, so the scene
		// change happens here.
		if (needUpdateFiles.Count == 0) {
			SceneManager.LoadScene("MainScene");
		}else{
			string fileName = needUpdateFiles[0];
			needUpdateFiles.RemoveAt(0);
			StartCoroutine(downfile(fileName));
		}
	}

	public IEnumerator downfile(string filename){
		Debug.Log("downfile .filename = " + filename);
		if(!IsUnderDataPath(Util.DataPath, (Util.DataPath + filename).Trim())){
			Debug.Log("downfile skip file outside data path: " + filename);
			DownLoadRes();
			yield break;
		}
		// The server copy is looked up by bare name plus ".zip", directory dropped: "lua/main.lua"
		// is fetched as "main.zip" under resPath.
		string dlFileName = Path.GetFileNameWithoutExtension(filename) + ".zip";
		Uri u = new Uri(resPath + "/" + dlFileName);
		HttpWebRequest mRequest = (HttpWebRequest)HttpWebRequest.Create(u);
		mRequest.Method = "GET";        
		mRequest.ContentType = "application/x-www-form-urlencoded";
		HttpWebResponse wr;
		try {
			// A failed request is logged and the chain moves on, leaving this file missing.
			wr = (HttpWebResponse)mRequest.GetResponse();
		} catch (WebException e) {
			//下载失败：记下错误，继续下一个文件
			Util.Log("downloadError:" + e.ToString());
			DownLoadRes();
			yield break;
		}
		Stream sIn = wr.GetResponseStream();
		string dir = Path.GetDirectoryName(Util.DataPath + filename);
		if(!Directory.Exists(dir)){
			Directory.CreateDirectory(dir);
		}
		using (MemoryStream stream = new MemoryStream ()) {
			long length = wr.ContentLength;
			long fileDlSize = 0;
			int size = 1 * 1024 * 1024;
			//将数据写入内存并继续转为zip存本地
			byte[] buffer = new byte[size];
			// Reading relies on Content-Length; it stops at that length, when a read returns no
			// data, or after a read throws.
			while (fileDlSize < length) {
				int r = 0;
				try {
					r = sIn.Read(buffer, 0, buffer.Length);
				} catch (IOException e) {
					Util.Log("downloadError:" + e.ToString());
				}
				//连接提前断开：不再等剩下的数据
				if(r <= 0){
					break;
				}
				fileDlSize += r;
				stream.Write(buffer, 0, r);
				haveDlLen += r;
				// Progress is measured against the whole update, not one file; the KB label here
				// rounds down while the total rounds up.
				float dlP = haveDlLen * 1.0f / needDlLen;
				string dlDetailStr = "";
				if(needDlLen < 1024 * 1024){
					int tempLen = haveDlLen / 1024;
					dlDetailStr = tempLen.ToString() + "K";
				}
				else{
					float tempLen = haveDlLen / (1024f * 1024f);
					dlDetailStr = StrUtils.getFloatToString(0, tempLen, 2) + "M";
				}
				dlProgressNum.text = "Updating Resources: " + dlDetailStr + "/" + dlTotalStr;
				dlProgressSlider.value = dlP;
				dlIcon.anchoredPosition = new Vector2(dlProgressSlider.value * dlSliderFillArea.rect.width, 0);
				yield return new WaitForSeconds (0.1f);
			}
			sIn.Close();
			stream.Position = 0;
			string extName = Path.GetFileName(filename);

			string unzipFilePath = Util.DataPath + filename;
			// Removing the last occurrence of the file name leaves its directory: DataPath +
			// "lua/main.lua" becomes DataPath + "lua/", where the archive is extracted.
			int filenameindex = unzipFilePath.LastIndexOf(extName);
			unzipFilePath = unzipFilePath.Remove(filenameindex, extName.Length);
			try {
				// Unzip errors are only logged; DownLoadRes runs next either way.
				ZipHelper.UnZip (stream, unzipFilePath, "ZIP_PASSWORD_PLACEHOLDER");
			} catch (Exception e) {
				Util.Log ("zipError:" + e.ToString ());
			}
			stream.Close ();
			DownLoadRes ();
		}
	}
}
