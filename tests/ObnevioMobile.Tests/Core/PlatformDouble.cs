using System;
using System.Collections.Generic;
using System.Reflection;

namespace ObnevioMobile.Tests.Core
{
  /// <summary>
  /// A test double of a platform service interface (the Android project registers the real ones):
  /// each member the tests need answers through a function given by name; any other member throws.
  /// A quiet double (or one without answers) lets every other member do nothing and return its
  /// type's default.
  /// </summary>
  public class PlatformDouble : DispatchProxy
  {
    private Dictionary<string, Func<object[], object>> _answers;
    private bool _quiet;

    /// <summary>A double answering by name; with quiet, other members return their default instead of throwing.</summary>
    public static T Create<T>(Dictionary<string, Func<object[], object>> answers, bool quiet = false) where T : class
    {
      var proxy = Create<T, PlatformDouble>();
      ((PlatformDouble)(object)proxy)._answers = answers;
      ((PlatformDouble)(object)proxy)._quiet = quiet || answers == null;
      return proxy;
    }

    /// <summary>The default of a type; a finished task of the default for a task.</summary>
    private static object DefaultOf(Type type)
    {
      if (type == typeof(System.Threading.Tasks.Task))
        return System.Threading.Tasks.Task.CompletedTask;
      if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Threading.Tasks.Task<>))
        return typeof(System.Threading.Tasks.Task).GetMethod("FromResult").MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new[] { DefaultOf(type.GetGenericArguments()[0]) });
      return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }

    protected override object Invoke(MethodInfo targetMethod, object[] args)
    {
      if (_answers == null || (_quiet && !_answers.ContainsKey(targetMethod.Name)))
      {
        return DefaultOf(targetMethod.ReturnType);
      }
      if (_answers.TryGetValue(targetMethod.Name, out var answer))
      {
        return answer(args);
      }
      throw new NotSupportedException(targetMethod.DeclaringType.Name + "." + targetMethod.Name + " is not answered by this test double");
    }
  }
}
