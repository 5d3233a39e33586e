/*
 * Keeps A/B testing user data in a Prefs store named "ABTestingData", loaded on first use and
 * keyed by FilterType names. AddUserData writes and saves one value at a time, and GetTestingData
 * fills in the version, start date, new-user flag, purchase count and OS before returning the
 * whole table. Separate methods remove the test id and name, wipe the store, or delete the A/B
 * config and level folders under persistentDataPath.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Game
{
    public class ABTestingData : Singleton<ABTestingData>
    {
        public enum FilterType
        {
            LastDateEntryGame,
            ApplicationVersion,
            DateStartGame,
            IsNewUser,
            LastCompleteQuest,
            BuyPremiumCoinCount,
            AbTestId,
            AbTestName,
            TypeOperatingSystem
        }

        private Prefs.Data _testingData;

        Prefs.Data TestingData
        {
            get
            {
                // Loads the store once and caches it; later reads reuse the cached object.
                return _testingData ?? (_testingData = Prefs.Load("ABTestingData", false));
            }
        }

        public static string GetPathToRootConfigsDirectory()
        {
            return System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "ab_testing_CONFIGs");
        }

        public bool IsAbTester
        {
            get
            {
                // A user counts as a tester as soon as an AbTestId key exists, whatever its value.
                return TestingData.GetData().ContainsKey(FilterType.AbTestId.ToString());
            }
        }

        public string AbTestName
        {
            get
            {
                // Both getters return an empty string when their key is missing, never null.
                if (TestingData.HasKey(FilterType.AbTestName.ToString()))
                    return TestingData.Get<string>(FilterType.AbTestName.ToString());
                return string.Empty;
            }
        }

        public string AbTestId
        {
            get
            {
                if (TestingData.HasKey(FilterType.AbTestId.ToString()))
                    return TestingData.Get<string>(FilterType.AbTestId.ToString());

                return string.Empty;
            }
        }

        public void AddUserData(FilterType key, object value)
        {
            TestingData.Set(key.ToString(), value);
            // Each call saves immediately, so one GetTestingData call can save several times.
            TestingData.Save(false);
        }

        public void AddBuyPremiumCoin()
        {
            if (!TestingData.HasKey(FilterType.BuyPremiumCoinCount.ToString()))
            {
                AddUserData(FilterType.BuyPremiumCoinCount, 0);
            }
            else
            {
                // The first call stores 0; each later call stores the old count plus 1.
                AddUserData(FilterType.BuyPremiumCoinCount, (int)TestingData.GetData()["BuyPremiumCoinCount"] + 1);
            }
        }

        public void ClearUserData()
        {
            if (TestingData == null)
                return;

            TestingData.DeleteAll();
            TestingData.Save(false);
        }

        public void ClearABTestFiles()
        {
            string path = GetPathToRootConfigsDirectory();
            if (System.IO.Directory.Exists(path))
            {
                // Both the config folder and the ab_testing_LEVELs folder are deleted recursively
                // when present.
                System.IO.Directory.Delete(path, true);
            }

            string pathLevels = System.IO.Path.Combine(Application.persistentDataPath, "ab_testing_LEVELs");
            if (System.IO.Directory.Exists(pathLevels))
            {
                System.IO.Directory.Delete(pathLevels, true);
            }
        }

        public void ClearAbTestData()
        {
            string abIdKey = FilterType.AbTestId.ToString();
            string abNameKey = FilterType.AbTestName.ToString();

            // Removes only the id and name keys; other values stay in the store.
            if (TestingData.HasKey(abIdKey))
                TestingData.DeleteKey(abIdKey);
            if (TestingData.HasKey(abNameKey))
                TestingData.DeleteKey(abNameKey);
        }

        public System.Collections.Hashtable GetTestingData()
        {
            if (TestingData == null)
                return null;

            // The version is rewritten on every call, while start date, purchase count and OS are
            // written only when missing.
            AddUserData(FilterType.ApplicationVersion, Application.version);

            if (!TestingData.HasKey(FilterType.DateStartGame.ToString()))
            {
                var _unixOriginDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // Start time as whole seconds since the Unix epoch in UTC.
                AddUserData(FilterType.DateStartGame, (int)(DateTime.UtcNow - _unixOriginDate).TotalSeconds);
            }

            // IsNewUser is 1 on the first call, when the key is missing, and 0 on every call after
            // it.
            if (TestingData.HasKey(FilterType.IsNewUser.ToString()))
            {
                AddUserData(FilterType.IsNewUser, 0);
            }
            else
            {
                AddUserData(FilterType.IsNewUser, 1);
            }

            if (!TestingData.HasKey(FilterType.BuyPremiumCoinCount.ToString()))
            {
                AddUserData(FilterType.BuyPremiumCoinCount, 0);
            }

            if (!TestingData.HasKey(FilterType.TypeOperatingSystem.ToString()))
            {
                AddUserData(FilterType.TypeOperatingSystem, GetOS());
            }

            return TestingData.GetData();
        }

        public static string GetOS()
        {
            string os = "Unknow";
            
             os = "Android";

            return os;
        }
    }
}
