/*
 * Declares asynchronous data loading and a read-only flag reporting whether data is loaded.
 */
using System.Threading.Tasks;

namespace Soltanix.Mobile.Core.ViewModels
{
    public interface ILoadData
    {
        bool DataLoaded { get; }
        Task LoadData();
    }
}
