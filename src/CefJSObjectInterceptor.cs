/*
 * Gates every JavaScript call into a bound .NET object: the wrapped method runs only when the
 * event handler reports that the current page may use QB resources, and otherwise the call returns
 * null without running it.
 */
using System;
using CefSharp;

namespace CefAdapter
{
    class CefJSObjectInterceptor : CefSharp.ModelBinding.IMethodInterceptor
    {
        private BrowserCore.Interfaces.ICefBrowserEventHandler browserControl = null;

        public CefJSObjectInterceptor(BrowserCore.Interfaces.ICefBrowserEventHandler cefBrowserControl)
        {
            this.browserControl = cefBrowserControl;
        }

        public Object Intercept(Func<Object[], Object> method, Object[] parameters, String methodName)
        {
            if (browserControl.areQBResourcesAllowedForPage(true) == true)
            {
                return method.Invoke(parameters);
            }
            else
            {
                return null;
            }
        }
    }
}
