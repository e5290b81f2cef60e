/*
 * Provides reversible XOR masking for ints and floats, crypto-seeded random numbers and a split
 * helper that strips JSON-style punctuation; the methods share only the two key fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class StaticDataManger
{
	private static int EnCodeKey = 0x092F54D8;//算法key 
	private static int fEnCodeKey = 0x2955E;

	/**
	 * 获取随机种子
	 */
	private static int GetRandomSeed(){ 
		byte[] bytes = new byte[4];
		System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
		rng.GetBytes(bytes);
		return BitConverter.ToInt32(bytes, 0);
	}
	/// <summary>
	/// Each call seeds a fresh System.Random from four random bytes; max is exclusive.
	/// </summary>
	public static int getRandomNum(int min, int max){
		return new System.Random(StaticDataManger.GetRandomSeed()).Next(min, max);
	}
	//浮点加密
	public static float EnFloatValue(float value){
		// Scaling by 1000 and truncating keeps three decimals: 1.2345 becomes 1234 before masking
		// and decodes to 1.234.
		float f1 = value * 1000.0f;
		int needValue = ((int)f1 ^ fEnCodeKey);
		return needValue;
	}
	
	//浮点解密
	public static float DesFloatValue(float value){
		int needValue = (int)value ^ fEnCodeKey;
		if(needValue == fEnCodeKey)
			return 0.0f;
		else{
			return needValue / 1000.0f;
		}
	}

	//加密 
	public static int EnValue(int value){
		return value ^ EnCodeKey;
	}

	//解密
	public static int DesValue(int value){
		int needValue =  value ^ EnCodeKey;
		// A raw 0, such as an unset field, decodes to 0 rather than to the key, because 0 XOR key
		// equals the key.
		if(needValue == EnCodeKey)
			return 0;
		return needValue;
	}	

	/**
	 * 检查值是否相等
	 */
	private static int CheckValue(int mmValue, int needValue){
		return mmValue ^ needValue;
	}	

	//按分隔符分割字符串
	public static List<string> splitByStr(string orgString, string splitStr){
		// Backslashes, quotes and brackets are dropped first, so "[\"a\",\"b\"]" split on ","
		// gives a and b; the separator becomes char.MaxValue so a multi-character separator splits
		// in one pass, and an empty or "null" result yields an empty list.
		StringBuilder strBuild = new StringBuilder(orgString);
		string[] array = {"\\", "\"", "[", "]"};
		foreach(string s in array){
			strBuild.Replace(s, string.Empty);
		}

		strBuild.Replace(splitStr, char.MaxValue + string.Empty);
		string strList = strBuild.ToString();
		if(strList.Equals("null") || strBuild.Length == 0){
			return new List<string>();
		}

		List<string> retList = new List<string>(strList.Split(char.MaxValue));
		return retList;
	}
}
