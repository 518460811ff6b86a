// Stand-in for the Boo and UnityScript runtimes that Unity ships beside the engine (Boo.Lang.Runtime,
// UnityScript.Lang): NuGet serves neither, so this is a small working replacement of what the scripts call.
using System;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static int UnboxInt32(object value) => Convert.ToInt32(value);

		public static object InvokeBinaryOperator(string operatorName, object lhs, object rhs) => operatorName == "op_Subtraction" ? (dynamic)lhs - (dynamic)rhs : throw new MissingMethodException(operatorName);

		// Sets a field or property; a Type as the target names a static member of that type.
		public static void SetProperty(object target, string name, object value)
		{
			var type = target as Type ?? target.GetType();
			var instance = target is Type ? null : target;
			var field = type.GetField(name);
			if (field != null) field.SetValue(instance, value);
			else type.GetProperty(name).SetValue(instance, value);
		}
	}
}

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		public static int parseInt(string value) => int.Parse(value);
	}

	public static class UnityRuntimeServices
	{
		public static object Invoke(object target, string name, object[] args, Type scriptBaseType) => target.GetType().GetMethod(name).Invoke(target, args);
	}
}
