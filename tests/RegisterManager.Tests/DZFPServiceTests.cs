/*
 * Starts a local stub of the invoice services and points both the XML and the JSON client at it.
 * Each client must get the stub's echo reply, first by a blocking call and then through its async
 * call and completed event.
 */
using System.Threading;
using DZFPServiceStub;
using RegisterManagerLib.Meeting.com.fapiao.dsqzjson;
using Xunit;

namespace RegisterManager.Tests
{
    public class DZFPServiceTests
    {
        [Fact]
        public void BothServicesAnswerSynchronouslyAndAsynchronously()
        {
            using (var stub = new DZFPStub())
            {
                var service = new DZFPService { Url = stub.Url };
                var json = new DZFPJsonService { Url = stub.Url };
                // The XML reply carries the request back inside returnMessage, with its markup and
                // ampersand escaped.
                Assert.Equal("<returnStateInfo><returnCode>0000</returnCode><returnMessage>&lt;FPKJ&gt;1&amp;2&lt;/FPKJ&gt;</returnMessage></returnStateInfo>",
                    service.doService("<FPKJ>1&2</FPKJ>"));
                Assert.Equal("{\"returnCode\":\"0000\",\"returnMessage\":\"{\\\"FPQQLSH\\\":\\\"9\\\"}\"}", json.doJsonService("{\"FPQQLSH\":\"9\"}"));

                string result = null, jsonResult = null;
                var done = new ManualResetEvent(false);
                var jsonDone = new ManualResetEvent(false);
                service.doServiceCompleted += (s, e) => { result = e.Result; done.Set(); };
                json.doJsonServiceCompleted += (s, e) => { jsonResult = e.Result; jsonDone.Set(); };
                service.doServiceAsync("async");
                json.doJsonServiceAsync("json async");
                // Each handler sets its own event. Waiting up to 20 seconds on both keeps the test
                // from hanging if a callback never comes.
                Assert.True(done.WaitOne(20000) && jsonDone.WaitOne(20000));
                Assert.Equal("<returnStateInfo><returnCode>0000</returnCode><returnMessage>async</returnMessage></returnStateInfo>", result);
                Assert.Equal("{\"returnCode\":\"0000\",\"returnMessage\":\"json async\"}", jsonResult);
            }
        }
    }
}
