using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace Game.Tests
{
    /// <summary>
    /// A second player on the server stand-in beside the program: its own connection, speaking the client's wire encoding, and the pushes it receives
    /// </summary>
    public class OtherPlayer
    {
        readonly NetworkStream stream;
        readonly List<ErlKVMessage> pushes = new List<ErlKVMessage>();
        readonly Dictionary<int, ErlKVMessage> replies = new Dictionary<int, ErlKVMessage>();
        int serial;

        /// <summary>
        /// Logs in to the server that the program's login page points at, creates the role and picks the country
        /// </summary>
        public OtherPlayer(string user, string name, int country)
        {
            // Connects to the first server on the program's login list, on this machine.
            TcpClient client = new TcpClient("127.0.0.1", LoginModel.Inst.ServerList[0].port);
            stream = client.GetStream();
            // A background thread, so the reader does not keep the test process alive.
            Thread reader = new Thread(Read) { IsBackground = true };
            reader.Start();
            // Login comes before create_role, which acts on the logged-in user.
            Send("/game/user_login", "userid", user, "timestamp", "0", "login_type", 0);
            Uid = Send("/game/create_role", "style", 1, "sex", 1, "name", name).getValue("msg").getValueString();
            // The reply's msg is an array whose second element is the city's point.
            CastlePoint = int.Parse(((ErlArray)Send("/game/role/get_castle_point", "country", country).getValue("msg")).Value[1].getValueString());
        }

        public string Uid;
        /// <summary>
        /// Where its city stands (v * 1000 + u)
        /// </summary>
        public int CastlePoint;

        /// <summary>
        /// A request with its key-value pairs; waits for the reply
        /// </summary>
        public ErlKVMessage Send(string cmd, params object[] pairs)
        {
            ErlKVMessage msg = new ErlKVMessage(cmd);
            for (int i = 0; i < pairs.Length; i += 2)
            {
                // Pairs alternate key and value. An int value is sent as ErlInt, and anything else
                // is cast to string, so any other type throws. An odd count runs past the array's
                // end.
                msg.addValue((string)pairs[i], pairs[i + 1] is int n ? new ErlInt(n) : (ErlType)new ErlString((string)pairs[i + 1]));
            }
            lock (replies)
            {
                // The serial is taken and the frame written under the lock, so a reply cannot
                // arrive before Send waits for it.
                msg.Serial = ++serial;
                ErlKVMessage.WriteFrame(stream, msg);
                // The loop rechecks after every pulse or five-second timeout, since another reply
                // may have woken it. If no reply with this serial ever comes, Send keeps waiting.
                while (!replies.ContainsKey(msg.Serial))
                {
                    Monitor.Wait(replies, 5000);
                }
                return replies[msg.Serial];
            }
        }

        /// <summary>
        /// The pushes received so far, as their log text
        /// </summary>
        public string Pushes()
        {
            // The lock on replies also guards pushes, which the reader fills.
            lock (replies)
            {
                return string.Join("\n", pushes.ConvertAll(p => p.getLogStr()));
            }
        }

        void Read()
        {
            ErlKVMessage msg;
            // A null frame ends the reader. After that, no reply or push arrives.
            while ((msg = ErlKVMessage.ReadFrame(stream)) != null)
            {
                lock (replies)
                {
                    if (msg.Cmd == ErlKVMessage.REPLY_OK || msg.Cmd == ErlKVMessage.REPLY_ERROR)
                    {
                        replies[msg.Serial] = msg;
                    }
                    else
                    {
                        pushes.Add(msg);
                    }
                    // Every waiting Send wakes, and each looks only for its own serial.
                    Monitor.PulseAll(replies);
                }
            }
        }
    }
}
