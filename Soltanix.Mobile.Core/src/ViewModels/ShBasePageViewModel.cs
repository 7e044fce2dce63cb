/*
 * Base for page view models that load data: it gives LoadData a do-nothing default and adds a
 * DataLoaded flag that only subclasses can set.
 */
using System;
using System.Threading.Tasks;
using Common.Core.Services;
using Common.Core.ViewModels;

namespace Soltanix.Mobile.Core.ViewModels
{
    public abstract class ShBasePageViewModel : BasePageViewModel, ILoadData
    {
        protected ShBasePageViewModel(IAnalytics analytics) : base(analytics)
        {
        }

        /// <summary>
        /// One shared empty delegate, so each default LoadData call reuses it.
        /// </summary>
        private static Action _noAction = () => { };
        public bool DataLoaded { get; protected set; }

        public virtual Task LoadData()
        {
            return Task.Factory.StartNew(_noAction);
        }
    }
}
