// Stand-in of the Java.* / Javax.* / Android.Runtime bindings of Mono.Android that the head calls (Java.Lang, Java.IO, Java.Net, Java.Security, Javax.Crypto).
using System;
using System.Text;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }
    public interface IJavaObject : IDisposable { IntPtr Handle { get; } }
    public static class Extensions
    {
        /// <summary>
        /// This is only a .NET 'as' test, so an object whose .NET type is not T gives null.
        /// Xamarin.Android casts through JNI and throws InvalidCastException when the Java object
        /// is not of that type.
        /// </summary>
        public static T JavaCast<T>(this IJavaObject instance) where T : class => instance as T;
    }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        public Object() { }
        /// <summary>
        /// The handle is only stored and the ownership argument is ignored; no Java object stands
        /// behind it, and Dispose releases nothing.
        /// </summary>
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { Handle = handle; }
        public IntPtr Handle { get; }
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
    }

    // Holds a .NET value where Java would hand back an object (BaseAdapter<T>.GetItem).
    public sealed class ObjectWrapper : Object
    {
        public ObjectWrapper(object value) { Value = value; }
        public object Value { get; }
        public override string ToString() => Value?.ToString();
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
    }
    public class RuntimeException : Throwable { public RuntimeException() { } public RuntimeException(string m) : base(m) { } }
    public class IllegalArgumentException : RuntimeException { public IllegalArgumentException() { } public IllegalArgumentException(string m) : base(m) { } }
    public class IllegalStateException : RuntimeException { public IllegalStateException() { } public IllegalStateException(string m) : base(m) { } }

    public static class Thread
    {
        public static void Sleep(long millis) => System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis));
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Throwable { public IOException() { } public IOException(string m) : base(m) { } }
}

namespace Java.Net
{
    public static class URLEncoder
    {
        // java.net.URLEncoder: application/x-www-form-urlencoded; letters, digits and ".-*_" kept, space -> '+'.
        public static string Encode(string s, string enc)
        {
            var sb = new StringBuilder();
            foreach (byte b in Encoding.GetEncoding(enc).GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '.' || c == '-' || c == '*' || c == '_') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}

namespace Java.Security
{
    public interface IKey { string Algorithm { get; } byte[] GetEncoded(); }
    public class GeneralSecurityException : Java.Lang.Throwable { public GeneralSecurityException(string m) : base(m) { } }
}

namespace Javax.Crypto
{
    public class Mac : Java.Lang.Object
    {
        private readonly string _algorithm;
        private System.Security.Cryptography.HMAC _hmac;
        private Mac(string algorithm) { _algorithm = algorithm; }

        public static Mac GetInstance(string algorithm)
        {
            switch (algorithm.ToUpperInvariant())
            {
                case "HMACSHA256": case "HMACSHA1": case "HMACSHA512": case "HMACMD5": return new Mac(algorithm.ToUpperInvariant());
                default: throw new Java.Security.GeneralSecurityException("Algorithm " + algorithm + " not available");
            }
        }

        public void Init(Java.Security.IKey key)
        {
            var k = key.GetEncoded();
            _hmac = _algorithm switch
            {
                "HMACSHA1" => new System.Security.Cryptography.HMACSHA1(k),
                "HMACSHA512" => new System.Security.Cryptography.HMACSHA512(k),
                "HMACMD5" => new System.Security.Cryptography.HMACMD5(k),
                _ => new System.Security.Cryptography.HMACSHA256(k),
            };
        }

        public byte[] DoFinal(byte[] input)
        {
            if (_hmac == null) throw new Java.Lang.IllegalStateException("MAC not initialized");
            return _hmac.ComputeHash(input);
        }
    }
}

namespace Javax.Crypto.Spec
{
    public class SecretKeySpec : Java.Lang.Object, Java.Security.IKey
    {
        private readonly byte[] _key;
        public SecretKeySpec(byte[] key, string algorithm) { _key = (byte[])key.Clone(); Algorithm = algorithm; }
        public string Algorithm { get; }
        public byte[] GetEncoded() => (byte[])_key.Clone();
    }
}
