/*
 * Checks the print-job order message in four ways: its XML form, read back into a new command
 * through the constructor that takes an XML string; its URL query with escaped login and password;
 * its validity check; and posting it over HTTP. The last test runs a local HttpListener on a free
 * loopback port. It sends the query string and XML body through WebRequestHelper.SendPostRequest,
 * then inspects what the listener received.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Linq;
using Telranix.AldeTro.DesignSurface.Commands;
using Xunit;

namespace BRAVATRO.Tests
{
    public class Part010OrderPrintJobTests
    {
        /// <summary>
        /// Shared job with recipient details and both document fields filled, so the round trip and
        /// the validity check have data to work on.
        /// </summary>
        private static OrderPrintJobCommand CreateJob()
        {
            return new OrderPrintJobCommand("login", "secret", "42")
            {
                RecipientInformation = new Recipient { FirstName = "Ann", LastName = "Lee", Address = "1 Road", ZipCode = "12345", City = "Town", Country = "FR", State = "" },
                DocumentData = "AQID",
                DocumentURL = "file://doc.pdf"
            };
        }

        [Fact]
        public void PrintJobMessage_RoundTripsThroughItsXml()
        {
            string xml = CreateJob().ToXml();
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"", xml);

            // The fourth argument makes the command read its recipient and document fields from
            // the XML, yet the query string still carries only the login, password and product id.
            var read = new OrderPrintJobCommand("login", "secret", "42", xml);
            Assert.Equal("Ann", read.RecipientInformation.FirstName);
            Assert.Equal("12345", read.RecipientInformation.ZipCode);
            Assert.Equal("FR", read.RecipientInformation.Country);
            Assert.Equal(new byte[] { 1, 2, 3 }, read.DocumentBytes);
            Assert.Equal("file://doc.pdf", read.DocumentURL);
            Assert.Equal("login=login&password=secret&productId=42", read.ToUrlParameters());
        }

        [Fact]
        public void ToUrlParameters_EscapesLoginAndPassword()
        {
            var job = new OrderPrintJobCommand("ann&co", "p=1 &x", "42");
            // Here & becomes %26, = becomes %3D and the space becomes %20 rather than +, so the
            // values cannot split the query into extra parameters.
            Assert.Equal("login=ann%26co&password=p%3D1%20%26x&productId=42", job.ToUrlParameters());
        }

        [Fact]
        public void IsValid_NeedsLoginAndPassword()
        {
            string error;
            Assert.True(CreateJob().IsValid(out error));
            Assert.Equal("", error);
            // An empty password makes the job invalid with a non-empty error, while a valid job
            // reports an empty string rather than null.
            Assert.False(new OrderPrintJobCommand("login", "", "42").IsValid(out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void SendPostRequest_PostsTheMessageToTheGivenEndpoint()
        {
            // Binding to port 0 lets the OS pick a free port; the probe is then stopped so that
            // HttpListener can claim that same port for its prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string prefix = "http://127.0.0.1:" + port + "/orders/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                string body = null, contentType = null;
                // The background server handles a single request, capturing its content type and
                // body before answering with the text ok; the captured values are read only after
                // the wait below.
                Task server = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    contentType = context.Request.ContentType;
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        body = reader.ReadToEnd();
                    }
                    byte[] answer = System.Text.Encoding.UTF8.GetBytes("ok");
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                });

                string xml = CreateJob().ToXml();
                string result = WebRequestHelper.SendPostRequest(prefix + "?" + CreateJob().ToUrlParameters(), xml, "text/xml");
                // The wait is capped at ten seconds, so a request that never arrives cannot hang
                // the test run.
                server.Wait(10000);

                Assert.Equal("ok", result);
                Assert.Equal("text/xml", contentType);
                // The body is expected to nest the first name under printjob, then recipient, then
                // firstName below the document root.
                Assert.Equal("Ann", XDocument.Parse(body).Root.Element("printjob").Element("recipient").Element("firstName").Value);
            }
        }
    }
}
