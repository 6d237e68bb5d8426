// Stand-in for the PNetJson library: a JSON value (string, number, bool, object, array, null)
// with the conversions the game's callers use. Parse hands on to System.Text.Json; ToString
// writes JSON text back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace PNetJson
{
    public enum JSONValueType
    {
        String,
        Number,
        Object,
        Array,
        Boolean,
        Null
    }

    /// <summary>
    /// One JSON value. Enumerating it gives the items of an array value.
    /// </summary>
    public class JSONValue : IEnumerable<JSONValue>
    {
        private readonly string _str;
        private readonly double _number;
        private readonly bool _boolean;

        public JSONValueType Type { get; private set; }

        /// <summary>
        /// The members of an object value, null for other types.
        /// </summary>
        public JSONObject Obj { get; private set; }

        /// <summary>
        /// The items of an array value, null for other types.
        /// </summary>
        public JSONArray Array { get; private set; }

        public JSONValue(string str)
        {
            Type = str == null ? JSONValueType.Null : JSONValueType.String;
            _str = str;
        }

        public JSONValue(double number)
        {
            Type = JSONValueType.Number;
            _number = number;
        }

        public JSONValue(bool boolean)
        {
            Type = JSONValueType.Boolean;
            _boolean = boolean;
        }

        public JSONValue(JSONObject obj)
        {
            Type = JSONValueType.Object;
            Obj = obj;
        }

        public JSONValue(JSONArray array)
        {
            Type = JSONValueType.Array;
            Array = array;
        }

        /// <summary>
        /// The text of a string value (null for a null value); other values give their JSON text.
        /// </summary>
        public string Str
        {
            get { return Type == JSONValueType.String || Type == JSONValueType.Null ? _str : ToString(); }
        }

        public JSONValue this[string key]
        {
            get { return Obj[key]; }
        }

        public JSONValue this[int index]
        {
            get { return Array[index]; }
        }

        public static JSONValue Parse(string text)
        {
            using (var document = JsonDocument.Parse(text))
            {
                return FromElement(document.RootElement);
            }
        }

        private static JSONValue FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    return new JSONObject(e.EnumerateObject().Select(p => new JOPair(p.Name, FromElement(p.Value))));
                case JsonValueKind.Array:
                    return new JSONArray(e.EnumerateArray().Select(FromElement));
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    return e.GetDouble();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return e.GetBoolean();
                default:
                    return new JSONValue((string)null);
            }
        }

        public override string ToString()
        {
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Write(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private void Write(Utf8JsonWriter writer)
        {
            switch (Type)
            {
                case JSONValueType.String: writer.WriteStringValue(_str); break;
                case JSONValueType.Number: writer.WriteNumberValue(_number); break;
                case JSONValueType.Boolean: writer.WriteBooleanValue(_boolean); break;
                case JSONValueType.Null: writer.WriteNullValue(); break;
                case JSONValueType.Object:
                    writer.WriteStartObject();
                    foreach (var pair in Obj)
                    {
                        writer.WritePropertyName(pair.Key);
                        pair.Value.Write(writer);
                    }
                    writer.WriteEndObject();
                    break;
                case JSONValueType.Array:
                    writer.WriteStartArray();
                    foreach (var item in Array)
                    {
                        item.Write(writer);
                    }
                    writer.WriteEndArray();
                    break;
            }
        }

        public IEnumerator<JSONValue> GetEnumerator()
        {
            return Array.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static implicit operator JSONValue(string str) { return new JSONValue(str); }
        public static implicit operator JSONValue(bool boolean) { return new JSONValue(boolean); }
        public static implicit operator JSONValue(double number) { return new JSONValue(number); }
        public static implicit operator JSONValue(JSONObject obj) { return new JSONValue(obj); }
        public static implicit operator JSONValue(JSONArray array) { return new JSONValue(array); }

        public static implicit operator string(JSONValue value) { return value.Str; }
        public static implicit operator bool(JSONValue value) { return value._boolean; }
        public static implicit operator float(JSONValue value) { return (float)value.Number; }
        public static implicit operator int(JSONValue value) { return (int)value.Number; }

        /// <summary>
        /// A number value, or a string value holding a number.
        /// </summary>
        private double Number
        {
            get { return Type == JSONValueType.String ? double.Parse(_str, CultureInfo.InvariantCulture) : _number; }
        }
    }

    /// <summary>
    /// A key and its value, a member of a JSONObject.
    /// </summary>
    public class JOPair
    {
        public JOPair(string key, JSONValue value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; private set; }
        public JSONValue Value { get; private set; }
    }

    /// <summary>
    /// The members of a JSON object, in the order they were added.
    /// </summary>
    public class JSONObject : IEnumerable<JOPair>
    {
        private readonly Dictionary<string, JSONValue> _values = new Dictionary<string, JSONValue>();

        public JSONObject(params JOPair[] pairs) : this((IEnumerable<JOPair>)pairs)
        {
        }

        public JSONObject(IEnumerable<JOPair> pairs)
        {
            foreach (var pair in pairs)
            {
                Add(pair.Key, pair.Value);
            }
        }

        public JSONValue this[string key]
        {
            get { return _values[key]; }
        }

        /// <summary>
        /// Sets the key's value; a key added again keeps only the later value.
        /// </summary>
        public void Add(string key, JSONValue value)
        {
            _values[key] = value;
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public IEnumerator<JOPair> GetEnumerator()
        {
            return _values.Select(kv => new JOPair(kv.Key, kv.Value)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return new JSONValue(this).ToString();
        }
    }

    /// <summary>
    /// The items of a JSON array.
    /// </summary>
    public class JSONArray : IEnumerable<JSONValue>
    {
        private readonly List<JSONValue> _values;

        public JSONArray(IEnumerable<JSONValue> values)
        {
            _values = values.ToList();
        }

        public int Length
        {
            get { return _values.Count; }
        }

        public JSONValue this[int index]
        {
            get { return _values[index]; }
        }

        public IEnumerator<JSONValue> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
