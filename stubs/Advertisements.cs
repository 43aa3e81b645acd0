// Plain stand-in for Unity's ads service: an ad service that is not rebuilt here. It shows no ad.
namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>Test hook: the result Show reports. Finished unless a test sets another value.</summary>
        public static ShowResult ResultForTests = ShowResult.Finished;

        public static bool IsReady(string placementId)
        {
            return true;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(ResultForTests);
            }
        }
    }
}
