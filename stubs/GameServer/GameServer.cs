// Stand-in for the game's server, a host these machines lack. It answers the client's messages
// (sesinit, usercreate, seslogin, dataload, datasave, heroload, herocreate, herosave, herodelete,
// herocrown, highscorelist, highscoreadd, broadcast, userchangepass, userdelete, seslogout,
// olddatalist, ping; sesexit on a second login of the same user) from state it keeps in memory:
// accounts, data parts, heroes, highscores and the monarch. Bodies are kept as the text the client
// sent. It listens on loopback through the project's own Jaldalin.Net server classes.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Jaldalin.Net;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue;

namespace GameServer {

    public class Server : SocketListener {

        private class Account {
            public string hash;
            public string hero;
            public Dictionary<string, string> parts = new Dictionary<string, string>();
        }

        private class Session {
            public string salt;
            public string user;
        }

        private class Score {
            public string name, turns, score, female;
        }

        // The order of the parts in a dataload "undefined" reply
        private static readonly string[] PARTS = { "singletons", "achievements", "highscores", "keyconfig", "statistics" };

        private EventQueue events = new EventQueue();
        private ServerSocket server;
        private Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private Dictionary<AsyncSocket, Session> sessions = new Dictionary<AsyncSocket, Session>();
        private List<Score> highscores = new List<Score>();
        private string monarch;
        private bool monarchFemale;

        public Server(int port) {
            server = new ServerSocket(events, this);
            server.connect(port);
        }

        public bool isListening() {
            return server.isListening();
        }

        // One step of the server loop: accepts a waiting client and handles the queued events
        public void poll() {
            server.accept();
            for (SocketEvent e = events.dequeue(); e != null; e = events.dequeue()) {
                handleSocketEvent(e);
            }
        }

        public void stop() {
            server.disconnect();
            server.disconnect();
        }

        public void handleSocketEvent(SocketEvent e) {
            Debugger.debug("Server: %s", e.ToString());
            if (e.getSource() is ListenSocket) {
                if (e.getID() == SocketEvent.CONNECTED) {
                    sessions[e.getSource()] = new Session();
                } else if (e.getID() == SocketEvent.DISCONNECTED) {
                    sessions.Remove(e.getSource());
                } else if (e.getID() == SocketEvent.DATA_RECEIVED) {
                    handleMessage((ListenSocket)e.getSource(), e.getData());
                }
            }
        }

        //==========
        // Messages
        //==========

        private void handleMessage(ListenSocket socket, string text) {
            // The start tag is read as XML; the body is kept verbatim
            int end = text.IndexOf('>');
            bool empty = text[end - 1] == '/';
            XMLNode msg = new XMLTree(text.Substring(0, empty ? end - 1 : end) + "/>").getRoot();
            string body = empty ? null : text.Substring(end + 1, text.Length - end - 1 - "</msg>".Length);
            string id = msg.getAttribute("id");

            if (!sessions.ContainsKey(socket)) sessions[socket] = new Session();
            Session session = sessions[socket];
            Account account = session.user != null && accounts.ContainsKey(session.user) ? accounts[session.user] : null;

            switch (id) {
                case "ping":
                    reply(socket, id);
                    return;
                case "sesinit":
                    session.salt = createSalt();
                    reply(socket, id, "sesid", session.salt);
                    return;
                case "usercreate":
                    userCreate(socket, session, msg);
                    return;
                case "seslogin":
                    sesLogin(socket, session, msg);
                    return;
                case "olddatalist":
                    oldDataList(socket, msg);
                    return;
            }
            if (account == null) {
                reply(socket, id, "error", "You are not logged in.");
                return;
            }
            switch (id) {
                case "dataload":
                    dataLoad(socket, account, msg.getAttribute("type"));
                    break;
                case "datasave":
                    account.parts[msg.getAttribute("type")] = body;
                    break;
                case "heroload":
                    socket.send("<msg id=\"heroload\">" + (account.hero != null ? crownedHero(account.hero) : "<hero/>") + "</msg>");
                    break;
                case "herocreate":
                    account.hero = body;
                    reply(socket, id);
                    break;
                case "herosave":
                    account.hero = body;
                    if (msg.getAttribute("ignoreack") != "True") reply(socket, id);
                    break;
                case "herodelete":
                    account.hero = null;
                    // A cheater's connection is closed by the server
                    if (msg.getAttribute("cheater") == "true") socket.disconnect();
                    else reply(socket, id);
                    break;
                case "herocrown":
                    monarch = getHeroName(account.hero);
                    monarchFemale = msg.getAttribute("female") == "True";
                    reply(socket, id);
                    break;
                case "highscorelist":
                    highscoreList(socket);
                    break;
                case "highscoreadd":
                    highscoreAdd(msg);
                    break;
                case "broadcast":
                    // The message goes back to every client as it came (encoded again, as the parse
                    // decoded it), from the sender's hero
                    string title = msg.getAttribute("title");
                    server.send("<msg id=\"broadcast\" message=\"" + XMLTree.addEntities(msg.getAttribute("message")) + "\" source=\"" + getHeroName(account.hero) + "\""
                        + (title != null ? " title=\"" + XMLTree.addEntities(title) + "\"" : "") + "/>");
                    break;
                case "userchangepass":
                    account.hash = msg.getAttribute("password");
                    reply(socket, id);
                    break;
                case "userdelete":
                    accounts.Remove(session.user);
                    session.user = null;
                    reply(socket, id);
                    break;
                case "seslogout":
                    session.user = null;
                    reply(socket, id);
                    break;
            }
        }

        private void userCreate(ListenSocket socket, Session session, XMLNode msg) {
            string name = msg.getAttribute("username");
            string hash = msg.getAttribute("password");
            if (name == null || name.Length == 0 || !SecureHash.isSecureHash(hash)) {
                reply(socket, "usercreate", "error", "Invalid username or password.");
            } else if (accounts.ContainsKey(name)) {
                reply(socket, "usercreate", "error", "This username is already taken.");
            } else {
                accounts[name] = new Account { hash = hash };
                session.salt = createSalt();
                reply(socket, "usercreate", "sesid", session.salt);
            }
        }

        private void sesLogin(ListenSocket socket, Session session, XMLNode msg) {
            string name = msg.getAttribute("username");
            if (name == null || !accounts.ContainsKey(name) || session.salt == null
                || SecureHash.createHash(accounts[name].hash, session.salt) != msg.getAttribute("password")) {
                reply(socket, "seslogin", "error", "Wrong username or password.");
                return;
            }
            // A second login of the same user ends the first session
            foreach (KeyValuePair<AsyncSocket, Session> other in sessions) {
                if (other.Value != session && other.Value.user == name) {
                    other.Key.sendMessage("sesexit");
                }
            }
            session.user = name;
            reply(socket, "seslogin");
        }

        private void dataLoad(ListenSocket socket, Account account, string type) {
            if (type == "undefined") {
                if (account.parts.Count == 0) {
                    reply(socket, "dataload", "type", type);
                    return;
                }
                // A part never saved is sent empty, so that each part keeps its place
                StringBuilder sb = new StringBuilder();
                foreach (string part in PARTS) {
                    sb.Append(account.parts.ContainsKey(part) ? account.parts[part] : "<" + part + "/>");
                }
                socket.send("<msg id=\"dataload\" type=\"undefined\">" + sb + "</msg>");
            } else {
                socket.send("<msg id=\"dataload\" type=\"" + XMLTree.addEntities(type) + "\">" + (account.parts.ContainsKey(type) ? account.parts[type] : "<" + type + "/>") + "</msg>");
            }
        }

        private void highscoreList(ListenSocket socket) {
            StringBuilder sb = new StringBuilder("<highscores entries=\"" + highscores.Count + "\">");
            foreach (Score s in highscores) {
                sb.Append("<highscore name=\"" + XMLTree.addEntities(s.name) + "\" turns=\"" + XMLTree.addEntities(s.turns) + "\" score=\"" + XMLTree.addEntities(s.score)
                    + "\" female=\"" + XMLTree.addEntities(s.female) + "\"/>");
            }
            socket.send("<msg id=\"highscorelist\">" + sb + "</highscores></msg>");
        }

        private void highscoreAdd(XMLNode msg) {
            highscores.Add(new Score { name = msg.getAttribute("name"), turns = msg.getAttribute("turns"), score = msg.getAttribute("score"), female = msg.getAttribute("female") });
            // Best score first, fewer turns first on a tie; at most 99 entries
            highscores.Sort((a, b) => {
                int c = parse(b.score).CompareTo(parse(a.score));
                return c != 0 ? c : parse(a.turns).CompareTo(parse(b.turns));
            });
            if (highscores.Count > 99) highscores.RemoveRange(99, highscores.Count - 99);
        }

        // The old account is one kept here: its completed heritages and challenges, one enum name a
        // line, from the achievements part it saved. No match, or nothing completed, is an error.
        private void oldDataList(ListenSocket socket, XMLNode msg) {
            string name = msg.getAttribute("username");
            StringBuilder sb = new StringBuilder();
            if (name != null && accounts.ContainsKey(name) && accounts[name].hash == msg.getAttribute("password")
                && accounts[name].parts.ContainsKey("achievements")) {
                XMLNode part = new XMLTree(accounts[name].parts["achievements"]).getRoot();
                appendCompleted(sb, part.getAttribute("heritages"), typeof(Heritage));
                appendCompleted(sb, part.getAttribute("challenges"), typeof(Challenge));
            }
            if (sb.Length == 0) {
                reply(socket, "olddatalist", "error", "No old data was found for this account.");
            } else {
                socket.send("<msg id=\"olddatalist\">" + sb + "</msg>");
            }
        }

        //=========
        // Helpers
        //=========

        // The part keeps comma separated words of 31 entries each: entry i is bit i % 31 of word i / 31
        private static void appendCompleted(StringBuilder sb, string words, Type kind) {
            int[] values = ArrayUtils.stringToArray(words, ',') ?? new int[0];
            foreach (object entry in Enum.GetValues(kind)) {
                int i = (int)entry;
                if (i >= 0 && i / 31 < values.Length && (values[i / 31] & BitDefines.BITS[i % 31]) != 0) sb.Append(entry).Append('\n');
            }
        }

        private static long parse(string value) {
            long result;
            return long.TryParse(value, out result) ? result : 0;
        }

        private static void reply(AsyncSocket socket, string id, string attribute = null, string value = null) {
            socket.sendMessage(id, attribute != null ? new string[,] { { attribute, value } } : null);
        }

        private static string createSalt() {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLower();
        }

        // The hero's name is the "name" attribute of its root tag
        private static string getHeroName(string hero) {
            if (hero == null) return "";
            int start = hero.IndexOf(" name=\"");
            if (start < 0 || start > hero.IndexOf('>')) return "";
            start += " name=\"".Length;
            return hero.Substring(start, hero.IndexOf('"', start) - start);
        }

        // The stored hero with the current monarch added to its root tag
        private string crownedHero(string hero) {
            if (monarch == null) return hero;
            int start = hero.IndexOf('<') + 1;
            int end = start;
            while (end < hero.Length && (char.IsLetterOrDigit(hero[end]) || hero[end] == '_')) end++;
            return hero.Substring(0, end) + (monarchFemale ? " queen=\"" : " king=\"") + monarch + "\"" + hero.Substring(end);
        }

        public static void Main(string[] args) {
            int port = args.Length > 0 ? int.Parse(args[0]) : 45678;
            Server server = new Server(port);
            Thread.Sleep(100);
            server.poll();
            if (!server.isListening()) {
                Console.Error.WriteLine("Unable to listen on port " + port + ".");
                Environment.Exit(1);
            }
            Console.WriteLine("Game server stand-in listening on localhost:" + port + ".");
            while (true) {
                server.poll();
                Thread.Sleep(10);
            }
        }
    }
}
