/*
 * Sets up the app's services at startup. It registers an image web-request handler, lets an
 * environment variable replace the repository base address, and makes Json.NET write enums by
 * name. It then registers types in the IoC container by name suffix, adds a few explicit
 * singletons, and hands control to AppStart.
 */
using Common.Core.Resources;
using Common.Core.Utils;
using Cirrious.CrossCore;
using Cirrious.CrossCore.IoC;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Localization;
using Cirrious.MvvmCross.ViewModels;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;

namespace Soltanix.Mobile.Core
{
    public class App : MvxApplication
    {
        public App()
        {
        }

        public override void Initialize()
        {
            ImageWebRequestCreate.Register();

            // The backend's address may be set for this machine; the built-in one stays the default.
            AbstractRepository.BaseUrl = System.Environment.GetEnvironmentVariable("SOLTANIX_API_URL") ?? AbstractRepository.BaseUrl;

            // This is a factory, so every JsonConvert call without its own settings gets a fresh
            // settings object that reads and writes enums by name rather than by number.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings
            {
                Converters = { new StringEnumConverter() }
            };

            // Repositories and validators are registered as dynamic, so each resolve builds a new
            // instance; services are lazy singletons, built once on first resolve.
            CreatableTypes()
                .EndingWith("Repository")
                .AsInterfaces()
                .RegisterAsDynamic();

            CreatableTypes()
                .EndingWith("Validator")
                .AsInterfaces()
                .RegisterAsDynamic();

            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            Mvx.LazyConstructAndRegisterSingleton<INotificationSettingsRepository, NotificationSettingsRepository>();

            // Text lookups for MvvmCross localization come from the core resource file.
            Mvx.RegisterSingleton<IMvxTextProvider>(new ResxTextProvider(CoreResources.ResourceManager));

            Mvx.LazyConstructAndRegisterSingleton<IBackgroundNotificationService, AbstractBackgroundNotificationService>();

            RegisterAppStart(new AppStart());
        }
    }
}
