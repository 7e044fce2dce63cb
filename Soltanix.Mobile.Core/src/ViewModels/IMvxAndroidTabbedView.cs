namespace Soltanix.Mobile.Core.ViewModels
{
    /// <summary>
    /// Marks a view model whose view is a tabbed screen, so the presenter closes it together
    /// with its activity.
    /// </summary>
    public interface IMvxAndroidTabbedView
    {
    }
}
