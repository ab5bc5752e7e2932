/*
 * Dictionary from feature code to usage value, with AddData returning itself for chained calls.
 */
using System.Collections.Generic;

namespace Dorvatix.Licensing;

public class UsageData : Dictionary<string, object?>
{
    public static UsageData Create()
    {
        return new UsageData();
    }

    public UsageData AddData(string featureCode, object? usage = null)
    {
        // TryAdd keeps the first value, so adding a code again is silently ignored.
        TryAdd(featureCode, usage);
        return this;
    }
}
