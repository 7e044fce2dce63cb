/*
 * Sends media to the server's upload endpoints through the base repository's PostMultiform and
 * SendRequest helpers and turns the JSON reply into a ContentItem. Each public upload registers an
 * UploadTask with the background notification service on entry and finishes it on every return or
 * throw, and most of them publish toasts through the messenger when they start and when they
 * succeed. The two Upload overloads and UploadSplit allow up to four attempts when an
 * OperationCanceledException arrives while the caller's token is not cancelled, treating it as a
 * timeout. HTTP errors and non-success statuses end the call at once. UploadSplit cuts the data
 * into BUFFERSIZE chunks, posts them in parallel through UploadChunk, and then sends a finishing
 * request that carries the same token.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Plugins.Messenger;
using Common.Core.Messenger;
using Newtonsoft.Json;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Soltanix.Mobile.Core.Data
{
    public class UploadRepository : AbstractRepository, IUploadRepository
    {
        /// <summary>
        /// Receives the diagnostic and warning traces tagged "Upload", which carry the media type,
        /// the byte count and the retry number.
        /// </summary>
        private IMvxTrace _trace;

        /// <summary>
        /// Carries the start and success toasts published by the upload methods.
        /// </summary>
        private IMvxMessenger _messenger;

        /// <summary>
        /// Tracks running uploads; every AddUploadTask in this class is paired with a
        /// FinishUploadTask on each exit path.
        /// </summary>
        private IBackgroundNotificationService _backgroundNotificationService;

        /// <summary>
        /// Resolves the three services from the MvvmCross container, so they must be registered
        /// before this repository is constructed; the settings go to the base class.
        /// </summary>
        public UploadRepository(ISettings settings)
            : base(settings)
        {
            this._trace = Mvx.Resolve<IMvxTrace>();
            this._messenger = Mvx.Resolve<IMvxMessenger>();
            this._backgroundNotificationService = Mvx.Resolve<IBackgroundNotificationService>();
        }

        /// <summary>
        /// Posts a whole video in a single multipart request, with no retry and no toasts. A null
        /// video finishes the task and returns null. The reply body is deserialized without
        /// checking the status code.
        /// </summary>
        public async Task<ContentItem> UploadVideo(byte[] video, string title, string originalFileName, CancellationToken cancellationToken, bool toastMessage = true, VideoFilterType filterType = VideoFilterType.None)
        {
            var uploadTask = new UploadTask();            
            // The task is registered before the null check so every exit path must call
            // FinishUploadTask, a cancelled or failed post or read as well.
            _backgroundNotificationService.AddUploadTask(uploadTask);

            if (video != null)
            {
                MultipartFormDataContent multipart = new MultipartFormDataContent();
                multipart.Add(new ByteArrayContent(video), "file", originalFileName);
                // The media type is sent as the enum name as written, while the Upload overloads
                // send it upper-cased.
                multipart.Add(new StringContent(MediaType.Video.ToString()), "mediaType");
                multipart.Add(new StringContent(title), "mediaTitle");
                multipart.Add(new StringContent(filterType.ToString()), "videoFilterType");                

                string json;
                try
                {
                    var response = await this.PostMultiform("Upload", multipart, cancellationToken);
                    json = await response.Content.ReadAsStringAsync();
                }
                catch
                {
                    _backgroundNotificationService.FinishUploadTask(uploadTask);
                    throw;
                }

                _backgroundNotificationService.FinishUploadTask(uploadTask);
                return JsonConvert.DeserializeObject<ContentItem>(json);
            }
            else
            {
                _backgroundNotificationService.FinishUploadTask(uploadTask);
                return null;
            }
        }

        /// <summary>
        /// Posts a stream in one multipart request and retries it on timeouts. The start toast is
        /// published before the null check, so a null stream still shows it and then returns null.
        /// </summary>
        public async Task<ContentItem> Upload(MediaType mediaType, Stream item, string title, string originalFileName, CancellationToken cancellationToken, bool toastMessage = true)
        {
            var uploadTask = new UploadTask();
            _backgroundNotificationService.AddUploadTask(uploadTask);
            // For a null stream, item?.Length gives null and string.Format prints it as empty; the
            // "#0.0" format turns a length of 2048 into "2048.0".
            _trace.Trace(MvxTraceLevel.Diagnostic, "Upload", string.Format("Upload {0} ({1} Bytes)", mediaType.ToString(), item?.Length.ToString("#0.0")));
            
            _messenger.Publish(new ToastMessage(this, ToastMessageType.Info, CoreResources.UploadStarted));                

            // trycount counts timed-out attempts. Values 0 to 3 allow four posts, and the catch
            // rethrows when the attempt with trycount 3 times out.
            int trycount = 0;
            while (trycount < 4)
            {
                try
                {
                    if (item != null)
                    {
                        MultipartFormDataContent multipart = new MultipartFormDataContent();
                        // Rewinds so a retry after a timeout sends the whole stream again.
                        item.Position = 0;
                        multipart.Add(new StreamContent(item), "file", originalFileName);
                        multipart.Add(new StringContent(mediaType.ToString().ToUpper()), "mediaType");
                        multipart.Add(new StringContent(title), "mediaTitle");

                        var response = await this.PostMultiform("Upload", multipart, cancellationToken);
                        string json = await response.Content.ReadAsStringAsync();

                        // A non-success status throws with the response body as the message.
                        // Neither catch block handles InvalidOperationException, so this case is
                        // not retried.
                        if (!response.IsSuccessStatusCode)
                        {
                            _backgroundNotificationService.FinishUploadTask(uploadTask);
                            throw new InvalidOperationException(json);
                        }

                        // Pictures get the media library message; every other media type gets the
                        // email message.
                        string resultMsg = mediaType == MediaType.Picture ? CoreResources.UploadFinishedMediathek : CoreResources.UploadFinishedEmail;
                        _messenger.Publish(new ToastMessage(this, ToastMessageType.Success, resultMsg));
                        _backgroundNotificationService.FinishUploadTask(uploadTask);
                        return JsonConvert.DeserializeObject<ContentItem>(json);
                    }
                    else
                    {
                        _backgroundNotificationService.FinishUploadTask(uploadTask);
                        return null;
                    }
                }
                catch (OperationCanceledException)
                {
                    if (cancellationToken.IsCancellationRequested || trycount == 3)
                    {
                        _backgroundNotificationService.FinishUploadTask(uploadTask);
                        throw;
                    }

                    trycount++;
                    _trace.Trace(MvxTraceLevel.Warning, "Upload", string.Format("Upload cancelled by timeout {0} ({1} Bytes) -> retry {2}", mediaType.ToString(), item.Length.ToString("#0.0"), trycount));
                }
                catch (HttpRequestException)
                {
                    _backgroundNotificationService.FinishUploadTask(uploadTask);
                    throw;
                }
            }

            _backgroundNotificationService.FinishUploadTask(uploadTask);
            return null;
        }

        /// <summary>
        /// Follows the same flow as the stream overload, but both toasts depend on toastMessage.
        /// The ByteArrayContent is rebuilt on each attempt, so nothing needs rewinding.
        /// </summary>
        public async Task<ContentItem> Upload(MediaType mediaType, byte[] item, string title, string originalFileName, CancellationToken cancellationToken, bool toastMessage = true)
        {
            var uploadTask = new UploadTask();
            _backgroundNotificationService.AddUploadTask(uploadTask);
            _trace.Trace(MvxTraceLevel.Diagnostic, "Upload", string.Format("Upload {0} ({1} Bytes)", mediaType.ToString(), item?.Length.ToString("#0.0")));

			if (toastMessage)
			{
                _messenger.Publish(new ToastMessage(this, ToastMessageType.Info, CoreResources.UploadStarted));
			}

            int trycount = 0;
            while (trycount < 4)
            {
                try
                {
                    if (item != null)
                    {
                        // Upper-cased, so MediaType.Picture is sent as "PICTURE".
                        string type = mediaType.ToString().ToUpper();

                        MultipartFormDataContent multipart = new MultipartFormDataContent();
                        multipart.Add(new ByteArrayContent(item), "file", originalFileName);
                        multipart.Add(new StringContent(type), "mediaType");
                        multipart.Add(new StringContent(title), "mediaTitle");

                        var response = await this.PostMultiform("Upload", multipart, cancellationToken);
                        string json = await response.Content.ReadAsStringAsync();

                        if (response.IsSuccessStatusCode)
                        {
                            if (toastMessage)
                            {
                                string resultMsg = mediaType == MediaType.Picture ? CoreResources.UploadFinishedMediathek : CoreResources.UploadFinishedEmail;
                                _messenger.Publish(new ToastMessage(this, ToastMessageType.Success, resultMsg));
                            }

                            _backgroundNotificationService.FinishUploadTask(uploadTask);
                            return JsonConvert.DeserializeObject<ContentItem>(json);
                        }
                        else
                        {
                            _backgroundNotificationService.FinishUploadTask(uploadTask);
                            throw new InvalidOperationException(json);
                        }
                    }
                    else
                    {
                        _backgroundNotificationService.FinishUploadTask(uploadTask);
                        return null;
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation by the caller, or a timeout on the fourth attempt, finishes the
                    // task and rethrows; otherwise the loop posts again.
                    if (cancellationToken.IsCancellationRequested || trycount == 3)
                    {
                        _backgroundNotificationService.FinishUploadTask(uploadTask);
                        throw;
                    }

                    trycount++;
                    _trace.Trace(MvxTraceLevel.Warning, "Upload", string.Format("Upload cancelled by timeout {0} ({1} Bytes) -> retry {2}", mediaType.ToString(), item.Length.ToString("#0.0"), trycount));
                }
                catch (HttpRequestException)
                {
                    _backgroundNotificationService.FinishUploadTask(uploadTask);
                    throw;
                }
            }

            _backgroundNotificationService.FinishUploadTask(uploadTask);
            return null;
        }

        /// <summary>
        /// Wraps the array in a MemoryStream so both overloads share the chunked path; the video
        /// filter stays at None.
        /// </summary>
        public async Task<ContentItem> UploadSplit(MediaType mediaType, byte[] item, string title, string originalFileName, CancellationToken cancellationToken, bool toastMessage = true)
        {
            return await UploadSplit(mediaType, new MemoryStream(item), title, originalFileName, cancellationToken, toastMessage);
        }

        /// <summary>
        /// Uploads in two steps that are linked by a token. Each outer attempt builds a new
        /// SplitUpload with a new token, so a retry sends every chunk again under a different
        /// token. On success, pictures return null and other types return the deserialized reply.
        /// </summary>
        public async Task<ContentItem> UploadSplit(MediaType mediaType, Stream item, string title, string originalFileName, CancellationToken cancellationToken, bool toastMessage = true, VideoFilterType videoFilter = VideoFilterType.None)
        {
            var uploadTask = new UploadTask();
            _backgroundNotificationService.AddUploadTask(uploadTask);
            _trace.Trace(MvxTraceLevel.Diagnostic, "Upload", string.Format("Upload {0} ({1} Bytes)", mediaType.ToString(), item.Length.ToString("#0.0")));

            if (toastMessage)
            {
                _messenger.Publish(new ToastMessage(this, ToastMessageType.Info, CoreResources.UploadStarted));
            }

            int trycount = 0;
            while (trycount < 4)
            {
                try
                {
                    if (item != null)
                    {
                        // The token is a new GUID written as 32 lowercase hex digits without
                        // dashes. Every chunk post and the finishing request carry it.
                        SplitUpload upload = new SplitUpload()
                        {
                            Token = Guid.NewGuid().ToString("N").ToLower(),
                            MediaType = mediaType,
                            OriginalFilename = originalFileName,
                            VideoFilterType = videoFilter
                        };

                        // Step 1: Upload chunks
                        int part = 1;
                        List<System.Threading.Tasks.Task> listParts = new List<System.Threading.Tasks.Task>();
                        // One status entry per expected chunk. For example, 250000 bytes / 102400
                        // = 2.44, which rounds up to 3 entries.
                        var uploadStatusList = UploadTasks.Create((int)Math.Ceiling(item.Length / (double)BUFFERSIZE));

                        // Reading starts from the beginning on every outer attempt, including
                        // retries after a timeout.
                        item.Position = 0;
                        while (item.Position < item.Length)
                        {                            
                            // A fresh buffer for each chunk keeps the data of each concurrently
                            // running chunk upload apart from the reads that follow.
                            byte[] chunk = new byte[BUFFERSIZE];
                            int numRead = item.Read(chunk, 0, BUFFERSIZE);
                            if (numRead > 0)
                            {
                                // Shrinks the last, short chunk. In the 250000-byte example, the
                                // third read returns 45200 bytes and the array is resized to that
                                // length.
                                if (numRead < BUFFERSIZE)
                                {
                                    Array.Resize(ref chunk, numRead);
                                }

                                // part is 1-based because it goes to the server as partNumber; the
                                // status list is 0-based.
                                var uploadStatus = uploadStatusList[part - 1];
                                // Chunk uploads start at once and are not awaited one by one, so
                                // all parts are in flight together. The continuation writes each
                                // part's bool result into its status entry.
                                listParts.Add(this.UploadChunk(upload.Token, chunk, part, cancellationToken)
                                    .ContinueWith(t =>
                                    {
                                        var result = t.Result;
                                        uploadStatus.Success = result;
                                        return result;                                        
                                    }));
                            }

                            part += 1;
                        }

                        // Waits for every continuation. UploadChunk catches its own exceptions, so
                        // each part ends with true or false rather than a fault.
                        await Task.WhenAll(listParts);

                        // Any part still marked false after its own retries fails the whole
                        // upload. This plain Exception is not an OperationCanceledException, so
                        // the outer retry loop does not catch it; the task is finished here.
                        if (uploadStatusList.Exists(u => u.Success == false))
                        {
                            _backgroundNotificationService.FinishUploadTask(uploadTask);
                            throw new Exception("Single part upload failed.");
                        }

                        // Step 2. Finish Upload
                        var response = await this.SendRequest("SplitUpload", HttpMethod.Post, JsonConvert.SerializeObject(upload));
                        string json = await response.Content.ReadAsStringAsync();

                        if (response.IsSuccessStatusCode)
                        {
                            if (toastMessage)
                            {
                                string resultMsg = mediaType == MediaType.Picture ? CoreResources.UploadFinishedMediathek : CoreResources.UploadFinishedEmail;
                                _messenger.Publish(new ToastMessage(this, ToastMessageType.Success, resultMsg));
                            }

                            _backgroundNotificationService.FinishUploadTask(uploadTask);

                            // A successful picture upload returns null instead of a ContentItem.
                            if (mediaType != MediaType.Picture)
                            {
                                return JsonConvert.DeserializeObject<ContentItem>(json);
                            }
                            else
                            {
                                return null;
                            }
                        }
                        else
                        {
                            _backgroundNotificationService.FinishUploadTask(uploadTask);
                            throw new InvalidOperationException(json);
                        }
                    }
                    else
                    {
                        _backgroundNotificationService.FinishUploadTask(uploadTask);
                        return null;
                    }
                }
                catch (OperationCanceledException)
                {
                    // Same timeout rule as the other overloads. A failed chunk raises a plain
                    // Exception, which bypasses this catch and is never retried.
                    if (cancellationToken.IsCancellationRequested || trycount == 3)
                    {
                        _backgroundNotificationService.FinishUploadTask(uploadTask);
                        throw;
                    }

                    trycount++;
                    _trace.Trace(MvxTraceLevel.Warning, "Upload", string.Format("Upload cancelled by timeout {0} ({1} Bytes) -> retry {2}", mediaType.ToString(), item.Length.ToString("#0.0"), trycount));
                }
                catch (HttpRequestException)
                {
                    _backgroundNotificationService.FinishUploadTask(uploadTask);
                    throw;
                }
            }

            _backgroundNotificationService.FinishUploadTask(uploadTask);
            return null;
        }

        /// <summary>
        /// The chunk size is 102400 bytes. Changing it changes the number of parts and the size of
        /// each chunk post.
        /// </summary>
        public static int BUFFERSIZE = 100 * 1024;

        /// <summary>
        /// One entry per chunk. Entries start with Success false, so a part whose continuation
        /// never sets it counts as failed.
        /// </summary>
        public sealed class UploadTasks
        {
            public UploadTasks() { }

            public int Index { get; set; }
            public bool Success { get; set; }

            /// <summary>
            /// Builds count entries with Index 0 to count-1. A count of zero gives an empty list,
            /// and Exists on it is false.
            /// </summary>
            public static List<UploadTasks> Create(int count)
            {
                var list = new List<UploadTasks>();
                for (int i = 0; i < count; i++)
                {
                    list.Add(new UploadTasks() { Index = i, Success = false });
                }

                return list;
            }
        }

        /// <summary>
        /// Posts one chunk to SplitUpload/{token}?partNumber={part} and stops at the first success
        /// status. Every exception, cancellation included, counts as a failed attempt and is
        /// swallowed, so a cancelled token shows up as a false result rather than an exception.
        /// </summary>
        protected async Task<bool> UploadChunk(string guid, byte[] data, int part, CancellationToken cancellationToken, int maxTries = 5)
        {
            bool postSuccessful = false;
            int trycount = 0;

            // The post-increment compares trycount before raising it, so values 0 to 4 pass and a
            // chunk gets at most five posts.
            while (trycount++ < 5 && !postSuccessful)
            {
                try
                {
                    MultipartFormDataContent multipart = new MultipartFormDataContent();
                    // The part's file name is the token followed by "_SU_" and the part number, so
                    // the third chunk is sent as token_SU_3.
                    multipart.Add(new ByteArrayContent(data), "file", guid + "_SU_" + part);

                    var response = await this.PostMultiform(string.Format("SplitUpload/{0}?partNumber={1}", guid, part), multipart, cancellationToken);
                    // A non-success status leaves postSuccessful false and the loop posts again.
                    postSuccessful = response.IsSuccessStatusCode;
                }
                catch
                {
                    postSuccessful = false;
                }                
            }

            return postSuccessful;
        }
    }
}
