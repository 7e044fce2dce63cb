/*
 * Generic REST repository that maps a model type T to HTTP calls, using the type's simple name as
 * the resource segment in URL templates. Reads go through GetList or GetItem, writes through the
 * protected Post, and Delete sends its own request; the base class request helpers receive a
 * template plus its parameters. Each response body is read as a string and deserialized with
 * Json.NET into T or a list of T. Any non-success status code raises UnauthorizedAccessException
 * carrying the reason phrase. Subclasses can change the post URL, its parameters and the body by
 * overriding the three GetPost hooks.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;

namespace Soltanix.Mobile.Core.Data {
    public class BaseModelRepository<T> : AbstractRepository, IBaseModelRepository<T> where T : IBaseModel, new() {
        public BaseModelRepository(ISettings settings) : base(settings) { }

        /// <summary>
        /// Fetches the whole collection: the template "{0}" is filled with the type name, so a
        /// model class Order names the resource Order.
        /// </summary>
        public virtual async Task<IList<T>> Get() {
            return await this.GetList("{0}", typeof(T).Name);
        }

        protected virtual async Task<IList<T>> GetList(string getUrl, params object[] urlParameters) {
            IList<T> result = null;
            HttpResponseMessage response = await this.GetRequest(getUrl, urlParameters);
            if (response.IsSuccessStatusCode) {
                string data = await response.Content.ReadAsStringAsync();
                result = JsonConvert.DeserializeObject<List<T>>(data);
            }
            else {
                throw new UnauthorizedAccessException(response.ReasonPhrase);
            }
            return result;
        }

        /// <summary>
        /// Passes "{0}/{1}" with the type name and id, e.g. Order and 5, to address a single item.
        /// </summary>
        public virtual async Task<T> Get(int id) {
            return await this.GetItem("{0}/{1}", typeof(T).Name, id);
        }

        protected async Task<T> GetItem(string url, params object[] urlParameters) {
            T result;
            HttpResponseMessage response = await this.GetRequest(url, urlParameters);
            if (response.IsSuccessStatusCode) {
                string data = await response.Content.ReadAsStringAsync();
                result = JsonConvert.DeserializeObject<T>(data);
            }
            else {
                throw new UnauthorizedAccessException(response.ReasonPhrase);
            }
            return result;
        }

        /// <summary>
        /// Builds a blank instance locally without any request, which the new() constraint on T
        /// makes possible.
        /// </summary>
        public Task<T> Create() {
            return Task.FromResult(new T());
        }

        /// <summary>
        /// The placeholders in this template are filled from GetPostUrlParameters, so an override
        /// of one must match the count the other supplies.
        /// </summary>
        protected virtual string GetPostUrl(object model) {
            return "{0}";
        }	

        protected virtual object[] GetPostUrlParameters(object model) {
            return new object[1] { typeof(T).Name };
        }

        protected virtual string GetPostData(object model) {
            return JsonConvert.SerializeObject(model);
        }

        public async Task<T> Post(T model) {
            return await this.Post(this.GetPostUrl(model), this.GetPostData(model), this.GetPostUrlParameters(model));
        }

        /// <summary>
        /// Accepts any object so a payload shaped differently from T can be sent, yet the response
        /// is still deserialized as T.
        /// </summary>
        public async Task<T> Post(object model) {
            return await this.Post(this.GetPostUrl(model), this.GetPostData(model), this.GetPostUrlParameters(model));
        }

        protected async Task<T> Post(string url, string postData, params object[] urlParameters) {
            T result;
            HttpResponseMessage response = await this.SendRequest(url, HttpMethod.Post, postData, urlParameters);
            if (response.IsSuccessStatusCode) {
                string data = await response.Content.ReadAsStringAsync();
                result = JsonConvert.DeserializeObject<T>(data);
            }
            else {
                throw new UnauthorizedAccessException(response.ReasonPhrase);
            }
            return result;
        }

        public Task<List<T>> Post(List<T> models) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Addresses the item by type name and model.Id with an empty body; the task completes only
        /// on a success status and throws otherwise.
        /// </summary>
        public async Task Delete(T model) {
            HttpResponseMessage response = await this.SendRequest("{0}/{1}", HttpMethod.Delete, "", typeof(T).Name, model.Id);
            string data = "";
            T result = default(T);
            if (response.IsSuccessStatusCode) {
                data = await response.Content.ReadAsStringAsync();
                result = JsonConvert.DeserializeObject<T>(data);
            }
            else { throw new UnauthorizedAccessException(response.ReasonPhrase); }
            return;
        }
    }
}
