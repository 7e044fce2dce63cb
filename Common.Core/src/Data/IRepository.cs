/*
 * Asynchronous storage contract for models with integer ids; T needs a parameterless constructor.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Core.Models;

namespace Common.Core.Data
{
    public interface IRepository<T> where T: IBaseModel, new()
    {
        Task<IList<T>> Get();
        Task<T> Get(int id);
        Task<T> Create();
        Task<T> Post(T model);
        Task<List<T>> Post(List<T> models);
        Task Delete(T model);
    }
}
