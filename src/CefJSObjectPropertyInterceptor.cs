/*
 * Gates reads and writes of bound .NET object properties from JavaScript by asking the event
 * handler, on each access, whether the current page may use QB resources.
 */
using System;
using CefSharp;

namespace CefAdapter
{
    class CefJSObjectPropertyInterceptor : CefSharp.ModelBinding.IPropertyInterceptor
    {
        private BrowserCore.Interfaces.ICefBrowserEventHandler browserControl = null;

        public CefJSObjectPropertyInterceptor(BrowserCore.Interfaces.ICefBrowserEventHandler cefBrowserControl)
        {
            this.browserControl = cefBrowserControl;
        }

        /// <summary>
        /// On a page that is not allowed, the write is dropped without any error; reads on such a
        /// page return null instead of the property value.
        /// </summary>
        public void InterceptSet(Action<Object> propertySetter, Object parameter, String propertName)
        {
            if (browserControl.areQBResourcesAllowedForPage(true) == true)
            {
                propertySetter.Invoke(parameter);
            }
        }

        public Object InterceptGet(Func<Object> propertyGetter, String propertName)
        {
            if (browserControl.areQBResourcesAllowedForPage(true) == true)
            {
                return propertyGetter.Invoke();
            }
            else
            {
                return null;
            }
        }
    }
}
