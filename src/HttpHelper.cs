/*
 * Wraps HttpWebRequest in three helpers. HttpPost sends a gb2312 form body, reads a UTF-8 reply
 * and lets every exception reach the caller. HttpGet appends a query string, uses a one-second
 * timeout with no proxy and no keep-alive, and returns an empty string on any failure, which
 * CYDAREL reads as "no outlet". MultipartPost builds a multipart/form-data body in memory, copies
 * it to the request, and for https addresses changes process-wide ServicePointManager settings
 * that also affect later requests.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;

namespace SOLNEDEX
{
    public class HttpHelper
    {
        /// <summary>
        /// post类型请求
        /// </summary>
        /// <param name="Url">请求URL地址 https://www.baidu.com?</param>
        /// <returns></returns>
        public string HttpPost(string Url, string postDataStr)
        {
            //创建POST请求
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded;charset=gb2312";
            // The length is counted in gb2312 bytes so it matches what the gb2312 StreamWriter
            // writes.
            request.ContentLength = Encoding.GetEncoding("gb2312").GetByteCount(postDataStr);

            Stream myRequestStream = request.GetRequestStream();
            StreamWriter myStreamWriter = new StreamWriter(myRequestStream, Encoding.GetEncoding("gb2312"));
            myStreamWriter.Write(postDataStr);
            // Closing the writer flushes the body and closes the request stream, which has to
            // happen before GetResponse.
            myStreamWriter.Close();

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            Stream myResponseStream = response.GetResponseStream();
            StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.GetEncoding("utf-8"));
            string retString = myStreamReader.ReadToEnd();
            myStreamReader.Close();
            myResponseStream.Close();

            return retString;
        }

        /// <summary>
        /// get类型请求
        /// </summary>
        /// <param name="Url">请求URL地址 http://127.0.0.1:8028/reqInterface?</param>
        /// <returns></returns>
        public static string HttpGet(string Url, string postDataStr)
        {
            // A process-wide setting that is applied again on every call.
            ServicePointManager.DefaultConnectionLimit = int.MaxValue;//解除HTTP请求个数限制
            HttpWebResponse response = null;
            try
            {
                // With an empty query no "?" is added; otherwise Url plus "a=1" becomes Url +
                // "?a=1".
                string uri = Url + (postDataStr == "" ? "" : "?") + postDataStr;
                System.GC.Collect();
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "GET";
                request.ContentType = "text/html;charset=UTF-8";
                request.KeepAlive = false;
                // Timeout is in milliseconds; a timeout or an error status throws WebException,
                // and the catch turns that into "".
                request.Timeout = 1000;
                request.Proxy = null;//避免IE代理带来的缓慢问题
                response = (HttpWebResponse)request.GetResponse();
                Stream myResponseStream = response.GetResponseStream();
                StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.GetEncoding("utf-8"));
                string retString = myStreamReader.ReadToEnd();
                myStreamReader.Close();
                myResponseStream.Close();
                response.Close();
                request.Abort();
                return retString;
            }
            catch (Exception)
            {
                // response stays null when the failure happens before GetResponse returns.
                if (response != null)
                {
                    response.Close();
                }
                return "";
            }
        }


        /// <summary>
        /// Multipart方式Post数据到远程地址
        /// </summary>
        /// <param name="url">目标远程地址</param>
        /// <param name="parameters">Post参数列表</param>
        /// <returns>返回结果</returns>
        public static string MultipartPost(string url, Dictionary<string, string> parameters)
        {
            ServicePointManager.DefaultConnectionLimit = int.MaxValue;//解除HTTP请求个数限制
            string toReturn = "";
            // The boundary is four dashes followed by the current tick count in hex.
            string boundary = "----" + DateTime.Now.Ticks.ToString("x");
            // Each part starts with CRLF and the delimiter; {0} is the field name and {1} the
            // value.
            string formItemBoundary = "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";


            //请求流 
            MemoryStream postStream = new MemoryStream();

            //文件 
            if (parameters != null && parameters.Count > 0)
            {
                foreach (var parameter in parameters)
                {
                    try
                    {
                        string formdataTemplate = string.Format(formItemBoundary, parameter.Key, parameter.Value);
                        // The first part drops its leading CRLF, so the body opens with "--" plus
                        // the boundary; later parts keep the CRLF as a separator.
                        byte[] formItemBytes = System.Text.Encoding.UTF8.GetBytes(postStream.Length == 0 ? formdataTemplate.Substring(2, formdataTemplate.Length - 2) : formdataTemplate);

                        // A part whose formatting or writing throws is skipped, and the remaining
                        // parts still go out.
                        postStream.Write(formItemBytes, 0, formItemBytes.Length);

                    }
                    catch (Exception)
                    {
                    }
                }
            }

            //结尾 
            byte[] footer = System.Text.Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            // The closing "--boundary--" ends the body; with no parameters the body is this footer
            // alone.
            postStream.Write(footer, 0, footer.Length);

            // The https check ignores case; everything set inside this block stays in force for
            // the rest of the process.
            if (url.ToLower().StartsWith("https"))
            {
                // The callback accepts a server certificate only when there are no SSL policy
                // errors.
                ServicePointManager.ServerCertificateValidationCallback = RemoteCertificateValidate;

                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ServicePointManager.CheckCertificateRevocationList = true;
                // This replaces the unlimited connection count set at the top of the method with
                // 100.
                ServicePointManager.DefaultConnectionLimit = 100;
                ServicePointManager.Expect100Continue = false;
            }
            System.GC.Collect();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "multipart/form-data;boundary=" + boundary;
            request.ProtocolVersion = HttpVersion.Version11;
            request.KeepAlive = false;
            request.Timeout = 2000;
            request.Proxy = null; //避免IE代理带来的缓慢问题
            // The stream is rewound here, otherwise the copy loop would read nothing and send an
            // empty body.
            postStream.Position = 0;


            Stream requestStream = request.GetRequestStream();
            byte[] buffer = new byte[1024];
            int bytesRead = 0;
            // Copies the prepared body in blocks of up to 1024 bytes.
            while ((bytesRead = postStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                requestStream.Write(buffer, 0, bytesRead);
            }
            postStream.Close();
            requestStream.Close();

            // Unlike HttpGet, failures here and in the request stream reach the caller as
            // exceptions.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();


            using (Stream responseStream = response.GetResponseStream())
            {
                using (StreamReader myStreamReader = new StreamReader(responseStream, Encoding.UTF8))
                {
                    toReturn = myStreamReader.ReadToEnd();
                }
            }
            response.Close();
            request.Abort();
            return toReturn;
        }

        private static bool RemoteCertificateValidate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
              System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
    }
}
