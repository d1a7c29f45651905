// Stand-in for the game's server: answers each endpoint by plain rules computed from the request.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    public sealed class Server : IDisposable
    {
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static readonly object[] Talents =
        {
            new { id = 1, name = "天生神力", content = "力量+2", weight = 0 },
            new { id = 2, name = "过目不忘", content = "智力+2", weight = 0 },
            new { id = 3, name = "灵根深厚", content = "法力+2", weight = 1 },
            new { id = 4, name = "名门之后", content = "家境+2", weight = 1 },
            new { id = 5, name = "百毒不侵", content = "体质+3", weight = 2 },
            new { id = 6, name = "福星高照", content = "幸运+3", weight = 2 },
            new { id = 7, name = "身轻如燕", content = "敏捷+4", weight = 3 },
            new { id = 8, name = "倾国倾城", content = "魅力+4", weight = 3 },
        };

        static readonly string[] WorldNames = { "玄幻大陆", "修仙界", "都市" };
        static readonly string[][] Sentences =
        {
            new[] { "你在部落里觉醒了斗气。", "你在魔兽山脉边缘采药。", "学院的导师看中了你的天赋。", "你在拍卖会上见到一枚异火。" },
            new[] { "你在山门外打坐吐纳。", "师兄传了你一套剑诀。", "你在秘境里捡到一株灵草。", "宗门大比，你旁观了整整三日。" },
            new[] { "你在小区楼下踢球。", "你考上了市里的重点中学。", "你在奶茶店打了一个暑假的工。", "你第一次坐地铁去了市中心。" },
        };
        static readonly string[] Deaths = { "寿终正寝", "身染重病", "意外坠崖", "走火入魔" };
        static readonly string[] Stats = { "str", "wit", "mag", "fam", "phy", "lick", "agi", "charm" };

        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<int, List<string>[]> _votes = new Dictionary<int, List<string>[]>();
        Thread _thread;

        public int Port { get; private set; }
        public string Url => "http://127.0.0.1:" + Port;
        public List<string> Log { get; } = new List<string>();

        public static Server Start(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var server = new Server { Port = port };
            server._listener.Prefixes.Add(server.Url + "/");
            server._listener.Start();
            server._thread = new Thread(server.Loop) { IsBackground = true };
            server._thread.Start();
            return server;
        }

        public void Dispose()
        {
            if (_listener.IsListening) _listener.Stop();
            _listener.Close();
        }

        void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(ctx); }
                catch (Exception e) { Write("error " + e.Message); }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath, body;
            using (var reader = new System.IO.StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            object reply;
            string summary;
            JsonElement req = default;
            try { req = JsonDocument.Parse(body).RootElement; }
            catch (JsonException) { }
            if (req.ValueKind != JsonValueKind.Object)
            {
                reply = Fail("请求格式错误");
                summary = "bad body -> code 0";
            }
            else if (Str(req, "sign") != Md5(Str(req, "time")))
            {
                reply = Fail("签名错误");
                summary = "time=" + Str(req, "time") + " sign=" + Str(req, "sign") + " -> code 0 签名错误";
            }
            else
            {
                switch (path)
                {
                    case "/app/talent":
                        reply = Ok(Talents);
                        summary = "id=" + Int(req, "id") + " -> " + Talents.Length + " talents";
                        break;
                    case "/app/qqurl":
                        reply = Ok(new { url = "https://qun.example/join/100001" });
                        summary = "device=" + Str(req, "deviceId") + " -> url";
                        break;
                    case "/app/like":
                        reply = Like(req, out summary);
                        break;
                    case "/app/uservisitors":
                        reply = Ok(null);
                        summary = "device=" + Str(req, "deviceId") + " alltime=" + Int(req, "alltime") + " endtime=" + Int(req, "endtime") + " -> ok";
                        break;
                    case "/app/main":
                        reply = Main(req, out summary);
                        break;
                    default:
                        reply = Fail("未知接口");
                        summary = "-> code 0 未知接口";
                        break;
                }
            }
            Write(ctx.Request.HttpMethod + " " + path + " " + summary);
            byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(reply, Json);
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        object Like(JsonElement req, out string summary)
        {
            int id = Int(req, "id"), type = Int(req, "liketype");
            string device = Str(req, "deviceId");
            summary = "id=" + id + " device=" + device + " liketype=" + type + " -> ";
            lock (_votes)
            {
                var v = Votes(id);
                if (v[0].Contains(device) || v[1].Contains(device))
                {
                    summary += "code 0 already voted";
                    return Fail("您已经投过票了");
                }
                v[type == 1 ? 0 : 1].Add(device);
                summary += "like " + v[0].Count + " dislike " + v[1].Count;
                return Ok(new { like = v[0].Count, dislike = v[1].Count });
            }
        }

        List<string>[] Votes(int id)
        {
            if (!_votes.TryGetValue(id, out var v)) _votes[id] = v = new[] { new List<string>(), new List<string>() };
            return v;
        }

        object Main(JsonElement req, out string summary)
        {
            int id = Int(req, "id"), y = Int(req, "years"), opt = Int(req, "optionId");
            string jump = Str(req, "jump");
            var st = new Dictionary<string, int>();
            foreach (string s in Stats) st[s] = Int(req, s);
            int sum = st["str"] + st["wit"] + st["mag"] + st["fam"];
            var e = new Dictionary<string, object>();
            int world, type = 0, ismain = 1, pid = 1;
            string content, tag = "", author = "";
            object yes = null, no = null;
            if (id == 0)
            {
                world = 1 + sum % 3;
                y = 0;
                id = world * 1000000 + 1000;
                st["phy"] = st["lick"] = st["agi"] = st["charm"] = 5;
                content = "你出生在" + WorldNames[world - 1] + "，哇哇落地。";
                jump = null;
            }
            else
            {
                world = Math.Clamp(id / 1000000, 1, 3);
                string line = Sentences[world - 1][y % 4];
                if (jump == "branch")
                {
                    type = 3; ismain = 0; pid = 0; jump = null;
                    id = world * 1000000 + y * 10 + 5;
                    content = "支线结束，你回到了原来的生活。";
                }
                else if (opt % 10 == 2)
                {
                    ismain = 0; pid = 0; jump = "branch";
                    id = world * 1000000 + y * 10 + 5;
                    content = "你拒绝了，却走上了一条岔路：" + line;
                }
                else
                {
                    jump = null;
                    id = world * 1000000 + y * 10;
                    content = line;
                    if (opt % 10 == 1) st["str"] += 2;
                    if (sum >= 25 && y >= 12)
                    {
                        type = 2;
                        content = "功德圆满，你在" + WorldNames[world - 1] + "名扬四海。";
                    }
                    else if (sum < 25 && y >= 6 + sum % 6)
                    {
                        type = 1;
                        tag = Deaths[(world + y) % Deaths.Length];
                        content = "你" + y + "岁时" + tag + "，一生就此落幕。";
                    }
                    else if (y % 4 == 3)
                    {
                        content = line + "有人邀你同行，去吗？";
                        yes = new { optionId = y * 10 + 1, content = "是，结伴同行" };
                        no = new { optionId = y * 10 + 2, content = "否，独自留下" };
                    }
                    if (y % 2 == 0) st[Stats[y / 2 % 8]] += 1;
                    if (y % 5 == 2) author = "作者" + (y % 3 + 1);
                }
            }
            List<string> likes = new List<string>(), dislikes = new List<string>();
            if (author != "")
                lock (_votes)
                {
                    var v = Votes(id);
                    likes = new List<string>(v[0]);
                    dislikes = new List<string>(v[1]);
                }
            e["id"] = id; e["pid"] = pid; e["years"] = y; e["type"] = type; e["ismain"] = ismain;
            e["jump"] = jump; e["optionId"] = 0; e["isProfession"] = 0; e["profession"] = 0; e["istalentId"] = 0;
            foreach (string s in Stats) e[s] = st[s];
            e["content"] = content; e["tag"] = tag; e["author"] = author;
            e["like"] = likes.Count; e["dislike"] = dislikes.Count; e["islike"] = likes; e["isdislike"] = dislikes;
            e["yes"] = yes; e["no"] = no;
            summary = "id=" + Int(req, "id") + " pid=" + Int(req, "pid") + " mainId=" + Int(req, "mainId") + " years=" + Int(req, "years") + " opt=" + opt + " jump=" + (Str(req, "jump") ?? "null") + " tanlen=" + (Str(req, "tanlen") ?? "null")
                + " -> id=" + id + " years=" + y + " type=" + type + " ismain=" + ismain + (yes != null ? " choice" : "") + (author != "" ? " " + author : "");
            return Ok(e);
        }

        void Write(string line)
        {
            lock (Log) Log.Add(line);
            Console.WriteLine(line);
        }

        static object Ok(object data) => new { code = 1, msg = "ok", data };
        static object Fail(string msg) => new { code = 0, msg, data = (object)null };

        static string Str(JsonElement o, string key)
        {
            if (!o.TryGetProperty(key, out var v) || v.ValueKind == JsonValueKind.Null) return null;
            return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
        }

        static int Int(JsonElement o, string key)
        {
            int.TryParse(Str(o, key), out int n);
            return n;
        }

        static string Md5(string text)
        {
            if (text == null) return "";
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            using (var server = Server.Start(port))
            {
                Console.WriteLine("listening on " + server.Url);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
