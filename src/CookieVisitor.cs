using System;
using System.Collections.Generic;
using System.Threading;
using CefSharp;

namespace CefAdapter
{
    /// <summary>
    /// Collects the name and value of each cookie that the cookie manager visits.
    /// </summary>
    class CookieVisitor : ICookieVisitor
    {
        private ManualResetEventSlim _allCookiesVisited = new ManualResetEventSlim(false);

        public List<Tuple<string, string>> NamesValues { get; } = new List<Tuple<string, string>>();

        /// <summary>
        /// Called once for each cookie; count is its index of total.
        /// </summary>
        public bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie)
        {
            NamesValues.Add(Tuple.Create(cookie.Name, cookie.Value));
            if (count == total - 1)
            {
                _allCookiesVisited.Set();
            }
            return true;
        }

        /// <summary>
        /// Returns once the last cookie is visited, or the visitor is disposed.
        /// </summary>
        public void WaitForAllCookies()
        {
            _allCookiesVisited.Wait();
        }

        /// <summary>
        /// Called by CEF when the visit ends, also when there is no cookie to visit.
        /// </summary>
        public void Dispose()
        {
            _allCookiesVisited.Set();
        }
    }
}
