/*
 * Rewrites a resource load so it is sent as a form POST carrying the stored body.
 * CefRequestHandler.GetResourceRequestHandler returns one of these, at most once per handler, when
 * the event handler supplies non-empty post data.
 */
using CefSharp;
using CefSharp.Handler;
using System;

namespace CefAdapter
{
    public class PostDataResourceRequestHandler : ResourceRequestHandler
    {
        private string _postData;
        public PostDataResourceRequestHandler(string postData)
        {
            _postData = postData;
        }
        
        protected override CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            var postData = new PostData();
            postData.AddData(_postData);
            
            // The method, body and Content-Type header are all replaced before the load is allowed
            // to continue.
            request.Method = "POST";
            request.PostData = postData;
            request.SetHeaderByName("Content-Type", "application/x-www-form-urlencoded", true);

            return CefReturnValue.Continue;
        }
    }
}
