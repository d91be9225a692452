/*
 * Reflection helpers that read or write a public instance field, or call a public instance method,
 * by name on any object, using its runtime type.
 */
using System.Reflection;

namespace YoukiaUnity.App
{
    /// <summary>
    /// 通过反射读写对象的公有实例成员
    /// </summary>
    public static class AorRefExtends
    {
        const BindingFlags InstPublic = BindingFlags.Instance | BindingFlags.Public;

        public static object ref_GetField_Inst_Public(this object obj, string name)
        {
            // GetField returns null for an unknown name, and the following GetValue call then
            // throws NullReferenceException.
            return obj.GetType().GetField(name, InstPublic).GetValue(obj);
        }

        public static void ref_SetField_Inst_Public(this object obj, string name, object value)
        {
            obj.GetType().GetField(name, InstPublic).SetValue(obj, value);
        }

        public static object ref_InvokeMethod_Inst_Public(this object obj, string name, params object[] args)
        {
            // GetMethod by name alone throws AmbiguousMatchException when the type has overloads
            // of that name.
            return obj.GetType().GetMethod(name, InstPublic).Invoke(obj, args);
        }
    }
}
