/*
 * Declares one read-only caption for settings view models.
 */
namespace Soltanix.Mobile.Core.ViewModels.Settings
{
    public interface ISettingsViewModel
    {
        string Caption { get; }
    }
}
