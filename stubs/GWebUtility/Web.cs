// Stand-in for the GWebUtility web request library: real HTTP through one shared HttpClient with
// the builder calls the game uses. Delegates run later on the main thread, never inside Connect.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace GWebUtility
{
    public class Web
    {
        public enum RequestType
        {
            GET,
            POST
        }

        public enum ResponseType
        {
            TEXT,
            IMAGE
        }

        static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        // Image bytes by URL, kept by requests that called SetCache.
        static readonly Dictionary<string, byte[]> imageCache = new Dictionary<string, byte[]>();

        string sUrl = string.Empty;
        RequestType eRequestType;
        ResponseType eResponseType;
        readonly List<KeyValuePair<string, string>> listFields = new List<KeyValuePair<string, string>>();
        readonly List<KeyValuePair<string, string>> listHeaders = new List<KeyValuePair<string, string>>();
        readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        Texture2D referenceImage;
        bool bIsCache;
        bool bIsClosed;
        Action<Web, Response> onSuccess;
        Action<Web, Response> onFailure;

        public static Web Create()
        {
            return new Web();
        }

        public Web SetUrl(string _url, RequestType _requestType, ResponseType _responseType)
        {
            sUrl = _url ?? string.Empty;
            eRequestType = _requestType;
            eResponseType = _responseType;
            return this;
        }

        public Web AddField(string _name, string _value)
        {
            listFields.Add(new KeyValuePair<string, string>(_name, _value ?? string.Empty));
            return this;
        }

        public Web AddHeader(string _name, string _value)
        {
            listHeaders.Add(new KeyValuePair<string, string>(_name, _value ?? string.Empty));
            return this;
        }

        public Web SetReferenceImage(Texture2D _texture)
        {
            referenceImage = _texture;
            return this;
        }

        public Web SetCache()
        {
            bIsCache = true;
            return this;
        }

        public Web SetOnSuccessDelegate(Action<Web, Response> _callback)
        {
            onSuccess = _callback;
            return this;
        }

        public Web SetOnFailureDelegate(Action<Web, Response> _callback)
        {
            onFailure = _callback;
            return this;
        }

        /// <summary>
        /// Starts the request and returns at once; the flag changes nothing (callers pass false).
        /// </summary>
        public Web Connect(bool _flag)
        {
            Send();
            return this;
        }

        /// <summary>
        /// Ends the request; one closed before its answer arrives calls neither delegate.
        /// </summary>
        public void Close()
        {
            bIsClosed = true;
            cancellation.Cancel();
        }

        // Task.Yield returns control to Connect's caller; the awaits capture the main thread's
        // SynchronizationContext, so the delegates run in a frame of the engine.
        async void Send()
        {
            await Task.Yield();
            byte[] data = null;
            string failure = null;
            try
            {
                if (!(bIsCache && imageCache.TryGetValue(sUrl, out data)))
                {
                    using (HttpRequestMessage request = BuildRequest())
                    using (HttpResponseMessage answer = await httpClient.SendAsync(request, cancellation.Token))
                    {
                        data = await answer.Content.ReadAsByteArrayAsync(cancellation.Token);
                        if (!answer.IsSuccessStatusCode)
                        {
                            failure = "HTTP " + (int)answer.StatusCode + " " + answer.StatusCode;
                        }
                    }
                }
            }
            catch (Exception exception) when (exception is HttpRequestException || exception is SocketException || exception is OperationCanceledException)
            {
                failure = "Could not reach the server, check the connectivity: " + exception.Message;
            }
            catch (Exception exception)
            {
                failure = "Request failed: " + exception.Message;
            }
            if (bIsClosed)
            {
                return;
            }
            Response response = new Response();
            if (failure == null && eResponseType == ResponseType.IMAGE)
            {
                response.image = referenceImage ?? new Texture2D(1, 1);
                if (!response.image.LoadImage(data))
                {
                    failure = "The answer is not an image: " + sUrl;
                }
                else if (bIsCache)
                {
                    imageCache[sUrl] = data;
                }
            }
            response.text = failure ?? (eResponseType == ResponseType.TEXT ? Encoding.UTF8.GetString(data) : string.Empty);
            Action<Web, Response> callback = failure == null ? onSuccess : onFailure;
            if (callback != null)
            {
                callback(this, response);
            }
        }

        HttpRequestMessage BuildRequest()
        {
            HttpRequestMessage request = new HttpRequestMessage(eRequestType == RequestType.POST ? HttpMethod.Post : HttpMethod.Get, sUrl);
            if (eRequestType == RequestType.POST)
            {
                request.Content = new FormUrlEncodedContent(listFields);
            }
            foreach (KeyValuePair<string, string> header in listHeaders)
            {
                // Content headers (content-type) are refused here and go on the body; a GET drops them.
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                {
                    request.Content.Headers.Remove(header.Key);
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return request;
        }
    }

    public class Response
    {
        internal string text;
        internal Texture2D image;

        public string GetText()
        {
            return text;
        }

        public Texture2D GetImage()
        {
            return image;
        }
    }

    public static class GLog
    {
        public static void Log(string _text)
        {
            UnityEngine.Debug.Log(_text);
        }
    }
}
