// Stand-in for the mobile native plug-in family's JSON reader (ANMiniJSON.Json). It hands the text on to
// Newtonsoft.Json and gives back plain values: objects as Dictionary<string, object>, arrays as
// List<object>, string, long (double for integers past long), double, bool and null.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ANMiniJSON
{
	public static class Json
	{
		/// <summary>The value the JSON text holds; null for null or text that isn't JSON.</summary>
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}

			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					JToken token = JToken.ReadFrom(reader);
					// Anything after the value makes the text invalid.
					if (reader.Read())
					{
						return null;
					}
					return _toPlain(token);
				}
			}
			catch (JsonReaderException)
			{
				return null;
			}
		}

		private static object _toPlain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						dict[property.Name] = _toPlain(property.Value);
					}
					return dict;

				case JTokenType.Array:
					List<object> list = new List<object>();
					foreach (JToken item in (JArray)token)
					{
						list.Add(_toPlain(item));
					}
					return list;

				case JTokenType.Integer:
					object value = ((JValue)token).Value;
					return value is long ? value : (object)(double)(System.Numerics.BigInteger)value;

				case JTokenType.Float:
					return (double)token;

				case JTokenType.String:
					return (string)token;

				case JTokenType.Boolean:
					return (bool)token;

				default:
					return null;
			}
		}
	}
}
