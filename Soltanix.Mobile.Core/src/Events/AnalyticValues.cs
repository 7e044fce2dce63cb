namespace Soltanix.Mobile.Core.Events
{
    /// <summary>
    /// Categories and actions of the events sent to analytics.
    /// </summary>
    public static class AnalyticValues
    {
        public const string EventCategoryCompositionLiked = "CompositionLiked";
        public const string EventCategoryCompositionCommented = "CompositionCommented";
        public const string EventActionDo = "Do";
    }
}
