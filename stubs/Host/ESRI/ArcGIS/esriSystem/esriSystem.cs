// Stand-in for the host's system library (ESRI.ArcGIS.esriSystem): UID, property sets, sets,
// and the variant stream that persists the values the parts write, over a byte stream.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.esriSystem
{
    [ComImport, Guid("5B2A9F50-6E75-4C2A-9A3B-1F1B6C7D0A01"), CoClass(typeof(UIDClass))]
    public interface UID
    {
        object Value { get; set; }
        int SubType { get; set; }
    }

    public class UIDClass : UID
    {
        public object Value { get; set; }
        public int SubType { get; set; }
    }

    public interface IPropertySet
    {
        int Count { get; }
        void SetProperty(string Name, object Value);
        object GetProperty(string Name);
        void GetAllProperties(out object Names, out object Values);
    }

    public interface IPropertySet2 : IPropertySet { }

    public class PropertySetClass : IPropertySet2
    {
        readonly List<KeyValuePair<string, object>> m_props = new List<KeyValuePair<string, object>>();
        public int Count { get { return m_props.Count; } }
        public void SetProperty(string Name, object Value)
        {
            m_props.RemoveAll(p => string.Equals(p.Key, Name, StringComparison.OrdinalIgnoreCase));
            m_props.Add(new KeyValuePair<string, object>(Name, Value));
        }
        public object GetProperty(string Name)
        {
            foreach (var p in m_props)
                if (string.Equals(p.Key, Name, StringComparison.OrdinalIgnoreCase)) return p.Value;
            throw new COMException("Property not found: " + Name);
        }
        public void GetAllProperties(out object Names, out object Values)
        {
            Names = m_props.ConvertAll(p => (object)p.Key).ToArray();
            Values = m_props.ConvertAll(p => p.Value).ToArray();
        }
    }

    /// <summary>The host's enumerations: items in order, Next gives null past the last, Reset starts again.</summary>
    public class ListCursor<T> where T : class
    {
        protected readonly List<T> m_items = new List<T>();
        int m_next;
        public ListCursor() { }
        public ListCursor(IEnumerable<T> items) { m_items.AddRange(items); }
        public T Next() { return m_next < m_items.Count ? m_items[m_next++] : null; }
        public void Reset() { m_next = 0; }
    }

    public class SetClass : ListCursor<object>, ISet
    {
        public void Add(object unk) { m_items.Add(unk); }
        public int Count { get { return m_items.Count; } }
    }

    public interface ITrackCancel { }

    public interface IPersistVariant
    {
        UID ID { get; }
        void Load(IVariantStream Stream);
        void Save(IVariantStream Stream);
    }

    public interface IPersist { void GetClassID(out Guid pClassID); }

    public interface IPersistStream : IPersist
    {
        void IsDirty();
        void Load(IStream pStm);
        void Save(IStream pStm, int fClearDirty);
        void GetSizeMax(out _ULARGE_INTEGER pcbSize);
    }

    public struct _ULARGE_INTEGER { public ulong QuadPart; }

    public interface IStream
    {
        void RemoteRead(byte[] pv, uint cb, out uint pcbRead);
        void RemoteWrite(byte[] pv, uint cb, out uint pcbWritten);
    }

    /// <summary>A byte stream in memory, as the host hands to IPersistStream.Save and Load.</summary>
    public class MemoryStreamClass : IStream
    {
        readonly MemoryStream m_stream = new MemoryStream();
        public void RemoteRead(byte[] pv, uint cb, out uint pcbRead) { pcbRead = (uint)m_stream.Read(pv, 0, (int)cb); }
        public void RemoteWrite(byte[] pv, uint cb, out uint pcbWritten) { m_stream.Write(pv, 0, (int)cb); pcbWritten = cb; }
        public void Rewind() { m_stream.Position = 0; }
    }

    public interface IVariantStream
    {
        object Read();
        void Write(object Value);
    }

    public interface IVariantStreamIO : IVariantStream
    {
        IStream Stream { get; set; }
    }

    /// <summary>
    /// Writes values with a one-byte type tag to the stream it is given and reads them back:
    /// null, booleans, numbers (enums as their integer), strings, property sets, envelopes and
    /// spatial references.
    /// </summary>
    public class VariantStreamIOClass : IVariantStreamIO
    {
        public IStream Stream { get; set; }

        public VariantStreamIOClass() { }
        public VariantStreamIOClass(IStream stream) { Stream = stream; }

        public void Write(object Value)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            writeValue(w, Value);
            w.Flush();
            byte[] bytes = ms.ToArray();
            uint n;
            Stream.RemoteWrite(bytes, (uint)bytes.Length, out n);
        }

        public object Read()
        {
            return readValue(new BinaryReader(new StreamAdapter(Stream)));
        }

        /// <summary>
        /// Only null, the listed number types, booleans, strings, property sets, envelopes and
        /// spatial references are handled, and any other value throws a COMException; the ArcGIS
        /// variant stream also persists objects that implement IPersistStream or IPersistVariant.
        /// </summary>
        static void writeValue(BinaryWriter w, object v)
        {
            if (v == null) { w.Write((byte)'n'); return; }
            if (v is Enum) v = Convert.ToInt32(v);
            switch (v)
            {
                case bool b: w.Write((byte)'b'); w.Write(b); break;
                case int i: w.Write((byte)'i'); w.Write(i); break;
                case short s: w.Write((byte)'h'); w.Write(s); break;
                case long l: w.Write((byte)'l'); w.Write(l); break;
                case float f: w.Write((byte)'f'); w.Write(f); break;
                case double d: w.Write((byte)'d'); w.Write(d); break;
                case string str: w.Write((byte)'s'); w.Write(str); break;
                case IPropertySet ps:
                    object names, values;
                    ps.GetAllProperties(out names, out values);
                    var na = (object[])names; var va = (object[])values;
                    w.Write((byte)'p'); w.Write(na.Length);
                    for (int k = 0; k < na.Length; k++) { w.Write((string)na[k]); writeValue(w, va[k]); }
                    break;
                case IEnvelope e:
                    w.Write((byte)'e'); w.Write(e.XMin); w.Write(e.YMin); w.Write(e.XMax); w.Write(e.YMax); break;
                // Only the name is written, and Read rebuilds it as an
                // UnknownCoordinateSystemClass carrying just that name, so the rest of the spatial
                // reference is lost; the ArcGIS stream persists the whole spatial reference.
                case ISpatialReference sr: w.Write((byte)'r'); w.Write(sr.Name ?? ""); break;
                default: throw new COMException("Cannot persist a value of type " + v.GetType());
            }
        }

        static object readValue(BinaryReader r)
        {
            char tag = (char)r.ReadByte();
            switch (tag)
            {
                case 'n': return null;
                case 'b': return r.ReadBoolean();
                case 'i': return r.ReadInt32();
                case 'h': return r.ReadInt16();
                case 'l': return r.ReadInt64();
                case 'f': return r.ReadSingle();
                case 'd': return r.ReadDouble();
                case 's': return r.ReadString();
                case 'p':
                    var ps = new PropertySetClass();
                    for (int k = r.ReadInt32(); k > 0; k--) { string name = r.ReadString(); ps.SetProperty(name, readValue(r)); }
                    return ps;
                case 'e':
                    var env = new EnvelopeClass();
                    env.PutCoords(r.ReadDouble(), r.ReadDouble(), r.ReadDouble(), r.ReadDouble());
                    return env;
                case 'r': return new UnknownCoordinateSystemClass { Name = r.ReadString() };
                default: throw new COMException("Unknown value tag in stream: " + tag);
            }
        }

        /// <summary>Reads the host's IStream as a .NET stream, one call at a time.</summary>
        class StreamAdapter : System.IO.Stream
        {
            readonly IStream m_s;
            public StreamAdapter(IStream s) { m_s = s; }
            public override int Read(byte[] buffer, int offset, int count)
            {
                var tmp = new byte[count];
                uint n;
                m_s.RemoteRead(tmp, (uint)count, out n);
                Array.Copy(tmp, 0, buffer, offset, (int)n);
                return (int)n;
            }
            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }
}
