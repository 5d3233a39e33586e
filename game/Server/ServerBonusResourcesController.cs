/*
 * Fetches pending bonus grants for the current game from the server and turns each into an in-game
 * mail. CheckAddBonusResources requests the list. For each inactive entry, it first asks the
 * server to activate the entry, and only on a complete reply adds a mail of the matching type with
 * the bonus count. Exceptions from any step are caught and logged in CheckAddBonusResources, so a
 * failure partway keeps the mails already added.
 */
using System;
using System.Collections;
using Game;

namespace Server
{
	public class ServerBonusResourcesController
	{
		public void CheckAddBonusResources()
		{
			try
			{
				var hash = GetBonusResources();

				// GetBonusResources already throws on a non-null error value, so this branch only
				// covers a key that is present with a null value.
				if (hash.ContainsKey("error"))
				{
					UnityEngine.Debug.LogError(hash["error"]);

					return;
				}

				if (!hash.ContainsKey("complete"))
				{
					UnityEngine.Debug.LogError("Server Error Download Bonuses");

					return;
				}
					

				if (hash.ContainsKey("resources"))
				{
					var resources = (ArrayList) hash["resources"];
					AddBonusResources(resources);
					
				}
			}
			catch (Exception)
			{
				UnityEngine.Debug.LogError("Connect server error");
			}
			
		}

		private void AddBonusResources(ArrayList resources)
		{
			foreach (Hashtable data in resources)
			{
				AddBonusResource(data);
			}
		}

		private void AddBonusResource(Hashtable resourceData)
		{
			// JSON decoding yields numbers as float, so the count is cast through float; a value
			// of 3.0 becomes 3.
			var isActive = (float) resourceData["is_active"];
			var bonusCount = (int) (float) resourceData["bonus_count"];
			var bonusType = (string) resourceData["bonus_type"];
			var bonusCreateData = (string) resourceData["create_bonus_at"];

			// Because of rounding, is_active 0.4 counts as inactive and 0.6 as active; active
			// entries are skipped.
			if (Math.Round(isActive) > 0)
				return;

			// The server is marked first, so a bonus it refuses gets no mail, and one that is
			// marked but has an unknown type is only logged.
			if (!OffBonusOnServer(bonusCreateData))
				return;

			if (bonusType == "game currency")
			{
				State.player.GameMails.AddMail(GameMails.MailType.AddedGameCurrency,
					"message_added_game_currency", bonusCount);
			}
			else if (bonusType == "premium currency")
			{
				State.player.GameMails.AddMail(GameMails.MailType.AddedPremiumCurrency,
					"message_added_premium_currency", bonusCount);
			}
			else if (bonusType == "endless lives")
			{
				State.player.GameMails.AddMail(GameMails.MailType.AddedEndlessLives,
					"message_added_endless_lives", bonusCount);
			}
			else if (bonusType == "first start bonus")
			{
				State.player.GameMails.AddMail(GameMails.MailType.AddedFirstStartBonus,
					"message_added_first_start_bonus", bonusCount);
			}
			else if (bonusType == "second start bonus")
			{
				State.player.GameMails.AddMail(GameMails.MailType.AddedSecondStartBonus,
					"message_added_second_start_bonus", bonusCount);
			}
			else if (bonusType == "third start bonus")
			{
				State.player.GameMails.AddMail(GameMails.MailType.AddedThirdStartBonus,
					"message_added_third_start_bonus", bonusCount);
			}
			else if (bonusType == "hammer")
			{
				State.player.GameMails.AddMail(GameMails.MailType.AddedHammer,
					"message_added_hammer", bonusCount);
			}
			else if (bonusType == "life")
			{
				State.player.GameMails.AddMail(GameMails.MailType.AddedLife,
					"message_added_life", bonusCount);
			}
			else
			{
				UnityEngine.Debug.LogError("Unknown bonus type!");
			}
		}

		/// <summary>
		/// Throws on a transport error, null data or a non-null error value; CheckAddBonusResources
		/// catches these.
		/// </summary>
		private Hashtable GetBonusResources()
		{
			var api = "get_bonus_resource";
			var param = new Hashtable();
			param.Add("game_state_id", State.player.gameId);

			var url = ServerUtils.GetUrl(api, param);

			var www = new UnityEngine.WWW(url);

			www = ServerUtils.WaitingResponseFromServer(www);

			if (!String.IsNullOrEmpty(www.error))
			{
				throw new ServerConnectionProblemException(www.error);
			}

			var hash = (Hashtable) JSON.JsonDecode(www.text);

			if (hash == null)
				throw new ServerErrorException("return null data");


			if (hash["error"] != null)
				throw new ServerErrorException(hash["error"].ToString());

			return hash;
		}

		private bool OffBonusOnServer(string bonusCreateData)
		{
			var api = "activate_bonus_resource";
			var param = new Hashtable();
			param.Add("game_state_id", State.player.gameId);
			param.Add("create_at_bonus", bonusCreateData);

			var url = ServerUtils.GetUrl(api, param);

			var www = new UnityEngine.WWW(url);

			www = ServerUtils.WaitingResponseFromServer(www);

			if (!String.IsNullOrEmpty(www.error))
			{
				throw new ServerConnectionProblemException(www.error);
			}

			var hash = (Hashtable) JSON.JsonDecode(www.text);

			if (hash == null)
				throw new ServerErrorException("return null data");

			if (hash["error"] != null)
				throw new ServerErrorException(hash["error"].ToString());


			// Only a reply containing a complete key counts as success.
			return hash.ContainsKey("complete");
		}
	}
}
