// Stand-in for the SimpleJSON library: a JSON tree (objects, arrays, string values) with parsing,
// JSON text output and a base64 binary form.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        private const byte TagArray = 1;
        private const byte TagClass = 2;
        private const byte TagValue = 3;

        /// <summary>
        /// The base indexers give a lazy creator where SimpleJSON's base node gives null, so
        /// reading a key or index of a value node yields an object that still equals null but reads
        /// as empty instead of failing on member access.
        /// </summary>
        public virtual JSONNode this[string key] { get { return new JSONLazyCreator(this, key); } set { } }
        public virtual JSONNode this[int index] { get { return new JSONLazyCreator(this); } set { } }

        public virtual string Value { get { return string.Empty; } set { } }
        public virtual int Count { get { return 0; } }

        public virtual void Add(string key, JSONNode item) { }
        public virtual void Add(JSONNode item) { Add(string.Empty, item); }

        public virtual JSONArray AsArray { get { return this as JSONArray; } }
        public virtual JSONClass AsObject { get { return this as JSONClass; } }

        public virtual int AsInt
        {
            // Text that is not a whole number falls back to AsDouble truncated, so "2.7" reads 2
            // and "abc" reads 0, where SimpleJSON returns 0 for any text int.TryParse rejects.
            get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (int)AsDouble; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual float AsFloat
        {
            get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual double AsDouble
        {
            get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual bool AsBool
        {
            get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value); }
            set { Value = value ? "true" : "false"; }
        }

        public static implicit operator string(JSONNode d) { return ReferenceEquals(d, null) ? null : d.Value; }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(b, null)) return ReferenceEquals(a, null) || a is JSONLazyCreator;
            if (ReferenceEquals(a, null)) return b is JSONLazyCreator;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteJson(sb);
            return sb.ToString();
        }

        internal virtual void WriteJson(StringBuilder sb) { sb.Append("\"\""); }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s ?? string.Empty)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // Binary form: a tag byte, then for a class the entry count and (key, node) pairs, for an
        // array the count and nodes, for a value its string.
        public virtual void Serialize(BinaryWriter writer)
        {
            JSONClass obj = this as JSONClass;
            JSONArray arr = this as JSONArray;
            if (obj != null)
            {
                writer.Write(TagClass);
                List<string> keys = obj.GetKeys();
                writer.Write(keys.Count);
                for (int i = 0; i < keys.Count; i++)
                {
                    writer.Write(keys[i]);
                    obj[keys[i]].Serialize(writer);
                }
            }
            else if (arr != null)
            {
                writer.Write(TagArray);
                writer.Write(arr.Count);
                for (int i = 0; i < arr.Count; i++) arr[i].Serialize(writer);
            }
            else
            {
                // Every value is written as text under tag 3, whereas SimpleJSON writes values
                // that round-trip as int, float, double or bool under their own tags; Deserialize
                // here rejects those tags with a FormatException.
                writer.Write(TagValue);
                writer.Write(Value ?? string.Empty);
            }
        }

        public static JSONNode Deserialize(BinaryReader reader)
        {
            byte tag = reader.ReadByte();
            switch (tag)
            {
                case TagClass:
                {
                    int count = reader.ReadInt32();
                    JSONClass obj = new JSONClass();
                    for (int i = 0; i < count; i++)
                    {
                        string key = reader.ReadString();
                        obj.Add(key, Deserialize(reader));
                    }
                    return obj;
                }
                case TagArray:
                {
                    int count = reader.ReadInt32();
                    JSONArray arr = new JSONArray();
                    for (int i = 0; i < count; i++) arr.Add(Deserialize(reader));
                    return arr;
                }
                case TagValue:
                    return new JSONData(reader.ReadString());
                default:
                    throw new FormatException("Unknown JSON binary tag " + tag);
            }
        }

        public string SaveToBase64()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true)) Serialize(writer);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        // Null when the text is not base64 of a whole serialised tree.
        public static JSONNode LoadFromBase64(string base64)
        {
            // Bad base64 or a truncated or unknown-tag stream gives null here, whereas SimpleJSON
            // lets the exception from decoding or deserialising reach the caller.
            try
            {
                byte[] bytes = Convert.FromBase64String(base64 ?? string.Empty);
                using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8)) return Deserialize(reader);
            }
            catch (Exception e) when (e is FormatException || e is EndOfStreamException)
            {
                return null;
            }
        }
    }

    public class JSONClass : JSONNode
    {
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode n;
                if (key != null && dict.TryGetValue(key, out n)) return n;
                return new JSONLazyCreator(this, key);
            }
            set { Add(key, value); }
        }

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < keys.Count ? dict[keys[index]] : null; }
            set { if (index >= 0 && index < keys.Count) dict[keys[index]] = value; }
        }

        public override int Count { get { return keys.Count; } }

        // A known key keeps its place and takes the new node; an empty key gets a unique one.
        public override void Add(string key, JSONNode item)
        {
            if (string.IsNullOrEmpty(key)) key = Guid.NewGuid().ToString();
            if (!dict.ContainsKey(key)) keys.Add(key);
            dict[key] = item;
        }

        public List<string> GetKeys() { return new List<string>(keys); }

        internal override void WriteJson(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteString(sb, keys[i]);
                sb.Append(':');
                WriteChild(sb, dict[keys[i]]);
            }
            sb.Append('}');
        }

        internal static void WriteChild(StringBuilder sb, JSONNode n)
        {
            if (ReferenceEquals(n, null)) sb.Append("null");
            else n.WriteJson(sb);
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < list.Count ? list[index] : new JSONLazyCreator(this); }
            set
            {
                if (index >= 0 && index < list.Count) list[index] = value;
                else list.Add(value);
            }
        }

        public override JSONNode this[string key] { get { return new JSONLazyCreator(this); } set { list.Add(value); } }

        public override int Count { get { return list.Count; } }

        public override void Add(string key, JSONNode item) { list.Add(item); }

        internal override void WriteJson(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                JSONClass.WriteChild(sb, list[i]);
            }
            sb.Append(']');
        }
    }

    // A value, always held as text; numbers and booleans are converted on the way in and out.
    public class JSONData : JSONNode
    {
        private string data;

        public JSONData(string value) { data = value; }
        public JSONData(int value) { AsInt = value; }
        public JSONData(float value) { AsFloat = value; }
        public JSONData(double value) { AsDouble = value; }
        public JSONData(bool value) { AsBool = value; }

        public override string Value { get { return data; } set { data = value; } }

        internal override void WriteJson(StringBuilder sb) { WriteString(sb, data); }
    }

    // What an indexer returns for a missing key or index: equal to null, read as empty, and added to
    // its parent as soon as something is stored in it.
    internal class JSONLazyCreator : JSONNode
    {
        private JSONNode parent;
        private readonly string key;

        public JSONLazyCreator(JSONNode parent) { this.parent = parent; key = null; }
        public JSONLazyCreator(JSONNode parent, string key) { this.parent = parent; this.key = key; }

        private T Attach<T>(T node) where T : JSONNode
        {
            if (parent != null)
            {
                if (key == null) parent.Add(node);
                else parent.Add(key, node);
                parent = null;
            }
            return node;
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { JSONClass c = new JSONClass(); c.Add(aKey, value); Attach(c); }
        }

        public override JSONNode this[int index]
        {
            get { return new JSONLazyCreator(this); }
            set { JSONArray a = new JSONArray(); a.Add(value); Attach(a); }
        }

        public override void Add(string aKey, JSONNode item)
        {
            if (string.IsNullOrEmpty(aKey)) { JSONArray a = new JSONArray(); a.Add(item); Attach(a); }
            else { JSONClass c = new JSONClass(); c.Add(aKey, item); Attach(c); }
        }

        public override string Value { get { return string.Empty; } set { Attach(new JSONData(value)); } }

        /// <summary>
        /// Reading these getters adds nothing to the parent, whereas SimpleJSON's lazy creator
        /// stores the default value (0, 0.0 or false) in its parent when read; only the setters
        /// attach here.
        /// </summary>
        public override int AsInt { get { return 0; } set { Attach(new JSONData(value)); } }
        public override float AsFloat { get { return 0f; } set { Attach(new JSONData(value)); } }
        public override double AsDouble { get { return 0.0; } set { Attach(new JSONData(value)); } }
        public override bool AsBool { get { return false; } set { Attach(new JSONData(value)); } }

        public override JSONArray AsArray { get { return Attach(new JSONArray()); } }
        public override JSONClass AsObject { get { return Attach(new JSONClass()); } }

        internal override void WriteJson(StringBuilder sb) { sb.Append("\"\""); }
    }

    public static class JSON
    {
        private static readonly JsonDocumentOptions options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        // Returns null for empty or malformed text. Numbers, booleans and null keep their text.
        public static JSONNode Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json, options)) return Convert(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static JSONNode Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                {
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject()) obj.Add(p.Name, Convert(p.Value));
                    return obj;
                }
                case JsonValueKind.Array:
                {
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement c in e.EnumerateArray()) arr.Add(Convert(c));
                    return arr;
                }
                case JsonValueKind.String:
                    return new JSONData(e.GetString());
                default:
                    return new JSONData(e.GetRawText());
            }
        }
    }
}
