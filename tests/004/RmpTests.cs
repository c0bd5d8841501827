/*
 * Exercises the remote message helpers: a [Remotable] object graph is encoded to XML and decoded
 * back, and a Message survives ToXML and its string constructor. Invoker runs a [Callable] method
 * described by an XML call, and TypeLoader resolves full type names across loaded assemblies. A
 * RemoteObject subclass raises an event through the callback given to its base constructor and
 * waits for the client's reply. That same callback also sends the reply.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using GARRETRA.EC.Utilities.RMP;
using Xunit;

namespace Tests.Utilities
{
    [Remotable]
    public class Point
    {
        [Callable] public string Name { get; set; }
        [Callable] public int X { get; set; }
        [Callable] public Message.eType Kind { get; set; }
        /// <summary>
        /// Next lets a Point hold another Point, which is how the round-trip test covers nesting.
        /// </summary>
        [Callable] public Point Next { get; set; }
    }

    [Remotable]
    public class Calc
    {
        [Callable]
        public string Join(int a = 1, int b = 2, int c = 3)
        {
            // Join(7, c: 9) leaves b at its default, giving "7,2,9", which the XML call test
            // expects.
            return a + "," + b + "," + c;
        }
    }

    public class AnswerEventArgs : EventArgs
    {
        public int Answer { get; set; }
    }

    [Remotable]
    public class Pad : RemoteObject
    {
        public Pad(Action<Message> eventCall) : base(eventCall) { }

        public event EventHandler<AnswerEventArgs> Asked;

        public int Ask()
        {
            var args = new AnswerEventArgs();
            Asked(this, args);
            // Answer is read after the handlers return, so it holds whatever the client's reply
            // put there, 42 in the first test.
            return args.Answer;
        }
    }

    public class RmpTests
    {
        [Fact]
        public void EncoderAndDecoderRoundTripNestedObjects()
        {
            // The '<' in Name checks that text is escaped in the XML and restored intact.
            var p = new Point { Name = "a<b", X = 7, Kind = Message.eType.Share, Next = new Point { Name = "inner", X = 2 } };
            var back = (Point)Decoder.GetObject(Encoder.Convert(p));
            Assert.Equal("a<b", back.Name);
            Assert.Equal(7, back.X);
            Assert.Equal(Message.eType.Share, back.Kind);
            Assert.Equal("inner", back.Next.Name);

            var message = new Message(Message.eType.Share, "ann", "hi").ToXML();
            Assert.Equal(Message.eType.Share, new Message(message).MessageType);
        }

        [Fact]
        public void InvokerCallsCallableMethodsByXml()
        {
            // Child elements are matched to parameters by name; b is omitted, so its default must
            // appear in the result.
            string result = Invoker.CallMethod("<Call class='Tests.Utilities.Calc' method='Join'><a>7</a><c>9</c></Call>");
            Assert.Equal("7,2,9", XElement.Parse(result).Value);
            // ToString carries no [Callable], so calling it is expected to be refused.
            Assert.Throws<InvalidOperationException>(() => Invoker.CallMethod("<Call class='Tests.Utilities.Point' method='ToString'/>"));
        }

        [Fact]
        public void TypeLoaderFindsTypesAcrossLoadedAssemblies()
        {
            TypeLoader.Load(AppDomain.CurrentDomain.BaseDirectory);
            Assert.Equal(typeof(Calc), TypeLoader.GetType("Tests.Utilities.Calc"));
            Assert.Equal(typeof(Invoker), TypeLoader.GetType("GARRETRA.EC.Utilities.RMP.Invoker"));
            Assert.Null(TypeLoader.GetType("No.Such.Type"));
        }

        [Fact]
        public void RemoteEventsWaitForTheClientsReply()
        {
            Message sent = null;
            Pad pad = null;
            pad = new Pad(m =>
            {
                sent = m;
                // The reply comes 200 ms later on another thread, so Ask must block until it
                // arrives.
                System.Threading.Tasks.Task.Delay(200).ContinueWith(_ => pad.Reply("Asked", new AnswerEventArgs { Answer = 42 }));
            });
            pad.Subscribe("Asked", true);

            Assert.Equal(42, pad.Ask());
            Assert.Equal(Message.eType.Event, sent.MessageType);
            Assert.Equal("Tests.Utilities.Pad:Asked", sent.Sender);

            // a reply that comes back before the event call returns is not lost to the wait
            Pad quick = null;
            // Here the reply is sent inside the callback, before the event call has returned.
            quick = new Pad(m => quick.Reply("Asked", new AnswerEventArgs { Answer = 7 }));
            quick.Subscribe("Asked", true);
            var watch = System.Diagnostics.Stopwatch.StartNew();
            Assert.Equal(7, quick.Ask());
            Assert.True(watch.ElapsedMilliseconds < 10000, "waited for a reply that had come");
        }
    }
}
