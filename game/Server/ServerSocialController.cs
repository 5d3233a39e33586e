/*
 * Server calls that link game states to social network accounts. Each request builds query
 * parameters with social type and id, turns them into a URL through ServerUtils.GetUrl and sends a
 * GET. Lookup, connect and disconnect run as coroutines on this component and report through
 * callbacks; ReplaceSocialState instead blocks until the reply arrives and throws on failure.
 * Every reply is JSON decoded to a Hashtable, and a non-null "error" entry counts as failure.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
namespace Server
{
    public class ServerSocialController : MonoBehaviour
    {
        /// <summary>
        /// Starts a lookup of the game state linked to a social account; the coroutine needs this
        /// component to be active.
        /// </summary>
        public void TryGetGameState(string socialNetwork, string socialId, Action<ServerModels.GameStateSocial> OnComplite, Action<string> OnFail)
        {
            Hashtable parameters = new Hashtable
            {
                { "social_type", socialNetwork },
                { "social_id", socialId }
            };
            StartCoroutine(LoadGameStateBySocialId(parameters, OnComplite, OnFail));
        }
        private IEnumerator LoadGameStateBySocialId(Hashtable parameters, Action<ServerModels.GameStateSocial> OnComplite, Action<string> OnFail)
        {
            ServerModels.GameStateSocial response = new ServerModels.GameStateSocial();
            string url = ServerUtils.GetUrl("loadgamestatesbytype", parameters);
            WWW www = new WWW(url);

            yield return www;

            // Network errors and empty bodies both go to OnFail.
            if (!String.IsNullOrEmpty(www.error) || www.bytes == null)
            {
                OnFail("ServerGameStateController: error connecting to server");
                yield break;
            }

            Hashtable hashtable = JSON.JsonDecode(www.text) as Hashtable;
            
            if (hashtable == null)
            {
                OnFail("ServerGameStateController: server return null data");
                yield break;
            }
            if (hashtable["error"] != null)
            {
                OnFail("ServerGameStateController: server error - " + hashtable["error"].ToString());
                yield break;
            }
            
            // A missing "state_by_social_id" entry means no linked state, reported as a null
            // result rather than a failure.
            if (hashtable["state_by_social_id"] == null)
            {
                OnComplite(null);
            }
            else
            {
                Hashtable stateInfo = hashtable["state_by_social_id"] as Hashtable;

                response.stateid = stateInfo["game_state_id"] as string;
                response.name = stateInfo["name"] as string;
                response.deviceid = stateInfo["device_id"] as string;
                // The level is parsed from its text form, so a missing or non-numeric value throws
                // here.
                response.level = int.Parse(stateInfo["level"].ToString());
                String stateString = stateInfo["state"] as string;

                if (stateString != null)
                {
                    // The state text is Base64 with spaces turned back into '+', then
                    // LZF-decompressed and decoded to a Hashtable; the state is left unset when no
                    // state text is present.
                    Byte[] compressedData = Convert.FromBase64String(stateString.Replace(' ', '+'));
                    response.gameState = BinMsg.Decode(Lzf.LZF.Decompress(compressedData)) as Hashtable;   
                }

                OnComplite(response);
                
            }
        }

        /// <summary>
        /// Links the social account to the current game id and waits on the calling thread for the
        /// reply, up to the timeout in ServerUtils.
        /// </summary>
        public void ReplaceSocialState(string socialType, string socialId)
        {
            Hashtable parameters = new Hashtable
            {
                { "social_type", socialType },
                { "social_id", socialId },
                { "game_state_id", Game.State.GameID}
            };
            string url = ServerUtils.GetUrl("replacesocialid", parameters);
            WWW www = ServerUtils.WaitingResponseFromServer(new WWW(url));

            if (!String.IsNullOrEmpty(www.error))
            {
                // Errors surface as exceptions, which the caller must handle.
                throw new ServerConnectionProblemException("ServerGameStateController: error connecting to server");
            }
            Hashtable response = JSON.JsonDecode(www.text) as Hashtable;

            if (response == null)
            {
                throw new ServerErrorException("ServerGameConfigController: server return null data");
            }
            if (response["error"] != null)
            {
                throw new ServerErrorException("ServerGameConfigController: server error - " + response["error"].ToString());
            }
            // Set only after a reply without an error.
            Game.Synchronizer.SynchronizationPossible = true;
        }

        public void TryDisconnectFromSocial(string socialNetwork, string socialId, Action<bool> OnComplite)
        {
            Hashtable parameters = new Hashtable
            {
                { "social_type", socialNetwork },
                { "social_id", socialId },
                { "game_state_id", Game.State.GameID}
            };
            StartCoroutine(DisconnectInSocial(parameters, OnComplite));
        }

        /// <summary>
        /// OnComplite is called without a null check on every path, so callers must pass one.
        /// </summary>
        private IEnumerator DisconnectInSocial(Hashtable parameters, Action<bool> OnComplite)
        {
            ServerModels.GameStateSocial response = new ServerModels.GameStateSocial();
            string url = ServerUtils.GetUrl("social_disconnect", parameters);
            WWW www = new WWW(url);

            yield return www;

            if (!String.IsNullOrEmpty(www.error) || www.bytes == null)
            {
                Debug.LogError("ServerGameStateController: error connecting to server");
                OnComplite(false);
                yield break;
            }

            Hashtable hashtable = JSON.JsonDecode(www.text) as Hashtable;

            if (hashtable == null)
            {
                Debug.LogError("ServerGameStateController: server return null data");
                OnComplite(false);
                yield break;
            }
            if (hashtable["error"] != null)
            {
                Debug.LogError("ServerGameStateController: server error - " + hashtable["error"].ToString());
                OnComplite(false);
                yield break;
            }
            
            // Success needs a non-null "successful" entry; any other reply gives false.
            if (hashtable["successful"] != null)
            {
                OnComplite(true);
            }
            else
            {
                OnComplite(false);
            }
        }

        public void TryConnectToSocial(string socialNetwork, string socialId, Action<bool> OnComplite)
        {
            Hashtable parameters = new Hashtable
            {
                { "social_type", socialNetwork },
                { "social_id", socialId },
                { "game_state_id", Game.State.GameID}
            };
            StartCoroutine(ConnectToSocial(parameters, OnComplite));
        }

        /// <summary>
        /// Same handling as disconnect, but every callback call is guarded, so OnComplite may be
        /// null.
        /// </summary>
        private IEnumerator ConnectToSocial(Hashtable parameters, Action<bool> OnComplite)
        {
            ServerModels.GameStateSocial response = new ServerModels.GameStateSocial();
            string url = ServerUtils.GetUrl("social_connect", parameters);
            WWW www = new WWW(url);

            yield return www;

            if (!String.IsNullOrEmpty(www.error) || www.bytes == null)
            {
                Debug.LogError("ServerGameStateController: error connecting to server");
                if (OnComplite != null)
                {
                    OnComplite(false);
                }
                yield break;
            }

            Hashtable hashtable = JSON.JsonDecode(www.text) as Hashtable;

            if (hashtable == null)
            {
                Debug.LogError("ServerGameStateController: server return null data");
                if (OnComplite != null)
                {
                    OnComplite(false);
                }
                yield break;
            }
            if (hashtable["error"] != null)
            {
                Debug.LogError("ServerGameStateController: server error - " + hashtable["error"].ToString());
                if (OnComplite != null)
                {
                    OnComplite(false);
                }
                yield break;
            }

            if (hashtable["successful"] != null)
            {
                if (OnComplite != null)
                {
                    OnComplite(true);
                }
            }
            else
            {
                if (OnComplite != null)
                {
                    OnComplite(false);
                }
              
            }
        }
    }
}
