// Stand-in for I2 Localization's Localize component (I2.Loc.Localize): shows its term's translation in the text component
// beside it, and again whenever the language changes; LocalizeCallBack may rewrite MainTranslation before it is shown.
using System;
using System.Reflection;
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        [SerializeField] string mTerm = string.Empty;
        public EventCallback LocalizeCallBack = new EventCallback();

        // The translation being applied, open to the LocalizeCallBack target.
        public static string MainTranslation;

        public string Term { get { return mTerm; } set { SetTerm(value); } }

        public void SetTerm(string primary)
        {
            mTerm = primary ?? string.Empty;
            OnLocalize(true);
        }

        void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent -= OnLanguageChanged;
            LocalizationManager.OnLocalizeEvent += OnLanguageChanged;
            OnLocalize();
        }

        void OnDisable() { LocalizationManager.OnLocalizeEvent -= OnLanguageChanged; }
        void OnDestroy() { LocalizationManager.OnLocalizeEvent -= OnLanguageChanged; }

        void OnLanguageChanged()
        {
            if (this) OnLocalize(true); else LocalizationManager.OnLocalizeEvent -= OnLanguageChanged;
        }

        // A term with no translation leaves the text as it is.
        public void OnLocalize(bool Force = false)
        {
            if (!isActiveAndEnabled && !Force) return;
            string translation;
            if (!LocalizationManager.TryGetTranslation(mTerm, out translation)) return;
            MainTranslation = translation;
            LocalizeCallBack.Execute(this);
            SetText(MainTranslation);
        }

        // The target is the first component beside this one with a writable string "text" (UI text, text meshes).
        void SetText(string value)
        {
            foreach (Component c in GetComponents<Component>())
            {
                if (c == null || c == this) continue;
                PropertyInfo p = c.GetType().GetProperty("text", BindingFlags.Instance | BindingFlags.Public);
                if (p != null && p.PropertyType == typeof(string) && p.CanWrite) { p.SetValue(c, value); return; }
            }
        }
    }

    [Serializable]
    public class EventCallback
    {
        public MonoBehaviour Target;
        public string MethodName = string.Empty;

        public void Execute(UnityEngine.Object Sender = null)
        {
            if (!Target || string.IsNullOrEmpty(MethodName)) return;
            MethodInfo m = Target.GetType().GetMethod(MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m != null) m.Invoke(Target, null);
        }
    }
}
