// Stand-in for the maker's DReader.Util library: ReflectGetProperty reads a property by
// reflection, which also reaches the properties of a COM object through IDispatch.
using System.Reflection;

namespace DReader.Util
{
    public static class ReflectionService
    {
        public static object ReflectGetProperty(object target, string name)
        {
            return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, null);
        }
    }
}
