using System;
using System.Collections.Generic;
using System.Reflection;

namespace ObnevioMobile.Tests.Core
{
  /// <summary>
  /// A test double of a platform service interface (the Android project registers the real ones):
  /// each member the tests need answers through a function given by name; any other member throws.
  /// </summary>
  public class PlatformDouble : DispatchProxy
  {
    private Dictionary<string, Func<object[], object>> _answers;

    public static T Create<T>(Dictionary<string, Func<object[], object>> answers) where T : class
    {
      var proxy = Create<T, PlatformDouble>();
      ((PlatformDouble)(object)proxy)._answers = answers;
      return proxy;
    }

    protected override object Invoke(MethodInfo targetMethod, object[] args)
    {
      if (_answers.TryGetValue(targetMethod.Name, out var answer))
      {
        return answer(args);
      }
      throw new NotSupportedException(targetMethod.DeclaringType.Name + "." + targetMethod.Name + " is not answered by this test double");
    }
  }
}
