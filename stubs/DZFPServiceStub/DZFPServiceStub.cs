// Stand-in for the e-invoice web service (http://dsqzjk.dzfpqz, DZFPService / DZFPJsonService):
// a SOAP 1.1 endpoint on 127.0.0.1 that answers doService and doJsonService (document/literal wrapped,
// element in0 in, out back) with a reply made from the request. It stops when disposed.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace DZFPServiceStub
{
    public class DZFPStub : IDisposable
    {
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string ServiceNs = "http://dsqzjk.dzfpqz";
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;

        public DZFPStub()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/fpt-dsqz/services/DZFPService";
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        /// <summary>The address to give the proxy's Url.</summary>
        public string Url { get; private set; }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Write(context.Response, 500, Envelope("<soap:Fault><faultcode>soap:Server</faultcode><faultstring>"
                        + SecurityElement.Escape(ex.Message) + "</faultstring></soap:Fault>"));
                }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            var request = new XmlDocument();
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                request.LoadXml(reader.ReadToEnd());
            var ns = new XmlNamespaceManager(request.NameTable);
            ns.AddNamespace("soap", SoapNs);
            ns.AddNamespace("s", ServiceNs);
            XmlElement call = request.SelectSingleNode("/soap:Envelope/soap:Body/s:*", ns) as XmlElement;
            if (call == null)
                throw new InvalidOperationException("no operation in the SOAP body");
            XmlNode in0 = call.SelectSingleNode("s:in0", ns);
            string text = in0 == null ? "" : in0.InnerText;
            string reply;
            if (call.LocalName == "doService")
                reply = "<returnStateInfo><returnCode>0000</returnCode><returnMessage>" + SecurityElement.Escape(text)
                    + "</returnMessage></returnStateInfo>";
            else if (call.LocalName == "doJsonService")
                reply = "{\"returnCode\":\"0000\",\"returnMessage\":\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
            else
                throw new InvalidOperationException("unknown operation " + call.LocalName);
            Write(context.Response, 200, Envelope("<" + call.LocalName + "Response xmlns=\"" + ServiceNs + "\"><out>"
                + SecurityElement.Escape(reply) + "</out></" + call.LocalName + "Response>"));
        }

        private static string Envelope(string body)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SoapNs + "\"><soap:Body>"
                + body + "</soap:Body></soap:Envelope>";
        }

        private static void Write(HttpListenerResponse response, int status, string xml)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            response.StatusCode = status;
            response.ContentType = "text/xml; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        public void Dispose()
        {
            listener.Close();
            thread.Join(5000);
        }
    }
}
