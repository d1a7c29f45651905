// Stand-in for the Unity engine: assets, yield instructions, animator, renderer and the Android bridge.
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public static class Resources
    {
        public static Object Load(string path) => Host.resources.TryGetValue(path, out var o) && o ? o : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public enum TextureFormat { RGBA32 = 4 }

    public class Texture2D : Object
    {
        int width, height;
        byte[] pixels;
        /// <summary>
        /// The format and mipChain arguments are ignored: every texture keeps four bytes per pixel
        /// in memory, so a 2 by 3 texture holds 24 bytes.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; pixels = new byte[width * height * 4];
        }
        /// <summary>
        /// Unlike Unity, which copies from the active render target, this fills the covered pixels
        /// with opaque black and ignores source.x, source.y and the mipmap flag.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int y = destY; y < Math.Min(height, destY + (int)source.height); y++)
                for (int x = destX; x < Math.Min(width, destX + (int)source.width); x++)
                {
                    int i = (y * width + x) * 4;
                    pixels[i] = pixels[i + 1] = pixels[i + 2] = 0; pixels[i + 3] = 255;
                }
        }
        /// <summary>
        /// Empty here, where Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = height - 1; y >= 0; y--) // Unity rows run bottom-up, PNG rows top-down
                {
                    z.WriteByte(0);
                    z.Write(pixels, y * width * 4, width * 4);
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, (uint)width); BE(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = 6; // 8 bits, RGBA
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }
        static void BE(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            uint crc = Crc(0xFFFFFFFF, head, 4, 4);
            crc = Crc(crc, data, 0, data.Length) ^ 0xFFFFFFFF;
            var tail = new byte[4];
            BE(tail, 0, crc);
            s.Write(head); s.Write(data); s.Write(tail);
        }
        static uint[] table;
        static uint Crc(uint c, byte[] b, int at, int n)
        {
            if (table == null)
            {
                table = new uint[256];
                for (uint i = 0; i < 256; i++)
                {
                    uint v = i;
                    for (int k = 0; k < 8; k++) v = (v & 1) != 0 ? 0xEDB88320 ^ (v >> 1) : v >> 1;
                    table[i] = v;
                }
            }
            for (int i = at; i < at + n; i++) c = table[(c ^ b[i]) & 0xFF] ^ (c >> 8);
            return c;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// isDone is always true here, so code waiting on an operation goes on at once; in Unity it
    /// stays false until the operation finishes.
    /// </summary>
    public class AsyncOperation : YieldInstruction { public virtual bool isDone => true; }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done, endOfFrame;
        internal object wait;
        internal float until;
        internal int frame;
    }

    public class Animator : Behaviour
    {
        internal string state;
        /// <summary>
        /// Only records the state name; no animation plays, unlike Unity's Animator.
        /// </summary>
        public void Play(string stateName) => state = stateName;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
    }

    // Emulates only the calls the game makes: the current activity, its package manager and launch
    // intents, startActivity and the media scanner. Anything else throws.
    public class AndroidJavaObject : IDisposable
    {
        internal string kind, package;
        internal AndroidJavaObject(string kind, string package) { this.kind = kind; this.package = package; }
        public AndroidJavaObject(string className, params object[] args)
        {
            if (className != "android.media.MediaScannerConnection") throw new NotSupportedException("AndroidJavaObject " + className);
            kind = className;
        }
        public void Dispose() { }

        public T GetStatic<T>(string fieldName)
        {
            if (kind == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity") return (T)(object)new AndroidJavaObject("activity", (string)null);
            throw Unknown(fieldName);
        }
        public T Call<T>(string methodName, params object[] args)
        {
            if (kind == "activity" && methodName == "getPackageManager") return (T)(object)new AndroidJavaObject("packageManager", (string)null);
            if (kind == "packageManager" && methodName == "getLaunchIntentForPackage")
            {
                string pkg = (string)args[0];
                return (T)(object)(Host.InstalledPackages.Contains(pkg) ? new AndroidJavaObject("intent", pkg) : null);
            }
            throw Unknown(methodName);
        }
        public void Call(string methodName, params object[] args)
        {
            if (kind == "activity" && methodName == "startActivity" && args[0] is AndroidJavaObject intent) Host.Print("[start activity] " + intent.package);
            else throw Unknown(methodName);
        }
        public void CallStatic(string methodName, params object[] args)
        {
            if (kind == "android.media.MediaScannerConnection" && methodName == "scanFile" && args[1] is string[] paths)
                foreach (var p in paths) Host.Print("[media scan] " + p);
            else throw Unknown(methodName);
        }
        Exception Unknown(string member) => new NotSupportedException(kind + "." + member + " is not emulated");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, (string)null) { }
    }
}
