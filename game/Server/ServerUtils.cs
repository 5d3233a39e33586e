/*
 * Helpers for the server requests: building request URLs from a method name and parameters,
 * percent-escaping text, and waiting with a five-second limit for a request to finish. Callers
 * such as the social controller use GetUrl and then either yield on the request or block through
 * WaitingResponseFromServer.
 */
using System.Collections;
using System;
namespace Server
{
    public class ServerUtils
    {
        /// <summary>
        /// Spins on the calling thread until the request is done, throwing ServerWaitException once
        /// 5 seconds have passed.
        /// </summary>
        public static UnityEngine.WWW WaitingResponseFromServer(UnityEngine.WWW www)
        {
            DateTime maxTime = DateTime.Now + TimeSpan.FromSeconds(5);
            while (!www.isDone)
            {
                if (DateTime.Now > maxTime)
                {
                    throw new ServerWaitException("ServerUtils: Server response timeout");
                }
            }
            return www;
        }
        public static UnityEngine.Networking.UnityWebRequest WaitingResponseFromServer(UnityEngine.Networking.UnityWebRequest www)
        {
            DateTime maxTime = DateTime.Now + TimeSpan.FromSeconds(5);
            while (!www.isDone)
            {
                if (DateTime.Now > maxTime)
                {
                    throw new ServerWaitException("ServerUtils: Server response timeout");
                }
            }
            return www;
        }

        public static string GetUrl(string method, Hashtable parameters)
        {
            // Writes the key into the caller's own table, so the table passed in gains that entry.
            parameters["key"] = "YOUR_API_KEY";
            string url = ServerConfig.Address("http://game-api.example:2017/") + method + "?" + BuildQueryString(parameters);
            return url;
        }
        /// <summary>
        /// Only non-empty string values are written, so other value types are skipped; the trailing
        /// '&amp;' is removed.
        /// </summary>
        public static string BuildQueryString(Hashtable parameters)
        {
            string result = String.Empty;

            foreach (DictionaryEntry entry in parameters)
            {
                if (!String.IsNullOrEmpty(entry.Value as string))
                {
                    result += (String)entry.Key + "=" + UnityEngine.WWW.EscapeURL((String)entry.Value) + "&";
                }
            }
            return ((result.Length > 0) ? result.Substring(0, result.Length - 1) : result);
        }
        /// <summary>
        /// Keeps the listed characters, turns spaces into '+' and writes the rest as '%' plus two
        /// hex digits of the character code, uppercase since adding 7 moves past '9' to 'A'; '/'
        /// (0x2F) becomes "%2F".
        /// </summary>
        public static string EscapeURL(string url)
        {
            char[] tmp = new char[url.Length * 3];
            int len= 0;
            foreach (char ch in url)
            {
                if ((ch > '@' && ch < '[') || (ch > '`' && ch < '{') || (ch >= '0' && ch <= '9') || (ch > '&' && ch < '/') || ch == '_' || ch == 127 || ch == '!' || ch == '"')
                {
                    tmp[len++] = ch;
                }
                else if (ch == ' ')
                {
                    tmp[len++] = '+';
                }
                else
                {
                    int high = ch >> 4;
                    int low = ch & 15;
                    if (high > 9) high += 7;
                    if (low > 9) low += 7;
                    tmp[len++] = '%';
                    tmp[len++] = (char)(48 + high);
                    tmp[len++] = (char)(48 + low); 
                }
            }
            return new string(tmp, 0, len);
        }
    }


}
