/*
 * Tests the StaticDataManger helpers, the values GlobalSettings reports, and ThirdPluginMgr
 * start-up. Parallel runs are turned off because some tests write shared static state, such as
 * GlobalSettings.isLangBack and curLan.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class UnitTests {
	[Fact]
	public void ValuesRoundTripAndZeroDecodesAsZero(){
		Assert.Equal(12345, StaticDataManger.DesValue(StaticDataManger.EnValue(12345)));
		// A raw 0 decodes to 0 for both int and float, so an unset encoded value reads as zero.
		Assert.Equal(0, StaticDataManger.DesValue(0));
		Assert.Equal(1.5f, StaticDataManger.DesFloatValue(StaticDataManger.EnFloatValue(1.5f)));
		Assert.Equal(0f, StaticDataManger.DesFloatValue(0));
	}

	[Fact]
	public void SplitByStrStripsBracketsQuotesAndBackslashes(){
		// The backslash in "b\c" is dropped, giving "bc".
		Assert.Equal(new List<string> { "a", "bc" }, StaticDataManger.splitByStr("[\"a\",\"b\\c\"]", ","));
		Assert.Empty(StaticDataManger.splitByStr("null", ","));
		Assert.Empty(StaticDataManger.splitByStr("", ","));
	}

	[Fact]
	public void RandomNumStaysInRange(){
		for(int i = 0; i < 50; i++){
			// Only 3 and 4 are allowed, so the upper bound 5 is exclusive.
			Assert.InRange(StaticDataManger.getRandomNum(3, 5), 3, 4);
		}
	}

	[Fact]
	public void SettingsComeFromTheShippedAsset(){
		Assert.Equal(ServerCode.CN, GlobalSettings.serverCode);
		Assert.Equal("https://gamedev.example/", GlobalSettings.getSerIpAddr());
		Assert.Equal(ResourcePath.Local, GlobalSettings.getResPath());
		Assert.Equal(ThirdPluginPlaform.None, GlobalSettings.getCurPlarformId());
		GlobalSettings.isLangBack = false;
		GlobalSettings.curLan = SystemLanguage.Chinese;
		// While isLangBack is false, curLan reads English even after Chinese was assigned.
		Assert.Equal(SystemLanguage.English, GlobalSettings.curLan);
		GlobalSettings.isLangBack = true;
		Assert.Equal(SystemLanguage.Chinese, GlobalSettings.curLan);
	}

	[Fact]
	public void PluginManagerStartsAndAnswersUnpaid(){
		ThirdPluginMgr mgr = new GameObject("ThirdPluginMgr").AddComponent<ThirdPluginMgr>();
		// Allows one frame for M_Instance to point at the new component.
		Assert.True(MonoBehaviour.RunFrames(() => ThirdPluginMgr.M_Instance == mgr, 1));
		Assert.False(ThirdPluginMgr.CanProcessPayments());
		Assert.False(ThirdPluginMgr.IsProcessPayments());
	}
}
