/*
 * Sends HTTP requests to one configurable server and returns the response body as a string. Both
 * POST and GET build their URI from the static host, port and scheme settings. They share a single
 * cookie container, so cookies set by one response go out with every later request from the
 * process. Each call also installs the process-wide server certificate validation callback before
 * sending. Errors from the network or from the server's status are not caught and reach the
 * caller.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Text;
using SCFBaseLib.Services;

namespace SmartClient.CustomCABServices
{
    public static class WebApiRequest
    {
        /// <summary>
        /// The static value holds for every later call in the process until ServerPort is set
        /// again.
        /// </summary>
        private static int _ServerPort = 10879;
        /// <summary>
        /// 服务端端口号
        /// </summary>
        public static int ServerPort
        {
            get { return _ServerPort; }
            set { _ServerPort = value; }
        }

        private static string _ServerUrl = "localhost";
        /// <summary>
        /// 服务端URL地址
        /// </summary>
        public static string ServerURL
        {
            get { return _ServerUrl; }
            set { _ServerUrl = value; }
        }

        /// <summary>
        /// 默认为HTTP访问
        /// </summary>
        private static string ServerScheme
        {
            get
            {
                string _ServerScheme = string.Empty;
                // The local is always empty, so the scheme is always "http".
                if (string.IsNullOrEmpty(_ServerScheme))
                    return "http";
                return _ServerScheme;
            }
        }

        /// <summary>
        /// 是否支持Cookie
        /// </summary>
        public static bool IsCookieSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Cookie容器
        /// </summary>
        private static CookieContainer m_Cookie = null;
        /// <summary>
        /// The container is created on first use. Setting it to null makes the next read start a
        /// fresh, empty container.
        /// </summary>
        private static CookieContainer Cookie
        {
            get
            {
                if (m_Cookie == null)
                    m_Cookie = new CookieContainer();
                return m_Cookie;
            }
            set { m_Cookie = value; }
        }
        #region 拼接网址方法
        /// <summary>
        /// 创建拼接网址对象
        /// </summary>
        /// <returns>返回创建的UriBuilder对象</returns>
        private static UriBuilder CreateUriBuilder()
        {
            UriBuilder uriBuilder = new UriBuilder();
            uriBuilder.Host = ServerURL;
            uriBuilder.Port = ServerPort;
            uriBuilder.Scheme = ServerScheme;
            return uriBuilder;
        }
        #endregion

        #region 对HttpWebRequest进行Post请求的实现
        /// <summary>
        /// 对HttpWebRequest进行Post请求
        /// </summary>
        public static string PostRequest(string postData, string builderPath, int timeout)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            // ContentLength must be the UTF-8 byte count, not the character count. For example,
            // one Chinese character encodes to 3 bytes.
            byte[] postByte = encoding.GetBytes(postData);
            UriBuilder uriBuilder = CreateUriBuilder();
            uriBuilder.Path = builderPath;
            Uri uriB = uriBuilder.Uri;
            HttpWebRequest WebReq = (HttpWebRequest)WebRequest.Create(uriB);
            // This replaces the callback for every HTTPS request in the AppDomain, not just this
            // one. It has effect only when the scheme is https.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
            WebReq.Method = "POST";
            WebReq.ContentType = "application/json; charset=utf-8";
            WebReq.ContentLength = postByte.Length;
            WebReq.CookieContainer = Cookie;
            // The timeout is in milliseconds. The two-argument overload passes 30000, which is 30
            // seconds.
            WebReq.Timeout = timeout;
            
            string resultInfo = string.Empty;

            // A failure (no answer, a time-out or an error status) is thrown to the caller.
            using (Stream stream = WebReq.GetRequestStream())
            {
                stream.Write(postByte, 0, postByte.Length);
            }
            // 保存了来自Internet资源的响应。
            using (HttpWebResponse WebResp = (HttpWebResponse)WebReq.GetResponse())
            {
                // The body is decoded as UTF-8 whatever charset the response declares.
                StreamReader readerStream = new StreamReader(WebResp.GetResponseStream(), Encoding.UTF8);
                resultInfo = readerStream.ReadToEnd();

            }

            return resultInfo;
        }

        private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // A certificate is accepted only when there are no policy errors at all.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>对HttpWebRequest进行Post请求</summary>
        /// <param name="postData">要Post的请求数据</param>
        /// <param name="builderPath">待访问的请求地址</param>
        public static string PostRequest(string postData, string builderPath)
        {
            return PostRequest(postData, builderPath, 30000);
        }
        #endregion

        #region 对HttpWebRequest进行Get请求

        /// <summary>对HttpWebRequest进行Get请求</summary>
        /// <param name="path">请求类名及方法名</param>
        public static string GetRequest(string path)
        {
            return GetRequest(path, string.Empty);
        }

        /// <summary>
        /// UriBuilder adds the leading "?" itself. An empty query, as passed by the one-argument
        /// overload, produces no query string.
        /// </summary>
        public static string GetRequest(string path, string query)
        {
            UriBuilder uriBuilder = CreateUriBuilder();
            uriBuilder.Path = path;
            uriBuilder.Query = query;
            Uri uriB = uriBuilder.Uri;
            HttpWebRequest httpReq = null;
            HttpWebResponse httpResp = null;
            string resultInfo = string.Empty;
            try
            {
                httpReq = (HttpWebRequest)WebRequest.Create(uriB);
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                httpReq.Method = "Get";
                httpReq.CookieContainer = Cookie;
                // An error status makes GetResponse throw a WebException. The finally block still
                // closes any response already obtained, and the exception propagates.
                httpResp = httpReq.GetResponse() as HttpWebResponse;
                using (Stream stream = httpResp.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        resultInfo = reader.ReadToEnd();
                    }
                }
            }
            finally
            {
                if (httpResp != null)
                    httpResp.Close();
            }

            // Strips every leading and trailing double quote, so a JSON string body "\"ok\""
            // returns ok. Escaped quotes inside the text are left unchanged.
            return resultInfo.TrimStart(new char[] { '"' }).TrimEnd(new char[] { '"' }) ;
        }

        #endregion
    }
}
