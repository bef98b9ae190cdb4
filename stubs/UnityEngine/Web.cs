// Stand-in for the Unity engine (not Unity's code): WWW over real HTTP, and JsonUtility handed on
// to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>A GET, or a POST of a form; done when the answer is in. error is null on success.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly HttpRequestMessage message;
        readonly Task request;
        public string text { get; private set; } = "";
        public string error { get; private set; }
        public bool isDone => request.IsCompleted;

        public WWW(string url) { request = Send(message = new HttpRequestMessage(HttpMethod.Get, url)); }
        public WWW(string url, WWWForm form) { request = Send(message = new HttpRequestMessage(HttpMethod.Post, url) { Content = form.Content() }); }

        /// <summary>Releases the request and the form it sent.</summary>
        public void Dispose() => message.Dispose();

        async Task Send(HttpRequestMessage message)
        {
            try
            {
                using HttpResponseMessage response = await client.SendAsync(message);
                text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }

    /// <summary>Fields only are sent url-encoded; with binary data the form is multipart.</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string field, byte[] contents, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) =>
            files.Add((fieldName, contents, fileName, mimeType));

        internal HttpContent Content()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            var multipart = new MultipartFormDataContent();
            foreach (var field in fields) multipart.Add(new StringContent(field.Value), field.Key);
            foreach (var file in files)
            {
                var content = new ByteArrayContent(file.contents);
                content.Headers.ContentType = new MediaTypeHeaderValue(file.mimeType);
                multipart.Add(content, file.field, file.fileName);
            }
            return multipart;
        }
    }

    /// <summary>Public and [SerializeField] fields; engine components are refused, delegates and object references skipped.</summary>
    public static class JsonUtility
    {
        sealed class UnityFields : DefaultContractResolver
        {
            /// <summary>
            /// This filter only limits members of object contracts, so Newtonsoft still writes a
            /// Dictionary field as a JSON object, whereas Unity's JsonUtility does not serialize
            /// dictionaries.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type type) => type
                .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))
                    && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !typeof(Object).IsAssignableFrom(f.FieldType))
                .Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFields(),
            Culture = CultureInfo.InvariantCulture,
        };

        static object Check(object obj) => obj is Component && !(obj is MonoBehaviour)
            ? throw new ArgumentException("JsonUtility does not support engine types: " + obj.GetType())
            : obj;

        public static string ToJson(object obj, bool prettyPrint = false) =>
            JsonConvert.SerializeObject(Check(obj), prettyPrint ? Formatting.Indented : Formatting.None, settings);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) =>
            JsonConvert.PopulateObject(json, Check(objectToOverwrite), settings);
    }
}
