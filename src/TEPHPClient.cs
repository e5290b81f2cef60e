/*
 * Sends queued HTTP requests one at a time and hands each reply to a Lua callback.
 * pushPHPRequestToQuene appends and, when idle, starts PHPServerQuenes, which sends the head
 * request, waits, calls back, removes it and restarts itself until the list is empty. _InRequested
 * marks a running chain so a second one is not started; clearQuene drops pending requests and
 * stops the chain.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System;
using System.IO;	
using System.Collections.Generic;
using LuaInterface;

public class TEPHPClient : MonoBehaviour {
	public delegate void VoidDelegate(int retCode, MemoryStream msg, Dictionary<string, object> requestParam);
	private static TEPHPClient m_PHPSingle = null;
	
	//php请求中，不接收请求，忽略请求
	private bool _InRequested = false;

	//php请求队列
	private List<TEPHPRequest> _phpRequestList = new List<TEPHPRequest>();
	
	/// <summary>
	/// Created on first call on a new GameObject; Start then keeps it across scene loads.
	/// </summary>
	public static TEPHPClient getInstance()
	{
		if (m_PHPSingle == null)
		{
			GameObject go = new GameObject ();
			go.name = "TEPHPClient";
			m_PHPSingle = go.AddComponent<TEPHPClient>();
		}
		return m_PHPSingle;
	}

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(this.gameObject);
	}

	public void clearQuene(){
		_phpRequestList.Clear();
		StopAllCoroutines();
		_InRequested = false;
	}
	
	public void pushPHPRequestToQuene(TEPHPRequest phpRequest){
		if (phpRequest != null){
			_phpRequestList.Add(phpRequest);
		}
		if (!_InRequested && _phpRequestList.Count > 0) {
			// StartCoroutine runs the body up to its first yield at once, so _InRequested is
			// already true when this returns.
			StartCoroutine(PHPServerQuenes());
		}
	}

	//去服务端请求队列
	private IEnumerator PHPServerQuenes()
	{
		if (_phpRequestList.Count > 0){
			_InRequested = true;
			TEPHPRequest tempRequest = _phpRequestList[0]; 
			WWW w = null;
			if (tempRequest.requestData != null){
				// Requests with a body go out as POST carrying it; others as GET.
				w = new WWW(tempRequest.requestHost, tempRequest.requestData);
			}else{
				w = new WWW(tempRequest.requestHost);
			}
			yield return new WaitForEndOfFrame();
		
			while(!w.isDone){
				yield return new WaitForEndOfFrame();
			}
		
			string result = string.Empty;
			int statue = 1;
			if (w.error != null){
				result = w.error;
				statue = 0;
			}else {
				result = w.text;
			}
		
			try {
				if(tempRequest.requestCbFun != null)
				{
					//请求失败或不是base64：把原文交给回调，状态为0
					byte[] resData = Encoding.UTF8.GetBytes(result);
					try {
						if(statue == 1) resData = Convert.FromBase64String(result);
					} catch (FormatException) {
						statue = 0;
					}
					tempRequest.requestCbFun.Call(statue,  new LuaByteBuffer(resData));	//回调
				}
			} catch (Exception e) {
				result = e.ToString();
				statue = 0;
			}

			if (_phpRequestList.Count > 0){
				_phpRequestList.RemoveAt(0);
			}
			
			if(_phpRequestList.Count == 0){
				_InRequested = false;
			}else{
				StartCoroutine(PHPServerQuenes());
			}
		}
	}

	private byte[] sendpkg<T>(T packet) {
		MemoryStream ms = new MemoryStream();
		ProtobufSerializer net_s = new ProtobufSerializer();
		net_s.Serialize(ms, packet);
		return ms.ToArray();
	}
}

//php请求
public class TEPHPRequest{
	public byte[] requestData;
	public string requestHost;
	public LuaInterface.LuaFunction requestCbFun;

	public TEPHPRequest(LuaByteBuffer reqData, string host, LuaInterface.LuaFunction cbFun){
		// The buffer is sent base64-encoded; base64 text is ASCII, so any ASCII-compatible
		// Encoding.Default gives the same bytes.
		string s_data = Convert.ToBase64String(reqData.buffer);
		byte[] b_data = Encoding.Default.GetBytes (s_data);
		requestData = b_data;
		requestHost = host;
		requestCbFun = cbFun;
	}
}
