/*
 * Exposes an MvvmCross language binder as the source of localized text.
 */
using Cirrious.MvvmCross.Localization;

namespace Common.Core.Resources
{
    public interface IMvxTextSource
    {
        IMvxLanguageBinder TextSource { get; }
    }
}
