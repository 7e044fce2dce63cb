/*
 * Holds one settings entry: a display label, its section name and the command to run.
 */
using System.Windows.Input;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class SettingsLink
    {
        public SettingsLink() { }

        public string Label { get; set; }

        public string Section { get; set; }

        public ICommand Command { get; set; }
    }
}
