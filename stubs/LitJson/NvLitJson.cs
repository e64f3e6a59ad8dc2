// Stand-in for LitJson (NvLitJson, the game's fork of LitJson with an "interpret error" stack): hands on to Newtonsoft.Json.
// LitJson's rules as the callers use them: public fields and properties are mapped, a key the type lacks is skipped,
// a member the text lacks keeps its default, numbers convert to the member's type. Text that is not JSON, or whose top
// level does not fit the type, throws; a member that does not fit is left at its default and its error is kept for
// HasInterpretError / GetInterpretError. JsonData lookups of a missing key return null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NvLitJson
{
	public enum JsonType
	{
		None,
		Object,
		Array,
		String,
		Int,
		Long,
		Double,
		Boolean
	}

	public class JsonData
	{
		JToken m_Token;

		JsonData(JToken token)
		{
			m_Token = token;
		}

		internal static JsonData Wrap(JToken token)
		{
			if (token == null || token.Type == JTokenType.Null)
				return null;
			return new JsonData(token);
		}

		public JsonData this[string key]
		{
			get
			{
				JObject obj = m_Token as JObject;
				if (obj == null)
					throw new InvalidOperationException("Instance of JsonData is not a dictionary");
				return Wrap(obj[key]);
			}
		}

		public bool IsObject
		{
			get { return m_Token.Type == JTokenType.Object; }
		}

		public JsonType GetJsonType()
		{
			switch (m_Token.Type)
			{
			case JTokenType.Object: return JsonType.Object;
			case JTokenType.Array: return JsonType.Array;
			case JTokenType.String: return JsonType.String;
			case JTokenType.Float: return JsonType.Double;
			case JTokenType.Boolean: return JsonType.Boolean;
			case JTokenType.Integer:
				long n;
				if (long.TryParse(m_Token.ToString(), out n) && n >= int.MinValue && n <= int.MaxValue)
					return JsonType.Int;
				return JsonType.Long;
			}
			return JsonType.None;
		}

		public string ValueAsString()
		{
			JValue value = m_Token as JValue;
			if (value == null)
				return ToJson();
			return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
		}

		public string ToJson()
		{
			return m_Token.ToString(Formatting.None);
		}

		public override string ToString()
		{
			if (m_Token.Type == JTokenType.Object)
				return "JsonData object";
			if (m_Token.Type == JTokenType.Array)
				return "JsonData array";
			return ValueAsString();
		}
	}

	public class JsonReader
	{
		internal string m_Json;

		public JsonReader(string json_text)
		{
			m_Json = json_text;
		}
	}

	public class JsonWriter
	{
		internal TextWriter m_Writer;

		public bool PrettyPrint;

		public JsonWriter(TextWriter writer)
		{
			m_Writer = writer;
		}
	}

	public class JsonMapper
	{
		// one error stack per thread: the game runs on one, tests may run on several
		[ThreadStatic] static List<string> s_Errors;

		static List<string> Errors
		{
			get
			{
				if (s_Errors == null)
					s_Errors = new List<string>();
				return s_Errors;
			}
		}

		static readonly JsonSerializerSettings s_WriteSettings = new JsonSerializerSettings {
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			StringEscapeHandling = StringEscapeHandling.EscapeNonAscii
		};

		public static void ClearErrorStack()
		{
			Errors.Clear();
		}

		public static bool HasInterpretError()
		{
			return Errors.Count > 0;
		}

		public static string GetInterpretError()
		{
			return string.Join(Environment.NewLine, Errors);
		}

		public static JsonData ToObject(string json)
		{
			ClearErrorStack();
			return JsonData.Wrap(Parse(json));
		}

		public static T ToObject<T>(string json)
		{
			ClearErrorStack();
			return (T)ReadValue(typeof(T), new JsonReader(json));
		}

		public static string ToJson(object obj)
		{
			return JsonConvert.SerializeObject(obj, s_WriteSettings);
		}

		public static void ToJson(object obj, JsonWriter writer)
		{
			JsonSerializer serializer = JsonSerializer.Create(s_WriteSettings);
			serializer.Formatting = writer.PrettyPrint ? Formatting.Indented : Formatting.None;
			serializer.Serialize(writer.m_Writer, obj);
		}

		// Called by reflection from NetworkUtils.JsonMapperExtend (001_Assets): name and parameters must stay.
		static object ReadValue(Type inst_type, JsonReader reader)
		{
			JToken token = Parse(reader.m_Json);
			if (token.Type == JTokenType.Null)
				return null;
			JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings {
				ObjectCreationHandling = ObjectCreationHandling.Replace,
				DateParseHandling = DateParseHandling.None,
				Error = (sender, args) => {
					Errors.Add(args.ErrorContext.Error.Message);
					args.ErrorContext.Handled = true;
				}
			});
			object value = token.ToObject(inst_type, serializer);
			if (value == null)
				throw new JsonException("Can't assign a JSON " + token.Type + " to type " + inst_type);
			return value;
		}

		static JToken Parse(string json)
		{
			using (JsonTextReader reader = new JsonTextReader(new StringReader(json))) {
				reader.DateParseHandling = DateParseHandling.None;
				JToken token = JToken.ReadFrom(reader);
				while (reader.Read()) {
					if (reader.TokenType != JsonToken.Comment)
						throw new JsonException("Extra text after the JSON value");
				}
				return token;
			}
		}
	}
}
