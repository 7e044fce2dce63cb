/*
 * Declares small model contracts: a collection of links, a base model with a settable integer Id
 * that can be validated, and read-only content item data made of an id, a media type and a file
 * extension.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Soltanix.Mobile.Core.Enumerations;
using Common.Core.Validation;

using Common.Core.Services.OAuth;

namespace Soltanix.Mobile.Core.Models
{
    public interface IContainsLinks
    {
        ICollection<LinkModel> Links { get; }
    }

    public interface IBaseModel
        : IValidatable
    {
        int Id { get; set; }
    }

    public interface IContentItem
    {
        int Id { get; }
        MediaType MediaType { get; }
		string FileExtension { get; }
    }
}
