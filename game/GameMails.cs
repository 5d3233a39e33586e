/*
 * Keeps a persisted list of in-game mail messages, each with a mail type, a localization id and a
 * bonus amount. The list is stored in prefs as a JSON array under "user_game_message" and created
 * empty when absent. AddMail appends a message and saves the whole list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Prefs = Game.Prefs;

public class GameMails {
    /// <summary>
    /// Serializable, with serialized fields, so JsonHelper can write and read it as part of an
    /// array.
    /// </summary>
    [Serializable]
    public struct Mail {
        [SerializeField]
        public MailType Type;
        [SerializeField]
        public string MessageLocalizationId;
        [SerializeField]
        public int BonusCount;
    }

    private readonly Prefs.Data _prefs;

    public GameMails(Prefs.Data prefs) {
        _prefs = prefs;
        
        var gameMails = prefs.Get<string>("user_game_message", null);
        if (gameMails == null) {
            Mails = new List<Mail>();
            prefs.Set("user_game_message", JsonHelper.ToJson(Mails.ToArray()));
        }
        else {
            Mails = JsonHelper.FromJson<Mail>(gameMails).ToList();
        }
    }
    
    public List<Mail> Mails { get; private set; }

    public void AddMail(GameMails.MailType mailType, string messageLocalizationId, int bonusCount) {
        Mails.Add(new Mail {
            Type = mailType,
            MessageLocalizationId = messageLocalizationId,
            BonusCount = bonusCount
        });
        Save();
    }

    /// <summary>
    /// Rewrites the whole list and saves prefs. After changing Mails directly, call this to persist
    /// the change.
    /// </summary>
    public void Save() {
        var jsonString = JsonHelper.ToJson(Mails.ToArray());
        _prefs.Set("user_game_message", jsonString);
        _prefs.Save(false);
    }

    public bool IsHaveMails => Mails.Count > 0;

    public enum MailType {
        AddedGameCurrency,
        AddedPremiumCurrency,
        AddedEndlessLives,
        AddedFirstStartBonus,
        AddedSecondStartBonus,
        AddedThirdStartBonus,
        AddedHammer,
        AddedLife,
    }
}
