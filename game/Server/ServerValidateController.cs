/*
 * Sends an in-app purchase receipt to the server for validation and reports the answer through a
 * callback. ValidateInApp starts a coroutine only when the GameObject is active. The coroutine
 * posts the parameters as URL-escaped JSON in a "data" form field to the "validateiap" endpoint
 * and waits for the response.
 */
using UnityEngine;
using System;
using System.Collections;
using Json = LitJson.JsonMapper;

namespace Server
{
    public class ServerValidateController : MonoBehaviour
    {
        public void ValidateInApp(string store,string productid, string receipt, string socPlatform, Action<bool> onComplete = null)
        {
            if (gameObject.activeSelf)
            {
                StartCoroutine(ValidateInAppInternal(store, productid, receipt, socPlatform, onComplete));
            }
        }

        IEnumerator ValidateInAppInternal(string store, string productid, string receipt, string socPlatform, Action<bool> onComplete)
        {
            Hashtable postParams = new Hashtable();
            postParams.Add("store", store);
            postParams.Add("productid", productid);
            postParams.Add("receipt", receipt);
            postParams.Add("socplatform", socPlatform);
            string postData = "data=" + ServerUtils.EscapeURL(JSON.JsonEncode(postParams));
            string url = ServerUtils.GetUrl("validateiap", new Hashtable());

            WWW www = new WWW(url, System.Text.Encoding.ASCII.GetBytes(postData));

            yield return www;

            // A transport error ends the coroutine with a connection exception.
            if (!string.IsNullOrEmpty(www.error))
            {
                throw new ServerConnectionProblemException("Ошибка подключения к серверу" + this.name + ": " + www.error);
            }

            Hashtable responseData = JSON.JsonDecode(www.text);
            bool validemsg=false;

            // Only a body that parses as true or false reaches the callback; any other body does
            // nothing. If such a body arrives and there is no callback, a server error exception
            // is raised instead.
            if (bool.TryParse(www.text,out validemsg))
            {
                if (onComplete != null)
                {
                    onComplete(validemsg);
                }
                else
                {
                    throw new ServerErrorException("Ошибка загрузки ValidateInApp : пустой результат с сервера");
                }
            }
        }
    }
}
