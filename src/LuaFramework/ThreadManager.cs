/*
 * Runs unzip jobs on the .NET thread pool: AddEvent queues the event and returns at once, and only
 * events keyed "UpdateUpziped" do anything, unpacking zipData through ZipHelper. Progress reports
 * and the final notice reach the callback on the pool thread, not the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using CLeopardZip;

namespace LuaFramework {
	public class ThreadEvent {
		public string Key;
		public List<object> evParams = new List<object>();
		public byte[] zipData;
	}

	public class NotiData {
		public string evName;
		public long haseFiles;		//已完成文件数
		public long totleFiles;		//文件总数

		public NotiData(string name, long hase, long totle){
			evName = name;
			haseFiles = hase;
			totleFiles = totle;
		}
	}

	//后台线程管理：事件在工作线程上执行，结果通过回调通知
	public class ThreadManager : MonoBehaviour {
		public void AddEvent(ThreadEvent ev, Action<NotiData> func){
			ThreadPool.QueueUserWorkItem(state => OnThreadEvent(ev, func));
		}

		void OnThreadEvent(ThreadEvent ev, Action<NotiData> func){
			if(ev.Key == "UpdateUpziped"){
				//解压 zipData 到 evParams[0]，密码 evParams[1]
				try{
					ZipHelper.UnZip(new MemoryStream(ev.zipData), ev.evParams[0].ToString(), ev.evParams[1].ToString(),
						(hase, totle) => func(new NotiData("UpdateUpzipedProgress", hase, totle)));
				}catch(Exception e){
					Util.Log("zipError:" + e.ToString());
				}
				// Sent after success and failure alike, with zero counts, so the caller always
				// learns that the job ended.
				func(new NotiData("UpdateUpziped", 0, 0));
			}
		}
	}
}
