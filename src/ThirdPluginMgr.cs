/*
 * Provides store and SDK entry points as empty stubs: the static payment checks always return
 * false and every other method does nothing. Start stores the instance in M_Instance and keeps its
 * GameObject across scene loads, so it must be placed in a scene before M_Instance is read.
 */
using UnityEngine;
using LuaInterface;
using UnityEngine.UI;
	
public class ThirdPluginMgr : MonoBehaviour{
	public static ThirdPluginMgr M_Instance;

	void Start(){
		M_Instance = this;
		DontDestroyOnLoad(this.gameObject);
	}

    public static void Init(){}

    public static void IniIAPStore(){}

    /// <summary>
    /// Callers therefore see payments as unavailable and not in progress.
    /// </summary>
    public static bool CanProcessPayments()
    {
        return false;
    }

    public static bool IsProcessPayments()
    {
        return false;
    }

    public static void PurchaseItem(string identifier){}

	/* Android */
    public void SDkLoginJava(){
    }

	//登录SDK成功回调
	public void GIGIFUNLoginSuccess(string userid)
    {
    }
	
	//登录SDK账号密码不匹配回调
	public void GIGIFUNLoginFail(string userid){
	}

	/* 角色选择 */
	public void SDKSelectRole(string serverId, string roleId, string sdkUid, string spcText){
	}

	public void SDKClickGoods(){

	}
	/* 充值 */
	//充值成功
    public void GIGIFUNTopUpSucceed(string orderId){
	}
	
	//充值失败
	public void GIGIFUNTopUpFail(string reason){
	}

	public void SDkGooglePayJava(string serId, string desc, string orderId, string sku){
    }

	public void GIGIFunPaymentflag(string paymentflag){
	}

	//谷歌充值成功
	public void GIGIFunGooglePaySuccess(string res){
	}

	//谷歌充值失败
	public void GIGIFunGooglePayFail(string res){
	}
}
