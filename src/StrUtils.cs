/*
 * Formats floats with padded digits: intLen 2, value 3.14159 and decLen 2 give "03.14".
 */
using System;
using System.Globalization;

public class StrUtils {
	//浮点数转字符串：intLen 最少整数位数，decLen 小数位数
	public static string getFloatToString(int intLen, float value, int decLen){
		return value.ToString(new string('0', Math.Max(intLen, 1)) + "." + new string('0', decLen), CultureInfo.InvariantCulture);
	}
}
