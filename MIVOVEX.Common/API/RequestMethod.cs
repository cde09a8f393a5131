/*
 * Sends blocking HTTP requests and returns the response body as a string. Post and Put serialize
 * the parameter object into a camel-cased JSON body. Get and Delete instead flatten its public
 * properties into an escaped query string. Each call builds its own HttpClient, copies the header
 * dictionary into its default headers, and waits on the task with .Result. An empty body, or one
 * containing an HTML page, is replaced by a small JSON object built from the status code and
 * reason phrase, so callers get text shaped like Code and Msg instead of a page.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;

namespace MIVOVEX.Common.API
{
    public class RequestMethod
    {
        /// <summary>
        /// Blocks until the response arrives; a failed send surfaces as an AggregateException from
        /// .Result, which SendApi recognises by its message.
        /// </summary>
        public static string HttpPost(string hostUrl, Dictionary<string, string> headerDic = null, object paramData = null)
        {
            string result = string.Empty;
            using (var client = new HttpClient())
            {
                // A null or empty dictionary sends only the client's default headers.
                if (headerDic != null && headerDic.Count > 0)
                {
                    foreach (var header in headerDic)
                    {
                        client.DefaultRequestHeaders.Add(header.Key, header.Value);
                    }
                }
                // The camel-case flag is passed as true here, so a property named UserName is sent
                // as userName; a null parameter sends an empty body.
                HttpContent content = CreateHttpContent(paramData, true);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                content.Headers.ContentType.CharSet = "utf-8";
                HttpResponseMessage response = client.PostAsync(hostUrl, content).Result;
                result = response.Content.ReadAsStringAsync().Result;
                // Fallback example: a 404 error page with reason phrase Not Found becomes
                // {"Code":404,"Msg":"Not Found"}, because Newtonsoft writes the HttpStatusCode
                // enum as its number by default.
                if (string.IsNullOrWhiteSpace(result) || result.IndexOf("<html", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    result = JsonConvert.SerializeObject(new { Code = response.StatusCode, Msg = response.ReasonPhrase });
                }
            }
            return result;
        }

        /// <summary>
        /// Same flow as HttpPost but issues PUT.
        /// </summary>
        public static string HttpPut(string hostUrl, Dictionary<string, string> headerDic = null, object paramData = null)
        {
            string result = string.Empty;
            using (var client = new HttpClient())
            {
                if (headerDic != null && headerDic.Count > 0)
                {
                    foreach (var header in headerDic)
                    {
                        client.DefaultRequestHeaders.Add(header.Key, header.Value);
                    }
                }
                HttpContent content = CreateHttpContent(paramData, true);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                content.Headers.ContentType.CharSet = "utf-8";
                HttpResponseMessage response = client.PutAsync(hostUrl, content).Result;
                result = response.Content.ReadAsStringAsync().Result;
                if (string.IsNullOrWhiteSpace(result) || result.IndexOf("<html", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    result = JsonConvert.SerializeObject(new { Code = response.StatusCode, Msg = response.ReasonPhrase });
                }
            }
            return result;
        }

        /// <summary>
        /// Parameters travel in the URL rather than a body; see CreateGetStringParam for the
        /// encoding.
        /// </summary>
        public static string HttpGet(string hostUrl, Dictionary<string, string> headerDic = null, object paramData = null)
        {
            string result = string.Empty;
            using (var client = new HttpClient())
            {
                if (headerDic != null && headerDic.Count > 0)
                {
                    foreach (var header in headerDic)
                    {
                        client.DefaultRequestHeaders.Add(header.Key, header.Value);
                    }
                }
                string query = CreateGetStringParam(paramData);
                // The question mark is added only when the query is non-blank, so a null parameter
                // or one without properties leaves the URL unchanged.
                HttpResponseMessage response = client.GetAsync(hostUrl + (string.IsNullOrWhiteSpace(query) ? string.Empty : "?" + query)).Result;
                result = response.Content.ReadAsStringAsync().Result;
                if (string.IsNullOrWhiteSpace(result) || result.IndexOf("<html", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    result = JsonConvert.SerializeObject(new { Code = response.StatusCode, Msg = response.ReasonPhrase });
                }
            }
            return result;
        }

        /// <summary>
        /// Same flow as HttpGet but issues DELETE, with the query string carrying the parameters.
        /// </summary>
        public static string HttpDelete(string hostUrl, Dictionary<string, string> headerDic = null, object paramData = null)
        {
            string result = string.Empty;
            using (var client = new HttpClient())
            {
                if (headerDic != null && headerDic.Count > 0)
                {
                    foreach (var header in headerDic)
                    {
                        client.DefaultRequestHeaders.Add(header.Key, header.Value);
                    }
                }
                string query = CreateGetStringParam(paramData);
                HttpResponseMessage response = client.DeleteAsync(hostUrl + (string.IsNullOrWhiteSpace(query) ? string.Empty : "?" + query)).Result;
                result = response.Content.ReadAsStringAsync().Result;
                if (string.IsNullOrWhiteSpace(result) || result.IndexOf("<html", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    result = JsonConvert.SerializeObject(new { Code = response.StatusCode, Msg = response.ReasonPhrase });
                }
            }
            return result;
        }

        /// <summary>
        /// With isCamelCase false the property names keep their declared casing.
        /// </summary>
        private static HttpContent CreateHttpContent(object paramData, bool isCamelCase = true)
        {
            if (paramData == null)
            {
                return new StringContent(string.Empty, Encoding.UTF8, "application/json");
            }
            string json = string.Empty;
            if (isCamelCase)
            {
                json = JsonConvert.SerializeObject(paramData, new JsonSerializerSettings()
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });
            }
            else
            {
                json = JsonConvert.SerializeObject(paramData);
            }
            return new StringContent(json, Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Example: new { Id = 5, Name = "a b" } becomes Id=5&amp;Name=a%20b, since keys and values
        /// both go through Uri.EscapeDataString.
        /// </summary>
        private static string CreateGetStringParam(object paramData)
        {
            if (paramData == null)
            {
                return string.Empty;
            }
            Dictionary<string, string> dic = ParamToDictionary(paramData);
            return string.Join("&", dic.Select(o => Uri.EscapeDataString(o.Key) + "=" + Uri.EscapeDataString(o.Value)).ToList());
        }

        /// <summary>
        /// Reads every public property by reflection, in the order GetProperties returns them; null
        /// values become empty strings and other values use ToString, so a DateTime follows the
        /// current culture's format.
        /// </summary>
        private static Dictionary<string, string> ParamToDictionary(object param)
        {
            var dic = new Dictionary<string, string>();
            if (param == null)
            {
                return dic;
            }
            foreach (PropertyInfo property in param.GetType().GetProperties())
            {
                object value = property.GetValue(param, null);
                dic.Add(property.Name, value?.ToString() ?? "");
            }
            return dic;
        }
    }
}
