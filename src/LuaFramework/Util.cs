/*
 * Path and hash helpers: both folder paths end in a slash so callers can append file names
 * directly, and md5file reads the whole file into memory before hashing it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace LuaFramework {
	public class Util {
		//数据目录
		public static string DataPath {
			get { return Application.persistentDataPath + "/"; }
		}

		//StreamingAssets目录的WWW地址
		public static string GetRelativePath(){
			return "file://" + Application.streamingAssetsPath + "/";
		}

		//文件的md5（小写十六进制）
		public static string md5file(string file){
			return Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(file)));
		}

		public static void Log(string str){
			Debug.Log(str);
		}
	}
}
