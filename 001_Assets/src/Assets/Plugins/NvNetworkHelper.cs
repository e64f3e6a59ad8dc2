/*
 * Helpers for building network requests and reading their replies. NetworkArgument holds unique
 * string key/value fields and can render them as a log line, as a key=value&... query string, or
 * as a Unity WWWForm. NetworkCommand bundles such an argument with a URL, a runtime class name, a
 * numeric id and a compress flag. JsonMapperExtend deserializes JSON into a type known only at run
 * time by calling the JSON mapper's non-public ReadValue through reflection.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using NvGlLog;
using NvUtil;
using NvLitJson;

namespace NetworkUtils
{
    public class NetworkArgument
    {
        /// <summary>
        /// Every rendering lists fields in Dictionary enumeration order. addField, modifyField and
        /// addOrSetField differ only in how they treat a key that is already present or absent.
        /// </summary>
        private Dictionary<string, string> m_fields = new Dictionary<string, string>();
		
		/// <summary>
		/// No method here reads this field, and clone does not copy it, so a clone starts with it
		/// null.
		/// </summary>
		public object userObj = null;
		
		public NetworkArgument() {}
        public bool isEmpty
        {
            get
            {
                return (m_fields.Count <= 0);
            }
        }

        public bool HasKey( string key )
        {
            if (m_fields.ContainsKey( key ))
                return true;
            return false;
        }

        public string GetValue( string key )
        {
            if (HasKey( key ))
                return m_fields[key];
            return string.Empty;
        }

        public string convertToString()
        {
            string str = "m_fieldsCount: " + m_fields.Count.ToString();

            foreach (KeyValuePair<string, string> kv in m_fields)
            {
                str += kv.Key + " : " + kv.Value + "    ";
            }
            return str;
        }

        public string convertToStringWithoutNewLine()
        {
            string str = string.Empty;

            foreach (KeyValuePair<string, string> kv in m_fields)
            {
                str += kv.Key + "=" + kv.Value + "&";
            }
            // Removes the trailing "&". Fields a=1 and b=2 give "a=1&b=2", and no fields give an
            // empty string.
            if (str.Length == 0)
                return str;
            return str.Remove(str.Length - 1);
        }

        public WWWForm toWWWForm()
        {
            WWWForm wf = new WWWForm();

            foreach (KeyValuePair<string, string> kv in m_fields)
            {
                wf.AddField(kv.Key, kv.Value);
            }
            return wf;
        }

        public void addField(string key, string val)
        {
            // First write wins: a key that is already present keeps its value, and the new value
            // is silently dropped.
            if (!m_fields.ContainsKey(key))
            {
                m_fields[key] = val;
            }
        }

        public void modifyField(string key, string val)
        {
            // Only overwrites an existing key; an absent key is not created, just logged as an
            // error.
            if (m_fields.ContainsKey(key))
            {
                m_fields[key] = val;
            }
            else
            {
                NvUtil.Utility.DebugLogError("===> modifyField key: " + key);
            }
        }

        public void addOrSetField(string key, string val)
        {
            if (m_fields.ContainsKey(key))
            {
                m_fields[key] = val;
            }
            else
            {
                m_fields.Add(key, val);
            }
        }

        public void removeField(string key)
        {
            if (m_fields.ContainsKey(key))
            {
                m_fields.Remove(key);
            }
        }

        public NetworkArgument clone()
        {
            NetworkArgument nArg = new NetworkArgument();

            // Writes straight into the new instance's private dictionary, so later changes to
            // either argument do not affect the other.
            foreach (KeyValuePair<string, string> kv in m_fields)
            {
                nArg.m_fields[kv.Key] = kv.Value;
            }
            return nArg;
        }
    }

	public class NetworkCommand
	{
        public NetworkArgument m_arg = null;
        public string m_url = null;
        public string m_runtimeClass = null;
        public uint m_id = 0;
        public bool m_compress = true;
	}

    public class JsonMapperExtend
    {
        public JsonMapperExtend()
        {
        }
        /// <summary>
        /// Looked up on the first call and cached for every later call.
        /// </summary>
        private static MethodInfo m_ReadValueFunc = null;
        public static object ToObject(Type inst_type, string json)
        {
            if (m_ReadValueFunc == null)
            {
                Type JsonMapperType = typeof(JsonMapper);
                // Selects the non-public static ReadValue overload that takes a Type and a
                // JsonReader, so the target type can be passed as a value instead of a generic
                // parameter.
                m_ReadValueFunc = JsonMapperType.GetMethod("ReadValue",
                BindingFlags.NonPublic | BindingFlags.Static,
                null,
                new Type[] { typeof(Type), typeof(JsonReader) },
                null);
            }

            // Clears errors left by earlier parses so the check below reports only this one.
            JsonMapper.ClearErrorStack();

            object obj = m_ReadValueFunc.Invoke(null, new object[] { inst_type, new JsonReader(json) });
            // An interpret error is only logged as a warning, and whatever ReadValue produced is
            // still returned to the caller.
            if (JsonMapper.HasInterpretError())
            {
                string error = JsonMapper.GetInterpretError();
                Utility.DebugLogWarning("JsonMapperExtend: " + Environment.NewLine + error);
            }
            return obj;
        }
    }
}
