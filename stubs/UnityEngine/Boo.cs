// Stand-in for the Boo runtime that Unity ships, which NuGet doesn't serve: what the scripts call.
using System;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static int UnboxInt32(object value) => Convert.ToInt32(value);

		public static object InvokeBinaryOperator(string operatorName, object lhs, object rhs) => operatorName == "op_Subtraction" ? (dynamic)lhs - (dynamic)rhs : throw new MissingMethodException(operatorName);
	}
}
