/*
 * Caches the notification settings fetched through the base repository and looks one up by mail
 * type. Get() stores each fetched list in NotificationSettings, and Get(MailType) reuses that
 * cached list, fetching only when nothing has been cached yet. Post is exposed through the
 * interface by forwarding to the base repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;

namespace Soltanix.Mobile.Core.Data
{
    public class NotificationSettingsRepository : BaseModelRepository<NotificationSetting>, INotificationSettingsRepository
    {
        public NotificationSettingsRepository(ISettings settings) : base(settings)
        {

        }

        public IList<NotificationSetting> NotificationSettings { get; set; }

        public override async Task<IList<NotificationSetting>> Get()
        {
            NotificationSettings = await base.Get();

            return NotificationSettings;
        }

        public async Task<NotificationSetting> Get(MailType type)
        {
            var list = NotificationSettings;

            // Only a null cache triggers a fetch; a cached empty list is reused, and the lookup
            // then returns null.
            if (NotificationSettings == null)
                list = await Get();

            return list.FirstOrDefault(s => s.Type == type);
        }

        Task<NotificationSetting> INotificationSettingsRepository.Post(NotificationSetting model)
        {
            return base.Post(model);
        }
    }
}
