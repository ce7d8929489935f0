// Stand-in for the ad service (UnityEngine.Advertisements). There is no ad network here: every
// Show fails, unless a test's own call sets another result.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        internal static ShowResult result = ShowResult.Failed;
        public static void Show(ShowOptions options) => options?.resultCallback?.Invoke(result);
    }
}
