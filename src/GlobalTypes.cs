/*
 * Shared option enums and an attribute that marks fields; none of them carry logic.
 */
using UnityEngine;

//服务器配置
public enum ServerCode {
	LOCAL,
	CN
}

//资源路径
public enum ResourcePath {
	Local
}

//第三方平台
public enum ThirdPluginPlaform {
	None
}

//Inspector里只读显示的字段
public class ReadOnlyAttribute : PropertyAttribute {
}
