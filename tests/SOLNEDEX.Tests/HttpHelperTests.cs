/*
 * Drives HttpHelper's GET, form POST and multipart POST against a TestServer, then checks both the
 * returned body and the request the server recorded: URL, body bytes, length and content type.
 */
using System.Collections.Generic;
using System.Text;
using Xunit;

namespace SOLNEDEX.Tests
{
    public class HttpHelperTests
    {
        [Fact]
        public void HttpGetJoinsTheQueryAndReturnsTheBody()
        {
            using (TestServer server = new TestServer { Reply = "3" })
            {
                Assert.Equal("3", HttpHelper.HttpGet(server.Url + "path", "a=1&b=2"));
                // An empty query adds no '?', as the second recorded RawUrl shows.
                Assert.Equal("3", HttpHelper.HttpGet(server.Url + "path", ""));
                Assert.Equal("/path?a=1&b=2", server.Requests[0].RawUrl);
                Assert.Equal("/path", server.Requests[1].RawUrl);
            }
        }

        [Fact]
        public void HttpGetGivesEmptyOnAnyFailure()
        {
            // An error status and a refused connection both come back as the empty string, not an
            // exception.
            using (TestServer server = new TestServer { Status = 500, Reply = "broken" })
            {
                Assert.Equal("", HttpHelper.HttpGet(server.Url, "a=1"));
            }
            // FreePort releases its port before returning, so nothing is listening there.
            Assert.Equal("", HttpHelper.HttpGet("http://127.0.0.1:" + TestServer.FreePort() + "/", "a=1"));
        }

        [Fact]
        public void HttpPostSendsTheBodyInGb2312()
        {
            using (TestServer server = new TestServer { Reply = "ok" })
            {
                Assert.Equal("ok", new HttpHelper().HttpPost(server.Url, "a=中文"));
                byte[] expected = Encoding.GetEncoding("gb2312").GetBytes("a=中文");
                Assert.Equal(expected, server.Requests[0].Body);
                // Content-Length counts encoded bytes, not characters, which differs here because
                // the Chinese characters take two bytes each in gb2312.
                Assert.Equal(expected.Length, server.Requests[0].ContentLength);
                Assert.Equal("application/x-www-form-urlencoded;charset=gb2312", server.Requests[0].ContentType);
            }
        }

        [Fact]
        public void MultipartPostSendsEachParameterAsAPart()
        {
            using (TestServer server = new TestServer { Reply = "ok" })
            {
                Dictionary<string, string> parameters = new Dictionary<string, string> { { "k1", "v1" }, { "k2", "v2" } };
                Assert.Equal("ok", HttpHelper.MultipartPost(server.Url, parameters));
                TestServer.Request request = server.Requests[0];
                // The boundary is read back from the header, because the test only gets it from
                // the request.
                string boundary = request.ContentType.Substring(request.ContentType.IndexOf("boundary=") + "boundary=".Length);
                // There is no CRLF before the first boundary, and the closing boundary ends in
                // "--" plus CRLF.
                Assert.Equal(
                    "--" + boundary + "\r\nContent-Disposition: form-data; name=\"k1\"\r\n\r\nv1"
                    + "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"k2\"\r\n\r\nv2"
                    + "\r\n--" + boundary + "--\r\n",
                    Encoding.UTF8.GetString(request.Body));
            }
        }
    }
}
