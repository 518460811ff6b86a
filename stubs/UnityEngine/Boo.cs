// Stand-in for the Boo and UnityScript runtimes that Unity ships, which NuGet doesn't serve: what the scripts call.
using System;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static int UnboxInt32(object value) => Convert.ToInt32(value);

		public static object InvokeBinaryOperator(string operatorName, object lhs, object rhs) => operatorName == "op_Subtraction" ? (dynamic)lhs - (dynamic)rhs : throw new MissingMethodException(operatorName);

		// A Type as the target names a static field of that type.
		public static void SetProperty(object target, string name, object value) => (target as Type ?? target.GetType()).GetField(name).SetValue(target is Type ? null : target, value);
	}
}

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		public static object Invoke(object target, string name, object[] args, Type scriptBaseType) => target.GetType().GetMethod(name).Invoke(target, args);
	}
}
