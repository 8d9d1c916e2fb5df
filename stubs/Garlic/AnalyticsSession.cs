// Stand-in for Garlic: analytics page views and events for a site and tracking code. Plain: the
// requests are made as the callers ask but nothing is sent.
namespace Garlic
{
    public class AnalyticsSession
    {
        public AnalyticsSession(string domain, string trackingCode)
        {
        }

        public IAnalyticsPageViewRequest CreatePageViewRequest(string page, string title) => new PageViewRequest();

        private sealed class PageViewRequest : IAnalyticsPageViewRequest
        {
            public void Send()
            {
            }

            public void SendEvent(string category, string action, string label, string value)
            {
            }
        }
    }

    /// <summary>A page view, sent as such or as an event on the page.</summary>
    public interface IAnalyticsPageViewRequest
    {
        void Send();

        void SendEvent(string category, string action, string label, string value);
    }
}
